/*
 * Reverses the direction of a route part inside a container's node graph. RouteReverseNode takes a
 * target node between two main nodes and checks that the chain and both ends allow the change. It
 * then either turns the target so its bend angles to the neighbouring route parts are kept, or
 * relinks the neighbours so the target's two sides are exchanged. Sizes, sub-set IDs and remake
 * flags are then pushed onto the touched nodes, and joints and notches are rebuilt. A shared
 * loopCheckNodes collection is passed into the recursive calls so a node already in it is skipped,
 * and the two ref outputs give the caller the port nodes to continue from. Wedge parts go through
 * WedgeReverseNode and WedgeTransfer, and GetWedgeSplitterNode here is a two-argument shortcut.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using System;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Matrix = ValleLia.Math.Matrix;
using Angle = ValleLia.Math.Angle;
using Size = ValleLia.Entities.FacilityItems.Size;


namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// コンテナクラスです
    /// </summary>
    #region Container
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// 分岐ノードを探す（基準の継手なし）
        /// </summary>
        private ContainerNode GetWedgeSplitterNode(ContainerNode wedgeParentRouteNode, ContainerNode wedgeNode)
        {
            // Forwards to the three-argument overload, passing null as the third argument.
            return this.GetWedgeSplitterNode(wedgeParentRouteNode, wedgeNode, null);
        }

        #region RouteReverse
        //——————————————
        // 経路反転
        //——————————————
        private void RouteReverseNode(ContainerNode targetNode, SelectionNodes group, ContainerNodeCollection loopCheckNodes, ref ContainerNode nextNode1, ref ContainerNode nextNode2)
        {
            // targetNode is the part to reverse and group may be null; group is used only to
            // receive drops. nextNode1 and nextNode2 are written only when there is a node to
            // continue from. Every exit is a plain return with no error. A node already in
            // loopCheckNodes was handled earlier in this pass, including by the recursive calls
            // below that share this collection, so it is skipped.
            if (loopCheckNodes.Contains(targetNode))
            {
                // GC.KeepAlive(this) comes before every return in this method and keeps the
                // container reachable until that point.
                GC.KeepAlive(this);
                return;
            }

            // The node is registered before any of the checks below, so even a node rejected here
            // is not tried again through another path.
            loopCheckNodes.Add(targetNode);

            //反転可能な配管部材かどうかをチェックする
            if (targetNode.Movement.CanTrim() == false)
            {
                GC.KeepAlive(this);
                return;
            }

            // The chain runs from one main node through the target to the other main node. With
            // fewer than 3 entries there is nothing strictly between the two ends. Example: [main
            // A, target, main B] has Count 3 and is the smallest chain accepted.
            List<ContainerNode> nodes = targetNode.GetNodes_ToMainNode();
            if (nodes == null || nodes.Count < 3)
            {
                GC.KeepAlive(this);
                return;
            }

            // nodes[0] becomes rootNode2, the positive side, and the last entry becomes rootNode1,
            // the negative side. Every later step keeps this pairing; for example, the positive
            // port is always looked up from rootNode2.
            ContainerNode rootNode2 = nodes[0];
            ContainerNode rootNode1 = nodes[nodes.Count - 1];
            // Both ends must be main nodes rather than route parts, and neither may have shape
            // type "W". Any of these four cases ends the call before anything is changed.
            if (rootNode2.Movement.IsRoute())
            {
                GC.KeepAlive(this);
                return;
            }
            if (rootNode1.Movement.IsRoute())
            {
                GC.KeepAlive(this);
                return;
            }
            if (rootNode2.Movement.ShapeType == "W")
            {
                GC.KeepAlive(this);
                return;
            }
            if (rootNode1.Movement.ShapeType == "W")
            {
                GC.KeepAlive(this);
                return;
            }
            // Finds the first and last route part in the chain. Index 0 cannot be a route here
            // because rootNode2 was rejected above, so 0 in rootNodesIndex1 means "not found yet".
            // Example: routes at 1 and 3 give 1 and 3, and the call returns; a single route at 2
            // gives 2 and 2. With no route at all both stay 0, and the later ReplaceOfNodeSide
            // calls then act on nodes[0].
            System.Int32 rootNodesIndex1 = 0;
            System.Int32 rootNodesIndex2 = 0;
            {
                System.Int32 nodesIndex;
                if (nodes.Count > 0)
                {
                    for (nodesIndex = 0; nodesIndex < nodes.Count; nodesIndex++)
                    {
                        if (nodes[nodesIndex].Movement.IsRoute())
                        {
                            rootNodesIndex1 = rootNodesIndex1 == 0 ? nodesIndex : rootNodesIndex1;
                            rootNodesIndex2 = nodesIndex;
                        }
                    }
                    // Two or more route parts between the main nodes make the indexes differ, and
                    // that case is not handled.
                    if (rootNodesIndex1 != rootNodesIndex2)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }

            targetNode.Movement.GetLine();
            if (targetNode.IsBranchSide(rootNode2))
            {
                targetNode.Movement.GetLine();
            }
            targetNode.Movement.GetLine();
            if (targetNode.IsParentSide(rootNode1))
            {
                targetNode.Movement.GetLine();
            }

            // This is the last check before anything is changed;
            // IsInversionContainsReverseRouteEntity must accept the target.
            if (!IsInversionContainsReverseRouteEntity(targetNode))
            {
                GC.KeepAlive(this);
                return;
            }

            {
                System.Int32 nodesIndex;
                if (nodes.Count > 0)
                {
                    for (nodesIndex = 0; nodesIndex < nodes.Count; nodesIndex++)
                    {
                        // From here on the call changes state. Every node of the chain gets
                        // RemakeUnconditional OR-ed into its flags, so even the paths that return
                        // early below leave the whole chain marked for rebuilding.
                        nodes[nodesIndex].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                    }
                }
            }

            // The positive and negative ports are the straight neighbours found from rootNode2 and
            // rootNode1. ParentPosition and BranchPosition receive a port instead when that port
            // is an edge-cape route; such a port is then moved together with the target rather
            // than relinked.
            ContainerNode targetNodePositivePort = null;
            ContainerNode targetNodeNegativePort = null;
            ContainerNode targetNodeParentPosition = null;
            ContainerNode targetNodeBranchPosition = null;
            if (targetNode.Movement.CanInversion())
            {
                // GetStraightNode is called from each end toward the target, and either result may
                // be null. If CanInversion fails, all four slots stay null and the no-port branch
                // below runs.
                targetNodePositivePort = GetStraightNode(rootNode2, targetNode);
                targetNodeNegativePort = GetStraightNode(rootNode1, targetNode);
                // Wedge case on the negative end. It is skipped when rootNode2 is a cut-length
                // node.
                if (rootNode1.IsWedgeNode() && !IsCutLengthNode(Database, rootNode2))
                {
                    // The splitter is used only when rootNode2 is not a single-connection node
                    // with ID 0. Example: a rootNode2 with one link and ID 0 fails both tests and
                    // falls through to the three-argument WedgeReverseNode below.
                    if (rootNode2.ParentNodeCount + rootNode2.BranchNodeCount != 1 || rootNode2.ID != 0)
                    {
                        ContainerNode wedgeRootNode = GetWedgeSplitterNode(rootNode1.GetWedgeParentRouteNode(), rootNode1);
                        if (((wedgeRootNode != null)))
                        {
                            ContainerNode wedgePositive = wedgeRootNode.GetWedgeBranchRouteNode();
                            ContainerNode wedgeNegative = wedgeRootNode.GetWedgeParentRouteNode();
                            if (((wedgePositive != null) && (wedgeNegative != null)))
                            {
                                // The splitter and both of its wedge route nodes exist. The
                                // seven-argument WedgeReverseNode does the whole reversal, joints
                                // on rootNode2 are rebuilt, and the caller is told to continue
                                // from the splitter's branch route node.
                                targetNode.Movement.Set(true);
                                WedgeReverseNode(rootNode1, targetNode, rootNode2, targetNodePositivePort, wedgeRootNode, wedgePositive, wedgeNegative);
                                CreateJointAndNotch(rootNode2);
                                nextNode1 = wedgePositive;
                                GC.KeepAlive(this);
                                return;
                            }
                        }
                    }
                    // Otherwise, a true result from the three-argument WedgeReverseNode clears the
                    // positive port, so that port is not relinked later.
                    if (((targetNodePositivePort != null)) && WedgeReverseNode(rootNode1, rootNode2, targetNodePositivePort))
                    {
                        targetNodePositivePort = null;
                    }
                }
                // Mirror of the block above with the ends exchanged. Here rootNode2 is the wedge,
                // rootNode1 must not be cut-length, and the negative port is the one handed on or
                // cleared.
                if (rootNode2.IsWedgeNode() && !IsCutLengthNode(Database, rootNode1))
                {
                    if (rootNode1.ParentNodeCount + rootNode1.BranchNodeCount != 1 || rootNode1.ID != 0)
                    {
                        ContainerNode wedgeRootNode = GetWedgeSplitterNode(rootNode2.GetWedgeParentRouteNode(), rootNode2);
                        if (((wedgeRootNode != null)))
                        {
                            ContainerNode wedgePositive = wedgeRootNode.GetWedgeBranchRouteNode();
                            ContainerNode wedgeNegative = wedgeRootNode.GetWedgeParentRouteNode();
                            if (((wedgePositive != null) && (wedgeNegative != null)))
                            {
                                targetNode.Movement.Set(true);
                                WedgeReverseNode(rootNode2, targetNode, rootNode1, targetNodeNegativePort, wedgeRootNode, wedgePositive, wedgeNegative);
                                CreateJointAndNotch(rootNode1);
                                nextNode1 = wedgePositive;
                                GC.KeepAlive(this);
                                return;
                            }
                        }
                    }
                    if (((targetNodeNegativePort != null)) && WedgeReverseNode(rootNode2, rootNode1, targetNodeNegativePort))
                    {
                        targetNodeNegativePort = null;
                    }
                }



                // A port for which IsEdgeCapeMoveRoute is true moves into its position slot when
                // the other port is missing or is also an edge-cape. The first test has already
                // cleared targetNodePositivePort, so two edge-cape ports both move: positive to
                // ParentPosition, negative to BranchPosition. A single edge-cape port beside an
                // ordinary port stays a port.
                System.Boolean isEdgecape2 = IsEdgeCapeMoveRoute(targetNodePositivePort);
                System.Boolean isEdgecape1 = IsEdgeCapeMoveRoute(targetNodeNegativePort);
                if (isEdgecape2)
                {
                    if (targetNodeNegativePort == null || isEdgecape1)
                    {
                        targetNodeParentPosition = targetNodePositivePort;
                        targetNodePositivePort = null;
                    }
                }
                if (isEdgecape1)
                {
                    if (targetNodePositivePort == null || isEdgecape2 == true)
                    {
                        targetNodeBranchPosition = targetNodeNegativePort;
                        targetNodeNegativePort = null;
                    }
                }
            }

            // This branch runs when no ordinary port is left. That happens when none was straight,
            // when inversion was not possible, or when the ports were taken as wedges or
            // edge-capes. It measures the bend angles, reverses the target and tries to keep those
            // angles.
            if (targetNodePositivePort == null && targetNodeNegativePort == null)
            {
                // If an edge-cape node was moved out, the replacement port is the first other
                // route node at rootNode2 besides the target and that edge-cape node. Otherwise
                // the single other route node at rootNode2 is used. Either result may be null.
                if (((targetNodeParentPosition != null)))
                {
                    ContainerNode[] lineNodes = { targetNode, targetNodeParentPosition };
                    List<ContainerNode> routeNodes = GetRouteNode_OtherRouteNodes(rootNode2, lineNodes);
                    if (routeNodes != null && routeNodes.Count > 0)
                    {
                        targetNodePositivePort = routeNodes[0];
                    }
                }
                else
                {
                    targetNodePositivePort = GetRouteNode_OtherRouteNode(rootNode2, targetNode);
                }
                if (((targetNodeBranchPosition != null)))
                {
                    ContainerNode[] lineNodes = { targetNode, targetNodeBranchPosition };
                    List<ContainerNode> routeNodes = GetRouteNode_OtherRouteNodes(rootNode1, lineNodes);
                    if (routeNodes != null && routeNodes.Count > 0)
                    {
                        targetNodeNegativePort = routeNodes[0];
                    }
                }
                else
                {
                    targetNodeNegativePort = GetRouteNode_OtherRouteNode(rootNode1, targetNode);
                }
                // tiltRote selects how directions are compared: true uses tilt-removed vectors,
                // false uses raw vectors. It turns false when a port bends away from the target in
                // a plane whose normal has near-zero Z. Example: target (1,0,0) and port (0,0,1)
                // give cross (0,-1,0) with Z 0, so false; port (0,1,0) gives (0,0,1) and it stays
                // true. Parallel directions never change it.
                System.Boolean tiltRote = true;
                if (((targetNodePositivePort != null)))
                {
                    if (!targetNode.Movement.Vector.IsParallel(targetNodePositivePort.Movement.Vector))
                    {
                        Point crossVector = Point.Cross(targetNode.Movement.Vector, targetNodePositivePort.Movement.Vector);
                        crossVector = crossVector.UnitVector();
                        if (ValleLia.Math.Calc.IsNearZero(crossVector.Z))
                        {
                            tiltRote = false;
                        }
                    }
                }
                // The negative port is checked only while tiltRote is still true, because a single
                // false result is enough.
                if (tiltRote && targetNodeNegativePort != null)
                {
                    if (!targetNode.Movement.Vector.IsParallel(targetNodeNegativePort.Movement.Vector))
                    {
                        Point crossVector = Point.Cross(targetNode.Movement.Vector, targetNodeNegativePort.Movement.Vector);
                        crossVector = crossVector.UnitVector();
                        if (ValleLia.Math.Calc.IsNearZero(crossVector.Z))
                        {
                            tiltRote = false;
                        }
                    }
                }

                // vecPositive and vecNegative are the target's directions toward each end. They
                // are read before the target is changed.
                Point vecPositive;
                Point vecNegative;
                if (tiltRote)
                {
                    vecPositive = targetNode.GetRemoveTiltVector(rootNode2);
                    vecNegative = targetNode.GetRemoveTiltVector(rootNode1);
                }
                else
                {
                    vecPositive = targetNode.GetVector(rootNode2);
                    vecNegative = targetNode.GetVector(rootNode1);
                }

                // angleTarget2 and angleTarget1 are the current bend angles between the target and
                // each port, and serve as the goal after the reversal. A missing port leaves 0,
                // and both values are normalised with Angle.ReviseHalf180.
                System.Double angleTarget2 = 0;
                if (targetNodePositivePort != null)
                {
                    angleTarget2 = Point.Angle(vecPositive, targetNodePositivePort.GetRemoveTiltVector(rootNode2));
                }
                System.Double angleTarget1 = 0;
                if (targetNodeNegativePort != null)
                {
                    angleTarget1 = Point.Angle(vecNegative, targetNodeNegativePort.GetRemoveTiltVector(rootNode1));
                }

                angleTarget2 = Angle.ReviseHalf180(angleTarget2);
                angleTarget1 = Angle.ReviseHalf180(angleTarget1);

                // Wedges on the target are collected before Set(true), so they can be moved across
                // with WedgeTransfer once the target has changed.
                List<ContainerNode> wedgeList = GetWedgeList(targetNode, false);
                targetNode.Movement.Set(true);
                // Ends here when either main node has exactly one connection, unless the edge-cape
                // slot on the opposite side is filled (BranchPosition for rootNode2,
                // ParentPosition for rootNode1). On the way out, module-related nodes get one more
                // Set(true).
                if ((rootNode2.ParentNodeCount + rootNode2.BranchNodeCount == 1 && targetNodeBranchPosition == null)
                    ||
                    (rootNode1.ParentNodeCount + rootNode1.BranchNodeCount == 1 && targetNodeParentPosition == null))
                {
                    if (IsModuleRouteNode(targetNode) || IsModuleNodeAndRouteNode(rootNode2) || IsModuleNodeAndRouteNode(rootNode1))
                    {
                        targetNode.Movement.Set(true);
                    }

                    GC.KeepAlive(this);
                    return;
                }
                else if (rootNode2.Movement.CanChangeParts() &&
                         rootNode1.Movement.CanChangeParts() &&
                         !IsModuleNodeAndRouteNode(rootNode2) &&
                         !IsModuleNodeAndRouteNode(rootNode1) &&
                         IsMatchPortNoForShapeType(rootNode2, targetNode) &&
                         IsMatchPortNoForShapeType(rootNode1, targetNode))
                {
                    // Reached only when both ends can change parts, neither end is a module route
                    // node, and both port numbers match the shape type. With tiltRote, the target
                    // and any edge-cape nodes have their tilt reversed and both ends are
                    // re-originated and trimmed, so the vectors are read again afterwards. Without
                    // tiltRote, only the vectors are reread.
                    if ((tiltRote))
                    {
                        targetNode.Movement.ReverseTilt();
                        if (((targetNodeParentPosition != null)))
                        {
                            targetNodeParentPosition.Movement.ReverseTilt();
                        }
                        if (((targetNodeBranchPosition != null)))
                        {
                            targetNodeBranchPosition.Movement.ReverseTilt();
                        }
                        SetOrignPoint(rootNode2);
                        TrimNode(rootNode2);
                        SetOrignPoint(rootNode1);
                        TrimNode(rootNode1);
                        vecPositive = targetNode.GetRemoveTiltVector(rootNode2);
                        vecNegative = targetNode.GetRemoveTiltVector(rootNode1);
                    }
                    else
                    {
                        vecPositive = targetNode.GetVector(rootNode2);
                        vecNegative = targetNode.GetVector(rootNode1);
                    }

                    // rmngAngle1 and rmngAngle2 are the bend angles after the reversal. They are
                    // compared with angleTarget2 and angleTarget1, measured before it.
                    System.Double rmngAngle1 = 0;
                    if (targetNodePositivePort != null)
                    {
                        rmngAngle1 = Point.Angle(vecPositive, targetNodePositivePort.GetRemoveTiltVector(rootNode2));
                    }
                    System.Double rmngAngle2 = 0;
                    if (targetNodeNegativePort != null)
                    {
                        rmngAngle2 = Point.Angle(vecNegative, targetNodeNegativePort.GetRemoveTiltVector(rootNode1));
                    }
                    rmngAngle1 = Angle.ReviseHalf180(rmngAngle1);
                    rmngAngle2 = Angle.ReviseHalf180(rmngAngle2);

                    // vecT is the target's own direction. Each rotation axis below is the cross
                    // product of a port's XY direction with it.
                    Point vecT;
                    if (tiltRote)
                    {
                        vecT = targetNode.GetRemoveTiltVector();
                    }
                    else
                    {
                        vecT = targetNode.GetVector();
                    }
                    // chkHalf1 and chkHalf2 mark a side whose bend angle changed and whose port is
                    // not parallel to vecT. A parallel port would give a zero cross product and so
                    // no rotation axis.
                    System.Boolean chkHalf1 = false;
                    if (targetNodePositivePort != null && !Angle.IsNear(angleTarget2, rmngAngle1))
                    {
                        if (!targetNodePositivePort.Movement.XYVector.IsParallel(vecT))
                        {
                            chkHalf1 = true;
                        }
                    }
                    System.Boolean chkHalf2 = false;
                    if (targetNodeNegativePort != null && !Angle.IsNear(angleTarget1, rmngAngle2))
                    {
                        if (!targetNodeNegativePort.Movement.XYVector.IsParallel(vecT))
                        {
                            chkHalf2 = true;
                        }
                    }

                    // A target that is already being moved in this remake is not turned again.
                    if (targetNode.IsOnRemakeMove())
                    {
                        chkHalf1 = false;
                        chkHalf2 = false;
                    }

                    // exitLoop records that a turn was made. matrix collects the net turn so the
                    // edge-cape nodes can be turned the same way later, and nodecenterPoint is the
                    // pivot.
                    System.Boolean exitLoop = false;
                    Point nodecenterPoint = default(Point);
                    Matrix matrix = default(Matrix);
                    if ((chkHalf1))
                    {
                        if ((chkHalf2))
                        {
                            #region 両方向角度補正

                            exitLoop = true;
                            // Both sides changed, but only one side is corrected by turning. The
                            // positive side is chosen when the negative port is not being remade
                            // and has a nonzero ID, or when the positive port is being remade with
                            // ID 0. Otherwise the negative side is turned.
                            if ((!targetNodeNegativePort.IsOnRemakeMove() && targetNodeNegativePort.ID != 0) ||
                                (targetNodePositivePort.IsOnRemakeMove() && targetNodePositivePort.ID == 0))
                            {
                                // The axis is perpendicular to both the port's XY direction and
                                // the target, and the pivot is the end point E of the target's
                                // line.
                                Point targetVec = Point.Cross(targetNodePositivePort.Movement.XYVector, vecT);

                                targetVec = targetVec.UnitVector();
                                Line routeLine = targetNode.Movement.GetLine();
                                nodecenterPoint = routeLine.E;
                                // Turning by the angle difference restores the old angle in one of
                                // the two possible directions. Example: angleTarget2 = 30 and
                                // rmngAngle1 = 50 give angle 20; the target is turned +20 and the
                                // angle toward the port is measured again.
                                System.Double angle = System.Math.Abs(angleTarget2 - rmngAngle1);
                                Matrix matrix2 = Matrix.RotationV(targetVec, angle);
                                matrix = matrix2;
                                // The shift by -nodecenterPoint before Rotate and +nodecenterPoint
                                // after makes the turn happen about the pivot. The same pattern is
                                // used for every turn below.
                                targetNode.Movement.Move(-nodecenterPoint);
                                targetNode.Movement.Rotate(matrix2);
                                Point checkNodePoint = targetNode.GetRemoveTiltVector(rootNode2);
                                if (tiltRote == false)
                                {
                                    checkNodePoint = targetNode.GetVector(rootNode2);
                                }
                                Point checkNextNode = targetNodePositivePort.GetRemoveTiltVector(rootNode2);
                                System.Double rot2check = Point.Angle(checkNodePoint, checkNextNode);
                                rot2check = Angle.ReviseHalf180(rot2check);

                                // If the measured angle still differs from angleTarget2, the turn
                                // went the wrong way. Rotating by -2×angle gives a net -angle; in
                                // the example, +20 then -40 makes -20. matrix is multiplied by the
                                // same step so it keeps the net turn.
                                if (Angle.IsNear(rot2check, angleTarget2) == false)
                                {
                                    matrix2 = Matrix.RotationV(targetVec, -(angle * 2));
                                    matrix.op_MultiplicationAssignment(matrix2);
                                    targetNode.Movement.Rotate(matrix2);
                                    angle = -angle;
                                }

                                targetNode.Movement.Move(nodecenterPoint);

                                // The turn must not spoil the other side. If the normalised
                                // negative-side angle is below 89.999, the turn is undone about
                                // the same pivot and matrix records the undo. Otherwise rootNode2
                                // is re-originated and trimmed, and the positive port is passed to
                                // RouteReverseNode with the same group and loop-check set.
                                Point checkedNextNode1 = targetNode.GetRemoveTiltVector(rootNode1);
                                if (tiltRote == false)
                                {
                                    checkedNextNode1 = targetNode.GetVector(rootNode1);
                                }
                                Point checkeddNextNode2 = targetNodeNegativePort.GetRemoveTiltVector(rootNode1);
                                System.Double rot1check = Point.Angle(checkedNextNode1, checkeddNextNode2);
                                if (Angle.ReviseHalf180(rot1check) < 89.999)
                                {
                                    targetNode.Movement.Move(-nodecenterPoint);
                                    matrix2 = Matrix.RotationV(targetVec, -angle);
                                    matrix.op_MultiplicationAssignment(matrix2);
                                    targetNode.Movement.Rotate(matrix2);
                                    targetNode.Movement.Move(nodecenterPoint);
                                }
                                else
                                {
                                    SetOrignPoint(rootNode2);
                                    TrimNode(rootNode2);
                                    RouteReverseNode(targetNodePositivePort, group, loopCheckNodes);
                                }
                            }
                            else
                            {
                                // Same steps for the negative side, using the start point S of the
                                // target's line as pivot and angleTarget1 and rmngAngle2 as the
                                // angles. The final check here looks at the positive side instead.
                                Point targetVec = Point.Cross(targetNodeNegativePort.Movement.XYVector, vecT);

                                targetVec = targetVec.UnitVector();
                                Line line = targetNode.Movement.GetLine();
                                nodecenterPoint = line.S;
                                System.Double angle = System.Math.Abs(angleTarget1 - rmngAngle2);
                                Matrix matrix2 = Matrix.RotationV(targetVec, angle);
                                matrix = matrix2;
                                targetNode.Movement.Move(-nodecenterPoint);
                                targetNode.Movement.Rotate(matrix2);
                                Point checkedNextNode1 = targetNode.GetRemoveTiltVector(rootNode1);
                                if (tiltRote == false)
                                {
                                    checkedNextNode1 = targetNode.GetVector(rootNode1);
                                }
                                Point checkeddNextNode2 = targetNodeNegativePort.GetRemoveTiltVector(rootNode1);
                                System.Double rot1check = Point.Angle(checkedNextNode1, checkeddNextNode2);
                                rot1check = Angle.ReviseHalf180(rot1check);

                                if (Angle.IsNear(rot1check, angleTarget1) == false)
                                {
                                    matrix2 = Matrix.RotationV(targetVec, -(angle * 2));
                                    matrix.op_MultiplicationAssignment(matrix2);
                                    targetNode.Movement.Rotate(matrix2);
                                    angle = -angle;
                                }

                                targetNode.Movement.Move(nodecenterPoint);

                                Point checkNodePoint = targetNode.GetRemoveTiltVector(rootNode2);
                                if (tiltRote == false)
                                {
                                    checkNodePoint = targetNode.GetVector(rootNode2);
                                }
                                Point checkNextNode = targetNodePositivePort.GetRemoveTiltVector(rootNode2);
                                System.Double rot2check = Point.Angle(checkNodePoint, checkNextNode);
                                if (Angle.ReviseHalf180(rot2check) < 89.999)
                                {
                                    targetNode.Movement.Move(-nodecenterPoint);
                                    matrix2 = Matrix.RotationV(targetVec, -angle);
                                    matrix.op_MultiplicationAssignment(matrix2);
                                    targetNode.Movement.Rotate(matrix2);
                                    targetNode.Movement.Move(nodecenterPoint);
                                }
                                else if (targetNodeParentPosition == null && targetNodeBranchPosition == null)
                                {
                                    // Unlike the positive-side case, the trim and recursive call
                                    // here happen only when no edge-cape node was moved out.
                                    SetOrignPoint(rootNode1);
                                    TrimNode(rootNode1);
                                    RouteReverseNode(targetNodeNegativePort, group, loopCheckNodes);
                                }
                            }
                            // Both ports are cleared, so neither is relinked. This also sends
                            // control into the final block at the end of this branch.
                            targetNodePositivePort = null;
                            targetNodeNegativePort = null;

                            #endregion
                        }
                        else
                        {
                            #region 正方向のみ角度補正

                            // Only the positive side changed. The target is turned about E as
                            // above, and then the negative port is tested for being parallel to
                            // the target instead of for its angle.
                            exitLoop = true;

                            Point targetVec = Point.Cross(targetNodePositivePort.Movement.XYVector, vecT);

                            targetVec = targetVec.UnitVector();
                            Line routeLine = targetNode.Movement.GetLine();
                            nodecenterPoint = routeLine.E;
                            System.Double angle = System.Math.Abs(angleTarget2 - rmngAngle1);
                            Matrix matrix2 = Matrix.RotationV(targetVec, angle);
                            matrix = matrix2;
                            targetNode.Movement.Move(-nodecenterPoint);
                            targetNode.Movement.Rotate(matrix2);
                            Point checkNodePoint = targetNode.GetRemoveTiltVector(rootNode2);
                            if (tiltRote == false)
                            {
                                checkNodePoint = targetNode.GetVector(rootNode2);
                            }
                            Point checkNextNode = targetNodePositivePort.GetRemoveTiltVector(rootNode2);
                            System.Double rot2check = Point.Angle(checkNodePoint, checkNextNode);
                            rot2check = Angle.ReviseHalf180(rot2check);

                            if (Angle.IsNear(rot2check, angleTarget2) == false)
                            {
                                // Here angle is negated after flipping, so the later undo
                                // turns back by the rotation actually kept.
                                matrix2 = Matrix.RotationV(targetVec, -(angle * 2));
                                matrix.op_MultiplicationAssignment(matrix2);
                                targetNode.Movement.Rotate(matrix2);
                                angle = -angle;
                            }

                            targetNode.Movement.Move(nodecenterPoint);

                            // targetDirection follows tiltRote: the XY direction when tilt is
                            // removed, the full direction otherwise.
                            Point targetDirection = targetNode.Movement.XYVector;
                            if (tiltRote == false)
                            {
                                targetDirection = targetNode.Movement.Vector;
                            }
                            // If the negative port is still parallel, the turn is undone only when
                            // an edge-cape node was moved out. Otherwise the positive end is
                            // trimmed, and the positive port is passed to RouteReverseNode and
                            // then cleared. If the positive port is kept and no edge-cape node was
                            // moved out, control falls through to the relinking code after this
                            // branch.
                            if (targetNodeNegativePort != null && targetNodeNegativePort.Movement.XYVector.IsParallel(targetDirection))
                            {
                                if (targetNodeParentPosition != null || targetNodeBranchPosition != null)
                                {
                                    matrix2 = Matrix.RotationV(targetVec, -angle);
                                    matrix.op_MultiplicationAssignment(matrix2);
                                    targetNode.Movement.Move(-nodecenterPoint);
                                    targetNode.Movement.Rotate(matrix2);
                                    targetNode.Movement.Move(nodecenterPoint);
                                }
                            }
                            else
                            {
                                SetOrignPoint(rootNode2);
                                TrimNode(rootNode2);
                                RouteReverseNode(targetNodePositivePort, group, loopCheckNodes);
                                targetNodePositivePort = null;
                            }
                            targetNodeNegativePort = null;

                            #endregion
                        }
                    }
                    else
                    {
                        if ((chkHalf2))
                        {
                            #region 負方向のみ角度補正

                            // Mirror of the positive-only case for the negative side, pivoting on
                            // S and checking the positive port for being parallel.
                            exitLoop = true;
                            Point targetVec = Point.Cross(targetNodeNegativePort.Movement.XYVector, vecT);

                            targetVec = targetVec.UnitVector();
                            Line line = targetNode.Movement.GetLine();
                            nodecenterPoint = line.S;
                            System.Double angle = System.Math.Abs(angleTarget1 - rmngAngle2);
                            Matrix matrix2 = Matrix.RotationV(targetVec, angle);
                            matrix = matrix2;

                            targetNode.Movement.Move(-nodecenterPoint);
                            targetNode.Movement.Rotate(matrix2);

                            Point checkedNextNode1 = targetNode.GetRemoveTiltVector(rootNode1);
                            if (tiltRote == false)
                            {
                                checkedNextNode1 = targetNode.GetVector(rootNode1);
                            }
                            Point checkeddNextNode2 = targetNodeNegativePort.GetRemoveTiltVector(rootNode1);
                            System.Double rot1check = Point.Angle(checkedNextNode1, checkeddNextNode2);
                            rot1check = Angle.ReviseHalf180(rot1check);

                            if (Angle.IsNear(rot1check, angleTarget1) == false)
                            {
                                matrix2 = Matrix.RotationV(targetVec, -(angle * 2));
                                matrix.op_MultiplicationAssignment(matrix2);
                                targetNode.Movement.Rotate(matrix2);
                                angle = -angle;
                            }

                            targetNode.Movement.Move(nodecenterPoint);

                            Point targetDirection = targetNode.Movement.XYVector;
                            if (tiltRote == false)
                            {
                                targetDirection = targetNode.Movement.Vector;
                            }
                            if (targetNodePositivePort != null && targetNodePositivePort.Movement.XYVector.IsParallel(targetDirection))
                            {
                                if (targetNodeParentPosition != null || targetNodeBranchPosition != null)
                                {
                                    matrix2 = Matrix.RotationV(targetVec, -angle);
                                    matrix.op_MultiplicationAssignment(matrix2);
                                    targetNode.Movement.Move(-nodecenterPoint);
                                    targetNode.Movement.Rotate(matrix2);
                                    targetNode.Movement.Move(nodecenterPoint);
                                }
                            }
                            else
                            {
                                SetOrignPoint(rootNode1);
                                TrimNode(rootNode1);
                                // Recursion here continues along the negative port, which is then
                                // cleared.
                                RouteReverseNode(targetNodeNegativePort, group, loopCheckNodes);
                                targetNodeNegativePort = null;
                            }
                            targetNodePositivePort = null;

                            #endregion
                        }
                        else
                        {
                            // Neither side needs a turn, so both ports are dropped and the final
                            // block below runs.
                            targetNodePositivePort = null;
                            targetNodeNegativePort = null;
                        }
                    }

                    // Final block of the no-port path, entered when both ports are gone or an
                    // edge-cape node was moved out. It turns each edge-cape node and its main node
                    // by the collected matrix and commits and moves them. It then rebuilds joints
                    // at both ends, moves wedges across and, with tiltRote, adjusts the height
                    // before returning.
                    if ((targetNodePositivePort == null && targetNodeNegativePort == null) ||
                        targetNodeParentPosition != null ||
                        targetNodeBranchPosition != null)
                    {
                        if (((targetNodeParentPosition != null)))
                        {
                            // The edge-cape node's main node on the far side is chosen. That is
                            // its parent-side main node, or its branch-side main node when the
                            // parent side is rootNode2 itself.
                            ContainerNode parentNode = targetNodeParentPosition.GetMainNodeOfParentSide();
                            if (object.ReferenceEquals(parentNode, rootNode2))
                            {
                                parentNode = targetNodeParentPosition.GetMainNodeOfBranchSide();
                            }

                            // Only when a turn was made do the edge-cape node and its main node
                            // get the target's pivot and matrix, so they follow the target.
                            if (exitLoop)
                            {
                                targetNodeParentPosition.Movement.Move(-nodecenterPoint);
                                targetNodeParentPosition.Movement.Rotate(matrix);
                                targetNodeParentPosition.Movement.Move(nodecenterPoint);
                                parentNode.Movement.Move(-nodecenterPoint);
                                parentNode.Movement.Rotate(matrix);
                                parentNode.Movement.Move(nodecenterPoint);
                            }
                            targetNodeParentPosition.Movement.Set(true);
                            // RouteEdgeCapeMove runs with false here, and again with true after
                            // the joints and wedges are redone.
                            RouteEdgeCapeMove(targetNodeParentPosition, false);
                            CreateJointAndNotch(parentNode);
                        }
                        if (((targetNodeBranchPosition != null)))
                        {
                            ContainerNode parentNode = targetNodeBranchPosition.GetMainNodeOfParentSide();
                            if (object.ReferenceEquals(parentNode, rootNode1))
                            {
                                parentNode = targetNodeBranchPosition.GetMainNodeOfBranchSide();
                            }
                            if (exitLoop)
                            {
                                targetNodeBranchPosition.Movement.Move(-nodecenterPoint);
                                targetNodeBranchPosition.Movement.Rotate(matrix);
                                targetNodeBranchPosition.Movement.Move(nodecenterPoint);
                                parentNode.Movement.Move(-nodecenterPoint);
                                parentNode.Movement.Rotate(matrix);
                                parentNode.Movement.Move(nodecenterPoint);
                            }
                            targetNodeBranchPosition.Movement.Set(true);
                            RouteEdgeCapeMove(targetNodeBranchPosition, false);
                            CreateJointAndNotch(parentNode);
                        }
                        // Joints and notches at both ends are rebuilt after the edge-cape moves
                        // and before the wedges are transferred.
                        CreateJointAndNotch(rootNode2);
                        CreateJointAndNotch(rootNode1);

                        {
                            System.Int64 wedgeListIndex;
                            if (wedgeList.Count > 0)
                            {
                                for (wedgeListIndex = 0; wedgeListIndex < wedgeList.Count; wedgeListIndex++)
                                {
                                    WedgeTransfer(wedgeList[(int)wedgeListIndex]);
                                }
                            }
                        }
                        if (((targetNodeParentPosition != null)))
                        {
                            RouteEdgeCapeMove(targetNodeParentPosition, true);
                        }
                        if (((targetNodeBranchPosition != null)))
                        {
                            RouteEdgeCapeMove(targetNodeBranchPosition, true);
                        }
                        if ((tiltRote))
                        {
                            HeightAdjust(targetNode);
                        }
                        GC.KeepAlive(this);
                        return;
                    }
                }
                else
                {
                    if (IsModuleRouteNode(targetNode) || IsModuleNodeAndRouteNode(rootNode2) || IsModuleNodeAndRouteNode(rootNode1))
                    {
                        targetNode.Movement.Set(true);
                    }

                    GC.KeepAlive(this);
                    return;
                }
            }
            else if (rootNode2.Movement.CanChangeParts() == false && rootNode2.Movement.CanMove() == false
                     ||
                     rootNode2.IsWedgeNode())
            {
                List<ContainerNode> wedgeList = GetWedgeList(targetNode, false);
                if ((IsCutLengthNode(Database, rootNode1) && targetNodeNegativePort != null))
                {
                    RemoveNotch(rootNode2);
                    RemoveNotch(rootNode1);
                    RemoveNode(targetNodeNegativePort, rootNode1);
                    RemoveNode(targetNodeNegativePort, targetNode);
                    TrimNode(rootNode2);
                    System.Int64 wedgeNo;
                    if (((wedgeList.Count > 0)))
                    {
                        for (wedgeNo = 0; wedgeNo < wedgeList.Count; wedgeNo++)
                        {
                            WedgeTransfer(wedgeList[(int)wedgeNo], targetNode, targetNodeNegativePort);
                        }
                    }
                    nextNode1 = targetNodeNegativePort;
                }
                GC.KeepAlive(this);
                return;

            }
            else if (rootNode1.Movement.CanChangeParts() == false && rootNode1.Movement.CanMove() == false
                     ||
                     rootNode1.IsWedgeNode())
            {
                // Mirror of the branch above for a fixed or wedge rootNode1, using rootNode2 and
                // the positive port.
                List<ContainerNode> wedgeList = GetWedgeList(targetNode, false);
                if ((IsCutLengthNode(Database, rootNode2) && targetNodePositivePort != null))
                {
                    RemoveNotch(rootNode1);
                    RemoveNotch(rootNode2);
                    RemoveNode(targetNodePositivePort, rootNode2);
                    RemoveNode(targetNodePositivePort, targetNode);
                    TrimNode(rootNode1);
                    System.Int64 wedgeNo;
                    if (((wedgeList.Count > 0)))
                    {
                        for (wedgeNo = 0; wedgeNo < wedgeList.Count; wedgeNo++)
                        {
                            WedgeTransfer(wedgeList[(int)wedgeNo], targetNode, targetNodePositivePort);
                        }
                    }
                    nextNode1 = targetNodePositivePort;
                }
                GC.KeepAlive(this);
                return;

            }

            // Guards for the relinking path: neither end may be a module route node or a
            // poly-header part, and the port numbers must match the shape type at both ends.
            if (IsModuleNodeAndRouteNode(rootNode2) || IsModuleNodeAndRouteNode(rootNode1)
                ||
                IsPolyHeaderParts(rootNode2) || IsPolyHeaderParts(rootNode1) ||
                IsMatchPortNoForShapeType(rootNode2, targetNode) == false)
            {
                GC.KeepAlive(this);
                return;
            }
            if (IsMatchPortNoForShapeType(rootNode1, targetNode) == false)
            {
                GC.KeepAlive(this);
                return;
            }

            //反対側のノードを求める
            ContainerNode topNode11 = targetNode.GetNodeOfNodeSide(rootNode2);
            // topNode11 and topNode21 are the target's neighbours toward rootNode2 and rootNode1.
            // topNode12 and topNode22 are the ports' neighbours toward the same main nodes, or the
            // main node itself when that port is missing.
            ContainerNode topNode12 = rootNode2;
            if (((targetNodePositivePort != null)))
            {
                topNode12 = targetNodePositivePort.GetNodeOfNodeSide(rootNode2);
            }
            ContainerNode topNode21 = targetNode.GetNodeOfNodeSide(rootNode1);
            ContainerNode topNode22 = rootNode1;
            if (((targetNodeNegativePort != null)))
            {
                topNode22 = targetNodeNegativePort.GetNodeOfNodeSide(rootNode1);
            }
            // Connection counts are stored before relinking, so the shape check further down can
            // tell whether an end lost connections.
            System.Int64 rootParentBranchCount = rootNode2.ParentNodeCount + rootNode2.BranchNodeCount;
            System.Int64 rootParentBranchCount2 = rootNode1.ParentNodeCount + rootNode1.BranchNodeCount;
            System.Boolean isParentSide = rootNode2.IsParentSide(targetNodePositivePort) && rootNode1.IsParentSide(targetNodeNegativePort);
            // Without a positive port, a target neighbour toward rootNode1 that is not rootNode1
            // itself loses its route notch, and rootNode1 takes its place. The case without a
            // negative port does the same for rootNode2. A null topNode12 or topNode22 ends the
            // call.
            if ((targetNodePositivePort == null))
            {
                if (!object.ReferenceEquals(topNode21, rootNode1))
                {
                    RemoveNotchForRoute(rootNode1, topNode21);
                    topNode21 = rootNode1;
                }
            }
            if (((topNode12 == null)))
            {
                GC.KeepAlive(this);
                return;
            }
            if ((targetNodeNegativePort == null))
            {
                if (!object.ReferenceEquals(topNode11, rootNode2))
                {
                    RemoveNotchForRoute(rootNode2, topNode11);
                    topNode11 = rootNode2;
                }
            }
            if ((topNode22 == null))
            {
                GC.KeepAlive(this);
                return;
            }
            // If the target and both ports share the same neighbours (topNode11 is topNode12 and
            // topNode21 is topNode22), Swap exchanges the target's two sides directly. Otherwise
            // the route nodes at rootNodesIndex1 and rootNodesIndex2 have their sides replaced
            // crosswise, each taking the other side's port neighbour.
            if (object.ReferenceEquals(topNode11, topNode12))
            {
                if (object.ReferenceEquals(topNode21, topNode22))
                {
                    targetNode.Swap(topNode11, topNode21);
                }
                else
                {
                    nodes[rootNodesIndex1].ReplaceOfNodeSide(topNode11, topNode22);
                    nodes[rootNodesIndex2].ReplaceOfNodeSide(topNode21, topNode12);
                }
            }
            else
            {
                nodes[rootNodesIndex2].ReplaceOfNodeSide(topNode21, topNode12);
                nodes[rootNodesIndex1].ReplaceOfNodeSide(topNode11, topNode22);
            }
            // Each port and each old neighbour is then pointed at its new partner, and both ports
            // are marked RemakeUnconditional. topNode12 and topNode22 are known to be non-null
            // here, so they are relinked without a check.
            if (((targetNodeNegativePort != null)))
            {
                targetNodeNegativePort.ReplaceOfNodeSide(topNode22, topNode11);
                targetNodeNegativePort.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
            }
            if (((targetNodePositivePort != null)))
            {
                targetNodePositivePort.ReplaceOfNodeSide(topNode12, topNode21);
                targetNodePositivePort.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
            }
            if (((topNode11 != null)))
            {
                topNode11.ReplaceOfNodeSide(targetNode, targetNodeNegativePort);
            }
            if (((topNode21 != null)))
            {
                topNode21.ReplaceOfNodeSide(targetNode, targetNodePositivePort);
            }
            topNode12.ReplaceOfNodeSide(targetNodePositivePort, targetNode);
            topNode22.ReplaceOfNodeSide(targetNodeNegativePort, targetNode);

            // Size and sub-set sync after relinking. chainedItemRootNode2 belongs to the positive
            // port and chainedItemRootNode1 to the negative port, not to the main nodes.
            ChainedItem chainedItemRootNode2 = GetChainedItem(targetNodePositivePort);
            ChainedItem chainedItemRootNode1 = GetChainedItem(targetNodeNegativePort);
            ChainedItem chainedItemTargetNode = GetChainedItem(targetNode);
            if (((chainedItemRootNode2 != null) && (chainedItemRootNode1 != null) && (chainedItemTargetNode != null)))
            {
                // Sizes are copied only when the target matches exactly one of the two port items
                // under the document's size table. Example: the target equals the positive-port
                // item but not the negative one, so the negative-port item takes the target's
                // normal and the target's work size becomes that item's size. All three nodes get
                // RemakeSize.
                if ((
                    ((chainedItemTargetNode.Size != null) && (chainedItemRootNode2.Size != null) && (chainedItemRootNode1.Size != null))
                    &&
                    (
                     ((chainedItemTargetNode.IsEqualsSize(chainedItemRootNode2, Size.GetSizeTable(this.DocumentSettings)) != (chainedItemTargetNode.IsEqualsSize(chainedItemRootNode1, Size.GetSizeTable(this.DocumentSettings))))
                      ))))
                {
                    if ((chainedItemTargetNode.IsEqualsSize(chainedItemRootNode2, Size.GetSizeTable(this.DocumentSettings))))
                    {
                        chainedItemRootNode1.SetRectDuctNormal(chainedItemTargetNode.Normal);
                        targetNode.SetWorkSize(chainedItemRootNode1.Size);
                    }
                    else
                    {
                        chainedItemRootNode2.SetRectDuctNormal(chainedItemTargetNode.Normal);
                        targetNode.SetWorkSize(chainedItemRootNode2.Size);
                    }
                    targetNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                    rootNode2.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                    rootNode1.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                }

                // When the target and the positive-port item agree on being rectangular duct and
                // the negative-port item differs, the target and rootNode2 take the negative
                // port's PartsSubSetID. The second test mirrors this for rootNode1 with the
                // positive port's ID. RemakeAttribute is set only when an ID actually changes.
                if (((chainedItemTargetNode.Size != null && chainedItemRootNode2.Size != null && chainedItemRootNode1.Size != null)))
                {
                    if ((chainedItemTargetNode.Size.IsRectDuctType() && chainedItemRootNode2.Size.IsRectDuctType() && !chainedItemRootNode1.Size.IsRectDuctType()) ||
                        (!chainedItemTargetNode.Size.IsRectDuctType() && !chainedItemRootNode2.Size.IsRectDuctType() && chainedItemRootNode1.Size.IsRectDuctType()))
                    {
                        if ((targetNode.PartsSubSetID != targetNodeNegativePort.PartsSubSetID))
                        {
                            targetNode.PartsSubSetID = targetNodeNegativePort.PartsSubSetID;
                            rootNode2.PartsSubSetID = targetNodeNegativePort.PartsSubSetID;
                            targetNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                            rootNode2.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                        }
                    }
                    if ((chainedItemTargetNode.Size.IsRectDuctType() && chainedItemRootNode1.Size.IsRectDuctType() && !chainedItemRootNode2.Size.IsRectDuctType()) ||
                        (!chainedItemTargetNode.Size.IsRectDuctType() && !chainedItemRootNode1.Size.IsRectDuctType() && chainedItemRootNode2.Size.IsRectDuctType()))
                    {
                        if ((targetNode.PartsSubSetID != targetNodePositivePort.PartsSubSetID))
                        {
                            targetNode.PartsSubSetID = targetNodePositivePort.PartsSubSetID;
                            rootNode1.PartsSubSetID = targetNodePositivePort.PartsSubSetID;
                            targetNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                            rootNode1.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                        }
                    }
                }
            }
            else
            {
                // When one port has no chained item, only the other side is compared. A size
                // difference copies the target's normal to that port's item and that item's size
                // to the target. A rectangular target next to a non-rectangular port takes that
                // port's PartsSubSetID.
                if ((((chainedItemTargetNode != null) && (chainedItemTargetNode.Size != null))))
                {
                    if ((chainedItemRootNode2 != null) && (chainedItemRootNode2.Size != null) && (chainedItemRootNode1 == null))
                    {
                        if ((chainedItemTargetNode.IsEqualsSize(chainedItemRootNode2, Size.GetSizeTable(this.DocumentSettings)) != true))
                        {
                            chainedItemRootNode2.SetRectDuctNormal(chainedItemTargetNode.Normal);
                            targetNode.SetWorkSize(chainedItemRootNode2.Size);
                            targetNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                            rootNode2.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                        }
                        if ((
                            chainedItemTargetNode.Size.IsRectDuctType() && (chainedItemRootNode2.Size.IsRectDuctType() == false) &&
                            (targetNode.PartsSubSetID != targetNodePositivePort.PartsSubSetID)))
                        {

                            targetNode.PartsSubSetID = targetNodePositivePort.PartsSubSetID;
                            rootNode2.PartsSubSetID = targetNodePositivePort.PartsSubSetID;
                            targetNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                            rootNode2.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                        }
                    }
                    if ((chainedItemRootNode2 == null) && (chainedItemRootNode1 != null) && (chainedItemRootNode1.Size != null))
                    {
                        if ((chainedItemTargetNode.IsEqualsSize(chainedItemRootNode1, Size.GetSizeTable(this.DocumentSettings)) != true))
                        {
                            chainedItemRootNode1.SetRectDuctNormal(chainedItemTargetNode.Normal);
                            targetNode.SetWorkSize(chainedItemRootNode1.Size);
                            targetNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                            rootNode1.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                        }
                        if ((
                            chainedItemTargetNode.Size.IsRectDuctType() && (chainedItemRootNode1.Size.IsRectDuctType() == false) &&
                            (targetNode.PartsSubSetID != targetNodeNegativePort.PartsSubSetID)))
                        {

                            targetNode.PartsSubSetID = targetNodeNegativePort.PartsSubSetID;
                            rootNode1.PartsSubSetID = targetNodeNegativePort.PartsSubSetID;
                            targetNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                            rootNode1.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                        }
                    }
                }
            }

            // Parent links of all six touched nodes are readjusted, and then both ends are trimmed
            // against the new links.
            topNode12.AdjustmentParentLink();
            topNode22.AdjustmentParentLink();
            topNode11.AdjustmentParentLink();
            topNode21.AdjustmentParentLink();
            rootNode2.AdjustmentParentLink();
            rootNode1.AdjustmentParentLink();

            TrimNode(rootNode2);
            TrimNode(rootNode1);

            // Side-offset alignment, used when the target is parallel to both ports. If an end
            // allows a side offset, the target's start point is projected onto that port's line
            // and the target moves by the difference. Example: start (0,2,0) and a port line along
            // the X axis project to (0,0,0), so the target moves by (0,-2,0) and that end's origin
            // is reset. The negative end is handled first.
            if (((targetNodePositivePort != null) && (targetNodeNegativePort != null)))
            {
                Point pt1, pt2;
                pt1 = targetNode.Movement.Vector;
                pt2 = targetNodePositivePort.Movement.Vector;
                if ((pt2.IsParallel(pt1)))
                {
                    pt1 = targetNode.Movement.Vector;
                    pt2 = targetNodeNegativePort.Movement.Vector;
                    if ((pt2.IsParallel(pt1)))
                    {

                        if (IsPossibleSideOffNode(rootNode1))
                        {
                            Line align1 = targetNode.Movement.GetLine();
                            Line align2 = targetNodeNegativePort.Movement.GetLine();
                            Point align3 = align2.Project(align1.S);
                            Line target = targetNode.Movement.GetLine();
                            if (align3.IsNear(target.S) == false)
                            {
                                Line target1 = targetNode.Movement.GetLine();
                                Point mv = align3 - target1.S;
                                MoveNode(targetNode, mv);
                                SetOrignPoint(rootNode1);
                            }
                        }
                        if (IsPossibleSideOffNode(rootNode2))
                        {

                            Line align1 = targetNode.Movement.GetLine();
                            Line align2 = targetNodePositivePort.Movement.GetLine();
                            Point align3 = align2.Project(align1.S);
                            Line target = targetNode.Movement.GetLine();
                            if (align3.IsNear(target.S) == false)
                            {
                                Line target1 = targetNode.Movement.GetLine();
                                Point mv = align3 - target1.S;
                                MoveNode(targetNode, mv);
                                SetOrignPoint(rootNode2);
                            }
                        }
                    }
                }
            }
            // Both ends' flags are saved here and written back after the joints are rebuilt. Flags
            // added in between, such as RemakeShape or RemakeUnconditional, are in effect while
            // the joints are made and are then replaced by the saved values.
            List<ContainerNode> rootChainedItemNodes = new List<ContainerNode>();
            ContainerNode.WorkFlag rootNodeFlag2 = rootNode2.Flag;
            ContainerNode.WorkFlag rootNodeFlag1 = rootNode1.Flag;
            // An end that still has more than one connection, but fewer than before the relinking,
            // and that can turn is marked RemakeShape. Example: three connections before and two
            // now.
            if (rootNode2.ParentNodeCount + rootNode2.BranchNodeCount > 1 && rootParentBranchCount > rootNode2.ParentNodeCount + rootNode2.BranchNodeCount && rootNode2.Movement.CanTurn())
            {
                rootNode2.FlagOr = ContainerNode.WorkFlag.RemakeShape;
            }
            if (rootNode1.ParentNodeCount + rootNode1.BranchNodeCount > 1 && rootParentBranchCount2 > rootNode1.ParentNodeCount + rootNode1.BranchNodeCount && rootNode1.Movement.CanTurn())
            {
                rootNode1.FlagOr = ContainerNode.WorkFlag.RemakeShape;
            }
            // When IsDeleteEdge_RouteReverseNode says rootNode1 and the target go, and no wedges
            // hang on the target, these steps run. rootNode2 is unlinked from the target,
            // re-originated and trimmed, and both other nodes are deleted and cleared. If the
            // Nodes head pointed at a deleted node it moves to rootNode2, and rootNode1 becomes
            // null so the later steps skip it. The wedge list is collected for transfer even when
            // nothing is deleted.
            if (IsDeleteEdge_RouteReverseNode(rootNode2, rootNode1))
            {
                rootChainedItemNodes.AddRange(GetWedgeList(targetNode, false));
                if (rootChainedItemNodes.Count == 0)
                {
                    RemoveNotch(rootNode1);
                    RemoveNotch(rootNode2, true);
                    rootNode2.ReplaceOfNodeSide(targetNode, null);
                    SetOrignPoint(rootNode2);
                    TrimNode(rootNode2);
                    DeleteEntity(rootNode1);
                    rootNode1.LinkageClear();
                    if (object.ReferenceEquals(rootNode1, Nodes))
                    {
                        Nodes = rootNode2;
                    }
                    DeleteEntity(targetNode);
                    targetNode.LinkageClear();
                    if (object.ReferenceEquals(targetNode, Nodes))
                    {
                        Nodes = rootNode2;
                    }
                    rootNode2.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                    rootNode1 = null;
                }
            }
            // Mirror of the deletion above: rootNode1 survives, and rootNode2 and the target are
            // deleted.
            if (IsDeleteEdge_RouteReverseNode(rootNode1, rootNode2))
            {
                rootChainedItemNodes.AddRange(GetWedgeList(targetNode, false));
                if (rootChainedItemNodes.Count == 0)
                {
                    RemoveNotch(rootNode2);
                    RemoveNotch(rootNode1, true);
                    rootNode1.ReplaceOfNodeSide(targetNode, null);
                    SetOrignPoint(rootNode1);
                    TrimNode(rootNode1);
                    DeleteEntity(rootNode2);
                    rootNode2.LinkageClear();
                    if (object.ReferenceEquals(rootNode2, Nodes))
                    {
                        Nodes = rootNode1;
                    }
                    DeleteEntity(targetNode);
                    targetNode.LinkageClear();
                    if (object.ReferenceEquals(targetNode, Nodes))
                    {
                        Nodes = rootNode1;
                    }
                    rootNode1.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                    rootNode2 = null;
                }
            }
            if ((rootNode2 != null))
            {
                if ((rootNode1 != null))
                {
                    // For a "C" rootNode1 with two connections and no negative port, the target is
                    // shifted so its start lies on the positive port's line. rootNode1 is then
                    // moved onto rootNode2's origin. Example: origins (10,0,0) for rootNode2 and
                    // (10,0,5) for rootNode1 give a move of (0,0,-5).
                    if (((rootNode1.Movement.ShapeType == "C")) && rootNode1.ParentNodeCount + rootNode1.BranchNodeCount == 2 && targetNodeNegativePort == null)
                    {
                        Line line1, line2;
                        line1 = targetNode.Movement.GetLine();
                        line2 = targetNodePositivePort.Movement.GetLine();
                        Point pstart = line2.Project(line1.S);
                        Line target = targetNode.Movement.GetLine();
                        if (!pstart.IsNear(target.S))
                        {
                            Line target1 = targetNode.Movement.GetLine();
                            Point mv = pstart - target1.S;
                            MoveNode(targetNode, mv);
                            SetOrignPoint(rootNode2);
                            SetOrignPoint(rootNode1);
                        }
                        Point current = rootNode1.Movement.OrignPoint;
                        Point destCenterPoint = rootNode2.Movement.OrignPoint - current;
                        MoveNode(rootNode1, destCenterPoint);
                        TrimNode(rootNode1);
                    }
                }
                if (((rootNode2 != null)) && ((rootNode1 != null)))
                {
                    // Mirror for a "C" rootNode2 with no positive port. The target's end point E
                    // is projected onto the negative port's line, and rootNode2 is moved onto
                    // rootNode1's origin.
                    if ((rootNode2.Movement.ShapeType == "C" && rootNode2.ParentNodeCount + rootNode2.BranchNodeCount == 2
                        && targetNodePositivePort == null))
                    {
                        Line line1;
                        Line line2;
                        line2 = targetNode.Movement.GetLine();
                        line1 = targetNodeNegativePort.Movement.GetLine();
                        Point pstart = line1.Project(line2.E);

                        Line target = targetNode.Movement.GetLine();
                        if (!pstart.IsNear(target.E))
                        {
                            Line target1 = targetNode.Movement.GetLine();
                            Point mv = pstart - target1.E;
                            MoveNode(targetNode, mv);
                            SetOrignPoint(rootNode2);
                            SetOrignPoint(rootNode1);

                        }
                        Point current = rootNode2.Movement.OrignPoint;
                        Point destCenterPoint = rootNode1.Movement.OrignPoint - current;
                        MoveNode(rootNode2, destCenterPoint);
                        TrimNode(rootNode2);
                    }
                }
            }


            {
                System.Int64 wedgeListIndex;
                // Wedges gathered by the deletion checks are transferred only after all geometry
                // is settled.
                if (rootChainedItemNodes.Count > 0)
                {
                    for (wedgeListIndex = 0; wedgeListIndex < rootChainedItemNodes.Count; wedgeListIndex++)
                    {
                        WedgeTransfer(rootChainedItemNodes[(int)wedgeListIndex]);
                    }
                }
            }
            if ((rootNode2 != null))
            {
                // A surviving end that the group holds on its boundary is added to the group's
                // drops. It then gets a joint; a null group skips only the drop.
                if ((group != null))
                {
                    if ((group.ContainsBoundary(rootNode2)))
                    {
                        group.AddDrop(rootNode2, SetDrop(rootNode2));
                    }
                }
                CreateJoint(rootNode2, null);
            }
            if ((rootNode1 != null))
            {
                if ((group != null))
                {
                    if ((group.ContainsBoundary(rootNode1)))
                    {
                        group.AddDrop(rootNode1, SetDrop(rootNode1));
                    }
                }
                CreateJoint(rootNode1, null);
            }
            if ((rootNode2 != null))
            {
                // Joints and notches are rebuilt once more, and only after that are the saved
                // flags put back.
                CreateJointAndNotch(rootNode2);
                rootNode2.Flag = rootNodeFlag2;
            }
            if ((rootNode1 != null))
            {
                CreateJointAndNotch(rootNode1);
                rootNode1.Flag = rootNodeFlag1;
            }
            // Ports that remain are handed to the caller as the next nodes to process. A cleared
            // port leaves the caller's variable unchanged.
            if ((targetNodePositivePort != null))
            {
                nextNode1 = targetNodePositivePort;
            }
            if ((targetNodeNegativePort != null))
            {
                nextNode2 = targetNodeNegativePort;
            }
            // Module IDs are adjusted over the nodes that GetRouteReverseNodes collects from both
            // ends, the target and the remaining ports. A deleted end is passed as null.
            List<ContainerNode> routeNodes1 = GetRouteReverseNodes(rootNode2, rootNode1, targetNode, targetNodePositivePort, targetNodeNegativePort);
            AdjustmentModuleIDByRouteReverseNode(routeNodes1);
            GC.KeepAlive(this);
            return;
        }
        #endregion

    }
    #endregion

}
