/*
 * Resolves connection ports (ChainedItem: point, vector, normal, size) for container nodes and
 * their facility entities, and works out how far a moved node must shift to meet a route node. The
 * GetChainedItem overloads either copy a port from an entity, by port number or by direction, or
 * build one from a route node's lower and upper movement lines. The list-based overload chooses
 * among these for wedge, turnable, proxy and shape-flexible nodes. The node-pair overload reads
 * the port number from the node and then snaps the port onto the adjacent route's line, depending
 * on plan mode and single-paper mode. SetBackModuleRouteNode uses port pairs to turn the gap
 * between two ports into a shift along the target port's direction.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Computes the shift that brings moveNode onto targeRouteNode's port. The full
        /// port-to-port offset is written to orignalMove, and the part of it along the target
        /// port's vector is returned. isEextend reports the sign of that part. Point.Empty means no
        /// shift applies: the target is the move node's wedge parent, no port pair was found, or
        /// the target is not a module route node.
        /// </summary>
        private Point SetBackModuleRouteNode(ContainerNode targeRouteNode, ContainerNode moveNode, bool isEdgeNodeTrim, ref Point orignalMove, ref ChainedItem targetTomoveItem, ref ChainedItem moveTotargetItem, ref bool isEextend)
        {
            // All outputs are reset first, so every early return leaves empty ports and an empty
            // offset rather than values from an earlier call.
            targetTomoveItem = null;
            moveTotargetItem = null;
            Point inti = Point.Empty;
            orignalMove = inti;


            {
                // A wedge hangs off its parent route, so no set-back is computed and the empty
                // offset just assigned is returned.
                if (targeRouteNode.IsWedgeParentRouteNode(moveNode) == true)
                {
                    return orignalMove;
                }
            }
            // The pair lookup fills both facing ports. The false branch may still go on, but only
            // through the edge-trim fallback.
            if (GetChainedItem(targeRouteNode, moveNode, ref targetTomoveItem, ref moveTotargetItem) == false)
            {
                // The fallback applies only when trimming is requested, the target port was found,
                // and the move node is a dangling end with exactly one neighbour and ID 0. Any
                // other failed lookup ends here.
                if (isEdgeNodeTrim && targetTomoveItem != null && moveNode.ParentNodeCount + moveNode.BranchNodeCount == 1 && moveNode.ID == 0)
                {

                    Point p0 = moveNode.Movement.OrignPoint;

                    Point pjPoint = targetTomoveItem.Point;
                    {
                        // With no port on the move side, the offset is measured from the move
                        // node's own origin to the target port.
                        Point pvec = pjPoint - p0;
                        orignalMove = pvec;
                    }
                }
                else
                {
                    // orignalMove is still Point.Empty at this point, so callers see no offset at
                    // all.
                    return Point.Empty;
                }



            }
            else
            {
                // Full offset from the move node's port to the target's port. It is stored before
                // the module check, so orignalMove keeps it even if Empty is returned next.
                Point targetDeltaVecotr = targetTomoveItem.Point - moveTotargetItem.Point;
                orignalMove = targetDeltaVecotr;
            }

            // Only targets that are both module and route nodes are shifted. For other targets the
            // computed offset stays in orignalMove, but the result is Empty.
            if (IsModuleNodeAndRouteNode(targeRouteNode) == true)
            {


            }
            else
            {
                return Point.Empty;
            }
            // Defaults to true. It keeps that value when the shift along the port is negligible.
            isEextend = true;
            if (targetTomoveItem != null)
            {
                // Signed component of the offset along the target port's vector. For example, a
                // component of 3 gives deltaVec equal to Vector times 3 and sets isEextend to
                // false, while a component of -2 gives Vector times -2 and sets isEextend to true.
                double d = orignalMove.ComponentsOfVector(targetTomoveItem.Vector);

                Point deltaVec = targetTomoveItem.Vector * d;




                if (deltaVec.IsNear() == false)
                {

                    if (d < 0)
                    {
                        isEextend = true;
                    }
                    else
                    {
                        isEextend = false;
                    }
                }
                // Only the part along the port is returned. Any sideways part of the gap is
                // dropped here but remains in orignalMove.
                return deltaVec;
            }

            return orignalMove;
        }

        /// <summary>
        /// Overload for callers that do not need the two ports that were found.
        /// </summary>
        private Point SetBackModuleRouteNode(ContainerNode targeRouteNode, ContainerNode moveNode, bool isEdgeNodeTrim, ref Point orignalMove, ref bool isEextend)
        {

            ChainedItem targetTomoveItem = null;
            ChainedItem moveTotargetItem = null;
            return SetBackModuleRouteNode(targeRouteNode, moveNode, isEdgeNodeTrim, ref orignalMove, ref targetTomoveItem, ref moveTotargetItem, ref isEextend);

        }

        /// <summary>
        /// Overload for callers that need only the offset. The extension flag is computed and then
        /// discarded.
        /// </summary>
        private Point SetBackModuleRouteNode(ContainerNode targeRouteNode, ContainerNode moveNode, bool isEdgeNodeTrim, ref Point orignalMove)
        {
            bool isEextend = false;
            ChainedItem targetTomoveItem = null;
            ChainedItem moveTotargetItem = null;
            return SetBackModuleRouteNode(targeRouteNode, moveNode, isEdgeNodeTrim, ref orignalMove, ref targetTomoveItem, ref moveTotargetItem, ref isEextend);

        }

        /// <summary>
        /// isEdgeNodeTrim is false here, so the dangling-end fallback never runs and a failed
        /// port-pair lookup always gives Point.Empty.
        /// </summary>
        private Point SetBackModuleRouteNode(ContainerNode targeRouteNode, ContainerNode moveNode)
        {
            Point orignalMove = new Point();
            return SetBackModuleRouteNode(targeRouteNode, moveNode, false, ref orignalMove);

        }


        /// <summary>
        /// Collects the last node plus every earlier node that shares its module ID. The list is
        /// built walking backwards, so the result is in reverse order with the last node first.
        /// nodes must not be empty, because nodes[nodes.Count - 1] is read first.
        /// </summary>
        private List<ContainerNode> GetBoundaryModuleNodes(List<ContainerNode> nodes)
        {

            List<ContainerNode> bNodes = new List<ContainerNode>();
            bNodes.Add(nodes[nodes.Count - 1]);
            for (int i = nodes.Count - 2; i >= 0; i--)
            {

                // Each candidate is compared with the last node only, not with its neighbour, so
                // matching nodes do not have to be adjacent.
                if (IsSameModuleIDNode(nodes[nodes.Count - 1], nodes[i]) == false)
                {
                    continue;
                }

                bNodes.Add(nodes[i]);
            }

            return bNodes;
        }



        /// <summary>
        /// Overload that passes false for center.
        /// </summary>
        private ChainedItem GetChainedItem(List<ContainerNode> nodelist)
        {
            return GetChainedItem(nodelist, false);
        }
        /// <summary>
        /// Builds the port at the start of a node chain, where nodelist[0] is the node being
        /// connected and the last entries give the route it meets. The branch taken depends on
        /// whether the first node is a wedge, whether it can change parts and turn, and how many
        /// neighbours it has. Several branches leave the port null.
        /// </summary>
        private ChainedItem GetChainedItem(List<ContainerNode> nodelist, bool center)
        {
            // Chains shorter than two nodes are rejected, since every branch reads the last two
            // nodes.
            if (nodelist != null && nodelist.Count >= 2)
            {
                ChainedItem citem = null;
                // Wedge case. The port is built only when the wedge's parent route is a
                // rectangular duct. Otherwise citem stays null.
                if (nodelist[0].IsWedgeNode())
                {
                    ChainedItem vrItem = null;
                    ContainerNode ctnNode = nodelist[0].GetWedgeParentRouteNode();


                    if (ctnNode != null)
                    {
                        vrItem = GetChainedItem(ctnNode);
                        if (vrItem != null)
                        {
                            Size size = vrItem.Size;
                            if (size != null && size.IsRectDuctCategory() == true)
                            {
                                // The port starts as the last node's route port, and then its
                                // point and vector are replaced with the values taken between the
                                // last two nodes.
                                citem = GetChainedItem(nodelist[nodelist.Count - 1]);
                                if (citem == null)
                                    return null;
                                int indexS3 = nodelist.Count - 1;
                                int indexS2 = nodelist.Count - 2;
                                Point prePoint4 = GetRouteNodePoint(nodelist[indexS2], nodelist[indexS3]);
                                if (citem != null)
                                    citem.Point = prePoint4;

                                int indexS5 = nodelist.Count - 1;
                                int indexS4 = nodelist.Count - 2;
                                Point preVector = GetRouteNodeVector(nodelist[indexS4], nodelist[indexS5]);
                                if (citem != null)
                                    citem.Vector = preVector;


                                //vector normalに沿って
                                Point pjPoint = vrItem.Project(citem.Point);
                                // The duct port is moved to the foot of the branch point on the
                                // duct, so both axis lines below pass through the branch location.
                                vrItem.Point = pjPoint;

                                // The branch point is projected onto the duct's Normal axis and
                                // its YVector axis. These projections are compared with the duct's
                                // side points to find which face the branch leaves from.
                                Point normalPoint = vrItem.Point + vrItem.Normal;
                                Point projectNormal = Line.Project(vrItem.Point, normalPoint, citem.Point);
                                Point yvecPoint = vrItem.YVector;
                                Point yvecPoint2 = vrItem.Point + yvecPoint;
                                Point projectYveecPoint = Line.Project(vrItem.Point, yvecPoint2, citem.Point);
                                bool fidAuto = false;
                                {

                                    // On a route that is neither side nor top, the branch vector
                                    // is kept if it is already along one duct axis, and only its
                                    // normal is set to the other axis. Otherwise it is snapped to
                                    // a face.
                                    if (IsSideRoute(vrItem, vrItem) == false && IsTopRoute(vrItem, vrItem) == false)
                                    {
                                        // A vector along ±Normal gets YVector as its normal, and a
                                        // vector along ±YVector gets Normal as its normal. These
                                        // four checks leave the vector itself untouched.
                                        if (vrItem.Normal.IsNear(citem.Vector))
                                        {
                                            citem.Normal = vrItem.YVector;
                                        }
                                        else if (vrItem.Normal.IsNear(-citem.Vector))
                                        {
                                            citem.Normal = vrItem.YVector;
                                        }
                                        else if (vrItem.YVector.IsNear(citem.Vector))
                                        {
                                            citem.Normal = vrItem.Normal;
                                        }
                                        else if (vrItem.YVector.IsNear(-citem.Vector))
                                        {
                                            citem.Normal = vrItem.Normal;
                                        }
                                        else
                                        {
                                            // If the branch point projects onto the ±Normal side
                                            // point, the branch leaves through that face, so the
                                            // vector becomes that side direction.
                                            if (projectNormal.IsNear(vrItem.GetSidePoint(vrItem.Normal)))
                                            {
                                                citem.Vector = vrItem.Normal;
                                                citem.Normal = vrItem.YVector;
                                                fidAuto = true;
                                            }
                                            else if (projectNormal.IsNear(vrItem.GetSidePoint(-vrItem.Normal)))
                                            {
                                                citem.Vector = -vrItem.Normal;
                                                citem.Normal = vrItem.YVector;
                                                fidAuto = true;
                                            }

                                            bool fidYVector = false;
                                            // The YVector test runs after the Normal test and
                                            // overwrites its result when both match.
                                            if (projectYveecPoint.IsNear(vrItem.GetSidePoint(vrItem.YVector)))
                                            {
                                                citem.Vector = vrItem.YVector;
                                                citem.Normal = vrItem.Normal;
                                                fidYVector = true;
                                            }
                                            else if (projectYveecPoint.IsNear(vrItem.GetSidePoint(-vrItem.YVector)))
                                            {
                                                citem.Vector = -vrItem.YVector;
                                                citem.Normal = vrItem.Normal;
                                                fidYVector = true;
                                            }

                                            // If both axes matched, or neither did, the dominant
                                            // component decides. After a double match the vector
                                            // is already ±YVector, so the YVector axis wins.
                                            if (fidAuto == fidYVector)
                                            {
                                                // Example: with Normal (1,0,0), YVector (0,1,0) and
                                                // a vector of (0.6,0.8,0), the Normal part is 0.6
                                                // and the YVector part is 0.8. The result is vector
                                                // (0,1,0) and normal (1,0,0).
                                                double norVecAbs = System.Math.Abs(vrItem.Normal.ComponentsOfVector(citem.Vector));
                                                double yVNormal = System.Math.Abs(vrItem.YVector.ComponentsOfVector(citem.Vector));

                                                if (norVecAbs > yVNormal)
                                                {
                                                    if (vrItem.Normal.ComponentsOfVector(citem.Vector) < 0)
                                                    {
                                                        citem.Vector = -vrItem.Normal;
                                                    }
                                                    else
                                                    {
                                                        citem.Vector = vrItem.Normal;
                                                    }

                                                    citem.Normal = vrItem.YVector;
                                                }
                                                else
                                                {
                                                    if (vrItem.YVector.ComponentsOfVector(citem.Vector) < 0)
                                                    {
                                                        citem.Vector = -vrItem.YVector;
                                                    }
                                                    else
                                                    {
                                                        citem.Vector = vrItem.YVector;
                                                    }


                                                    citem.Normal = vrItem.Normal;

                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // On side or top routes, the vector snaps to whichever
                                        // cross-section axis has the smaller Z magnitude, with its
                                        // sign kept. The other axis becomes the normal.
                                        if (System.Math.Abs(vrItem.Normal.Z) > System.Math.Abs(vrItem.YVector.Z))
                                        {
                                            if (vrItem.YVector.ComponentsOfVector(citem.Vector) < 0)
                                            {
                                                citem.Vector = -vrItem.YVector;
                                            }
                                            else
                                            {
                                                citem.Vector = vrItem.YVector;
                                            }

                                            citem.Normal = vrItem.Normal;
                                        }
                                        else
                                        {
                                            if (vrItem.Normal.ComponentsOfVector(citem.Vector) < 0)
                                            {
                                                citem.Vector = -vrItem.Normal;
                                            }
                                            else
                                            {
                                                citem.Vector = vrItem.Normal;
                                            }

                                            citem.Normal = vrItem.YVector;
                                        }
                                    }
                                }

                                // A branch port that does not overlap the duct part is moved onto
                                // the duct face it points to.
                                if (vrItem.IsLapOver_Part(citem) == false)
                                {
                                    Point sidePoint = vrItem.GetSidePoint(citem.Vector);
                                    citem.Point = sidePoint;
                                }
                            }
                        }
                    }
                }
                else
                {

                    // The first node can change parts and turn.
                    if (nodelist[0].Movement.CanChangeParts() == true && nodelist[0].Movement.CanTurn() == true)
                    {

                        ContainerNode cNode = nodelist[0];

                        // Dangling end node, such as a chamber node: the last node's route port is
                        // used, with point and vector taken between the last two nodes.
                        if (cNode.ParentNodeCount + cNode.BranchNodeCount == 1 && nodelist[0].ID == 0)
                        {//ChamberNode等
                            citem = GetChainedItem(nodelist[nodelist.Count - 1]);
                            if (citem != null)
                            {
                                int indexS5 = nodelist.Count - 1;
                                int indexS4 = nodelist.Count - 2;
                                citem.Point = GetRouteNodePoint(nodelist[indexS4], nodelist[indexS5]);

                                int indexS7 = nodelist.Count - 1;
                                int indexS6 = nodelist.Count - 2;
                                citem.Vector = GetRouteNodeVector(nodelist[indexS6], nodelist[indexS7]);
                            }
                        }
                        else if (nodelist[0].Movement.IsProxy() == true && nodelist[0].ID == 0)
                        {
                            int indexS1 = nodelist.Count - 1;
                            int indexS0 = nodelist.Count - 2;
                            citem = GetChainedItem(nodelist[indexS0], nodelist[indexS1]);
                            if (citem != null)
                            {
                                Point cpoint = nodelist[0].Movement.OrignPoint;
                                Point pjPoint = citem.Project(cpoint);
                                citem.Point = pjPoint;
                            }
                        }
                        else
                        {
                            // Walks forward from nodelist[1] to the first route node. The walk
                            // stops at the last node even if that node is not a route, and with
                            // only two nodes nodelist[1] is taken as it is.
                            ContainerNode tiltRouteNode = nodelist[1];
                            int i = 2;

                            if (i < nodelist.Count)
                            {
                                while (tiltRouteNode.IsRoute() != true)
                                {
                                    tiltRouteNode = nodelist[i];
                                    i++;
                                    if (i >= nodelist.Count)
                                        break;
                                }
                            }

                            bool isShapeFlexible = tiltRouteNode.Movement.IsShapeFlexible();

                            ContainerNode rNode = nodelist[0];
                            // Only a two-neighbour node on a shape-flexible route is handled here.
                            // When the route on its other side is missing or also flexible, citem
                            // stays null.
                            if (rNode.ParentNodeCount + rNode.BranchNodeCount == 2 && isShapeFlexible == true)
                            {

                                ContainerNode abNode = GetRouteNode_OtherRouteNode(nodelist[0], tiltRouteNode);
                                if (abNode != null && abNode.Movement.IsShapeFlexible() == false)
                                {

                                    citem = GetChainedItem(nodelist[0], nodelist[1]);
                                    if (citem != null)
                                    {

                                        // Ports of any shape type other than this one are snapped
                                        // onto the rigid neighbour route's lower line.
                                        string shapeType = "S(H)";

                                        if (nodelist[0].Movement.ShapeType != shapeType)
                                        {
                                            Line ctnLine = abNode.Movement.GetLowerLine();
                                            Point abPoint = ctnLine.Project(citem.Point);
                                            citem.Point = abPoint;
                                        }

                                    }
                                    else
                                    {
                                        // Without a port toward nodelist[1], the rigid route's own
                                        // port is used instead, with the vector between node 0 and
                                        // that route negated.
                                        citem = GetChainedItem(abNode);
                                        if (citem != null)
                                        {
                                            Point preTargetPoint2 = GetRouteNodePoint(nodelist[0], abNode);
                                            citem.Point = preTargetPoint2;

                                            Point preTargetVector = -GetRouteNodeVector(nodelist[0], abNode);
                                            citem.Vector = preTargetVector;
                                        }
                                    }


                                }
                            }
                            else
                            {
                                // Ordinary case: the first node's port that faces the second node.
                                citem = GetChainedItem(nodelist[0], nodelist[1]);
                            }






                        }


                    }
                    else
                    {
                        // For nodes that cannot change parts or cannot turn, the plain facing port
                        // is used.
                        citem = GetChainedItem(nodelist[0], nodelist[1]);
                        if (citem != null)
                        {
                            Size citemSize = citem.Size;
                            // An empty port size is filled from the last node in the chain.
                            if (citemSize != null && citemSize.IsEmpty())
                            {
                                citem.Size = GetSize(nodelist[nodelist.Count - 1]);
                            }

                        }
                    }
                }

                // May be null when a wedge parent is missing, the route is not a rectangular duct,
                // or a shape-flexible branch found nothing.
                return citem;
            }


            return null;
        }

        /// <summary>
        /// Port of node that faces routenode. It is copied from the entity's port and then adjusted
        /// to the route line on that side. Negative port numbers, and ports on connecting ducts,
        /// are built from the route movement instead. Returns null when node has no port toward
        /// routenode.
        /// </summary>
        private ChainedItem GetChainedItem(ContainerNode node, ContainerNode routenode, FacilityEntity nodeEntity)
        {
            if (node != null && routenode != null)
            {
                // Port number 0 means the node has no port toward this route.
                short no = (short)node.GetPortNo(routenode);
                if (no == 0)
                {
                    return null;
                }
                FacilityEntity entity = nodeEntity;
                // The passed entity is used only when its ID matches the node. Otherwise it is
                // looked up again.
                if (nodeEntity == null || nodeEntity.ID != node.ID)
                {
                    entity = FindFacilityEntity(node);
                }
                // GetChainedItem(entity, no) returns a new copy, so the adjustments below do not
                // change the entity's own port.
                var r1 = GetChainedItem(entity, no);
                var s = node.GetRouteNodeOfNodeSide(routenode);
                if (r1 != null && entity != null && s != null)
                {

                    // Branch order: regular non-negative ports are handled first. The single-paper
                    // and positive-port branches below run only for extend ports or negative
                    // ports.
                    if (entity.IsExtendChainedItemNo(no) == false && no >= 0)
                    {
                        //GrilleChamber
                        if (no > 0 && Application.PlanMode == true && node.Movement.CanChangeParts() == false)
                        {
                            // In plan mode, for a node that cannot change parts, only the height
                            // is matched to the route's lower line, and only when the port is
                            // parallel to the route. r1 is returned in either case.
                            if (r1.Vector.IsParallel(s.Movement.Vector) == true)
                            {
                                Line roateMove = s.Movement.GetLowerVectorLine();
                                Point pj = roateMove.Project(r1.Point);
                                Point pvec = pj - r1.Point;

                                double cig = pvec.ComponentsOfVector(Point.ZVector);
                                Point dict = Point.ZVector * cig;
                                r1.Point += dict;
                            }



                            return r1;
                        }
                    }
                    else if (entity.SinglePaperMode == true && entity.IsSingle(CurrentViewportID) == true)
                    {
                        // Non-positive diffuser ports are not adjusted here and fall through to
                        // the checks after this block.
                        if (entity.IsDiffuser() == true && no <= 0)
                        {

                        }
                        else
                        {

                            Point RoutePoint = new Point();

                            // On a tilted route the match is made in plan (XY), and the point is
                            // then placed at that parameter on the sloped line, so it keeps the
                            // line's height there.
                            if (s.IsTiltRoute() == true)//DoTiltRoute
                            {

                                Line rline = s.Movement.GetLowerVectorLine();
                                var d = rline.ProjectXY(r1.Point);
                                RoutePoint = rline.Lerp(rline.GetProjectInterpolaterXY(d));
                            }
                            else
                            {
                                Line rline = s.Movement.GetLowerVectorLine();
                                RoutePoint = rline.Project(r1.Point);
                            }


                            // The port vector is replaced by the route vector, with its sign
                            // chosen to agree with the original direction.
                            if (r1.Vector.ComponentsOfVector(s.Movement.Vector) > 0)
                            {
                                r1.Vector = s.Movement.Vector;
                            }
                            else
                            {
                                r1.Vector = -s.Movement.Vector;
                            }

                            Point vaeeBasePoiont = entity.BasePoint;

                            Point offsetpoint = r1.Point - vaeeBasePoiont;

                            double singleLength = entity.GetSingleLength(no, CurrentViewport);
                            // The port's distance from the entity base along its vector is
                            // compared with the single-view length. For example, a distance of 6
                            // with a single length of 2 gives slength = Vector times 4, so result
                            // lies 4 units back along the vector from RoutePoint.
                            Point slength = r1.Vector * (offsetpoint.ComponentsOfVector(r1.Vector) - singleLength);
                            Point result = RoutePoint - slength;
                            bool isInside = IsSearchEntityByPoint(entity, CurrentViewport, result);

                            // When that shifted point falls outside the entity's box in this
                            // viewport, and the gap to the route is neither vertical nor
                            // negligible, only the height is changed, not the plan position.
                            if (isInside == false)
                            {

                                Point RoutePointTemp = RoutePoint - r1.Point;
                                if (Point.ZVector.IsParallel(RoutePointTemp) == false)
                                {
                                    if (RoutePoint.IsNear(r1.Point) == false)
                                    {


                                        // In section view, a negative port on a chamber whose
                                        // height range excludes the port's Z takes the Z of the
                                        // chamber's port found at the centre point along this
                                        // vector.
                                        if (Application.PlanMode == false && no < 0)//上面・下面の段調整
                                        {
                                            Chamber entityChamber = entity as Chamber;
                                            if (entityChamber != null)
                                            {
                                                if (entityChamber.IsHeightOut(r1.Point.Z) == true)
                                                {
                                                    Point cpoint = entityChamber.GetCenterPoint(r1.Vector);

                                                    var citem = entity.GetChainedItem(cpoint, r1.Vector);
                                                    if (citem != null)
                                                    {
                                                        var cha = (Point.ZVector * (citem.Point - r1.Point).ComponentsOfVector(Point.ZVector));
                                                        r1.Point += cha;

                                                        return r1;
                                                    }
                                                }
                                            }
                                        }

                                        // Vertical-only shift: only the Z part of the gap to
                                        // RoutePoint is applied.
                                        r1.Point += (Point.ZVector * (RoutePoint - r1.Point).ComponentsOfVector(Point.ZVector));
                                        return r1;
                                    }
                                }
                            }



                            // Otherwise the port is moved fully onto the route line.
                            r1.Point = RoutePoint;



                            // The same chamber height rule applies here. r1 is returned whether or
                            // not a centre port was found.
                            if (Application.PlanMode == false && no < 0)//上面・下面の段調整
                            {
                                Chamber entityChamber = entity as Chamber;
                                if (entityChamber != null)
                                {
                                    if (entityChamber.IsHeightOut(r1.Point.Z) == true)
                                    {
                                        Point cpoint = entityChamber.GetCenterPoint(r1.Vector);

                                        var citem = entity.GetChainedItem(cpoint, r1.Vector);
                                        if (citem != null)
                                        {
                                            var cha = (Point.ZVector * (citem.Point - r1.Point).ComponentsOfVector(Point.ZVector));
                                            r1.Point += cha;
                                        }

                                        return r1;
                                    }
                                }



                            }


                            return r1;
                        }
                    }
                    else if (no > 0)
                    {
                        // Positive extend ports outside single-paper mode are only lifted or
                        // lowered to the route's lower line.
                        Line rline = s.Movement.GetLowerVectorLine();
                        Point pj = rline.Project(r1.Point);

                        Point pvec = pj - r1.Point;

                        double cig = pvec.ComponentsOfVector(Point.ZVector);
                        Point dict = Point.ZVector * cig;
                        r1.Point += dict;

                        return r1;
                    }


                }

                // Non-negative ports are returned as they are, and r1 may be null. Only ports on
                // connecting ducts, and negative ports, go on to the free-port construction.
                if (no >= 0)
                {
                    if (entity == null || entity.IsConnectingDuct() == false)
                    {
                        return r1;
                    }
                }



                // routenode is the child of node. The free port is built at the start of the lower
                // vector line.
                if (routenode.IsParent(node) == true)
                {//子の場合
                    ContainerNode sidenode = routenode;

                    // A route that cannot be trimmed is replaced by the route on its first branch
                    // side.
                    if (routenode.Movement.CanTrim() == false)
                    {
                        sidenode = routenode.GetRouteNodeOfBranchSide(0);
                    }

                    if (sidenode != null)
                    {
                        Point ytvec = sidenode.Movement.LowerVector;
                        Line rvl = sidenode.Movement.GetLowerVectorLine();
                        ChainedItem core = GetChainedItem_FreeChainedItemParts(node, entity, no, sidenode, rvl.S, ytvec);



                        return core;
                    }
                }
                else
                {//親の場合
                    ContainerNode sidenode = routenode;

                    if (routenode.Movement.CanTrim() == false)
                    {
                        sidenode = routenode.GetRouteNodeOfParentSide();
                    }

                    if (sidenode != null)
                    {
                        // routenode is the parent side. The free port is built at the end of the
                        // upper vector line, using the parent-side route when routenode cannot be
                        // trimmed.
                        Point ytvec = sidenode.Movement.UpperVector;
                        Line rvl = sidenode.Movement.GetUpperVectorLine();
                        ChainedItem core = GetChainedItem_FreeChainedItemParts(node, entity, no, sidenode, rvl.E, ytvec);

                        return core;
                    }
                }

            }
            // Also reached when no side route could be found.
            return null;
        }
        /// <summary>
        /// point が要素（ビューポートでの外形の箱）の中にあるか
        /// </summary>
        private bool IsSearchEntityByPoint(FacilityEntity entity, IDrawingSurface viewport, Point point)
        {
            if (entity == null)
            {
                return false;
            }
            // When a viewport is given, its own box is used. Otherwise the entity's general box is
            // used.
            Box box = viewport != null ? entity.GetBoundingBox(viewport) : entity.GetBoundingBox();
            bool result = box.Contains(point);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// node の要素のうち、sideNode の側に向く接続口
        /// </summary>
        private ChainedItem GetChainedItemOfNodeSide(ContainerNode node, ContainerNode sideNode)
        {
            // Same lookup as GetChainedItem(node, sideNode), with no entity passed.
            return GetChainedItem(node, sideNode);
        }

        /// <summary>
        /// ノード列 nodes（nodes[0] から先へ）の継手のうち、item とつなげられる接続口を探す（配管の差込み継手）。
        /// 見つけた継手のノードを foundNode に返す。なければ null。
        /// </summary>
        private ChainedItem GetCanConnectChainedItemForPipeNotch(ChainedItem item, List<ContainerNode> nodes, ref ContainerNode foundNode)
        {
            // Cleared first, so a miss always leaves foundNode null.
            foundNode = null;
            if (item == null || nodes == null)
            {
                return null;
            }
            // Each node is paired with the node before it, so nodes[0] is never tested as a
            // candidate.
            for (int i = 1; i < nodes.Count; i++)
            {
                ContainerNode node = nodes[i];
                // Null nodes and nodes with ID 0 are skipped.
                if (node == null || node.ID == 0)
                {
                    continue;
                }
                ChainedItem candidate = GetChainedItem(node, nodes[i - 1]);
                // The first compatible port wins. Later nodes are not checked.
                if (candidate != null && item.canConnect(candidate))
                {
                    foundNode = node;
                    GC.KeepAlive(this);
                    return candidate;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        private ChainedItem GetCanConnectChainedItemForPipeNotch(ChainedItem item, List<ContainerNode> nodes)
        {
            // Overload for callers that do not need the node where the match was found.
            ContainerNode foundNode = null;
            return GetCanConnectChainedItemForPipeNotch(item, nodes, ref foundNode);
        }

        private ChainedItem GetChainedItem(ContainerNode node, ContainerNode routenode)
        {
            // With no entity supplied, the entity is always looked up from the node.
            return GetChainedItem(node, routenode, null);
        }

        private ChainedItem GetChainedItem(ContainerNode node, Point vector)
        {
            if (node != null)
            {
                FacilityEntity entity = FindFacilityEntity(node.ID);
                if (entity != null && entity.ChainedItems != null)
                {
                    // FindVector gives the port index matching the direction. A negative index
                    // means no match, and the found port is returned as a copy.
                    short no = entity.ChainedItems.FindVector(vector);
                    if (no >= 0)
                    {
                        ChainedItem citem2 = entity[no];
                        if (citem2 != null)
                        {
                            ChainedItem citem = new ChainedItem();
                            citem.Copy(citem2);
                            return citem;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Port of a route node. Returns null for nodes that are not routes.
        /// </summary>
        private ChainedItem GetChainedItem(ContainerNode routenode, short no)
        {
            if (routenode != null && routenode.Movement.IsRoute() == true)
            {

                FacilityEntity entity = FindFacilityEntity(routenode.ID);

                // A rigid route with an entity always returns a copy of entity port 1, whatever no
                // is.
                if (entity != null && routenode.Movement.IsFlexible() == false)
                {
                    ChainedItem citem2 = entity[1];
                    if (citem2 != null)
                    {
                        ChainedItem citem = new ChainedItem();
                        citem.Copy(citem2);
                        return citem;
                    }
                    return null;
                }

                ChainedItem result = new ChainedItem();
                // For a flexible route, port 1 is the start of the lower line with the lower
                // vector and normal. Any other number gives the end of the upper line with the
                // upper vector and normal.
                if (routenode.Movement.IsFlexible() == true)
                {
                    if (no == 1)
                    {
                        Line lineLower = routenode.Movement.GetLowerVectorLine();
                        result.Point = lineLower.S;
                        result.Vector = routenode.Movement.LowerVector;
                        result.Normal = routenode.Movement.LowerNormal;
                    }
                    else
                    {
                        Line lineUpper = routenode.Movement.GetUpperVectorLine();
                        result.Point = lineUpper.E;
                        result.Vector = routenode.Movement.UpperVector;
                        result.Normal = routenode.Movement.UpperNormal;
                    }
                }
                else
                {
                    // A rigid route with no entity is built at the start of the lower line, using
                    // the route's main vector and normal.
                    Line line = routenode.Movement.GetLowerVectorLine();
                    result.Point = line.S;
                    result.Vector = routenode.Movement.Vector;
                    result.Normal = routenode.Movement.Normal;
                }
                // The size is copied from the node's size into the new port.
                result.Size.Copy(GetSize(routenode));
                if (result.Size == null)
                    return null;
                return result;
            }

            return null;
        }

        /// <summary>
        /// Builds a route port from the start point of either the lower or the upper vector line.
        /// The vector and normal always come from the route's main direction, whichever line is
        /// used.
        /// </summary>
        private ChainedItem GetChainedItem(ContainerNode routenode, bool isLowerPoint)
        {
            if (routenode != null && routenode.Movement.IsRoute() == true)
            {
                ChainedItem result = new ChainedItem();

                if (isLowerPoint == true)
                {
                    Line line = routenode.Movement.GetLowerVectorLine();
                    result.Point = line.S;
                }
                else
                {
                    Line line = routenode.Movement.GetUpperVectorLine();
                    result.Point = line.S;
                }

                result.Vector = routenode.Movement.Vector;
                result.Normal = routenode.Movement.Normal;
                result.Size.Copy(GetSize(routenode));
                if (result.Size == null)
                    return null;
                return result;
            }

            return null;
        }
        private ChainedItem GetChainedItem(ContainerNode routenode)
        {
            // The lower line is the default.
            return GetChainedItem(routenode, true);
        }


        /// <summary>
        /// Finds the entity port at the given point and direction. If there is none, it falls back
        /// to port portNo, adjusted against cItem. Returns null when neither exists.
        /// </summary>
        private ChainedItem GetChainedItem(FacilityEntity entity, Point point, Point vector, ChainedItem cItem, short portNo)
        {
            if (entity == null)
            {
                return null;
            }

            // A port matching both point and vector is preferred.
            ChainedItem preCitem = entity.GetChainedItem(point, vector);
            if (preCitem == null)
            {

                if (entity[portNo] != null)
                {
                    preCitem = new ChainedItem();
                    preCitem.Copy(entity[portNo]);
                    // The fallback is a copy of portNo, checked and adjusted against cItem before
                    // use.
                    CheckChainedItem(entity, preCitem, cItem);

                    // In section view, when the adjusted port still matches no entity port, a
                    // chamber is searched again at its centre height along the port vector.
                    if (Application.PlanMode == false)
                    {
                        if (entity.GetChainedItem(preCitem.Point, preCitem.Vector) == null)
                        {
                            // The retry uses the requested point, with only its Z replaced by the
                            // chamber centre height.
                            Point fpoint = point;
                            Chamber entityChamber = entity as Chamber;
                            if (entityChamber != null)
                            {
                                Point cpoint = entityChamber.GetCenterPoint(preCitem.Vector);
                                double pz = cpoint.Z;

                                fpoint.Z = pz;
                                var nCitem = entity.GetChainedItem(fpoint, preCitem.Vector);
                                if (nCitem != null)
                                {
                                    preCitem = nCitem;


                                }
                                else
                                {
                                    // If the retry also fails, only the fallback port's height is
                                    // moved to the centre height.
                                    Point p = new Point(preCitem.Point.X, preCitem.Point.Y, pz);

                                    preCitem.Point = p;
                                }

                            }

                        }
                    }
                }
            }
            else
            {

                // The matched port is checked against cItem, and the result decides below whether
                // it may be projected.
                bool preok = CheckChainedItem(entity, preCitem, cItem);

                ChainedItem citem = null;
                if (entity[portNo] != null)
                {
                    citem = new ChainedItem();
                    citem.Copy(entity[portNo]);
                    CheckChainedItem(entity, citem, cItem);
                }


                if (citem != null)
                {
                    // The tolerance is read from settings, with 2 as the default. Both the
                    // requested vector and the matched port must be parallel to port portNo.
                    if (citem.IsParallel_JunctionItem(vector, Application.Settings.GetDouble(@"StaticSettings.Facility.TiltMax", 2), true) &&
                        citem.IsParallel_JunctionItem(preCitem.Vector, Application.Settings.GetDouble(@"StaticSettings.Facility.TiltMax", 2), true) == true)
                    {
                        if (preok)
                        {
                            // When both are parallel and the check passed, the matched point is
                            // projected onto port portNo. When the check failed, the matched port
                            // is kept unchanged.
                            Point ipoint = citem.Project(preCitem.Point);
                            preCitem.Point = ipoint;


                        }
                    }
                    else
                    {
                        // If they are not parallel, port portNo replaces the match entirely.
                        preCitem = new ChainedItem();
                        preCitem.Copy(citem);

                    }

                }
            }

            return preCitem;
        }



        private ChainedItem GetChainedItem(uint id, Point point, Point vector, ChainedItem cItem, short portNo)
        {
            // ID 0 means no entity, so no lookup is done.
            if (id == 0)
                return null;

            return GetChainedItem(FindFacilityEntity(id), point, vector, cItem, portNo);
        }

        private ChainedItem GetChainedItem(FacilityEntity entity, short portNo)
        {
            // Port number 0 means no port. A found port is returned as a new copy.
            if (entity != null && portNo != 0)
            {
                ChainedItem citem = entity.GetChainedItem(portNo);
                if (citem == null)
                {
                    return null;
                }

                ChainedItem result = new ChainedItem();
                result.Copy(citem);
                return result;
            }
            return null;
        }

        private ChainedItem GetChainedItem(uint id, short portNo)
        {
            // ID 0 means no entity, so null is returned without a lookup.
            if (id == 0)
                return null;

            return GetChainedItem(FindFacilityEntity(id), portNo);
        }
    }
}
