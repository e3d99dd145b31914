/*
 * Works out where a branch route meets a main route at a wedge node, and shifts route heights
 * after a route is tilted. The short IsOnRouteWedge overload finds the wedge parent and branch
 * route nodes of a target node, turns some cases away with 1, and otherwise passes them to the
 * long overload. The long overload fills the wedge point, trim point and direction vector through
 * its ref parameters, and returns -1, 0 or 1 from the checks it runs. ConnectedNodeRevice collects
 * the node lists returned by ReplaceOrignPoint_List for a joint, or for its parent and first
 * branch. The three HeightAdjust overloads each turn a gap, a grade or a route's slope into a
 * height change, then hand it to the tilt helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;


namespace ValleLia.Entities.Facility
{
    ///<summary>設備品</summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Returns 1 when a route node is null, when the wedge and trim points coincide, or when a
        /// lap-over check finds overlap on the duct paths that return 1. Returns -1 from the
        /// rectangular-duct category side, top and NgOverLap checks, and 0 in all other cases.
        /// routenode0 supplies the main route item and routenode1 the branch; the ref outputs keep
        /// whatever the caller passed until the step that assigns them.
        /// </summary>
        private int IsOnRouteWedge(ContainerNode targetNode, ContainerNode routenode0, ContainerNode routenode1, bool addRoute, ref Point wedgePoint, ref Point trimPoint, ref Point vector, ref ContainerNode routeNode, ref ChainedItem mainRouteItem)
        {
            // Cleared first, so any return before a connecting node is found leaves routeNode
            // null.
            routeNode = null;

            // Null route nodes return 1 before mainRouteItem, wedgePoint or any other output is
            // touched.
            if (routenode0 == null || routenode1 == null)
            {
                return 1;
            }

            // mainRouteItem is assigned before its null check, so a 0 return from the next test
            // still hands the caller a null main item.
            mainRouteItem = GetChainedItem(routenode0);
            ChainedItem routeItem = GetChainedItem(routenode1);
            ChainedItem routeItem0 = mainRouteItem;
            if (routeItem0 == null)
            {
                return 0;
            }

            ContainerNode connectNode = null;
            // Searches parent and branch slots together, indices 0 to
            // ParentNodeCount+BranchNodeCount-1. It stops at the first node whose main node is
            // targetNode by reference; the reference check resets non-matches to null so the loop
            // keeps going.
            for (int nodeIdx = 0; connectNode == null && nodeIdx < routenode1.ParentNodeCount + routenode1.BranchNodeCount; nodeIdx++)
            {
                connectNode = routenode1.get_Node(nodeIdx);
                if (!object.ReferenceEquals(connectNode.GetMainNode(), targetNode))
                {
                    connectNode = null;
                }
            }

            // No node of routenode1 leads back to targetNode, so 0 is returned and routeNode stays
            // null.
            if (connectNode == null)
            {
                return 0;
            }

            // routeNode is set only after the connection is confirmed; the later geometry always
            // uses routenode1 as the branch.
            routeNode = routenode1;

            Line vectorLine;
            Point hashBaseNormal;
            // The side that touches targetNode decides the geometry. A parent-side connection
            // takes the lower vector line and its start S. Otherwise the upper vector line and its
            // end E are used. The vector and base normal come from the same side.
            if (routenode1.IsParent(connectNode))
            {
                vectorLine = routenode1.Movement.GetLowerVectorLine();
                vector = routenode1.Movement.LowerVector;
                hashBaseNormal = routenode1.Movement.LowerNormal;
                wedgePoint = vectorLine.S;
            }
            else
            {
                vectorLine = routenode1.Movement.GetUpperVectorLine();
                vector = routenode1.Movement.UpperVector;
                hashBaseNormal = routenode1.Movement.UpperNormal;
                wedgePoint = vectorLine.E;
            }

            // For rectangular-duct mains, the branch direction may be snapped onto the main item's
            // Normal or YVector axis, so that the wedge runs square to one face.
            if (routeItem0.Size.IsRectDuctType())
            {
                bool adjustByComponents = true;
                // For shape-flexible routes, component snapping below is turned off unless the
                // projection case at the end turns it back on.
                if (IsShapeFlexibleRoute(routenode1))
                {
                    adjustByComponents = false;
                    // Both arguments are routeItem0, so these checks classify the main item
                    // itself. They apply only when neither the main vector nor the branch vector
                    // is parallel to Z and the two are not parallel in XY.
                    if ((IsSideRoute(routeItem0, routeItem0) || IsTopRoute(routeItem0, routeItem0))
                        && !routeItem0.Vector.IsParallel(Point.ZVector)
                        && !vector.IsParallel(Point.ZVector)
                        && !routeItem0.Vector.IsParallelXY(vector))
                    {
                        // The axis with the larger Z magnitude becomes hashBaseNormal, and vector
                        // snaps to the other axis, keeping its sign so that the component stays
                        // non-negative. Example: Normal (0,0,1) and YVector (0,1,0) give 1 > 0, so
                        // vector becomes ±YVector.
                        if (System.Math.Abs(routeItem0.Normal.Z) > System.Math.Abs(routeItem0.YVector.Z))
                        {
                            if (routeItem0.YVector.ComponentsOfVector(vector) < 0.0)
                            {
                                vector = -routeItem0.YVector;
                            }
                            else
                            {
                                vector = routeItem0.YVector;
                            }
                            hashBaseNormal = routeItem0.Normal;
                        }
                        else
                        {
                            if (routeItem0.Normal.ComponentsOfVector(vector) < 0.0)
                            {
                                vector = -routeItem0.Normal;
                            }
                            else
                            {
                                vector = routeItem0.Normal;
                            }
                            hashBaseNormal = routeItem0.YVector;
                        }
                    }
                    else if (routeItem0.Normal.IsNear(vector) || routeItem0.Normal.IsNear(-vector))
                    {
                        hashBaseNormal = routeItem0.YVector;
                    }
                    else if (routeItem0.YVector.IsNear(vector) || routeItem0.YVector.IsNear(-vector))
                    {
                        hashBaseNormal = routeItem0.Normal;
                    }
                    else
                    {
                        // Works on a copy moved to the projection of wedgePoint onto the main
                        // item, so routeItem0 is not disturbed. It then projects wedgePoint onto
                        // the copy's Normal and YVector axes through that point. If a projection
                        // lands on a side point, vector snaps to that axis.
                        ChainedItem projItem = new ChainedItem();
                        projItem.Copy(routeItem0);
                        projItem.Point = projItem.Project(wedgePoint);

                        Point normalProj = Line.Project(projItem.Point, projItem.Point + projItem.Normal, wedgePoint);
                        Point yProj = Line.Project(projItem.Point, projItem.Point + projItem.YVector, wedgePoint);

                        bool isParallelRoute = false;
                        if (normalProj.IsNear(projItem.GetSidePoint(projItem.Normal)))
                        {
                            vector = projItem.Normal;
                            hashBaseNormal = projItem.YVector;
                            isParallelRoute = true;
                        }
                        else if (normalProj.IsNear(projItem.GetSidePoint(-projItem.Normal)))
                        {
                            vector = -projItem.Normal;
                            hashBaseNormal = projItem.YVector;
                            isParallelRoute = true;
                        }

                        // When both the Normal and the YVector tests match, the YVector
                        // assignments run last and win.
                        bool isYSide = false;
                        if (yProj.IsNear(projItem.GetSidePoint(projItem.YVector)))
                        {
                            vector = projItem.YVector;
                            hashBaseNormal = projItem.Normal;
                            isYSide = true;
                        }
                        else if (yProj.IsNear(projItem.GetSidePoint(-projItem.YVector)))
                        {
                            vector = -projItem.YVector;
                            hashBaseNormal = projItem.Normal;
                            isYSide = true;
                        }

                        // Snapping by components resumes only when both tests matched or neither
                        // did. When exactly one matched, its snapped direction is kept.
                        adjustByComponents = isParallelRoute == isYSide;
                    }
                }

                // The larger absolute component decides the axis; a tie goes to YVector. Example:
                // vector (0.6,0.8,0) with Normal (1,0,0) and YVector (0,1,0) gives 0.6 < 0.8, so
                // YVector. Only shape-flexible routes are changed here; for others both branches
                // leave vector and hashBaseNormal as they were.
                if (adjustByComponents)
                {
                    double normalVecComp = System.Math.Abs(routeItem0.Normal.ComponentsOfVector(vector));
                    double yVecComp = System.Math.Abs(routeItem0.YVector.ComponentsOfVector(vector));

                    if (normalVecComp > yVecComp)
                    {
                        if (IsShapeFlexibleRoute(routenode1))
                        {
                            if (routeItem0.Normal.ComponentsOfVector(vector) < 0.0)
                            {
                                vector = -routeItem0.Normal;
                            }
                            else
                            {
                                vector = routeItem0.Normal;
                            }
                            hashBaseNormal = routeItem0.YVector;
                        }
                    }
                    else if (IsShapeFlexibleRoute(routenode1))
                    {
                        if (routeItem0.YVector.ComponentsOfVector(vector) < 0.0)
                        {
                            vector = -routeItem0.YVector;
                        }
                        else
                        {
                            vector = routeItem0.YVector;
                        }
                        hashBaseNormal = routeItem0.Normal;
                    }
                }
            }

            // By default the trim point is the main item's own point; only the El rack case below
            // moves it.
            trimPoint = routeItem0.Point;
            // Applies to El rack category mains whose Normal is parallel to the base normal, and
            // only when YVector is not parallel to hashBaseNormal×vector.
            if (routeItem0.Size.IsElRackCategory() && routeItem0.Normal.IsParallel(hashBaseNormal))
            {
                Point crossVec = Point.Cross(hashBaseNormal, vector);
                if (!routeItem0.YVector.IsParallel(crossVec))
                {
                    Point sideVec = -routeItem0.YVector;
                    // Picks the ±YVector side that vector leans toward; equal components fall back
                    // to -YVector.
                    if (vector.ComponentsOfVector(routeItem0.YVector) > vector.ComponentsOfVector(-routeItem0.YVector))
                    {
                        sideVec = routeItem0.YVector;
                    }

                    double girderHeight = 0.0;
                    // In the girder-height case, with a branch item present, routeItem0.Point is
                    // shifted by offsets from both items to chosen side points before the trim
                    // side point is taken.
                    if (IsGirderHeightUpElRackSpBranchNode(targetNode, ref girderHeight) && routeItem != null)
                    {
                        // When the IsVertical test passes, the shift happens only if both Normals
                        // are parallel. It adds each item's offset to side point 1 along
                        // routeItem0.Normal.
                        if (Point.ZVector.IsVertical(routeItem0.Normal))
                        {
                            if (routeItem0.Normal.IsParallel(routeItem.Normal))
                            {
                                Point sidePt = routeItem0.GetSidePoint(1, routeItem0.Normal, 0.0);
                                routeItem0.Point.op_AdditionAssignment(sidePt - routeItem0.Point);

                                sidePt = routeItem.GetSidePoint(1, routeItem0.Normal, 0.0);
                                routeItem0.Point.op_AdditionAssignment(sidePt - routeItem.Point);
                            }
                        }
                        else
                        {
                            // Otherwise each item contributes the offset to whichever of its two
                            // LUVector side points is higher in Z. If the Z values are equal, side
                            // point 0 is used.
                            Point item0SidePt0 = routeItem0.GetSidePoint(1, routeItem0.LUVector, 0.0);
                            Point item0SidePt1 = routeItem0.GetSidePoint(2, routeItem0.LUVector, 0.0);
                            if (item0SidePt0.Z < item0SidePt1.Z)
                            {
                                routeItem0.Point.op_AdditionAssignment(item0SidePt1 - routeItem0.Point);
                            }
                            else
                            {
                                routeItem0.Point.op_AdditionAssignment(item0SidePt0 - routeItem0.Point);
                            }

                            Point item1SidePt0 = routeItem.GetSidePoint(1, routeItem.LUVector, 0.0);
                            Point item1SidePt1 = routeItem.GetSidePoint(2, routeItem.LUVector, 0.0);
                            if (item1SidePt0.Z < item1SidePt1.Z)
                            {
                                routeItem0.Point.op_AdditionAssignment(item1SidePt1 - routeItem.Point);
                            }
                            else
                            {
                                routeItem0.Point.op_AdditionAssignment(item1SidePt0 - routeItem.Point);
                            }
                        }
                    }

                    // Taken after any girder shift, so it reflects the moved main item.
                    trimPoint = routeItem0.GetSidePoint(sideVec);

                    Size routeSize = GetSize(routenode1, null);
                    if (routeSize != null)
                    {
                        // Adds half of Value2 along the chosen side. Example: Value2 = 200 moves
                        // trimPoint a further 100 along sideVec.
                        trimPoint.op_AdditionAssignment(sideVec * (routeSize.Value2 * 0.5));
                    }
                }
            }

            // Builds two segments, each 100 times its direction vector long: one from the trim
            // point along the main vector, one from the wedge point along the branch vector. If
            // they cross, crossLine.S becomes the wedge point and crossLine.E the trim point.
            Line crossLine = new Line();
            Point wedgeEnd = wedgePoint + vector * 100.0;
            Point trimEnd = trimPoint + routeItem0.Vector * 100.0;

            if (GetRouteCrossPoint(trimPoint, trimEnd, wedgePoint, wedgeEnd, ref crossLine))
            {
                wedgePoint = crossLine.S;
                trimPoint = crossLine.E;

                // Coinciding points return 1. GC.KeepAlive only keeps this instance reachable up
                // to the call and does not affect the result.
                if (wedgePoint.IsNear(trimPoint))
                {
                    GC.KeepAlive(this);
                    return 1;
                }

                // In the girder-height case, 0 is returned right after the crossing is found; the
                // height value filled in is not used.
                double bumpHopperHeightVal = 0.0;
                if (IsGirderHeightUpElRackSpBranchNode(targetNode, ref bumpHopperHeightVal))
                {
                    return 0;
                }

                double lapTolerance = 0.0;
                // A branch cross-section is placed at the trim point, facing along vector with the
                // chosen base normal and sized from routenode1, so that overlap with the main can
                // be tested.
                ChainedItem wedgeItem = new ChainedItem();
                wedgeItem.Point = trimPoint;
                wedgeItem.Vector = vector;
                wedgeItem.Normal = hashBaseNormal;
                wedgeItem.Size = GetSize(routenode1, null);

                // In plan mode, for mains outside the El category, the answer comes only from the
                // plan lap-over test: 1 on overlap, 0 otherwise.
                if (Application.PlanMode && !routeItem0.Size.IsElCategory())
                {
                    bool isLapOver = routeItem0.IsLapOver_Plan(wedgeItem);
                    GC.KeepAlive(this);
                    return isLapOver ? 1 : 0;
                }

                // For rectangular-duct category mains, the checks run in a fixed order, and the
                // first match decides the result.
                if (routeItem0.Size.IsRectDuctCategory())
                {
                    bool isVerticalRoute = routeItem0.Vector.IsParallel(Point.ZVector) || wedgeItem.Vector.IsParallel(Point.ZVector);

                    // Non-vertical bump hopper wedges get a tolerance of 1.0 for the first overlap
                    // test; all other wedges test with 0.
                    if (IsBumpHopperNode(targetNode) && !isVerticalRoute)
                    {
                        lapTolerance = 1.0;
                    }

                    if (routeItem0.IsLapOver_Part(wedgeItem, lapTolerance, false))
                    {
                        GC.KeepAlive(this);
                        return 1;
                    }

                    // Vertical wedges not being added stop here with 0, before the side and top
                    // checks.
                    if (isVerticalRoute && !addRoute)
                    {
                        return 0;
                    }

                    if (IsSideRoute(wedgeItem, routeItem0))
                    {
                        return -1;
                    }

                    // A wedge that is neither a side route nor a top route gives -1 while the
                    // NgOverLap setting is true, which is its default.
                    if (!IsTopRoute(wedgeItem, routeItem0))
                    {
                        if (base.DrawingSettings.GetBoolean("StaticSettings.Facility.NgOverLap", true))
                            return -1;
                    }

                    // Reached by top routes or when NgOverLap is false; an overlap at tolerance
                    // 1.0 then gives -1.
                    if (routeItem0.IsLapOver_Part(wedgeItem, 1.0, false))
                    {
                        GC.KeepAlive(this);
                        return -1;
                    }

                    return 0;
                }

                // Other rectangular-duct types use only a zero-tolerance overlap test.
                if (routeItem0.Size.IsRectDuctType() && routeItem0.IsLapOver_Part(wedgeItem, 0.0, false))
                {
                    GC.KeepAlive(this);
                    return 1;
                }

                return 0;
            }

            // No crossing was found. The wedge point is projected onto the main item, and the trim
            // point is then projected from that new wedge point onto the branch's vector line, so
            // these two steps must stay in this order.
            wedgePoint = routeItem0.Project(wedgePoint);
            trimPoint = vectorLine.Project(wedgePoint);

            // For rectangular-duct mains with a branch item, the branch item is moved to the trim
            // point. wedgePoint is then projected onto one of two branch cross lines, chosen by
            // how the main's sides overlap them.
            ChainedItem branchItem = GetChainedItem(routenode1);
            if (routeItem0.Size.IsRectDuctType() && branchItem != null)
            {
                branchItem.Point = trimPoint;

                // Both values measure the main Normal against the branch axes. If the Normal
                // aligns more with the branch Normal, each main axis is paired with the matching
                // branch axis; otherwise the pairs are swapped.
                double normalCompTarget = System.Math.Abs(routeItem0.Normal.ComponentsOfVector(branchItem.Normal));
                double yCompTarget = System.Math.Abs(routeItem0.Normal.ComponentsOfVector(branchItem.YVector));

                Line mainLine0 = new Line();
                Line branchLine0 = new Line();
                Line mainLine1 = new Line();
                Line branchLine1 = new Line();

                if (normalCompTarget > yCompTarget)
                {
                    branchLine0.Set(branchItem.GetSidePoint(branchItem.Normal), branchItem.GetSidePoint(-branchItem.Normal));
                    mainLine0.Set(branchLine0.Project(routeItem0.GetSidePoint(routeItem0.Normal)), branchLine0.Project(routeItem0.GetSidePoint(-routeItem0.Normal)));

                    branchLine1.Set(branchItem.GetSidePoint(branchItem.YVector), branchItem.GetSidePoint(-branchItem.YVector));
                    mainLine1.Set(branchLine1.Project(routeItem0.GetSidePoint(routeItem0.YVector)), branchLine1.Project(routeItem0.GetSidePoint(-routeItem0.YVector)));
                }
                else
                {
                    branchLine0.Set(branchItem.GetSidePoint(branchItem.Normal), branchItem.GetSidePoint(-branchItem.Normal));
                    mainLine0.Set(branchLine0.Project(routeItem0.GetSidePoint(routeItem0.YVector)), branchLine0.Project(routeItem0.GetSidePoint(-routeItem0.YVector)));

                    branchLine1.Set(branchItem.GetSidePoint(branchItem.YVector), branchItem.GetSidePoint(-branchItem.YVector));
                    mainLine1.Set(branchLine1.Project(routeItem0.GetSidePoint(routeItem0.Normal)), branchLine1.Project(routeItem0.GetSidePoint(-routeItem0.Normal)));
                }

                // When only one pair overlaps, wedgePoint goes onto the branch line of the pair
                // that does not overlap.
                bool cross0 = mainLine0.IsCrossOverLine(branchLine0);
                bool cross1 = mainLine1.IsCrossOverLine(branchLine1);

                if (cross0)
                {
                    if (!cross1)
                    {
                        wedgePoint = branchLine1.Project(wedgePoint);
                    }
                    else
                    {
                        double crossD0 = Line.GetCrossOverLength(mainLine0.S, mainLine0.E, branchLine0.S, branchLine0.E);
                        double crossD1 = Line.GetCrossOverLength(mainLine1.S, mainLine1.E, branchLine1.S, branchLine1.E);

                        bool isFull0 = Calc.IsNearValue(branchLine0.Length(), crossD0);
                        bool isFull1 = Calc.IsNearValue(branchLine1.Length(), crossD1);

                        if (isFull0 && !isFull1)
                        {
                            wedgePoint = branchLine1.Project(wedgePoint);
                        }
                        else if (!isFull0 && isFull1)
                        {
                            wedgePoint = branchLine0.Project(wedgePoint);
                        }
                        else if (crossD1 < crossD0)
                        {
                            wedgePoint = branchLine1.Project(wedgePoint);
                        }
                        else
                        {
                            wedgePoint = branchLine0.Project(wedgePoint);
                        }
                    }
                }
                else if (cross1)
                {
                    wedgePoint = branchLine0.Project(wedgePoint);
                }
                else
                {
                    double dist0 = (mainLine0.S - branchLine0.S).Length();
                    dist0 = System.Math.Min(dist0, (mainLine0.S - branchLine0.E).Length());
                    dist0 = System.Math.Min(dist0, (mainLine0.E - branchLine0.S).Length());
                    dist0 = System.Math.Min(dist0, (mainLine0.E - branchLine0.E).Length());

                    double dist1 = (mainLine1.S - branchLine1.S).Length();
                    dist1 = System.Math.Min(dist1, (mainLine1.S - branchLine1.E).Length());
                    dist1 = System.Math.Min(dist1, (mainLine1.E - branchLine1.S).Length());
                    dist1 = System.Math.Min(dist1, (mainLine1.E - branchLine1.E).Length());

                    if (dist0 < dist1)
                    {
                        wedgePoint = branchLine0.Project(wedgePoint);
                    }
                    else
                    {
                        wedgePoint = branchLine1.Project(wedgePoint);
                    }
                }
            }

            // Every path without a crossing point ends with 0, whatever projection was chosen.
            GC.KeepAlive(this);
            return 0;
        }
        
        /// <summary>
        /// Finds the wedge parent and branch route nodes of targetNode itself, then delegates to
        /// the full overload with them as main and branch.
        /// </summary>
        private int IsOnRouteWedge(ContainerNode targetNode, bool addRoute, ref Point wedgePoint, ref Point trimPoint, ref Point vector, ref ContainerNode routeNode, ref ChainedItem mainRouteItem)
        {
            routeNode = null;
            
            // A null target returns 1 with routeNode cleared; the other ref outputs are not
            // touched.
            if (targetNode == null)
            {
                return 1;
            }
            
            ContainerNode parentWedgeRoute = targetNode.GetWedgeParentRouteNode();
            ContainerNode childWedgeRoute = targetNode.GetWedgeBranchRouteNode();
            
            // Both wedge route nodes are required; if either is missing, 1 is returned without any
            // geometry work.
            if (parentWedgeRoute != null && childWedgeRoute != null)
            {
                FacilityEntity facilityEntity = FindFacilityEntity(childWedgeRoute);
                // A branch whose facility entity reports IsNeck returns 1 and is not evaluated
                // further.
                if (facilityEntity != null && facilityEntity.IsNeck())
                {
                    GC.KeepAlive(this);
                    return 1;
                }
                
                return IsOnRouteWedge(targetNode, parentWedgeRoute, childWedgeRoute, addRoute, ref wedgePoint, ref trimPoint, ref vector, ref routeNode, ref mainRouteItem);
            }
            
            return 1;
        }

        /// <summary>
        /// Returns the lists from ReplaceOrignPoint_List, all called with the same flags and a
        /// point whose Z is 1.0. A null joint gives an empty list. A non-route joint returns that
        /// single call's result as is. A route joint concatenates the parent main node's result and
        /// then branch 0's, skipping null or empty results.
        /// </summary>
        private List<ContainerNode> ConnectedNodeRevice(ContainerNode jointNode)
        {
            List<ContainerNode> nodeRevList = new List<ContainerNode>();
            
            if (jointNode != null)
            {
                Point originPointWithZ = new Point() {Z = 1.0};
                
                if (!jointNode.Movement.IsRoute())
                {
                    nodeRevList = ReplaceOrignPoint_List(jointNode, null, originPointWithZ, null, true, false, false, 0.0, true, Application.PlanMode);
                }
                else
                {
                    // Relies on the route joint having a Parent and at least one branch.
                    List<ContainerNode> parentResult = ReplaceOrignPoint_List(jointNode.Parent.GetMainNode(), null, originPointWithZ, null, true, false, false, 0.0, true, Application.PlanMode);
                    if (parentResult != null && parentResult.Count > 0)
                    {
                        nodeRevList.AddRange(parentResult);
                    }
                    
                    List<ContainerNode> branchResult = ReplaceOrignPoint_List(jointNode.get_Branch(0).GetMainNode(), null, new Point() {Z = 1.0}, null, true, false, false, 0.0, true, Application.PlanMode);
                    if (branchResult != null && branchResult.Count > 0)
                    {
                        nodeRevList.AddRange(branchResult);
                    }
                }
            }
            
            GC.KeepAlive(this);
            return nodeRevList;
        }
        
        /// <summary>
        /// Turns the part of the old gap along a route's vertical-plane normal into extra height,
        /// then always tilts the children. When the gap is empty, height is passed on unchanged.
        /// </summary>
        private void HeightAdjust(Point oldGap, double height, ContainerNode routeNode, ContainerNode beforNode)
        {
            if (!oldGap.IsEmpty())
            {
                Point normal = routeNode.Movement.Normal;
                
                // If the Normal passes the IsVertical test against Z, YVector is used. Otherwise
                // Vector×(Vector×Z) gives a unit normal that lies in the plane of Vector and Z,
                // perpendicular to Vector.
                if (Point.ZVector.IsVertical(normal))
                {
                    normal = routeNode.Movement.YVector;
                }
                else
                {
                    Point unitCross = Point.Cross(routeNode.Movement.Vector, Point.ZVector).UnitVector();
                    normal = Point.Cross(routeNode.Movement.Vector, unitCross).UnitVector();
                }
                
                if (!Point.ZVector.IsVertical(normal))
                {
                    // Keeps only the gap's projection onto that normal; a near-zero projection
                    // adds nothing.
                    Point gapVec = normal * oldGap.ComponentsOfVector(normal);
                    
                    if (!gapVec.IsNear())
                    {
                        // A vertical gap projection adds its Z directly to height.
                        if (gapVec.IsParallel(Point.ZVector))
                        {
                            height = gapVec.Z + height;
                        }
                        else
                        {
                            // For a tilted projection, zComp becomes (normComp² + zComp²) / zComp,
                            // which is the squared length over the vertical part. Example: zComp 3
                            // and normComp 4 give 16/3 + 3 ≈ 8.33 added to height. Vertical route
                            // vectors, whose horizontal part is near zero, skip this.
                            Point movVecY = routeNode.Movement.Vector;
                            movVecY.Z = 0.0;
                            
                            if (!movVecY.IsNear())
                            {
                                movVecY = movVecY.UnitVector();
                                double zComp = gapVec.ComponentsOfVector(Point.ZVector);
                                double normComp = gapVec.ComponentsOfVector(movVecY);
                                zComp = normComp * normComp / zComp + zComp;
                                
                                if (!Calc.IsNearZero(zComp))
                                {
                                    height = zComp + height;
                                }
                            }
                        }
                    }
                }
            }
            
            TiltNodesChild(routeNode, beforNode, height);
        }
        
        /// <summary>
        /// Tilts routeNode by grade, pivoting at the end away from beforNode. The Z change at the
        /// end next to beforNode is then pushed on through the neighbour on that side. A null node
        /// or a near-zero grade does nothing.
        /// </summary>
        private void HeightAdjust(double grade, ContainerNode routeNode, ContainerNode beforNode)
        {
            if (beforNode != null && routeNode != null && !Calc.IsNearZero(grade))
            {
                double loopHeight = 0.0;
                ContainerNode chain = null;
                
                Line movLine = routeNode.Movement.GetLine();
                
                // Parent side: pivot at E, measure S, continue through Parent. Branch side: pivot
                // at S, measure E, continue through branch 0. If beforNode is on neither side,
                // nothing is tilted and loopHeight stays 0.
                bool sidesMatch = routeNode.IsRouteParentSide(beforNode);
                if (sidesMatch)
                {
                    routeNode.GetMainNodeOfBranchSide();
                    TiltNode(routeNode, movLine.E, grade);
                    Line newLine = routeNode.Movement.GetLine();
                    // Old Z minus new Z. Example: S.Z 1000 before and 980 after gives loopHeight
                    // 20.
                    double zDiff = movLine.S.Z - newLine.S.Z;
                    loopHeight = zDiff;
                    chain = routeNode.Parent;
                }
                else
                {
                    if (routeNode.IsRouteBranchSide(beforNode))
                    {
                        routeNode.GetMainNodeOfParentSide();
                        TiltNode(routeNode, movLine.S, grade);
                        Line newLine2 = routeNode.Movement.GetLine();
                        double zDiff2 = movLine.E.Z - newLine2.E.Z;
                        loopHeight = zDiff2;
                        chain = routeNode.get_Branch(0);
                    }
                }
                
                // Propagates only a non-zero change that IsLoopRoute does not flag; the collected
                // node list is discarded afterwards.
                if (!Calc.IsNearZero(loopHeight) && !IsLoopRoute(routeNode, chain, loopHeight))
                {
                    List<ContainerNode> nodesToAdjust = new List<ContainerNode>();
                    TiltNodesInteractiveAndTrim(routeNode, chain, loopHeight, null, nodesToAdjust);
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }
        
        /// <summary>
        /// For a sloped route that can tilt, walks out from the main nodes on both its sides. Each
        /// neighbouring route chain is raised or lowered so that its last node's end meets that
        /// main node's origin Z. Horizontal or non-tiltable routes, and null input, change nothing.
        /// </summary>
        private void HeightAdjust(ContainerNode routeNode)
        {
            if (routeNode != null)
            {
                Point movVec = routeNode.Movement.Vector;
                double height;
                
                if (!Calc.IsNearZero(movVec.Z) && routeNode.Movement.CanTilt())
                {
                    ContainerNode parentOrigin = routeNode.GetMainNodeOfParentSide();
                    if (parentOrigin != null)
                    {
                        int paIdx = 0;
                        // The guarded do-while runs once per slot index; the slot count is read
                        // again on every pass.
                        if (paIdx < parentOrigin.ParentNodeCount + parentOrigin.BranchNodeCount)
                        {
                            do
                            {
                                List<ContainerNode> parentChain = parentOrigin.GetNodesToRouteNode(paIdx);
                                
                                // A chain needs at least two nodes, because its second-to-last
                                // node is passed on as the back node for propagation.
                                if (parentChain != null && parentChain.Count > 1)
                                {
                                    Line movLine = parentChain[parentChain.Count - 1].Movement.GetLine();
                                    // Compares with S when the last chain node has the origin on
                                    // its parent side, and with E otherwise. Example: origin Z
                                    // 1500 and S.Z 1450 give height 50.
                                    if (parentChain[parentChain.Count - 1].IsRouteParentSide(parentOrigin))
                                    {
                                        Point ms = parentOrigin.Movement.OrignPoint;
                                        height = ms.Z - movLine.S.Z;
                                    }
                                    else
                                    {
                                        Point me = parentOrigin.Movement.OrignPoint;
                                        height = me.Z - movLine.E.Z;
                                    }
                                    
                                    if (!Calc.IsNearZero(height))
                                    {
                                        ContainerNode backNode = parentChain[parentChain.Count - 2];
                                        if (!IsLoopRoute(parentChain[parentChain.Count - 1], backNode, height))
                                        {
                                            List<ContainerNode> nodeList = new List<ContainerNode>();
                                            // Moves the last chain node and what lies beyond it
                                            // unless IsLoopRoute flags the change; the node list
                                            // is not used afterwards.
                                            TiltNodesInteractiveAndTrim(parentChain[parentChain.Count - 1], backNode, height, null, nodeList);
                                        }
                                    }
                                }
                                
                                paIdx++;
                            }
                            while (paIdx < parentOrigin.ParentNodeCount + parentOrigin.BranchNodeCount);
                        }
                    }
                    
                    // The branch side repeats the parent-side walk with the branch main node as
                    // the origin.
                    ContainerNode branchOrigin = routeNode.GetMainNodeOfBranchSide();
                    if (branchOrigin != null)
                    {
                        int brIdx = 0;
                        if (brIdx < branchOrigin.ParentNodeCount + branchOrigin.BranchNodeCount)
                        {
                            do
                            {
                                List<ContainerNode> chain = branchOrigin.GetNodesToRouteNode(brIdx);
                                
                                if (chain != null && chain.Count > 1)
                                {
                                    Line movLine2 = chain[chain.Count - 1].Movement.GetLine();
                                    // The same endpoint rule as the parent side: start S if the
                                    // last node has the origin on its parent side, otherwise end
                                    // E.
                                    if (chain[chain.Count - 1].IsRouteParentSide(branchOrigin))
                                    {
                                        Point me2 = branchOrigin.Movement.OrignPoint;
                                        height = me2.Z - movLine2.S.Z;
                                    }
                                    else
                                    {
                                        Point ms2 = branchOrigin.Movement.OrignPoint;
                                        height = ms2.Z - movLine2.E.Z;
                                    }
                                    
                                    if (!Calc.IsNearZero(height))
                                    {
                                        ContainerNode backNode2 = chain[chain.Count - 2];
                                        if (!IsLoopRoute(chain[chain.Count - 1], backNode2, height))
                                        {
                                            List<ContainerNode> nodeList2 = new List<ContainerNode>();
                                            TiltNodesInteractiveAndTrim(chain[chain.Count - 1], backNode2, height, null, nodeList2);
                                        }
                                    }
                                }
                                
                                brIdx++;
                            }
                            while (brIdx < branchOrigin.ParentNodeCount + branchOrigin.BranchNodeCount);
                        }
                    }
                }
            }
            
            GC.KeepAlive(this);
        }
    }
}
