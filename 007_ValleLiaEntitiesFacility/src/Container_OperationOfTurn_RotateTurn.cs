/*
 * Turns a short list of Container nodes around a pivot so that a bend meets a neighbouring route
 * at a set angle. The four-argument Rotate45Node checks connection counts and the move direction,
 * then builds the list to turn: either three nodes around an S(H) shape or the nodes from
 * GetNodes_ToCutLengthNode. When rotateAngle is zero it can choose the angle itself, and then it
 * calls the five-argument overload. That overload moves the list so the pivot is at the origin,
 * rotates it about the work surface vector in one or two steps, and moves it back. It then
 * rebuilds trims, joints and notches and slides the list for a locked flange and an optional
 * setback. IsDeleteTiltNode stops the automatic angle choice when a sloped route lies between the
 * two ends of the list.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {
        private void Rotate45Node(ContainerNode orignNode, List<ContainerNode> rotateRouteNode, ContainerNode rotateNode, double rotateAngle, bool setback)
        {
            // Nothing moves unless all nodes are non-null, the list holds at least three nodes and
            // the angle is no more than 90.001.
            if (orignNode != null && rotateRouteNode != null && rotateRouteNode.Count >= 3 && rotateNode != null && rotateAngle <= 90.001)
            {
                // A wedge node can only turn when its movement is flexible, and both end nodes
                // must allow part changes and turning.
                if (orignNode.IsWedgeNode() && !orignNode.Movement.IsFlexible())
                {
                    GC.KeepAlive(this);
                    return;
                }
                if (!orignNode.Movement.CanChangeParts() || !orignNode.Movement.CanTurn() || !rotateNode.Movement.CanChangeParts() || !rotateNode.Movement.CanTurn())
                {
                    GC.KeepAlive(this);
                    return;
                }

                int index1, index2, _index1, _index2;

                double revolveAngle;
                double angle;
                Point position;
                ContainerNode node;
                Point vector;

                // index1 is the first route node in the list and index2 the last. index1 stays 0
                // when no route node is found.
                index1 = 0;
                for (int i = 0; i < rotateRouteNode.Count; i++)
                {
                    if (rotateRouteNode[i].Movement.IsRoute())
                    {
                        index1 = i;
                        break;
                    }
                }
                index2 = rotateRouteNode.Count - 1;
                for (int i = (rotateRouteNode.Count - 1); i >= 0; i--)
                {
                    if (rotateRouteNode[i].Movement.IsRoute())
                    {
                        index2 = i;
                        // The turn runs only when both positions found are non-zero. The outer
                        // loop breaks after the last route node either way.
                        if (i != 0 && index1 != 0)
                        {
                            // If the list does not begin with orignNode, the two positions swap,
                            // so index1 is taken from the other end.
                            if (!ReferenceEquals(rotateRouteNode[0], orignNode))
                            {
                                _index1 = index2;
                                index2 = index1;
                                index1 = _index1;
                            }

                            Point p_Vector = rotateRouteNode[index1].Movement.Vector;
                            Point tilt_Vector = orignNode.Movement.Vector;
                            // There is no turn when orignNode's direction is already parallel to
                            // that route and orignNode has more than two connections.
                            if (tilt_Vector.IsParallel(p_Vector) && ((orignNode.ParentNodeCount + orignNode.BranchNodeCount) > 2))
                            {
                            }
                            else
                            {
                                // teeRouteNode is the route node on rotateNode's other side.
                                // vector1 is its direction toward rotateNode, and vector2 is the
                                // reversed direction of tiltNode toward rotateNode. On a work
                                // surface, both have the tilt removed.
                                ContainerNode teeRouteNode = GetRouteNode_OtherRouteNode(rotateNode, rotateRouteNode[index2]);
                                if (teeRouteNode != null)
                                {
                                    ValleLia.Math.Line line;
                                    Point pt;
                                    Point surfaceVector = new Point();
                                    Point vector1;
                                    Point vector2;
                                    bool isWorkSurface = GetWorkSurface(teeRouteNode, rotateRouteNode[index2], ref surfaceVector);
                                    if (isWorkSurface)
                                    {
                                        vector1 = teeRouteNode.GetRemoveTiltVector(rotateNode);
                                    }
                                    else
                                    {
                                        vector1 = teeRouteNode.GetVector(rotateNode);
                                    }
                                    ContainerNode tiltNode = rotateRouteNode[index2];
                                    if (isWorkSurface)
                                    {
                                        vector2 = tiltNode.GetRemoveTiltVector(rotateNode);
                                    }
                                    else
                                    {
                                        vector2 = tiltNode.GetVector(rotateNode);
                                    }
                                    vector2 = -vector2;
                                    // Both directions must be perpendicular to surfaceVector,
                                    // which is the rotation axis below. If they are already
                                    // parallel, no turn is needed.
                                    if (surfaceVector.IsVertical(vector1) && surfaceVector.IsVertical(vector2))
                                    {
                                        // ductNode is the route node next to orignNode other than
                                        // the index1 route. Its chained item is checked here, and
                                        // its flange lock is checked after the turn.
                                        ContainerNode ductNode = GetRouteNode_OtherRouteNode(orignNode, rotateRouteNode[index1]);
                                        if (!vector1.IsParallel(vector2))
                                        {
                                            // Outside the Tilt45 command, a rectangular duct item
                                            // stops the turn when its Vector has a larger
                                            // component along surfaceVector than its YVector or
                                            // its Normal has.
                                            if (ductNode != null && !IsEqualCommandName("Tilt45"))
                                            {
                                                ChainedItem item = GetChainedItem(ductNode);
                                                if (item != null)
                                                {
                                                    Size size = item.Size;
                                                    if (size != null)
                                                    {
                                                        if (size.IsRectDuctType())
                                                        {
                                                            double part1 = System.Math.Abs(item.Vector.ComponentsOfVector(surfaceVector));
                                                            Point pt2 = item.YVector;
                                                            double part2 = System.Math.Abs(pt2.ComponentsOfVector(surfaceVector));
                                                            double part3 = System.Math.Abs(item.Normal.ComponentsOfVector(surfaceVector));
                                                            if (part1 > part2 || part1 > part3)
                                                            {
                                                                GC.KeepAlive(this);
                                                                return;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // tiltLine and teeLine are the same line. The new line
                                            // starts at its start point and runs in the vector1
                                            // direction.
                                            ValleLia.Math.Line tiltLine = teeRouteNode.Movement.GetLine();
                                            pt = tiltLine.S + vector1;
                                            ValleLia.Math.Line teeLine = teeRouteNode.Movement.GetLine();
                                            line = new ValleLia.Math.Line(teeLine.S, pt);
                                            Point dstPoint = line.Project(orignNode.Movement.OrignPoint);
                                            Point currentPoint = orignNode.Movement.OrignPoint;

                                            // position is the unit offset from orignNode's origin
                                            // to that point's projection on the line, using XY
                                            // only on a work surface. angle measures how far
                                            // vector2 is turned away from position.
                                            position = line.Project(orignNode.Movement.OrignPoint) - orignNode.Movement.OrignPoint;
                                            if (isWorkSurface)
                                            {
                                                position = position.UnitVectorXY();
                                            }
                                            else
                                            {
                                                position = position.UnitVector();
                                            }

                                            angle = Point.Angle(vector2, position);

                                            // The pivot is the start of the index1 route's line,
                                            // or its end when orignNode is on that route's branch
                                            // side.
                                            ValleLia.Math.Line turnLine = rotateRouteNode[index1].Movement.GetLine();
                                            pt = turnLine.S;
                                            if (rotateRouteNode[index1].IsBranchSide(orignNode))
                                            {
                                                ValleLia.Math.Line line2 = rotateRouteNode[index1].Movement.GetLine();
                                                pt = line2.E;
                                            }

                                            // Every node is moved by -pt, so the rotations below,
                                            // about an axis through the origin, turn around the
                                            // pivot. They are moved back by pt after the
                                            // rotations.
                                            for (int j = 0; j < rotateRouteNode.Count; j++)
                                            {
                                                vector = -pt;
                                                rotateRouteNode[j].Movement.Move(vector);
                                            }

                                            // Example: rotateAngle 45 gives revolveAngle 45. If
                                            // angle is 30, the first turn is 15 or 75, depending
                                            // on which way vector2 must turn.
                                            revolveAngle = 90d - rotateAngle;
                                            double turnAngle = revolveAngle;
                                            bool isAngle = false;
                                            // When angle is not near 90, vector2 is rotated both
                                            // ways by angle. If the +angle result has the smaller
                                            // component along position, angle is subtracted and
                                            // isAngle is set. Otherwise angle is added.
                                            if (!Angle.IsNear(angle, 90d))
                                            {
                                                Matrix matrix2 = Matrix.RotationV(surfaceVector, angle);
                                                Point vector4 = vector2 * matrix2;
                                                Matrix matrix = Matrix.RotationV(surfaceVector, -angle);
                                                Point vector3 = vector2 * matrix;

                                                double x4 = vector4.ComponentsOfVector(position);
                                                double x3 = vector3.ComponentsOfVector(position);
                                                if (x4 < x3)
                                                {

                                                    turnAngle = revolveAngle - angle;
                                                    isAngle = true;
                                                }
                                                else
                                                {
                                                    turnAngle = revolveAngle + angle;
                                                }
                                            }

                                            Matrix matrix1 = Matrix.RotationV(surfaceVector, turnAngle);
                                            for (int j = 0; j < rotateRouteNode.Count; j++)
                                            {
                                                rotateRouteNode[j].Movement.Rotate(matrix1);
                                            }

                                            {
                                                // After the first turn, measure the angle between
                                                // the index1 route's direction toward rotateNode and
                                                // vector1.
                                                node = rotateRouteNode[index1];
                                                Point tiltVector;
                                                if (isWorkSurface)
                                                {
                                                    tiltVector = node.GetRemoveTiltVector(rotateNode);
                                                }
                                                else
                                                {
                                                    tiltVector = node.GetVector(rotateNode);
                                                }
                                                angle = Point.Angle(tiltVector, vector1);
                                            }

                                            angle = Angle.ReviseHalf180(angle);
                                            // If that angle is still below 89.999, a second turn
                                            // of twice revolveAngle follows. It is negated unless
                                            // isAngle is set, so rotateAngle 45 gives -90 when
                                            // isAngle is false. With rotateAngle 90, revolveAngle
                                            // is 0, so rotateAngle (90) is used instead.
                                            if (angle < 89.999)
                                            {
                                                revolveAngle *= 2d;
                                                if (!isAngle)
                                                {
                                                    revolveAngle = -revolveAngle;
                                                }
                                                if (System.Math.Abs(revolveAngle) < 0.001)
                                                {
                                                    revolveAngle = rotateAngle;
                                                }

                                                Matrix matrix = Matrix.RotationV(surfaceVector, revolveAngle);
                                                for (int j = 0; j < rotateRouteNode.Count; j++)
                                                {
                                                    rotateRouteNode[j].Movement.Rotate(matrix);
                                                }
                                            }

                                            // Every node in the list is flagged for a shape
                                            // rebuild and moved back by pt.
                                            for (int j = 0; j < rotateRouteNode.Count; j++)
                                            {
                                                rotateRouteNode[j].FlagOr = ContainerNode.WorkFlag.RemakeShape;
                                                rotateRouteNode[j].Movement.Move(pt);
                                            }
                                            SetOrignPoint(rotateNode);
                                            TrimNode(rotateNode);
                                            SetOrignPoint(orignNode);
                                            TrimNode(orignNode);

                                            // Joints and notches are rebuilt for rotateNode and
                                            // then orignNode. After each call, RemakeShape is
                                            // flipped with FlagXor.
                                            CreateJointAndNotch(rotateNode, null, 0u, null);
                                            rotateNode.FlagXor = ContainerNode.WorkFlag.RemakeShape;

                                            CreateJointAndNotch(orignNode, null, 0u, null);
                                            orignNode.FlagXor = ContainerNode.WorkFlag.RemakeShape;

                                            // A non-zero locked flange vector slides the whole
                                            // list by that vector.
                                            Point lockVector = GetLockedFlangeVector(ductNode, orignNode);
                                            if (!lockVector.IsNear())
                                            {
                                                SlideNode(rotateRouteNode, rotateNode, orignNode, lockVector);
                                            }
                                            // Setback runs only when the caller asks for it, and a
                                            // zero setback vector leaves the list where it is.
                                            if (!setback)
                                            {
                                                GC.KeepAlive(this);
                                                return;
                                            }

                                            lockVector = SetBackNode(GetRouteNode_OtherRouteNode(rotateNode, rotateRouteNode[index2]), rotateNode, CurrentViewport);
                                            if (lockVector.IsNear())
                                            {
                                                GC.KeepAlive(this);
                                                return;
                                            }
                                            SlideNode(rotateRouteNode, rotateNode, orignNode, lockVector);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Entry point for a 45-degree style turn. It acts only when both nodes have exactly two
        /// connections and rotateAngle is at most 90.001, builds the list of nodes to turn, and
        /// hands it to the overload above.
        /// </summary>
        /// <summary>
        /// node から other までの間に勾配の付いた（傾いた）ルートがあるか。回転で直すとその勾配が
        /// 消えてしまうので、そのときは回転の角度を自動では決めない。
        /// </summary>
        private bool IsDeleteTiltNode(ContainerNode node, ContainerNode other)
        {
            if (node == null || other == null)
            {
                return false;
            }
            List<ContainerNode> nodes = node.GetBetweenNodes(other);
            if (nodes == null)
            {
                return false;
            }
            // The first route node between the two that can tilt and is not flat gives true. Null
            // inputs, or a null list of nodes in between, give false.
            foreach (ContainerNode n in nodes)
            {
                if (n.IsRoute() && n.CanTilt() && !n.IsFlatVector())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        private void Rotate45Node(ContainerNode targetNode, ContainerNode routeNode, double rotateAngle, Point move_Vector)
        {
            List<ContainerNode> turnNode = null;
            ContainerNode routeNode2 = null;
            ContainerNode findNode;
            bool setback = false;

            if (targetNode != null && routeNode != null)
            {
                // Acts only when both nodes have exactly two connections and rotateAngle is at
                // most 90.001.
                if (((targetNode.ParentNodeCount + targetNode.BranchNodeCount) == 2) && ((routeNode.ParentNodeCount + routeNode.BranchNodeCount) == 2))
                {
                    if (rotateAngle <= 90.001)
                    {
                        turnNode = new List<ContainerNode>();

                        // For an S(H) shape a zero angle does nothing. Otherwise the list is
                        // targetNode, the route node before betweenNode, and betweenNode.
                        // RemakeShape is set on betweenNode and targetNode while their joints and
                        // notches are rebuilt, then flipped back with FlagXor.
                        if (targetNode.Movement.ShapeType == "S(H)")
                        {
                            if (Calc.IsNearZero(rotateAngle))
                            {
                                GC.KeepAlive(this);
                                return;
                            }

                            bool rectFlange = false;
                            FacilityEntity fc = FindFacilityEntity(targetNode);
                            // rectFlange is true when the branch-origin item's size is in the
                            // rectangular duct category, and it is passed on to BetweenNode.
                            if (fc != null && fc.get_ChainedItem((int)FacilityEntity.OrignType.BranchOrign) != null)
                            {
                                rectFlange = fc.get_ChainedItem((int)FacilityEntity.OrignType.BranchOrign).Size.IsRectDuctCategory();
                            }

                            ContainerNode betweenNode = BetweenNode(targetNode, routeNode, null, rectFlange);
                            if (betweenNode != null)
                            {
                                routeNode2 = GetBetweenRouteNode(targetNode, betweenNode);
                                if (routeNode2 != null)
                                {
                                    // turnNode[0] is targetNode here, so the call near the end of
                                    // the method uses betweenNode as the origin node.
                                    turnNode.Add(targetNode);
                                    turnNode.Add(routeNode2);
                                    turnNode.Add(betweenNode);

                                    betweenNode.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                                    CreateJointAndNotch(betweenNode, null, 0u, null);
                                    betweenNode.FlagXor = ContainerNode.WorkFlag.RemakeShape;

                                    targetNode.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                                    CreateJointAndNotch(targetNode, null, 0u, null);
                                    targetNode.FlagXor = ContainerNode.WorkFlag.RemakeShape;
                                }
                            }
                        }
                        else
                        {
                            findNode = GetRouteNode_OtherRouteNode(targetNode, routeNode);
                            if (findNode != null)
                            {
                                Point surfaceVector = new Point();
                                bool surface = GetWorkSurface(findNode, routeNode, ref surfaceVector);
                                // The move must fit the surface. On a work surface, move_Vector
                                // needs a near-zero Z and the far route must allow tilt. Otherwise
                                // move_Vector must pass IsNearXY.
                                if (surface)
                                {
                                    if ((!Calc.IsNearZero(move_Vector.Z)) || (!findNode.Movement.CanTilt()))
                                    {
                                        GC.KeepAlive(this);
                                        return;
                                    }
                                }
                                else if (!move_Vector.IsNearXY())
                                {
                                    GC.KeepAlive(this);
                                    return;
                                }
                                // For a crank route the list comes from GetNodes_ToCutLengthNode.
                                // If IsCrankRoute returns false, the list it left in turnNode
                                // through ref is used near the end.
                                if (IsCrankRoute(targetNode, routeNode, ref turnNode, 0d) == true)
                                {
                                    turnNode = GetNodes_ToCutLengthNode(routeNode);
                                    // A zero angle means the angle is chosen here rather than by
                                    // the caller.
                                    if (Calc.IsNearZero(rotateAngle))
                                    {
                                        if (turnNode != null)
                                        {
                                            int count = turnNode.Count;
                                            if (count > 2)
                                            {
                                                // routeNode2 is whichever end of the list is not
                                                // targetNode.
                                                routeNode2 = turnNode[0];
                                                if (ReferenceEquals(routeNode2, targetNode))
                                                {
                                                    routeNode2 = turnNode[count - 1];
                                                }
                                                // The angle is not chosen automatically if a sloped
                                                // route lies between the two ends, checked in both
                                                // directions.
                                                if (!IsDeleteTiltNode(targetNode, routeNode2) && !IsDeleteTiltNode(routeNode2, targetNode))
                                                {
                                                    double vectorAngle;
                                                    if (surface)
                                                    {
                                                        vectorAngle = targetNode.GetRemoveTiltVectorAngle();
                                                    }
                                                    else
                                                    {
                                                        vectorAngle = targetNode.GetVectorAngle();
                                                    }
                                                    // Example: a vector angle of 135 gives correctAngle
                                                    // 45, which is within 50.001, so the bend counts as
                                                    // near-route type. The IsElBusduct check with
                                                    // SHAPE_E clears that.
                                                    double correctAngle = 180d - vectorAngle;

                                                    bool isNearRouteType = correctAngle < (50d + 0.001);
                                                    if (isNearRouteType)
                                                    {
                                                        if ((FindFacilityEntity(turnNode[1])?.IsElBusduct() ?? false) && routeNode?.Movement.ShapeType == ContainerNode.SHAPE_E)
                                                        {
                                                            isNearRouteType = false;
                                                        }
                                                    }

                                                    // A near-route bend whose second node has a non-zero
                                                    // ID first gets a 90-degree turn without setback.
                                                    if (isNearRouteType && (turnNode[1].ID != 0))
                                                    {
                                                        Rotate45Node(routeNode2, turnNode, targetNode, 90d, false);
                                                    }
                                                    routeNode2 = null;
                                                    // A setback vector must exist, or the method
                                                    // returns. Near-route bends then turn by
                                                    // correctAngle, and others turn by 45 with setback
                                                    // on, in the call near the end.
                                                    Point moveVector = SetBackNode(routeNode, targetNode, ref routeNode2, CurrentViewport);
                                                    if (!moveVector.IsNear())
                                                    {
                                                        if (isNearRouteType)
                                                        {
                                                            rotateAngle = correctAngle;
                                                        }
                                                        else
                                                        {
                                                            setback = true;
                                                            rotateAngle = 45d;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        GC.KeepAlive(this);
                                                        return;
                                                    }
                                                }
                                                else
                                                {
                                                    GC.KeepAlive(this);
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                GC.KeepAlive(this);
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            GC.KeepAlive(this);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // A non-zero angle is applied at once, with the list's
                                        // non-target end as the origin, and then the method
                                        // returns.
                                        if (turnNode != null)
                                        {
                                            int count = turnNode.Count;
                                            if (count > 2)
                                            {
                                                routeNode2 = turnNode[0];
                                                if (ReferenceEquals(routeNode2, targetNode))
                                                {
                                                    routeNode2 = turnNode[count - 1];
                                                }
                                                Rotate45Node(routeNode2, turnNode, targetNode, rotateAngle, setback);
                                            }
                                        }
                                        GC.KeepAlive(this);
                                        return;
                                    }
                                }
                            }
                        }
                        // This call serves the S(H) list and the zero-angle path. The list needs
                        // more than two nodes, and its end that is not targetNode becomes the
                        // origin.
                        if (turnNode != null)
                        {
                            int count = turnNode.Count;
                            if (count > 2)
                            {
                                routeNode2 = turnNode[0];
                                if (ReferenceEquals(routeNode2, targetNode))
                                {
                                    routeNode2 = turnNode[count - 1];
                                }
                                Rotate45Node(routeNode2, turnNode, targetNode, rotateAngle, setback);
                            }
                        }
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
            GC.KeepAlive(this);
        }
    }
}
