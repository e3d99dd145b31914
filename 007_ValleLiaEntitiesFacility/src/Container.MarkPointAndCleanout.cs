/*
 * Finds where a mark should go for a facility entity in a chain of linked container nodes, and
 * finds the nodes and part paths for joints that carry a cleanout. GetMarkPoint takes the chain
 * from GetContinuumNode, trims it, and turns it so it reads from a chosen main node. It then seeds
 * a point from that main node and moves it node by node until it reaches the target node.
 * GetNochMarkPoint moves a point back toward a main node's origin. The cleanout methods are static
 * except GetCleanoutChainedItem. GetJointwithCleanoutNodes hands off through the Joint, JointTorX,
 * JointL45 and JointC helpers, which all build on GetNodeOfZeroLength, and GetJointwithCleanoutIDs
 * turns that result into IDs. GetJointwithCleanoutPath picks a joint-plus-sub assembly path for an
 * L shape type from the parts subset and the database's cached sheets.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using ChainedItems = global::ValleLia.Entities.FacilityItems.ChainedItems;
using Database = global::ValleLia.Databases.Database;
using Point = global::ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Returns defPoint unchanged unless node is an S or C shape whose port numbers match its
        /// shape type, entity is not null and the continuum chain has more than one node. Otherwise
        /// the result starts at the first main node's port point or origin. It is then carried
        /// through each later non-route node until the target node or the chain's last node is
        /// reached. When the target node is itself the first main node, the result is
        /// entity.MarkPoint.
        /// </summary>
        public Point GetMarkPoint(FacilityEntity entity, ContainerNode node, IDrawingSurface drawingSurface, Point defPoint, ref bool adjustment)
        {
            // Reset first so that every early exit reports no adjustment.
            adjustment = false;
            if (entity != null && node != null && (node.ShapeType == "S" || node.ShapeType == "C") && node.IsMatchPortNoForShapeType())
            {
                double firstLength = 0d;
                double lastLength = 0d;
                // GetContinuumNode fills firstLength and lastLength, and they later break ties
                // when the chain's direction is chosen.
                List<ContainerNode> continuumNode = GetContinuumNode(node, null, ref firstLength, ref lastLength);
                if (continuumNode != null && continuumNode.Count > 1)
                {
                    // Starts at 1 and stops before Count - 1, so a route node at either end of the
                    // chain never sets adjustment.
                    for (int i = 1; i < continuumNode.Count - 1; i++)
                    {
                        if (continuumNode[i].Movement.IsRoute())
                        {
                            adjustment = true;
                            break;
                        }
                    }
                    // Finds the target node by reference and trims the chain around it. The loop
                    // breaks right after the first match, so at most one trim happens.
                    for (int j = 0; j < continuumNode.Count; j++)
                    {
                        if (object.ReferenceEquals(node, continuumNode[j]))
                        {
                            if (j > 0)
                            {
                                // Scans backward for a non-route S main node whose entity is drawn
                                // at real size or cannot be drawn as a single depiction. Every
                                // node before it is removed, so it becomes index 0. Example:
                                // target at j = 5 and such an S node at k = 3 gives k = 2 after
                                // the decrement, then j = 5 - 3 = 2, and indices 2, 1 and 0 are
                                // removed.
                                for (int k = j - 1; k >= 0; k--)
                                {
                                    if (!continuumNode[k].Movement.IsRoute() && continuumNode[k].IsMainNode() && (continuumNode[k].ShapeType == "S"))
                                    {
                                        FacilityEntity facilityEntity = this.FindFacilityEntity(continuumNode[k]);
                                        if (facilityEntity != null && (!facilityEntity.canSingleDepiction(drawingSurface) || facilityEntity.IsRealSizeSingle(drawingSurface)))
                                        {
                                            k--;
                                            // If the S node is already at index 0, nothing lies
                                            // before it, so j and the list stay as they are.
                                            if (k >= 0)
                                            {
                                                j -= 1 + k;
                                                while (k >= 0)
                                                {
                                                    continuumNode.RemoveAt(k);
                                                    k--;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Mirrors the backward trim on the far side of the target.
                            if (j < continuumNode.Count - 1)
                            {
                                // Every node after the first qualifying S node past the target is
                                // removed. This also ends the loop, because Count becomes m + 1.
                                for (int m = j + 1; m < continuumNode.Count; m++)
                                {
                                    if (!continuumNode[m].Movement.IsRoute() && continuumNode[m].IsMainNode() && continuumNode[m].ShapeType == "S")
                                    {
                                        FacilityEntity facilityEntity2 = this.FindFacilityEntity(continuumNode[m]);
                                        if (facilityEntity2 != null && (!facilityEntity2.canSingleDepiction(drawingSurface) || facilityEntity2.IsRealSizeSingle(drawingSurface)))
                                        {
                                            while (continuumNode.Count > m + 1)
                                            {
                                                continuumNode.RemoveAt(m + 1);
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }

                    // Indices of the first and last non-route main nodes and of the target node in
                    // the trimmed chain; -1 means not found.
                    int firstMainIndex = -1;
                    int lastMainIndex = -1;
                    int nodeIndex = -1;
                    for (int n = 0; n < continuumNode.Count; n++)
                    {
                        if (object.ReferenceEquals(node, continuumNode[n]))
                        {
                            nodeIndex = n;
                        }
                        if (!continuumNode[n].Movement.IsRoute() && continuumNode[n].IsMainNode())
                        {
                            lastMainIndex = n;
                            if (firstMainIndex < 0)
                            {
                                firstMainIndex = n;
                            }
                        }
                    }
                    // Direction is only decided when the chain holds at least two main nodes. With
                    // one main node, or none, both indices are equal and the block is skipped.
                    if (lastMainIndex != firstMainIndex)
                    {
                        // An end main node qualifies when it is S or C, except a C whose entity
                        // IsInpreMachine, or an S whose entity is real-size or cannot be a single
                        // depiction. The same test is applied to the last main node as
                        // adjustmentCondition.
                        bool adjustmentMain = continuumNode[firstMainIndex].ShapeType == "S" || continuumNode[firstMainIndex].ShapeType == "C";
                        if (continuumNode[firstMainIndex].ShapeType == "C")
                        {
                            FacilityEntity facilityEntity3 = this.FindFacilityEntity(continuumNode[firstMainIndex]);
                            if (facilityEntity3 != null && facilityEntity3.IsInpreMachine())
                            {
                                adjustmentMain = false;
                            }
                        }
                        else if (continuumNode[firstMainIndex].ShapeType == "S")
                        {
                            FacilityEntity facilityEntity4 = this.FindFacilityEntity(continuumNode[firstMainIndex]);
                            if (facilityEntity4 != null && (!facilityEntity4.canSingleDepiction(drawingSurface) || facilityEntity4.IsRealSizeSingle(drawingSurface)))
                            {
                                adjustmentMain = false;
                            }
                        }

                        bool adjustmentCondition = continuumNode[lastMainIndex].ShapeType == "S" || continuumNode[lastMainIndex].ShapeType == "C";
                        if (continuumNode[lastMainIndex].ShapeType == "C")
                        {
                            FacilityEntity facilityEntity5 = this.FindFacilityEntity(continuumNode[lastMainIndex]);
                            if (facilityEntity5 != null && facilityEntity5.IsInpreMachine())
                            {
                                adjustmentCondition = false;
                            }
                        }
                        else if (continuumNode[lastMainIndex].ShapeType == "S")
                        {
                            FacilityEntity facilityEntity6 = this.FindFacilityEntity(continuumNode[lastMainIndex]);
                            if (facilityEntity6 != null && (!facilityEntity6.canSingleDepiction(drawingSurface) || facilityEntity6.IsRealSizeSingle(drawingSurface)))
                            {
                                adjustmentCondition = false;
                            }
                        }

                        // The chain is flipped when only the first main node qualifies, and kept
                        // when only the last one does. When both or neither qualify, a clear
                        // length difference decides first (reverse when firstLength is shorter),
                        // then parent links, then node IDs.
                        bool reverse = false;
                        if (adjustmentMain && !adjustmentCondition)
                        {
                            reverse = true;
                        }
                        else if (adjustmentMain == adjustmentCondition)
                        {
                            // Let A mean the last main node's parent is not the node before it,
                            // and B mean the first main node's parent is the node after it. A and
                            // B together reverse the chain. Exactly one of them reverses when the
                            // first ID is larger. Neither keeps the order. The neighbour indices
                            // are in range because lastMainIndex > firstMainIndex here.
                            if (!ValleLia.Math.Calc.IsNearValue(firstLength, lastLength))
                            {
                                reverse = firstLength < lastLength;
                            }
                            else if (!object.ReferenceEquals(continuumNode[lastMainIndex].Parent, continuumNode[lastMainIndex - 1]) && object.ReferenceEquals(continuumNode[firstMainIndex].Parent, continuumNode[firstMainIndex + 1]))
                            {
                                reverse = true;
                            }
                            else if (!object.ReferenceEquals(continuumNode[lastMainIndex].Parent, continuumNode[lastMainIndex - 1]) || object.ReferenceEquals(continuumNode[firstMainIndex].Parent, continuumNode[firstMainIndex + 1]))
                            {
                                reverse = continuumNode[firstMainIndex].ID > continuumNode[lastMainIndex].ID;
                            }
                        }
                        if (reverse)
                        {
                            continuumNode.Reverse();
                            // Only firstMainIndex and nodeIndex are recomputed after reversing;
                            // lastMainIndex is not read after this block.
                            firstMainIndex = -1;
                            nodeIndex = -1;
                            for (int n = 0; n < continuumNode.Count; n++)
                            {
                                if (object.ReferenceEquals(node, continuumNode[n]))
                                {
                                    nodeIndex = n;
                                }
                                if (!continuumNode[n].Movement.IsRoute() && continuumNode[n].IsMainNode())
                                {
                                    if (firstMainIndex < 0)
                                    {
                                        firstMainIndex = n;
                                    }
                                }
                            }
                        }
                    }

                    // The forward walk below only moves away from firstMainIndex, so the main node
                    // must come before the target node. If it does not, the chain is flipped and
                    // that node is found again by reference. Example: in a 5-node chain with the
                    // main node at 3 and the target at 1, reversing puts the main node at 1 and
                    // the target at 3.
                    if (firstMainIndex > nodeIndex)
                    {
                        ContainerNode branchingNode = continuumNode[firstMainIndex];
                        continuumNode.Reverse();
                        for (int n = 0; n < continuumNode.Count; n++)
                        {
                            if (object.ReferenceEquals(branchingNode, continuumNode[n]))
                            {
                                firstMainIndex = n;
                                break;
                            }
                        }
                    }

                    // A main node is needed with at least one node after it to walk toward;
                    // otherwise defPoint is returned as passed in.
                    if (firstMainIndex >= 0 && firstMainIndex < continuumNode.Count - 1)
                    {
                        // Default result, kept as is when the target node is itself the first main
                        // node.
                        defPoint = entity.MarkPoint;
                        if (!object.ReferenceEquals(node, continuumNode[firstMainIndex]))
                        {
                            bool delWeld = false;
                            ChainedItem chainedItem = null;
                            Point vector = node.Movement.Vector;
                            if (continuumNode[firstMainIndex + 1].Movement.IsRoute())
                            {
                                vector = this.GetRouteNodeVector(continuumNode[firstMainIndex], continuumNode[firstMainIndex + 1]);
                            }
                            else
                            {
                                List<ContainerNode> nodesToRouteNode = continuumNode[firstMainIndex].GetNodesToRouteNode(0);
                                if (nodesToRouteNode != null && nodesToRouteNode.Count > 1)
                                {
                                    if (nodesToRouteNode.Contains(continuumNode[firstMainIndex + 1]))
                                    {
                                        this.GetRouteNodeVector(nodesToRouteNode, ref vector);
                                    }
                                    else
                                    {
                                        this.GetRouteNodeVector(continuumNode[firstMainIndex].GetNodesToRouteNode(1), ref vector);
                                    }
                                }
                            }
                            // Port of the first main node that faces the next chain node; it
                            // selects the chained item used as the starting point.
                            short portNo = (short)continuumNode[firstMainIndex].GetPortNo(continuumNode[firstMainIndex + 1]);
                            FacilityEntity mainEntity = this.FindFacilityEntity(continuumNode[firstMainIndex]);
                            // A main node that cannot change parts starts from its chained item
                            // point at that port, using the single-depiction item when the entity
                            // supports it. If there is no item, the entity's mark point stays.
                            if (!continuumNode[firstMainIndex].Movement.CanChangeParts() && mainEntity != null)
                            {
                                if (mainEntity.CanSingleChainedItemPoint())
                                {
                                    chainedItem = mainEntity.GetSingleChainedItem(portNo, drawingSurface);
                                }
                                else
                                {
                                    chainedItem = mainEntity.get_ChainedItem(portNo);
                                }
                                if (chainedItem != null)
                                {
                                    defPoint = chainedItem.Point;
                                }
                            }
                            else
                            {
                                // Otherwise the start is the main node's origin. For a single
                                // depiction not at real size that shows a single mark, it becomes
                                // that mark point shifted by the port's move vector at rate 0. For
                                // any other depiction it becomes the chained item point, when the
                                // item exists.
                                defPoint = continuumNode[firstMainIndex].Movement.OrignPoint;
                                if (mainEntity != null)
                                {
                                    chainedItem = mainEntity.get_ChainedItem(portNo);
                                    if (mainEntity.canSingleDepiction(drawingSurface) && !mainEntity.IsRealSizeSingle(drawingSurface))
                                    {
                                        if (mainEntity.IsShowSingleMark())
                                        {
                                            Point singleMoveVector = mainEntity.GetSingleMoveVector(portNo, 0d, drawingSurface);
                                            defPoint = mainEntity.MarkPoint + singleMoveVector;
                                        }
                                    }
                                    else if (chainedItem != null)
                                    {
                                        defPoint = chainedItem.Point;
                                    }
                                }
                                // The chosen start is projected onto the line through the entity's
                                // base point and base point plus its vector.
                                Point entityVector = entity.Vector;
                                Point endPoint = entity.BasePoint + entityVector;
                                Point basePoint = entity.BasePoint;
                                ValleLia.Math.Line line = new ValleLia.Math.Line(basePoint, endPoint);
                                defPoint = line.Project(defPoint);
                            }
                            // Walks forward from the node after the first main node. nextIndex
                            // stays index + 1 and is only read when index is not the last node, so
                            // it never runs past the list.
                            int index = firstMainIndex + 1;
                            int nextIndex = index + 1;
                            while (index < continuumNode.Count)
                            {
                                // Route nodes only build up delWeld from the latest chained item;
                                // each non-route node uses it and then clears it.
                                if (!continuumNode[index].Movement.IsRoute())
                                {
                                    // Offsets are halved for a notch node whose main node is a
                                    // proxy and is the first main node of this walk.
                                    double divisor = 1d;
                                    if (continuumNode[index].Movement.IsNotch() && continuumNode[index].GetMainNode().Movement.IsProxy() && object.ReferenceEquals(continuumNode[firstMainIndex], continuumNode[index].GetMainNode()))
                                    {
                                        divisor = 2d;
                                    }
                                    FacilityEntity itemEntity = this.FindFacilityEntity(continuumNode[index]);
                                    if (itemEntity != null)
                                    {
                                        // Single depiction not at real size: the point is shifted
                                        // with the entity's single move vectors, but only when the
                                        // entity shows a single mark. Otherwise this node leaves
                                        // defPoint unchanged.
                                        if (itemEntity.canSingleDepiction(drawingSurface) && !itemEntity.IsRealSizeSingle(drawingSurface))
                                        {
                                            if (itemEntity.IsShowSingleMark())
                                            {
                                                Point markPoint = itemEntity.MarkPoint;
                                                // Reaching the target node or the chain's end ends
                                                // the walk, and the end offset is subtracted.
                                                // Example: mark (100,50), move vector (10,0) and
                                                // divisor 2 give endPoint (105,50), so defPoint
                                                // (120,60) becomes (115,60).
                                                if (object.ReferenceEquals(node, continuumNode[index]) || index >= continuumNode.Count - 1)
                                                {
                                                    double endRate = 0.7;
                                                    // The end rate drops from 0.7 to 0 for a notch
                                                    // reached after a del-weld connection, or for a C
                                                    // node that cannot turn.
                                                    if (delWeld && continuumNode[index].Movement.IsNotch() || (continuumNode[index].ShapeType == "C" && !continuumNode[index].Movement.CanTurn()))
                                                    {
                                                        endRate = 0d;
                                                    }
                                                    // Port toward the previous chain node, since this
                                                    // node is entered from there.
                                                    portNo = (short)continuumNode[index].GetPortNo(continuumNode[index - 1]);
                                                    Point endMoveVector = itemEntity.GetSingleMoveVector(portNo, endRate, drawingSurface);
                                                    Point endOffset = endMoveVector / divisor;
                                                    Point endPoint = markPoint + endOffset;
                                                    Point endDifference = defPoint - endPoint;
                                                    defPoint = markPoint + endDifference;
                                                    break;
                                                }
                                                // Passing through, defPoint moves by outOffset -
                                                // inOffset. The in offset faces the previous node
                                                // (nextIndex - 2 equals index - 1) at rate 0.7, or 0
                                                // for a notch after a del-weld connection. The out
                                                // offset faces the next node at rate 0. Example: in
                                                // (7,0), out (0,4) and divisor 1 turn (120,60) into
                                                // (113,64).
                                                double moveRate = 0.7;
                                                if (delWeld && continuumNode[index].Movement.IsNotch())
                                                {
                                                    moveRate = 0d;
                                                }
                                                portNo = (short)continuumNode[index].GetPortNo(continuumNode[nextIndex - 2]);
                                                Point inMoveVector = itemEntity.GetSingleMoveVector(portNo, moveRate, drawingSurface);
                                                Point inOffset = inMoveVector / divisor;
                                                Point inPoint = markPoint + inOffset;
                                                portNo = (short)continuumNode[index].GetPortNo(continuumNode[nextIndex]);
                                                Point outMoveVector = itemEntity.GetSingleMoveVector(portNo, 0d, drawingSurface);
                                                Point outOffset = outMoveVector / divisor;
                                                Point outPoint = markPoint + outOffset;
                                                Point difference = defPoint - inPoint;
                                                defPoint = outPoint + difference;
                                                // The outgoing port's chained item is kept so the
                                                // route nodes that follow can read its del-weld
                                                // connect type.
                                                chainedItem = itemEntity.get_ChainedItem(portNo);
                                            }
                                        }
                                        else
                                        {
                                            // Real drawing: the target or last node takes the
                                            // entity's mark point directly and ends the walk.
                                            if (object.ReferenceEquals(node, continuumNode[index]) || index >= continuumNode.Count - 1)
                                            {
                                                defPoint = itemEntity.MarkPoint;
                                                break;
                                            }
                                            // An intermediate real-size node moves the point to
                                            // its chained item facing the next node, when that
                                            // item exists.
                                            short nextPortNo = (short)continuumNode[index].GetPortNo(continuumNode[nextIndex]);
                                            ChainedItem nextChainedItem = itemEntity.get_ChainedItem(nextPortNo);
                                            if (nextChainedItem != null)
                                            {
                                                defPoint = nextChainedItem.Point;
                                            }
                                        }
                                    }
                                    delWeld = false;
                                }
                                else if (chainedItem != null)
                                {
                                    // Builds up across consecutive route nodes from the most
                                    // recent chained item. Any del-weld connection between two
                                    // non-route nodes therefore switches the next notch's rate to
                                    // 0.
                                    delWeld |= chainedItem.IsDelWeldConnectType();
                                }
                                index++;
                                nextIndex++;
                            }
                        }
                    }
                }
            }
            return defPoint;
        }

        /// <summary>
        /// Moves in a straight line from the main node's origin toward defPoint when interpolater
        /// is below 1 and the node can follow. 0 gives the origin; 0.5 with origin (0,0) and
        /// defPoint (10,20) gives (5,10). Otherwise, or without a main node, defPoint is returned
        /// unchanged.
        /// </summary>
        public Point GetNochMarkPoint(ContainerNode node, IDrawingSurface drawingSurface, Point defPoint, double interpolater)
        {
            if (interpolater < 1d && node != null && node.Movement.CanFollow())
            {
                ContainerNode mainNode = node.GetMainNode();
                if (mainNode != null)
                {
                    Point arg = mainNode.Movement.OrignPoint;
                    Point point = (defPoint - arg) * interpolater;
                    Point result = mainNode.Movement.OrignPoint + point;
                    // GC.KeepAlive keeps this instance reachable until the return.
                    GC.KeepAlive(this);
                    return result;
                }
            }
            GC.KeepAlive(this);
            return defPoint;
        }


        /// <summary>
        /// Returns a joint-and-sub assembly path for an L shape type, or "" when shapeType is
        /// empty, items is null, subset or database is null, or the shape type does not start with
        /// L. A candidate counts only if its joint part matches jointItems and its sub part matches
        /// subItems.
        /// </summary>
        public static string GetJointwithCleanoutPath(global::ValleLia.Tools.SizeTable sizetable, string shapeType, ChainedItems items, PartsSubSet subset, ValleLia.Databases.Database database)
        {
            if (string.IsNullOrEmpty(shapeType))
            {
                return "";
            }
            if (items == null)
            {
                return "";
            }
            if (subset != null && database != null)
            {
                if (!shapeType.StartsWith("L"))
                {
                    return "";
                }
                // Every L in the shape type becomes T. This form is passed with shapeType to the
                // candidate lookup and to GetPartsSubSetJointTypeNodeIndex.
                string shape_M = shapeType.Replace("L", "T");
                ChainedItems jointItems = new ChainedItems();
                ChainedItems subItems = new ChainedItems();
                // Both working sets start from items: jointItems is matched against the joint
                // part, and subItems against the sub part.
                jointItems.Copy(items);
                subItems.Copy(items);
                // Type-change joints are taken from jointItems before the two-item case adds its
                // third item.
                List<PartsSubSetJoint> typeChangeJoints = subset.GetTypeChangeJoints(jointItems, 0d);
                // With three items, the sub part is matched on what remains after items 2 and 3
                // are removed.
                if (jointItems.Count == 3)
                {
                    subItems.Remove(2);
                    subItems.Remove(3);
                }
                else if (jointItems.Count == 2)
                {
                    // With two items, a copy of item 2 numbered 3 is added to jointItems, item 2
                    // is updated with a copy of item 1 numbered 2, and subItems drops 2. A missing
                    // item 1 or 2 returns "".
                    ChainedItem chainedItem = jointItems[2];
                    if (chainedItem == null)
                    {
                        return "";
                    }
                    ChainedItem chainedItem2 = new ChainedItem();
                    chainedItem2.Copy(chainedItem);
                    chainedItem2.No = 3;
                    jointItems.Add(chainedItem2);
                    ChainedItem chainedItem3 = jointItems[1];
                    if (chainedItem3 == null)
                    {
                        return "";
                    }
                    ChainedItem chainedItem4 = new ChainedItem();
                    chainedItem4.Copy(chainedItem3);
                    chainedItem4.No = 2;
                    jointItems.Update(chainedItem4);
                    subItems.Remove(2);
                }

                string path = "";
                PartsID firstPartsID = null;
                // findIndex goes by ref to every Find call and is never reset, so its value
                // carries across candidates and passes.
                int findIndex = 0;
                // Pass 0 accepts a joint only when Find returns UnSize. Pass 1 also accepts
                // Sizeuped when the joint items are not all the same size. The second pass runs
                // only if the first found no candidate with a type node index of 0 or more, and it
                // first clears path, bestIndex and firstPartsID.
                for (int pass = 0; pass < 2; pass++)
                {
                    int bestIndex = -1;
                    firstPartsID = null;
                    path = "";
                    if (typeChangeJoints != null && typeChangeJoints.Count > 0)
                    {
                        for (int i = 0; i < typeChangeJoints.Count; i++)
                        {
                            string[] shapeTypes = new string[]
                            {
                                shapeType,
                                shape_M
                            };
                            // Candidate paths come from the cached parts sheets for this
                            // type-change joint's group, using both the L and T shape types.
                            List<string> shapeTypeJointList = PartsSubSet.GetShapeTypeJointList(database.CachePartsSheets, typeChangeJoints[i].GetJointGroup(true), shapeType, shapeTypes);
                            if (shapeTypeJointList != null && shapeTypeJointList.Count > 0)
                            {
                                for (int j = 0; j < shapeTypeJointList.Count; j++)
                                {
                                    string jointPath = null;
                                    string subPath = null;
                                    string extraPath = null;
                                    // Each candidate splits into joint, sub and extra paths;
                                    // candidates without a sub path are skipped.
                                    PartsSubSet.SplitCapPath(shapeTypeJointList[j], ref jointPath, ref subPath, ref extraPath);
                                    if (!string.IsNullOrEmpty(subPath))
                                    {
                                        PartsSubSetJointData partsSubSetJointData = new PartsSubSetJointData(database.CachePartsSheets);
                                        double rate = 0d;
                                        PartsID partsID = null;
                                        partsSubSetJointData.AssemblyPath = jointPath;
                                        partsSubSetJointData.UpdateFromParts();
                                        // The joint part is searched with jointItems; partsID and
                                        // rate receive the match.
                                        PartsSubSetJointData.FindResult findResult = partsSubSetJointData.Find(sizetable, jointItems, 0, ref partsID, ref rate, true, ref findIndex);
                                        if (findResult == PartsSubSetJointData.FindResult.UnSize ||
                                            (pass != 0 && findResult == PartsSubSetJointData.FindResult.Sizeuped && !jointItems.IsAllSameSize(sizetable)))
                                        {
                                            // firstPartsID holds the first accepted joint part of
                                            // the current pass and feeds the plan-mode fallback.
                                            if (firstPartsID == null)
                                            {
                                                firstPartsID = partsID;
                                            }
                                            PartsID subPartsID = null;
                                            partsSubSetJointData.AssemblyPath = subPath;
                                            partsSubSetJointData.UpdateFromParts();
                                            // The sub part must match subItems as UnSize for the
                                            // candidate to be considered.
                                            if (partsSubSetJointData.Find(sizetable, subItems, 0, ref subPartsID,
                                                    ref rate, true, ref findIndex) ==
                                                PartsSubSetJointData.FindResult.UnSize)
                                            {
                                                // Uses the first type-change joint that gives a
                                                // non-negative type node index for this part and the
                                                // T shape; stays -1 if none does.
                                                int typeIndex = -1;
                                                for (int k = 0; k < typeChangeJoints.Count && typeIndex < 0; k++)
                                                {
                                                    typeIndex = typeChangeJoints[k].GetPartsSubSetJointTypeNodeIndex(partsID, shape_M);
                                                }
                                                // By precedence this reads as: empty path, or
                                                // (better index and typeIndex >= 0). The first
                                                // matching candidate is taken even with typeIndex
                                                // -1, and later ones replace it only with a smaller
                                                // non-negative index. Example: indices -1, 4, 2 in
                                                // turn end on the candidate with 2.
                                                if (string.IsNullOrEmpty(path) || ((bestIndex < 0 || bestIndex > typeIndex)) &&
                                                    typeIndex >= 0)
                                                {
                                                    path = shapeTypeJointList[j];
                                                    bestIndex = typeIndex;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (bestIndex >= 0)
                        {
                            break;
                        }
                    }
                }
                // In plan mode an empty path falls back to the first accepted joint part's folder
                // joined by + with the free-angle pipe cap folder. Without such a part, it falls
                // back to the free-angle pipe T folder plus the cap folder in the subset's joint
                // language.
                if (ValleLia.Application.PlanMode && string.IsNullOrEmpty(path))
                {
                    if (firstPartsID != null)
                    {
                        path = firstPartsID.FolderFullID + "+" + PartsID.GetFreeAnglePipeCapFolderPartsID(firstPartsID.GetPartsLanguage()).FolderFullID;
                    }
                    else
                    {
                        path = PartsID.GetFreeAnglePipeTFolderPartsID(subset.GetJointLanguage()).FolderFullID + "+" +
                               PartsID.GetFreeAnglePipeCapFolderPartsID(subset.GetJointLanguage()).FolderFullID;
                    }
                }
                return path;
            }
            return "";
        }

        /// <summary>
        /// fent must not be null; its parts shape type and chained items are passed to the main
        /// overload.
        /// </summary>
        public static string GetJointwithCleanoutPath(SizeTable sizetable, FacilityEntity fent, PartsSubSet subset, Database database)
        {
            return Container.GetJointwithCleanoutPath(sizetable, fent.PartsShapeType, fent.ChainedItems, subset, database);
        }

        /// <summary>
        /// For a T or X node with a found entity, returns whichever of port items 1 and 2 has
        /// ConnectEnd set, when exactly one does. baseRouteNode is then set to the route node on
        /// the other port's side. Both set, both clear, a missing item or another shape return null
        /// with baseRouteNode left null.
        /// </summary>
        public ChainedItem GetCleanoutChainedItem(ContainerNode capAddNode, ref ContainerNode baseRouteNode)
        {
            baseRouteNode = null;
            if (capAddNode != null && (capAddNode.ShapeType.StartsWith("T") || capAddNode.ShapeType.StartsWith("X")))
            {
                FacilityEntity facilityEntity = this.FindFacilityEntity(capAddNode);
                if (facilityEntity != null)
                {
                    ChainedItem chainedItem = facilityEntity.get_ChainedItem(1);
                    ChainedItem chainedItem2 = facilityEntity.get_ChainedItem(2);
                    if (chainedItem != null && chainedItem2 != null)
                    {
                        bool connectEnd = chainedItem.ConnectEnd;
                        bool connectEnd2 = chainedItem2.ConnectEnd;
                        if (connectEnd != connectEnd2)
                        {
                            if (connectEnd)
                            {
                                baseRouteNode = capAddNode.GetRouteNodeOfPortNoSide(2);
                                GC.KeepAlive(this);
                                return chainedItem;
                            }
                            if (connectEnd2)
                            {
                                baseRouteNode = capAddNode.GetRouteNodeOfPortNoSide(1);
                                GC.KeepAlive(this);
                                return chainedItem2;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same nodes as the two-argument GetJointwithCleanoutNodes, which leaves out cross joints,
        /// turned into their IDs in order; null when that call returns null.
        /// </summary>
        public static List<uint> GetJointwithCleanoutIDs(ContainerNode node, ValleLia.Databases.Database database)
        {
            List<ContainerNode> jointwithCleanoutNodes = Container.GetJointwithCleanoutNodes(node, database);
            if (jointwithCleanoutNodes != null)
            {
                List<uint> list = new List<uint>();
                for (int i = 0; i < jointwithCleanoutNodes.Count; i++)
                {
                    list.Add(jointwithCleanoutNodes[i].ID);
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Returns the cleanout chain without its leading joint. Returns null when targetNode or
        /// database is null, when fewer than three nodes are found, or when the joint's port toward
        /// the next node is not 1 or 2. The port check is skipped only for an X joint when crosses
        /// are allowed.
        /// </summary>
        public static List<ContainerNode> GetJointwithCleanoutNodes(ContainerNode targetNode, ValleLia.Databases.Database database, [MarshalAs(UnmanagedType.U1)] bool withoutCross)
        {
            if (targetNode != null && database != null)
            {
                List<ContainerNode> list;
                if (targetNode.Movement.IsRoute())
                {
                    // A route node is resolved through its parent-side main node, and through its
                    // branch-side main node when that gives fewer than three nodes.
                    list = Container.GetJointwithCleanoutNodesJoint(targetNode.GetMainNodeOfParentSide(), database, withoutCross);
                    if (list == null || list.Count < 3)
                    {
                        list = Container.GetJointwithCleanoutNodesJoint(targetNode.GetMainNodeOfBranchSide(), database, withoutCross);
                    }
                }
                else
                {
                    list = Container.GetJointwithCleanoutNodesJoint(targetNode, database, withoutCross);
                }
                if (list != null && list.Count > 2)
                {
                    int portNo = list[0].GetPortNo(list[1]);
                    if (withoutCross || !list[0].IsJointX())
                    {
                        bool isPort1Or2 = portNo == 1 || portNo == 2;
                        if (!isPort1Or2)
                        {
                            return null;
                        }
                    }
                    // Every non-empty list from the helpers starts with the T or X joint, so
                    // removing index 0 leaves the chain that follows it.
                    list.RemoveAt(0);
                    return list;
                }
            }
            return null;
        }

        public static List<ContainerNode> GetJointwithCleanoutNodes(ContainerNode targetNode, ValleLia.Databases.Database database)
        {
            return Container.GetJointwithCleanoutNodes(targetNode, database, true);
        }

        /// <summary>
        /// Chooses by joint kind, in this order: a C joint with a non-zero ID, then a T (or an X
        /// when crosses are allowed), then an L45 with a non-zero ID. Any other node, or null,
        /// gives an empty list rather than null.
        /// </summary>
        public static List<ContainerNode> GetJointwithCleanoutNodesJoint(ContainerNode targetNode, ValleLia.Databases.Database database, [MarshalAs(UnmanagedType.U1)] bool withoutCross)
        {
            if (targetNode != null)
            {
                if (targetNode.IsJointC() && targetNode.ID != 0u)
                {
                    return Container.GetJointwithCleanoutNodesJointC(targetNode, database, withoutCross);
                }
                if (targetNode.IsJointT() || (!withoutCross && targetNode.IsJointX()))
                {
                    return Container.GetJointwithCleanoutNodesJointTorX(targetNode, database, withoutCross);
                }
                if (targetNode.IsJointL45() && targetNode.ID != 0u)
                {
                    return Container.GetJointwithCleanoutNodesJointL45(targetNode, database, withoutCross);
                }
            }
            return new List<ContainerNode>();
        }

        /// <summary>
        /// An L45 only leads to a cleanout when GetNodeOfZeroLength starts at a C joint, which is
        /// then handled as the C case; otherwise an empty list.
        /// </summary>
        public static List<ContainerNode> GetJointwithCleanoutNodesJointL45(ContainerNode targetNode, ValleLia.Databases.Database database, [MarshalAs(UnmanagedType.U1)] bool withoutCross)
        {
            List<ContainerNode> nodeOfZeroLength = Container.GetNodeOfZeroLength(targetNode, database);
            if (nodeOfZeroLength != null && nodeOfZeroLength.Count > 1 && nodeOfZeroLength[0].IsJointC())
            {
                return Container.GetJointwithCleanoutNodesJointC(nodeOfZeroLength[0], database, withoutCross);
            }
            return new List<ContainerNode>();
        }

        /// <summary>
        /// Checks each parent and branch connection of a T or X joint, and only follows connections
        /// leaving through port 1 or 2 to the main node past the route node. A C joint with a
        /// non-zero ID there returns its result at once, even if empty. An L45 result is used only
        /// with three or more nodes; otherwise the next connection is tried.
        /// </summary>
        public static List<ContainerNode> GetJointwithCleanoutNodesJointTorX(ContainerNode targetNode, ValleLia.Databases.Database database, [MarshalAs(UnmanagedType.U1)] bool withoutCross)
        {
            if (targetNode != null)
            {
                for (int connectionIndex = 0; connectionIndex < targetNode.ParentNodeCount + targetNode.BranchNodeCount; connectionIndex++)
                {
                    List<ContainerNode> nodesToRouteNode = targetNode.GetNodesToRouteNode(connectionIndex);
                    if (nodesToRouteNode != null && nodesToRouteNode.Count > 1)
                    {
                        int beforeLastIndex = nodesToRouteNode.Count - 2;
                        int lastIndex = nodesToRouteNode.Count - 1;
                        // The far-side node is taken from the path's last route node, relative to
                        // the node just before it.
                        ContainerNode containerNode = nodesToRouteNode[lastIndex].GetNodeToBranchingNodeOfOtherNodeSide(nodesToRouteNode[beforeLastIndex]);
                        short portNo = (short)targetNode.GetPortNo(nodesToRouteNode[1]);
                        if (portNo == 1 || portNo == 2)
                        {
                            containerNode = containerNode.GetMainNode();
                            if (containerNode.IsJointC() && containerNode.ID != 0u)
                            {
                                return Container.GetJointwithCleanoutNodesJointC(containerNode, database, withoutCross);
                            }
                            if (containerNode.IsJointL45())
                            {
                                List<ContainerNode> jointwithCleanoutNodesJointL = Container.GetJointwithCleanoutNodesJointL45(containerNode, database, withoutCross);
                                if (jointwithCleanoutNodesJointL != null && jointwithCleanoutNodesJointL.Count >= 3)
                                {
                                    return jointwithCleanoutNodesJointL;
                                }
                            }
                        }
                    }
                }
            }
            return new List<ContainerNode>();
        }

        /// <summary>
        /// Builds the chain from a C joint using GetNodeOfZeroLength, whose first entry is the far
        /// main node. A T gives [T, last entry, C], an X (when crosses are allowed) gives [X, last
        /// entry, C], and an L45 is extended past to a T or X. Every other case returns an empty
        /// list.
        /// </summary>
        public static List<ContainerNode> GetJointwithCleanoutNodesJointC(ContainerNode targetNode, ValleLia.Databases.Database database, [MarshalAs(UnmanagedType.U1)] bool withoutCross)
        {
            List<ContainerNode> list = new List<ContainerNode>();
            List<ContainerNode> nodeOfZeroLength = Container.GetNodeOfZeroLength(targetNode, database);
            if (nodeOfZeroLength != null && nodeOfZeroLength.Count > 1)
            {
                if (!nodeOfZeroLength[0].IsJointT())
                {
                    if (!withoutCross && nodeOfZeroLength[0].IsJointX())
                    {
                        list.Add(nodeOfZeroLength[0]);
                        list.Add(nodeOfZeroLength[nodeOfZeroLength.Count - 1]);
                        list.Add(targetNode);
                        return list;
                    }
                    if (nodeOfZeroLength[0].IsJointL45())
                    {
                        int index = nodeOfZeroLength.Count - 1;
                        // From the L45, walks the route nodes on the side away from the last
                        // entry, then on to the main node beyond them. That walk is reversed so it
                        // starts at the far main node, which must be a T, or an X when crosses are
                        // allowed.
                        List<ContainerNode> nodesToRouteNodeOfOtherRouteNodeSide = nodeOfZeroLength[0].GetNodesToRouteNodeOfOtherRouteNodeSide(nodeOfZeroLength[index]);
                        if (nodesToRouteNodeOfOtherRouteNodeSide != null && nodesToRouteNodeOfOtherRouteNodeSide.Count > 1)
                        {
                            int index2 = nodesToRouteNodeOfOtherRouteNodeSide.Count - 1;
                            List<ContainerNode> nodesToMainNodeOfOtherMainNodeSide = nodesToRouteNodeOfOtherRouteNodeSide[index2].GetNodesToMainNodeOfOtherMainNodeSide(nodeOfZeroLength[0]);
                            if (nodesToMainNodeOfOtherMainNodeSide != null && nodesToMainNodeOfOtherMainNodeSide.Count > 1)
                            {
                                nodesToMainNodeOfOtherMainNodeSide.Reverse();
                                if (nodesToMainNodeOfOtherMainNodeSide[0].IsJointT() || (!withoutCross && nodesToMainNodeOfOtherMainNodeSide[0].IsJointX()))
                                {
                                    list.AddRange(nodesToMainNodeOfOtherMainNodeSide);
                                    // After reversing, index 0 is the route node the main-node
                                    // walk started from, and it is removed before the route nodes
                                    // are appended.
                                    nodesToRouteNodeOfOtherRouteNodeSide.Reverse();
                                    nodesToRouteNodeOfOtherRouteNodeSide.RemoveAt(0);
                                    list.AddRange(nodesToRouteNodeOfOtherRouteNodeSide);
                                    list.Add(nodeOfZeroLength[nodeOfZeroLength.Count - 1]);
                                    list.Add(targetNode);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A T found directly gives the shortest chain: the T, the last entry and the C
                    // joint itself.
                    list.Add(nodeOfZeroLength[0]);
                    list.Add(nodeOfZeroLength[nodeOfZeroLength.Count - 1]);
                    list.Add(targetNode);
                }
                return list;
            }
            return list;
        }

        /// <summary>
        /// Tries each parent and branch connection of targetNode and returns the first walk that
        /// passes a route node to the main node on the other side. The route node's entity must be
        /// missing or not a display primitive. targetNode or the walk's final node must be a C
        /// joint. The walk is reversed so that final node comes first, and it must have a non-zero
        /// ID; otherwise null.
        /// </summary>
        public static List<ContainerNode> GetNodeOfZeroLength(ContainerNode targetNode, ValleLia.Databases.Database database)
        {
            if (targetNode != null && database != null)
            {
                for (int connectionIndex = 0; connectionIndex < targetNode.ParentNodeCount + targetNode.BranchNodeCount; connectionIndex++)
                {
                    List<ContainerNode> nodesToRouteNode = targetNode.GetNodesToRouteNode(connectionIndex);
                    if (nodesToRouteNode != null && nodesToRouteNode.Count > 1)
                    {
                        int index = nodesToRouteNode.Count - 1;
                        // The entity is looked up by the last route node's ID; a missing entity
                        // still lets the walk proceed.
                        FacilityEntity facilityEntity = database.FindEntity(nodesToRouteNode[index].ID) as FacilityEntity;
                        if (facilityEntity == null || !facilityEntity.IsDisplayPrimitive())
                        {
                            List<ContainerNode> nodesToMainNodeOfOtherMainNodeSide = nodesToRouteNode[nodesToRouteNode.Count - 1].GetNodesToMainNodeOfOtherMainNodeSide(targetNode);
                            if (nodesToMainNodeOfOtherMainNodeSide != null && nodesToMainNodeOfOtherMainNodeSide.Count > 1 && (targetNode.IsJointC() || nodesToMainNodeOfOtherMainNodeSide[nodesToMainNodeOfOtherMainNodeSide.Count - 1].IsJointC()))
                            {
                                nodesToMainNodeOfOtherMainNodeSide.Reverse();
                                if (nodesToMainNodeOfOtherMainNodeSide[0].ID != 0u)
                                {
                                    return nodesToMainNodeOfOtherMainNodeSide;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
