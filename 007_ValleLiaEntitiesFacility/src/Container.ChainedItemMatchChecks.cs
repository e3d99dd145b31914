/*
 * Boolean geometry and part checks that the container runs on its route nodes and the facility
 * entities placed on them. Most checks take a ContainerNode and find its FacilityEntity with
 * FindFacilityEntity when none is passed. They then walk the entity's ChainedItems by port number,
 * map each port to a neighbouring route node, and compare the item's point or direction with that
 * route's lines and vectors. IsMatchChainedItem_Normal hands pipe bends to
 * IsMatchChainedItem_PipeBend. The crossover checks share IsCrossoverRouteNode and
 * GetRouteNodeVector. IsCrossoverNode(node) may call TrimNode, and CellReverseRoute reverses
 * branch routes, so both of these change the model as well as reading it. The GC.KeepAlive(this)
 * calls keep this container reachable up to each return and do not affect any result.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Returns true only for a non-null electric entity whose layer cannot be found, or whose
        /// layer has no parts subset and whose container node does not carry an electric subset of
        /// a different size category. It returns false for a null or non-electric entity, for a
        /// layer that has a parts subset, and for an electric node subset whose category differs
        /// from sizeCategory.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsChangeElectricLayer(FacilityEntity facilityEntity, string sizeCategory)
        {
            bool result;
            if ((facilityEntity != null) && facilityEntity.IsElectric())
            {
                ValleLia.Drawing.Layer layer = FindLayer(facilityEntity.LayerID);
                if (layer == null)
                {
                    GC.KeepAlive(this);
                    result = true;
                }
                else
                {
                    // The cast uses "as", so an entity that exists but is not a PartsSubSet counts
                    // as missing and takes the container-node path below.
                    PartsSubSet layerPartsSubSet = FindEntity(layer.PartsSubSetID) as PartsSubSet;
                    if (layerPartsSubSet == null)
                    {
                        ContainerNode containerNode = facilityEntity.GetContainerNode();
                        if (containerNode != null)
                        {
                            ValleLia.Entities.Facility.PartsSubSet partsSubSet = FindEntity(containerNode.PartsSubSetID) as PartsSubSet;
                            if ((partsSubSet != null) && partsSubSet.IsElectric())
                            {
                                // String inequality compares values, so a null sizeCategory
                                // differs from any non-null category and yields false here.
                                if (sizeCategory != partsSubSet.GetSizeCategory())
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                        // Also reached when the entity has no container node, or when that node's
                        // subset is missing or not electric, so those cases count as a layer
                        // change.
                        return true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            else
            {
                GC.KeepAlive(this);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Resolves the subset by ID and reads its size category. It returns false when the subset
        /// is missing, is not electric, or GetSizeCategory reports failure. Otherwise it defers to
        /// the string overload with the category text.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsChangeElectricLayer(FacilityEntity facilityEntity, uint partsSubSetID)
        {
            string text = null;
            PartsSubSet partsSubSet = FindEntity(partsSubSetID) as PartsSubSet;
            if (partsSubSet == null)
            {
                return false;
            }
            if (!partsSubSet.IsElectric())
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!partsSubSet.GetSizeCategory(ref text))
            {
                GC.KeepAlive(this);
                return false;
            }
            return this.IsChangeElectricLayer(facilityEntity, text);
        }
        /// <summary>
        /// Reports whether node bends sharply against routenode. It first picks the sense of
        /// routenode's vector relative to where node sits. Then it checks every parent and branch
        /// neighbour of node: a neighbour whose route crosses routenode counts, and so does one
        /// whose direction from node makes a small but non-zero angle with that vector. A null node
        /// gives false. routenode is used without a null check, so callers must pass one.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCrossoverNode(ContainerNode node, ContainerNode routenode)
        {
            if (node == null)
            {
                return false;
            }
            Point vector = routenode.Movement.Vector;
            Line line = routenode.Movement.GetUpperVectorLine();
            Point orignPoint = node.Movement.OrignPoint;
            // The vector is flipped when node's origin lies at the end E of the upper vector line,
            // or when routenode has no first branch.
            if (orignPoint.IsNear(line.E))
            {
                vector = -vector;
            }
            else if (routenode.get_Branch(0) == null)
            {
                vector = -vector;
            }
            else
            {
                Line line2 = routenode.Movement.GetLine();
                Point orignPoint2 = node.Movement.OrignPoint;
                Line line3 = routenode.Movement.GetLine();
                Point orignPoint3 = node.Movement.OrignPoint;
                // Otherwise the flip depends on which end of GetLine() is closer. For example, an
                // origin 1 away from E and 9 away from S flips the vector.
                if (orignPoint2.Distance(line2.E) < orignPoint3.Distance(line3.S))
                {
                    vector = -vector;
                }
            }
            int routeIndex = 0;
            // The index runs over parents and branches together, from 0 up to ParentNodeCount +
            // BranchNodeCount - 1.
            while (routeIndex < node.ParentNodeCount + node.BranchNodeCount)
            {
                if (this.IsCrossoverRouteNode(node.get_Node(routeIndex), routenode))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                Point routeNodeVector = this.GetRouteNodeVector(node, node.get_Node(routeIndex));
                double angle = vector.Angle(routeNodeVector);
                // The open bounds leave out near-parallel directions (angle about 0) and any angle
                // of 29.999 or more. For example, 15 returns true, while 0 and 45 both let the
                // loop continue.
                if (angle > 0.001 && angle < 29.999)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                routeIndex++;
            }
            return false;
        }
        /// <summary>
        /// Wedge nodes count as crossovers when their parent and branch route vectors are parallel
        /// but the branch line's start, projected onto the parent line, does not meet that start in
        /// XY, meaning the two routes are parallel but offset. For other nodes, only main nodes are
        /// checked. Every pair of their routes that leave in the same direction counts if the two
        /// routes cross, or if one of them has zero length and starts at an endpoint of the other.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCrossoverNode(ContainerNode node)
        {
            if (node == null)
            {
                return false;
            }
            if (node.IsWedgeNode())
            {
                ContainerNode wedgeParentRouteNode = node.GetWedgeParentRouteNode();
                ContainerNode wedgeBranchRouteNode = node.GetWedgeBranchRouteNode();
                if (wedgeParentRouteNode != null && wedgeBranchRouteNode != null)
                {
                    Point vector = wedgeBranchRouteNode.Movement.Vector;
                    Point vector2 = wedgeParentRouteNode.Movement.Vector;
                    if (vector2.IsParallel(vector))
                    {
                        Line line = wedgeBranchRouteNode.Movement.GetLine();
                        Line line2 = wedgeParentRouteNode.Movement.GetLine();
                        Point point = line2.Project(line.S);
                        Line line3 = wedgeBranchRouteNode.Movement.GetLine();
                        if (!point.IsNearXY(line3.S))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }
            else
            {
                // TrimNode runs before the pair checks, so the geometry it leaves is what gets
                // compared, and this check can change the node.
                if (node.Movement.CanChangeParts())
                {
                    this.TrimNode(node);
                }
                if (node.IsMainNode())
                {
                    int firstIndex = 0;
                    // The outer index stops one short and the inner index starts at firstIndex +
                    // 1, so each unordered pair is visited once. With three routes the pairs are
                    // (0,1), (0,2) and (1,2).
                    while (firstIndex < node.BranchNodeCount + node.ParentNodeCount - 1)
                    {
                        ContainerNode routeNode = node.GetRouteNode(firstIndex);
                        if (routeNode != null)
                        {
                            Point routeNodeVector = this.GetRouteNodeVector(node, routeNode);
                            int secondIndex = firstIndex + 1;
                            while (secondIndex < node.ParentNodeCount + node.BranchNodeCount)
                            {
                                ContainerNode routeNode2 = node.GetRouteNode(secondIndex);
                                if (routeNode2 != null)
                                {
                                    Point routeNodeVector2 = this.GetRouteNodeVector(node, routeNode2);
                                    // Only pairs whose vectors from node point the same way are
                                    // tested. Routes that leave in different directions never
                                    // count as a crossover here.
                                    if (routeNodeVector.IsSameDirection(routeNodeVector2))
                                    {
                                        if (this.IsCrossoverRouteNode(routeNode, routeNode2))
                                        {
                                            GC.KeepAlive(this);
                                            return true;
                                        }
                                        Line line4 = routeNode.Movement.GetLine();
                                        Line line5 = routeNode2.Movement.GetLine();
                                        // A route whose start is near its own end is treated as a
                                        // point. It counts as a crossover when it touches either
                                        // end of the other route's line.
                                        if (line4.S.IsNear(line4.E))
                                        {
                                            if (line5.S.IsNear(line4.S))
                                            {
                                                GC.KeepAlive(this);
                                                return true;
                                            }
                                            if (line5.E.IsNear(line4.S))
                                            {
                                                GC.KeepAlive(this);
                                                return true;
                                            }
                                        }
                                        if (line5.S.IsNear(line5.E))
                                        {
                                            if (line4.S.IsNear(line5.S))
                                            {
                                                GC.KeepAlive(this);
                                                return true;
                                            }
                                            if (line4.E.IsNear(line5.S))
                                            {
                                                GC.KeepAlive(this);
                                                return true;
                                            }
                                        }
                                    }
                                }
                                secondIndex++;
                            }
                        }
                        firstIndex++;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true when the two routes' upper lines cross, when their lower lines cross, or
        /// when routenode0's upper line crosses routenode1's lower line. The mixed test only pairs
        /// the lines that way round, so argument order can change the result. A null argument gives
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCrossoverRouteNode(ContainerNode routenode0, ContainerNode routenode1)
        {
            if (routenode0 != null && routenode1 != null)
            {
                Line upperLine = routenode1.Movement.GetUpperLine();
                Line upperLine2 = routenode0.Movement.GetUpperLine();
                if (upperLine2.IsCrossOverLine(upperLine))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                Line lowerLine = routenode1.Movement.GetLowerLine();
                Line lowerLine2 = routenode0.Movement.GetLowerLine();
                if (lowerLine2.IsCrossOverLine(lowerLine))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                Line lowerLine3 = routenode1.Movement.GetLowerLine();
                Line upperLine3 = routenode0.Movement.GetUpperLine();
                if (upperLine3.IsCrossOverLine(lowerLine3))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Checks that every port's connection point fits its route, using GetBetweenMoveVector.
        /// The result is false when the node is null, when no entity can be resolved, when the
        /// entity has no chained items, or when any port's between-move vector is not near zero.
        /// Ports with no route node, with a non-route node, or with no item are skipped.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMatchChainedItem(ContainerNode node, FacilityEntity facilityEntity)
        {
            if (node == null)
            {
                return false;
            }
            bool isMainNode = false;
            // Main nodes map a port to a node with GetRouteNodeOfPortNoSide, and other nodes use
            // GetNodeOfPortNoSide. The three port-matching checks below make the same choice.
            if (node.IsMainNode())
            {
                isMainNode = true;
            }
            FacilityEntity facilityEntity2 = facilityEntity;
            // An entity passed in by the caller is used as given. Only a null one triggers a
            // lookup from the node.
            if (facilityEntity == null)
            {
                facilityEntity2 = this.FindFacilityEntity(node);
                if (facilityEntity2 == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            if (facilityEntity2.ChainedItems.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Keys are the short port numbers. The same number is used to fetch the item and to
            // find the route node on that port's side.
            foreach (short current in facilityEntity2.ChainedItems.Dictionary.Keys)
            {
                ChainedItem item = facilityEntity2.get_ChainedItem(current);
                ContainerNode containerNode;
                if (isMainNode)
                {
                    containerNode = node.GetRouteNodeOfPortNoSide(current);
                }
                else
                {
                    containerNode = node.GetNodeOfPortNoSide(current);
                }
                if (containerNode != null && containerNode.Movement.IsRoute() && item != null)
                {
                    Point betweenMoveVector = this.GetBetweenMoveVector(item, containerNode);
                    // 0.02 is the nearness tolerance on the vector. Any larger offset on a single
                    // port fails the whole entity.
                    if (!betweenMoveVector.IsNear(0.02))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Same port walk as IsMatchChainedItem, but each port is judged by direction rather than
        /// offset. The line from the route's point on node's side to the item's point must run
        /// along the route vector within an angular tolerance. No entity, no items, or any port
        /// outside tolerance gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMatchChainedItem_Angle(ContainerNode node, FacilityEntity facilityEntity)
        {
            if (node == null)
            {
                return false;
            }
            bool isMainNode = false;
            if (node.IsMainNode())
            {
                isMainNode = true;
            }
            FacilityEntity facilityEntity2 = facilityEntity;
            if (facilityEntity == null)
            {
                facilityEntity2 = this.FindFacilityEntity(node);
                if (facilityEntity2 == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            if (facilityEntity2.ChainedItems.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            string name = "StaticSettings.Facility.MarginOfError";
            // The tolerance is read from settings, with 2.0 passed as the fallback value. It is
            // read once, before the loop, and applies to every port.
            double @double = Settings.GetDouble(name, 2.0);
            foreach (short current in facilityEntity2.ChainedItems.Dictionary.Keys)
            {
                ChainedItem item = facilityEntity2.get_ChainedItem(current);
                ContainerNode containerNode;
                if (isMainNode)
                {
                    containerNode = node.GetRouteNodeOfPortNoSide(current);
                }
                else
                {
                    containerNode = node.GetNodeOfPortNoSide(current);
                }
                if (containerNode != null && containerNode.Movement.IsRoute() && item != null)
                {
                    Point routePointOfNodeSide = containerNode.GetRoutePointOfNodeSide(node);
                    Point point = item.Point - routePointOfNodeSide;
                    Point point2 = point.UnitVector();
                    Point vector = containerNode.Movement.Vector;
                    // The unit offset is turned to face the route vector's sense, so an item on
                    // either side of the route point is judged only by its deviation. For example,
                    // with vector (1,0,0) and offset (-3,0.1,0), the negative component flips the
                    // unit offset to roughly (0.9994,-0.033,0).
                    if (point2.ComponentsOfVector(vector) < 0.0)
                    {
                        point2 = -point2;
                    }
                    double angle = Point.Angle(containerNode.Movement.Vector, point2);
                    if (!Angle.IsNear(angle, 0.0, @double))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Checks whether each port's item lies on its route's vector line. An item off the line is
        /// allowed only by rules that depend on the item count (2, 3 or 4) and the node's shape.
        /// otherBendNode is cleared first and is only set by the pipe-bend path. Fewer than two
        /// items, or any item with a rectangular-duct size, gives true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMatchChainedItem_Normal(ContainerNode node, FacilityEntity facilityEntity, ref ContainerNode otherBendNode)
        {
            otherBendNode = null;
            if (node == null)
            {
                return false;
            }
            bool isMainNode = false;
            if (node.IsMainNode())
            {
                isMainNode = true;
            }
            FacilityEntity facilityEntity2 = facilityEntity;
            if (facilityEntity == null)
            {
                facilityEntity2 = this.FindFacilityEntity(node);
                if (facilityEntity2 == null)
                {
                    return false;
                }
            }
            // With zero or one item there is nothing to align, so the check passes.
            // IsMatchChainedItem returns false for zero items.
            if (facilityEntity2.ChainedItems.Count < 2L)
            {
                GC.KeepAlive(this);
                return true;
            }
            // Pipe bends are judged only by IsMatchChainedItem_PipeBend, which also fills
            // otherBendNode for the caller.
            if (facilityEntity2.IsPipeBend())
            {
                GC.KeepAlive(this);
                return this.IsMatchChainedItem_PipeBend(node, facilityEntity2, ref otherBendNode);
            }
            // The property test and the item count are read once, before the loop, and apply to
            // every port.
            bool allowsSocketAngle = facilityEntity2.ContainsProperty("ソケットの許容角度");
            long itemCount = facilityEntity2.ChainedItems.Count;
            foreach (short current in facilityEntity2.ChainedItems.Dictionary.Keys)
            {
                ChainedItem item = facilityEntity2.get_ChainedItem(current);
                if (item != null)
                {
                    // Returning true here ends the check for the whole entity. Ports after this
                    // item are not examined.
                    if (item.Size != null && item.Size.IsRectDuctCategory())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                    ContainerNode containerNode;
                    if (isMainNode)
                    {
                        containerNode = node.GetRouteNodeOfPortNoSide(current);
                    }
                    else
                    {
                        containerNode = node.GetNodeOfPortNoSide(current);
                    }
                    if (containerNode != null && containerNode.Movement.IsRoute())
                    {
                        Line vectorLine = containerNode.Movement.GetLowerVectorLine();
                        // The upper vector line is used when node is on the route's branch side,
                        // and the lower one otherwise. The item point is projected onto that line.
                        if (containerNode.IsBranchSide(node))
                        {
                            vectorLine = containerNode.Movement.GetUpperVectorLine();
                        }
                        Point point = vectorLine.Project(item.Point);
                        Point point2 = point - item.Point;
                        // Items within 0.02 of their projection pass. Everything below decides
                        // whether an off-line item is still acceptable.
                        if (!point2.IsNear(0.02))
                        {
                            // Two items: S shapes fail unless the entity has the named property. B
                            // shapes accept an off-line item on the wedge parent route or on a
                            // skipped duct route, and otherwise need the offset parallel to
                            // item.Vector. Other shapes fail when the offset is parallel to the
                            // node's normal.
                            if (itemCount == 2L)
                            {
                                if (node.IsShapeS() && !allowsSocketAngle)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                                if (node.IsShapeB())
                                {
                                    if (!object.ReferenceEquals(node.GetWedgeParentRouteNode(), containerNode))
                                    {
                                        bool isSkipped = false;
                                        // The parallel test is skipped only for duct entities
                                        // whose route has no entity (ID 0) and a missing or
                                        // rectangular-duct subset, or whose route entity is a
                                        // Duct.
                                        if (facilityEntity2.IsDuct())
                                        {
                                            if (containerNode.ID == 0U)
                                            {
                                                PartsSubSet partsSubSet = this.FindPartsSubSet(containerNode.PartsSubSetID);
                                                isSkipped = partsSubSet == null || partsSubSet.IsRectDuct();
                                            }
                                            else
                                            {
                                                isSkipped = this.FindEntity(containerNode.ID) is Duct;
                                            }
                                        }
                                        if (!isSkipped)
                                        {
                                            Point point3 = point - item.Point;
                                            Point point4 = point3.UnitVector();
                                            if (!item.Vector.IsParallel(point4))
                                            {
                                                GC.KeepAlive(this);
                                                return false;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    Point point5 = item.Point - point;
                                    Point point6 = point5.UnitVector();
                                    if (node.Movement.Normal.IsParallel(point6))
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                            }
                            else if (itemCount == 3L)
                            {
                                // Three items on a T shape: ports 2 and 3 go straight to the
                                // normal test. Any other port needs exactly two routes on the
                                // node, with route 0 or route 1 vertical. Y shapes accept only
                                // port 2 off the line, and only when its offset is not parallel to
                                // the normal. Any other shape fails.
                                if (node.IsShapeT())
                                {
                                    bool flag3 = current == 2 || current == 3;
                                    if (!flag3)
                                    {
                                        if (node.ParentNodeCount + node.BranchNodeCount != 2)
                                        {
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                        // flag3 is reused to hold whether route 0 is vertical.
                                        // Routes 0 and 1 are used without null checks, relying on
                                        // the count of two just checked.
                                        flag3 = node.GetRouteNode(0).Movement.IsVertical();
                                        if (!node.GetRouteNode(1).Movement.IsVertical() && !flag3)
                                        {
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                    }
                                    Point point7 = item.Point - point;
                                    Point point8 = point7.UnitVector();
                                    if (node.Movement.Normal.IsParallel(point8))
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (!node.IsShapeY())
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                    if (current != 2)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                    Point point9 = item.Point - point;
                                    Point point10 = point9.UnitVector();
                                    if (node.Movement.Normal.IsParallel(point10))
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                // Any count above four fails as soon as one item is off its line.
                                // Entities whose items all sit on their lines still pass.
                                if (itemCount != 4L)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                                // Four items on an X shape follow the T rules, with ports 3 and 4
                                // in place of 2 and 3.
                                if (node.IsShapeX())
                                {
                                    bool flag4 = current == 3 || current == 4;
                                    if (!flag4)
                                    {
                                        if (node.ParentNodeCount + node.BranchNodeCount != 2)
                                        {
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                        flag4 = node.GetRouteNode(0).Movement.IsVertical();
                                        if (!node.GetRouteNode(1).Movement.IsVertical() && !flag4)
                                        {
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                    }
                                    Point point11 = item.Point - point;
                                    Point point12 = point11.UnitVector();
                                    if (node.Movement.Normal.IsParallel(point12))
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                                else
                                {
                                    // Z shapes accept an off-line port 3 when its offset is not
                                    // parallel to the node's normal, and an off-line port 4 when
                                    // its offset is not parallel to the node's YVector. Any other
                                    // off-line port fails.
                                    if (!node.IsShapeZ())
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                    if (current == 3)
                                    {
                                        Point point13 = item.Point - point;
                                        Point point14 = point13.UnitVector();
                                        if (node.Movement.Normal.IsParallel(point14))
                                        {
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        if (current != 4)
                                        {
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                        Point point15 = item.Point - point;
                                        Point point16 = point15.UnitVector();
                                        if (node.Movement.YVector.IsParallel(point16))
                                        {
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Checks whether each port of a pipe bend, after its projected point is shifted along
        /// item.Vector by the bend lengths, still lies on its route's line or at one of its ends.
        /// The entity is looked up again when the one passed in is null or has a different ID from
        /// node. Non-bends and entities with fewer than two items return true. This path always
        /// uses GetRouteNodeOfPortNoSide, whether or not node is a main node.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMatchChainedItem_PipeBend(ContainerNode node, FacilityEntity facilityEntity, ref ContainerNode otherBendNode)
        {
            otherBendNode = null;
            if (node == null)
            {
                return false;
            }
            FacilityEntity facilityEntity2 = facilityEntity;
            if (facilityEntity == null || facilityEntity.ID != node.ID)
            {
                facilityEntity2 = this.FindFacilityEntity(node);
                if (facilityEntity2 == null)
                {
                    return false;
                }
            }
            if (facilityEntity2.ChainedItems.Count >= 2L && facilityEntity2.IsPipeBend())
            {
                foreach (short current in facilityEntity2.ChainedItems.Dictionary.Keys)
                {
                    ChainedItem item = facilityEntity2.get_ChainedItem(current);
                    ContainerNode containerNode = node.GetRouteNodeOfPortNoSide(current);
                    if (containerNode != null && containerNode.Movement.IsRoute() && item != null)
                    {
                        Line vectorLine = containerNode.Movement.GetLowerVectorLine();
                        if (containerNode.IsBranchSide(node))
                        {
                            vectorLine = containerNode.Movement.GetUpperVectorLine();
                        }
                        // The projection uses the same upper-or-lower line rule as
                        // IsMatchChainedItem_Normal.
                        Point point = vectorLine.Project(item.Point);
                        ContainerNode nodeToBranchingNodeOfOtherNodeSide = containerNode.GetNodeToBranchingNodeOfOtherNodeSide(node);
                        // GetNodeToBranchingNodeOfOtherNodeSide may return null, which both this
                        // test and the later test allow.
                        if (nodeToBranchingNodeOfOtherNodeSide != null && nodeToBranchingNodeOfOtherNodeSide.IsBendNode())
                        {
                            // When several ports lead to bend nodes, the last one visited is the
                            // one left in otherBendNode.
                            otherBendNode = nodeToBranchingNodeOfOtherNodeSide;
                        }
                        // item.Size is used without a null check, so each pipe-bend item must
                        // carry a size.
                        if (item.Size.IsBendMinRadiusPipeCategory())
                        {
                            // Min-radius pipes shift only when the item has zero length and the
                            // entity provides a MaxBendLength parameter. The point then moves
                            // forward along item.Vector by that value.
                            if (ValleLia.Math.Calc.IsNearZero(item.Length))
                            {
                                string text = null;
                                if (facilityEntity2.GetParameter("MaxBendLength", ref text))
                                {
                                    double maxBendLength = StringConvert.ToDouble(text);
                                    Point vector = item.Vector * maxBendLength;
                                    point.op_AdditionAssignment(vector);
                                }
                            }
                        }
                        else
                        {
                            if (!containerNode.Movement.IsShapeFlexible())
                            {
                                // A port on a route that is not shape-flexible skips the on-line
                                // test below entirely and cannot fail the check.
                                continue;
                            }
                            PipeBend pipeBend = facilityEntity2 as PipeBend;
                            if (pipeBend == null)
                            {
                                continue;
                            }
                            // The bend length is capped at MaxBendLength. When no bend node lies
                            // across the route, the minimum collar length is added. For example, a
                            // minimum bend of 120 with a maximum of 100 gives 100. Adding a collar
                            // of 30 gives 130, and an item length of 200 then pulls the point back
                            // by 70 along item.Vector.
                            double bendLength = pipeBend.GetMinBendLength();
                            if (bendLength > pipeBend.MaxBendLength)
                            {
                                bendLength = pipeBend.MaxBendLength;
                            }
                            if (nodeToBranchingNodeOfOtherNodeSide == null || !nodeToBranchingNodeOfOtherNodeSide.IsBendNode())
                            {
                                bendLength = pipeBend.GetMinNewHopeCollarLength() + bendLength;
                            }
                            Point vector2 = item.Vector * (item.Length - bendLength);
                            point.op_SubtractionAssignment(vector2);
                        }
                        Line line = containerNode.Movement.GetLine();
                        // A point near either end of the line counts as on it, even when IsOnLine
                        // reports false.
                        if (!line.IsOnLine(point))
                        {
                            Line line2 = containerNode.Movement.GetLine();
                            if (!line2.S.IsNear(point))
                            {
                                Line line3 = containerNode.Movement.GetLine();
                                if (!line3.E.IsNear(point))
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Only forwards topNode.IsStandAlone(). The ref parameter is never reassigned, and topNode
        /// must be non-null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsStandAlone(ref ContainerNode topNode)
        {
            if (topNode.IsStandAlone())
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets the type name from the node's entity, or, when there is none, from the top of the
        /// node's WorkPath through the parts cache. The name is then passed to the static
        /// FacilityEntity.IsBumpHopper classifier. With no entity and an empty or null WorkPath,
        /// the classifier receives an empty string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsBumpHopperNode(ContainerNode node)
        {
            string name = "";
            FacilityEntity facilityEntity = this.FindFacilityEntity(node);
            bool result;
            if (facilityEntity != null)
            {
                name = facilityEntity.EntityTypeName;
            }
            else if (node.WorkPath != null && node.WorkPath.Count > 0)
            {
                string text = node.WorkPath.Peek();
                name = this.GetEntityTypeNameToCacheParts(text);
            }
            result = FacilityEntity.IsBumpHopper(name);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Same name lookup as IsBumpHopperNode, with the classification done by
        /// FacilityEntity.IsCardboardRectElbow.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCardboardRectElbowNode(ContainerNode node)
        {
            string name = "";
            FacilityEntity facilityEntity = this.FindFacilityEntity(node);
            bool result;
            if (facilityEntity != null)
            {
                name = facilityEntity.EntityTypeName;
            }
            else if (node.WorkPath != null && node.WorkPath.Count > 0)
            {
                string text = node.WorkPath.Peek();
                name = this.GetEntityTypeNameToCacheParts(text);
            }
            result = FacilityEntity.IsCardboardRectElbow(name);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Same name lookup as IsBumpHopperNode, with the classification done by
        /// FacilityEntity.IsCardboardRectPolygonHopper.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCardboardRectPolygonHopper(ContainerNode node)
        {
            string name = "";
            FacilityEntity facilityEntity = this.FindFacilityEntity(node);
            bool result;
            if (facilityEntity != null)
            {
                name = facilityEntity.EntityTypeName;
            }
            else if (node.WorkPath != null && node.WorkPath.Count > 0)
            {
                string text = node.WorkPath.Peek();
                name = this.GetEntityTypeNameToCacheParts(text);
            }
            result = FacilityEntity.IsCardboardRectPolygonHopper(name);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Classifies by the node's parts subset rather than its entity. A missing subset, or an
        /// entity that is not a PartsSubSet, gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsBusductSubset(ContainerNode node)
        {
            PartsSubSet partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            if (partsSubSet != null)
            {
                bool result = partsSubSet.IsElBusduct();
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Decides whether the joint cut length can move at wnode. A main node fails when
        /// CheckFindSubsetJoint fails. A main S-shaped node that has an entity with ports 1 and 2
        /// fails when those two sizes differ by the document's size table. Every node, main or not,
        /// needs exactly two neighbours. CheckFindSubsetJoint is called for every node and may set
        /// isDeleteEnt even when the result is true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMoveJointCutLength(ContainerNode wnode, PartsID panelPartsID, [MarshalAs(UnmanagedType.U1)] bool both, ref bool isDeleteEnt)
        {
            // Non-main nodes pass this first step even when CheckFindSubsetJoint returns false.
            if (!this.CheckFindSubsetJoint(wnode, panelPartsID, both, ref isDeleteEnt) && object.ReferenceEquals(wnode.GetMainNode(), wnode))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (object.ReferenceEquals(wnode.GetMainNode(), wnode))
            {
                string text = "S";
                if (wnode.ShapeType == text)
                {
                    if (wnode.ID != 0U)
                    {
                        ValleLia.Entities.Facility.FacilityEntity facilityEntity = this.FindFacilityEntity(wnode);
                        if (facilityEntity != null)
                        {
                            if ((facilityEntity.get_ChainedItem(1) != null) && (facilityEntity.get_ChainedItem(2) != null))
                            {
                                Size size = facilityEntity.get_ChainedItem(2).Size;
                                Size size2 = facilityEntity.get_ChainedItem(1).Size;
                                // Sizes are compared through the size table from the document
                                // settings, not by direct equality.
                                var sizeTable = Size.GetSizeTable(base.DocumentSettings);
                                if (!size2.IsEquals(size, sizeTable))
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            if (wnode.ParentNodeCount + wnode.BranchNodeCount != 2)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Convenience overload that discards the isDeleteEnt flag.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMoveJointCutLength(ContainerNode wnode, PartsID panelPartsID, [MarshalAs(UnmanagedType.U1)] bool both)
        {
            bool isDeleteEnt = false;
            return this.IsMoveJointCutLength(wnode, panelPartsID, both, ref isDeleteEnt);
        }
        /// <summary>
        /// Judges a route from its last node's vector. It returns false when
        /// Point.ZVector.IsVertical accepts that vector. Otherwise the vector is flipped when the
        /// node's purpose has reversed flow, and the result is true when the final Z is positive.
        /// For example, (0,0.5,-1) on a reversed-flow purpose becomes (0,-0.5,1) and returns true.
        /// The list must be non-empty.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCellReverseRoute(List<ContainerNode> nodelist)
        {
            Point vector = nodelist[nodelist.Count - 1].Movement.Vector;
            Point zVector = Point.ZVector;
            if (zVector.IsVertical(vector))
            {
                GC.KeepAlive(this);
                return false;
            }
            Purpose purpose = this.FindPurpose(nodelist[nodelist.Count - 1].PurposeID);
            if (purpose != null)
            {
                bool isFlowReverse = purpose.IsFlowReverse();
                if (isFlowReverse)
                {
                    vector = -vector;
                }
            }
            if (vector.Z > 0.0)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reverses the route below targetNode. If its first branch is also its parent, that
        /// branch's route is reversed and it is placed first in the list. SetBranchNodes then
        /// collects the branch nodes, and part directions are reset on the list only when that
        /// collection succeeds. The first branch is used without a null check.
        /// </summary>
        private void CellReverseRoute(ContainerNode targetNode)
        {
            List<ContainerNode> nodeList = new List<ContainerNode>();
            ContainerNode branch = targetNode.get_Branch(0);
            if (branch.IsParent(targetNode))
            {
                nodeList.Add(branch);
                branch.ReverseRouteOfBranch(null);
            }
            if (this.SetBranchNodes(targetNode, branch, nodeList, false, true))
            {
                this.SetPartsDirection(false, false, nodeList);
            }
        }
        /// <summary>
        /// Only the boolean from GetShapeFlexibleBendNode is returned. The lists it fills are
        /// discarded.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsShapeFlexibleBendNode(ContainerNode node)
        {
            List<ContainerNode> list = null;
            List<ContainerNode> bendNodes = null;
            list = new List<ContainerNode>();
            bendNodes = new List<ContainerNode>();
            return this.GetShapeFlexibleBendNode(node, ref list, ref bendNodes);
        }
    }
}
