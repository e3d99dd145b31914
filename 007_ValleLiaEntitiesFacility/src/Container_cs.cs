/*
 * Builds and reshapes route graphs of ContainerNode objects, in which route nodes, the straight
 * runs, alternate with plain nodes at ends and bends, and connects them to FacilityEntity ports
 * called chained items. CreateRouteNodes turns a point list into new routes and nodes. Where
 * possible it extends an existing free-ended route through CreateRouteNodes_TrimRoute instead of
 * creating one. ConnectChackRouteToChainedItem decides whether a route may attach to an entity's
 * port by direction and rectangular orientation. CrankToScurveRoute and CrankToSlopeRoute rewrite
 * offset runs, flagging surviving nodes with WorkFlag.RemakeShape so their fittings are rebuilt
 * later and moving the container's root Nodes off deleted nodes. SetDestinationToEntitys copies a
 * destination string onto the facility entities along one bent run.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
  public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
  {
    /// <summary>
    /// Returns true when no check applies and false when the route cannot meet the entity's port.
    /// Null arguments, a route entity, an extendable entity with a negative chainNo, and a
    /// shape-flexible route are all accepted unchecked. Otherwise it picks a port (chainedItem1),
    /// from the neck, by point and vector, by number or by FindVector, and then checks that port's
    /// direction. For rectangular sizes it also checks orientation. A null port at the end gives
    /// false.
    /// </summary>
    private bool ConnectChackRouteToChainedItem(
      CreateContainerArg arg,
      FacilityEntity entity,
      short chainNo,
      Point point,
      Point vector,
      ContainerNode routeNode)
    {
      // Any failed guard here skips every check and ends in the final return true.
      if (entity != null && routeNode != null && !entity.IsRoute())
      {
        if (entity.CanExtendChainedItem((IDrawingSurface) this.CurrentViewport) && chainNo < 0)
        {
          GC.KeepAlive(this);
          return true;
        }
        ChainedItem chainedItem1 = null;
        bool tiltAllowed = false;
        // Junction-type entities are matched by shape type "J" or action type "Junction". A
        // negative chainNo means the port must be located geometrically. A positive one names the
        // port directly.
        if (entity.get_PartsSystemData("形状タイプ") == "J" || entity.get_PartsSystemData("動作タイプ") == "Junction")
        {
          if (chainNo < 0)
          {
            if (this.IsShapeFlexibleRoute(routeNode))
            {
              return true;
            }
            // The route's neck port is projected onto the drawn point and its vector reversed to
            // face back into the chamber. Its rectangle then selects the matching chamber port.
            ChainedItem chainedItem2 = this.GetNeckChainedItem(routeNode, null);
            if (chainedItem2 != null && entity is Chamber chamber1)
            {
              Point point1 = chainedItem2.Project(point);
              chainedItem2.Point = point1;
              chainedItem2.Vector.op_MultiplicationAssignment(-1.0);
              Rectangle rectangle = chainedItem2.GetRectangle(true);
              chainedItem1 = chamber1.GetChainedItemByNeck(rectangle);
            }
            if (chainedItem1 == null)
            {
              // Falls back to a port lookup by point and direction. When none matches, the
              // connection fails, and the error message is stocked unless the entity is a hood.
              chainedItem1 = entity.GetChainedItem(point, vector, true);
              if (chainedItem1 == null)
              {
                if (!entity.IsHood())
                  Message.Stock.Error("接続できない方向に作図された為、接続できませんでした");
                GC.KeepAlive(this);
                return false;
              }
            }
            // Snaps the working point onto the port so the nearness tests below compare against
            // the port itself.
            point = chainedItem1.Point;
            // tiltAllowed marks a junction connection, and only then is a tilted route allowed to count
            // as parallel further down.
            tiltAllowed = true;
          }
          else if (chainNo > 0)
          {
            // This only sets tiltAllowed when the entity is not a poly header. It can never clear a flag
            // that is already true.
            tiltAllowed = !entity.IsPolyHeader() || tiltAllowed;
            if (this.IsShapeFlexibleRoute(routeNode))
            {
              return true;
            }
            // Here the flexible-route check has already passed, so the port is taken straight from
            // its number.
            chainedItem1 = entity.get_ChainedItem(chainNo);
          }
        }
        if (this.IsShapeFlexibleRoute(routeNode))
        {
          GC.KeepAlive(this);
          return true;
        }
        string str1 = "Spot";
        // Entities inside a container, other than "Spot" types, accept chainNo 0 with no port
        // check. For every other entity, chainNo 0 is resolved below by matching the route vector,
        // and only a positive result selects a port.
        if (entity.ContainerID != 0 && !(entity.get_PartsSystemData("動作タイプ") == str1))
        {
          if (chainNo == 0)
          {
            GC.KeepAlive(this);
            return true;
          }
          if (chainNo > 0)
            chainedItem1 = entity.get_ChainedItem(chainNo);
        }
        else
        {
          if (chainNo == 0 && entity.ChainedItems != null)
            chainNo = entity.ChainedItems.FindVector(vector);
          if (chainNo > 0)
            chainedItem1 = entity.get_ChainedItem(chainNo);
        }
        if (chainedItem1 != null)
        {
          Point point2 = Point.ZVector;
          // The direction test is skipped only when the port is vertical and the drawn point lies
          // directly above or below it, near in XY but not in 3D.
          if (!chainedItem1.Vector.IsParallel(point2) || chainedItem1.Point.IsNear(point) || !chainedItem1.Point.IsNearXY(point))
          {
            Point point3 = vector.UnitVector();
            // Compares the route's unit direction with the port's direction derived from the
            // drawing vector. A mismatch is tolerated only for a junction whose tilt is within the
            // setting.
            Point point4 = chainedItem1[vector];
            Point point5 = point4.UnitVector();
            if (!point5.IsNear(point3))
            {
              bool isJunctionParallel = false;
              if (tiltAllowed && chainedItem1.Point.IsNearXY(point))
              {
                string str2 = "StaticSettings.Facility.TiltMax";
                // The tilt limit comes from the application settings, with 2.0 used when the key
                // is absent.
                isJunctionParallel = chainedItem1.IsParallel_JunctionItem(vector, Application.Settings.GetDouble(str2, 2.0));
              }
              if (!isJunctionParallel)
              {
                Viewport viewport = arg.Viewport;
                // In a Z-axis base viewport with the point off the port, the failure is silent. In
                // every other failure case the error message is stocked.
                if (viewport != null && viewport.BaseAxis == ValleLia.Math.View.Axis.Z && !chainedItem1.Point.IsNear(point))
                {
                  GC.KeepAlive(this);
                  return false;
                }
                Message.Stock.Error("接続できない方向に作図された為、接続できませんでした");
                GC.KeepAlive(this);
                return false;
              }
            }
          }
          // For rectangular ducts, one of the port's Normal or YVector axes must be parallel to
          // one of the route's Normal, YVector or Vector. Only when all six pairings fail is the
          // connection refused.
          if (chainedItem1.Size.IsRectDuctType())
          {
            if (!routeNode.Movement.IsRoute())
            {
              GC.KeepAlive(this);
              return false;
            }
            Point normal = routeNode.Movement.Normal;
            if (!chainedItem1.Normal.IsParallel(normal))
            {
              Point yvector1 = routeNode.Movement.YVector;
              if (!chainedItem1.Normal.IsParallel(yvector1))
              {
                Point vector1 = routeNode.Movement.Vector;
                if (!chainedItem1.Normal.IsParallel(vector1))
                {
                  Point normal1 = routeNode.Movement.Normal;
                  Point yvector2 = chainedItem1.YVector;
                  if (!yvector2.IsParallel(normal1))
                  {
                    Point yvector3 = routeNode.Movement.YVector;
                    Point yvector4 = chainedItem1.YVector;
                    if (!yvector4.IsParallel(yvector3))
                    {
                      Point vector2 = routeNode.Movement.Vector;
                      Point yvector5 = chainedItem1.YVector;
                      if (!yvector5.IsParallel(vector2))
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
          return true;
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// For every neighbour of routeNode it asks GetCrankRoute for a crank shaped route, node,
    /// route, node, route, in a list of exactly five. The two end routes must run the same way
    /// while the middle route runs another way. When either end is a rectangular duct and the shape
    /// passes IsShapeOk_Scurve, the two bends and the middle route are collapsed so one fitting is
    /// rebuilt at the first bend.
    /// </summary>
    private void CrankToScurveRoute(ContainerNode routeNode)
    {
      if (routeNode == null)
        return;
      if (!routeNode.Movement.IsRoute())
      {
        GC.KeepAlive(this);
      }
      else
      {
        ChainedItem chainedItem = this.GetChainedItem(routeNode);
        // The joint limit is computed once for routeNode and passed as the upper bound to every
        // shape test in the loop.
        double jointMaximumLength = this.GetDuctJointMaximumLength(routeNode);
        for (int index1 = 0; index1 < routeNode.ParentNodeCount + routeNode.BranchNodeCount; ++index1)
        {
          List<ContainerNode> containerNodeList = this.GetCrankRoute(routeNode, routeNode.get_Node(index1));
          if (containerNodeList != null && containerNodeList.Count == 5 && containerNodeList[2].Movement.IsRoute())
          {
            ContainerNode containerNode = containerNodeList[2];
            // A middle route with three or more connections carries a branch and is left alone.
            if (containerNode.ParentNodeCount + containerNode.BranchNodeCount < 3 && containerNodeList[0].Movement.IsRoute() && containerNodeList[containerNodeList.Count - 1].Movement.IsRoute())
            {
              // Each end route's vector is negated according to its parent or branch link with the
              // adjacent bend. This puts both ends in the same travel direction before IsNear
              // compares them.
              Point vector = containerNodeList[0].Movement.Vector;
              if (containerNodeList[0].IsBranch(containerNodeList[1]))
                vector = -vector;
              Point point1 = containerNodeList[4].Movement.Vector;
              if (containerNodeList[4].IsParent(containerNodeList[3]))
                point1 = -point1;
              if (vector.IsNear(point1))
              {
                Point point2 = containerNodeList[2].Movement.Vector;
                Point yvector = containerNodeList[0].Movement.Vector;
                if (!yvector.IsParallel(point2))
                {
                  ChainedItem ci = this.GetChainedItem(containerNodeList[containerNodeList.Count - 1]);
                  if (chainedItem.Size.IsRectDuctCategory() || ci.Size.IsRectDuctCategory())
                  {
                    if (chainedItem.IsShapeOk_Scurve(ci, 0.0, jointMaximumLength))
                    {
                      // Notches are removed before the nodes are unlinked. The first bend is then
                      // flagged so its fitting is regenerated from the remaining two routes.
                      this.RemoveNotch(containerNodeList[1]);
                      this.RemoveNotch(containerNodeList[3]);
                      this.RemoveNode(containerNodeList[1], containerNodeList[2]);
                      this.RemoveNode(containerNodeList[1], containerNodeList[3]);
                      containerNodeList[1].FlagOr = ContainerNode.WorkFlag.RemakeShape;
                    }
                  }
                }
              }
            }
          }
        }
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Finds the first vertical route in nodelist and reshapes the run around it by slope. A
    /// near-zero slope changes nothing and returns true. Otherwise the return value is true only
    /// when a vertical route was found and passed the flexibility test. The call can return true
    /// even if no node ended up moving.
    /// </summary>
    private bool CrankToSlopeRoute(List<ContainerNode> nodelist, Point vector, double slope)
    {
      bool mergeVertical = false;
      if (Calc.IsNearZero(slope))
      {
        GC.KeepAlive(this);
        return true;
      }
      // Slopes above 80 remove the horizontal leg after the vertical route instead of tilting it.
      if (slope > 80.0)
        mergeVertical = true;
      bool handled = false;
      Point point1 = vector;
      int verticalIndex = 1;
      // verticalIndex is the first vertical route. Index 0 is never tested.
      while (verticalIndex < nodelist.Count && (!nodelist[verticalIndex].Movement.IsRoute() || !nodelist[verticalIndex].IsVerticalVector()))
        ++verticalIndex;
      if (verticalIndex < nodelist.Count)
      {
        int mainBeforeIndex = verticalIndex - 1;
        // mainBeforeIndex is the nearest main node before the vertical route. It is flagged so its fitting is
        // rebuilt. If there is none, it stays at verticalIndex-1.
        for (int index1 = verticalIndex - 1; index1 >= 0; --index1)
        {
          if (object.ReferenceEquals(nodelist[index1].GetMainNode(), nodelist[index1]))
          {
            nodelist[index1].FlagOr = ContainerNode.WorkFlag.RemakeShape;
            mainBeforeIndex = index1;
            break;
          }
        }
        // Continues when the vertical route is rigid, or when the main node before it is a
        // flexible bend that can absorb the change.
        if (!this.IsShapeFlexibleRoute(nodelist[verticalIndex]) || nodelist[mainBeforeIndex].IsShapeFlexibleBendNode())
        {
          handled = true;
          int mainAfterIndex = verticalIndex + 1;
          // mainAfterIndex is the main node after the vertical leg. nextRouteIndex is the next horizontal route after
          // it, and nextMainIndex is the main node after that. point1 becomes the direction from mainAfterIndex to
          // nextMainIndex.
          while (mainAfterIndex < nodelist.Count && !object.ReferenceEquals(nodelist[mainAfterIndex].GetMainNode(), nodelist[mainAfterIndex]))
            ++mainAfterIndex;
          if (mainAfterIndex < nodelist.Count)
          {
            int nextMainIndex = -1;
            int nextRouteIndex = mainAfterIndex + 1;
            while (nextRouteIndex < nodelist.Count && (!nodelist[nextRouteIndex].Movement.IsRoute() || nodelist[nextRouteIndex].IsVerticalVector()))
              ++nextRouteIndex;
            if (nextRouteIndex < nodelist.Count)
            {
              nextMainIndex = nextRouteIndex + 1;
              while (nextMainIndex < nodelist.Count && !object.ReferenceEquals(nodelist[nextMainIndex].GetMainNode(), nodelist[nextMainIndex]))
                ++nextMainIndex;
              if (nextMainIndex < nodelist.Count)
              {
                Point point2 = nodelist[mainAfterIndex].Movement.OrignPoint;
                Point point3 = nodelist[nextMainIndex].Movement.OrignPoint - point2;
                point1 = point3.UnitVector();
              }
            }
            if (mergeVertical)
            {
              // All three indices must have been found inside the list before anything is deleted.
              if (nextMainIndex > 0 && nextMainIndex < nodelist.Count && nextRouteIndex > 0)
              {
                // For a steep slope, mainAfterIndex and nextRouteIndex are deleted and the vertical route is joined
                // straight to nextMainIndex. The container's root Nodes must be moved off any node that is
                // deleted.
                this.RemoveNotch(nodelist[mainAfterIndex]);
                this.RemoveNotch(nodelist[nextMainIndex]);
                // Both ends are relinked to each other before the intermediate nodes are deleted,
                // so the vertical route ends at nextMainIndex.
                nodelist[verticalIndex].ReplaceOfNodeSide(nodelist[mainAfterIndex], nodelist[nextMainIndex]);
                nodelist[nextMainIndex].ReplaceOfNodeSide(nodelist[nextRouteIndex], nodelist[verticalIndex]);
                this.DeleteEntity(nodelist[mainAfterIndex]);
                if (object.ReferenceEquals(nodelist[mainAfterIndex], this.Nodes))
                  this.Nodes = nodelist[nextMainIndex];
                this.DeleteEntity(nodelist[nextRouteIndex]);
                if (object.ReferenceEquals(nodelist[nextRouteIndex], this.Nodes))
                  this.Nodes = nodelist[nextMainIndex];
                Point orignPoint = nodelist[nextMainIndex].Movement.OrignPoint;
                // The vertical route's edge is then moved onto nextMainIndex's origin so the
                // geometry matches the new link.
                this.RouteEdgeMove(nodelist[verticalIndex], nodelist[nextMainIndex], orignPoint);
              }
            }
            else
            {
              Point orignPoint1 = nodelist[mainBeforeIndex].Movement.OrignPoint;
              FacilityEntity entity = null;
              // For a poly header, the start point is projected onto the vertical route's line so
              // the measured length follows the route rather than the header's origin.
              if (this.IsPolyHeaderParts(nodelist[mainBeforeIndex], ref entity))
              {
                ValleLia.Math.Line line = nodelist[verticalIndex].Movement.GetLine();
                orignPoint1 = line.Project(orignPoint1);
              }
              // The shift is purely horizontal, along the direction to the next main node, and
              // scaled by the 3D distance times slope. Example: mainBefore at (0,0,0), mainAfter
              // at (0,0,1000), slope 0.5 and point1 = (1,0,0) give a shift of (500,0,0). mainAfter
              // goes to (500,0,1000).
              point1.Z = 0.0;
              Point point2 = point1.UnitVector();
              Point point3 = nodelist[mainAfterIndex].Movement.OrignPoint - orignPoint1;
              double length = point3.Length();
              point2.op_MultiplicationAssignment(length * slope);
              // nextMainIndex is still -1 only when no horizontal route follows. Then mainAfter is
              // simply moved by the shift.
              if (nextMainIndex < 0)
              {
                Point point4 = nodelist[mainAfterIndex].Movement.OrignPoint + point2;
                nodelist[mainAfterIndex].Movement.Set(point4);
                this.PointSetNode(nodelist[mainAfterIndex]);
                nodelist[mainAfterIndex].FlagOr = ContainerNode.WorkFlag.RemakeShape;
              }
              else if (nextRouteIndex > 0 && nextRouteIndex < nodelist.Count)
              {
                ValleLia.Math.Line line = new ValleLia.Math.Line();
                ValleLia.Math.Line lineEnd = nodelist[nextRouteIndex].Movement.GetLine();
                ValleLia.Math.Line lineStart = nodelist[nextRouteIndex].Movement.GetLine();
                Point point4 = nodelist[mainAfterIndex].Movement.OrignPoint + point2;
                // Intersects the line from the first node's origin through the shifted point with
                // the next route's line. The ref line receives the shortest segment between the
                // two lines.
                if (ValleLia.Math.Line.GetCrossPoint(nodelist[0].Movement.OrignPoint, point4, lineStart.S, lineEnd.E, ref line))
                {
                  // A near-zero segment means the lines truly meet. The point is used only if it
                  // also lies on the next route's segment, and otherwise nothing moves.
                  if (Calc.IsNearZero(line.Length()))
                  {
                    ValleLia.Math.Line lineA = nodelist[nextRouteIndex].Movement.GetLine();
                    ValleLia.Math.Line lineB = nodelist[nextRouteIndex].Movement.GetLine();
                    if (ValleLia.Math.Line.IsOnLine(lineB.S, lineA.E, line.S))
                    {
                      nodelist[mainAfterIndex].Movement.Set(line.S);
                      this.PointSetNode(nodelist[mainAfterIndex]);
                      nodelist[mainAfterIndex].FlagOr = ContainerNode.WorkFlag.RemakeShape;
                    }
                  }
                }
              }
            }
          }
        }
      }
      GC.KeepAlive(this);
      return handled;
    }

    /// <summary>
    /// Turns points into routes joined by new nodes, starting at node, appending each created node
    /// to nodelist, and returning the final route in routenode and the last point in lastPoint. way
    /// false builds in reverse, with each new route becoming the parent of the current node. way
    /// true makes node the parent of each new route. For each segment it first tries to reuse the
    /// existing route of a free end, and it creates a new route only when that fails.
    /// </summary>
    private void CreateRouteNodes(
      ref ContainerNode node,
      bool way,
      PointArray points,
      Point routeVector,
      CreateContainerArg arg,
      FacilityCommonAttribute commonAttribute,
      List<ContainerNode> nodelist,
      ref short chainNo,
      ref Point lastPoint,
      ref ContainerNode routenode,
      string shape)
    {
      Point routeVector1 = routeVector;
      bool reverse = !way;
      // Reverse building falls back to forward when node has a single link, that link's first
      // branch is node itself, and node's parts can change.
      if (reverse && node.get_Branch(0) != null)
      {
        ContainerNode node1 = node;
        if (node1.get_Branch(0).IsBranch(node1))
        {
          ContainerNode containerNode = node;
          if (containerNode.ParentNodeCount + containerNode.BranchNodeCount == 1 && node.Movement.CanChangeParts())
            reverse = false;
        }
      }
      if (reverse)
      {
        for (int index = 0; index < points.Count - 1; ++index)
        {
          routenode = null;
          ContainerNode containerNode1 = node;
          // Only a free end can have its route extended: one link, changeable and turnable parts,
          // no wedge or proxy, and an ID of 0.
          if (containerNode1.ParentNodeCount + containerNode1.BranchNodeCount == 1 && node.Movement.CanChangeParts() && node.Movement.CanTurn() && !this.IsWedgeNode(node) && !node.Movement.IsProxy() && node.ID == 0)
          {
            ContainerNode containerNode2 = node.GetRouteNode(0);
            routenode = containerNode2;
            if (containerNode2 != null)
            {
              // With a single segment that is parallel to the existing route in XY but not in 3D,
              // and within the tilt limit, the far point is rotated 180 degrees about the
              // segment's horizontal direction around the start point. This flips its vertical
              // sign. Example: (0,0,0) to (100,0,-10) becomes (0,0,0) to (100,0,10). The result is
              // kept only if it is then parallel to the existing route.
              if (points.Count == 2)
              {
                Point point1 = points[index] - points[index + 1];
                Point point2 = point1.UnitVector();
                Point yvector1 = routenode.Movement.Vector;
                if (!yvector1.IsParallel(point2))
                {
                  Point point3 = points[index] - points[index + 1];
                  Point vector = point3.UnitVector();
                  Point yvector2 = routenode.Movement.Vector;
                  if (yvector2.IsParallelXY(vector))
                  {
                    Point point4 = points[index + 1];
                    Point point5 = points[index] - point4;
                    Point point6 = point5.UnitVector();
                    if (!Calc.IsNearZero(point6.Z) && !Calc.IsNearZero(point6.Length()))
                    {
                      double z = point6.Z;
                      if (ValleLia.Entities.FacilityItems.Movement.CanTilt(z / point6.Length()))
                      {
                        point6.Z = 0.0;
                        Matrix matrix = Matrix.RotationV(point6.UnitVector(), 180.0);
                        Point point7 = points[index];
                        point4.op_SubtractionAssignment(point7);
                        point4.op_MultiplicationAssignment(matrix);
                        Point point8 = points[index];
                        point4.op_AdditionAssignment(point8);
                        Point point9 = points[index] - point4;
                        Point point10 = point9.UnitVector();
                        Point yvector3 = routenode.Movement.Vector;
                        if (yvector3.IsParallel(point10))
                          points[index + 1] = point4;
                      }
                    }
                  }
                }
              }
              Point routePoint1 = points[index];
              Point routePoint2 = points[index + 1];
              // Arguments are passed so that p1 is the segment end nearest the free node and p2
              // the other end. A failed trim clears routenode, so a fresh route is created below.
              if (!this.CreateRouteNodes_TrimRoute(node, routenode, routePoint2, routePoint1, arg, commonAttribute))
                routenode = null;
            }
          }
          if (routenode == null)
          {
            Point destination = points[index];
            Point origin = points[index + 1];
            ContainerNode containerNode2 = this.CreateRouteNode(commonAttribute.PurposeID, commonAttribute.PartsSubSetID, origin, destination, routeVector1, shape);
            routenode = containerNode2;
            containerNode2.SetWorkSize(arg.Size);
            routenode.WorkDuctParameter["T16"] = commonAttribute.IsT16.ToString();
            routenode.AddBranch(node);
            // A nonzero chainNo records which port of node the new route uses. It goes into the
            // parent slot when the route is node's parent and is otherwise added to the branch
            // ports. For positive port numbers on an entity with changeable parts, the branches
            // are re-sorted.
            if (chainNo != 0)
            {
              if (node.IsParent(routenode))
              {
                node.PortNo.Parent = chainNo;
              }
              else
              {
                var branches = node.PortNo.Branches;
                short portNo = chainNo;
                branches.Add(portNo);
                if (chainNo > 0 && node.Movement.CanChangeParts() && this.FindFacilityEntity(node) != null)
                  node.SortBranchByPortNo(false);
              }
            }
            ChainedItem chainedItem = this.GetChainedItem(node, routenode);
            // When the route meets a rectangular port of the same size, even with width and height
            // swapped, and the route is vertical, it takes the port's orientation axis. Its work
            // size is then replaced by the port's size, so a swapped W/H follows the port.
            if (chainedItem != null && arg.Size.IsRectDuctType())
            {
              ValleLia.Entities.FacilityItems.Size size1 = new ValleLia.Entities.FacilityItems.Size();
              size1.Copy(arg.Size);
              size1.SwapWHSize();
              ValleLia.Entities.FacilityItems.Size size2 = arg.Size;
              if (chainedItem.Size.IsEquals(size2, ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings)) || chainedItem.Size.IsEquals(size1, ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings)))
              {
                Point zvector1 = Point.ZVector;
                Point yvector1 = routenode.Movement.Vector;
                if (yvector1.IsParallel(zvector1))
                {
                  Point zvector2 = Point.ZVector;
                  Point yvector2 = chainedItem.Vector;
                  if (yvector2.IsParallel(zvector2))
                  {
                    Point normal = routenode.Movement.Normal;
                    Point yvector3 = chainedItem.Normal;
                    if (!yvector3.IsParallel(normal))
                      routenode.Movement.Set(points[index + 1], points[index], chainedItem.Normal);
                  }
                  else
                    routenode.Movement.Set(points[index + 1], points[index], chainedItem.Vector);
                  if (routenode.WorkSize != null)
                    routenode.WorkSize.Clear();
                  routenode.SetWorkSize(chainedItem.Size);
                }
              }
            }
            nodelist.Add(routenode);
            // Interior points get a new plain node, which becomes the current node for the next
            // segment. The final point gets none, so the caller connects it.
            if (index != points.Count - 2)
            {
              ContainerNode containerNode3 = this.CreateNode(commonAttribute.PurposeID, commonAttribute.PartsSubSetID, points[index + 1]);
              node = containerNode3;
              containerNode3.AddBranch(routenode);
              nodelist.Add(node);
              routeVector1 = this.GetVector(node);
            }
          }
        }
        Point point = points[points.Count - 1];
        lastPoint = point;
      }
      else
      {
        for (int index = 1; index < points.Count; ++index)
        {
          routenode = null;
          ContainerNode containerNode1 = node;
          // Forward mode uses the same free-end reuse test as reverse mode, with segments running
          // from points[index-1] to points[index].
          if (containerNode1.ParentNodeCount + containerNode1.BranchNodeCount == 1 && node.Movement.CanChangeParts() && node.Movement.CanTurn() && !this.IsWedgeNode(node) && !node.Movement.IsProxy() && node.ID == 0)
          {
            ContainerNode containerNode2 = node.GetRouteNode(0);
            routenode = containerNode2;
            if (containerNode2 != null)
            {
              if (points.Count == 2)
              {
                Point point1 = points[index] - points[index - 1];
                Point point2 = point1.UnitVector();
                Point yvector1 = routenode.Movement.Vector;
                if (!yvector1.IsParallel(point2))
                {
                  Point point3 = points[index] - points[index - 1];
                  Point vector = point3.UnitVector();
                  Point yvector2 = routenode.Movement.Vector;
                  if (yvector2.IsParallelXY(vector))
                  {
                    Point point4 = points[index];
                    Point point5 = points[index - 1] - point4;
                    Point point6 = point5.UnitVector();
                    if (!Calc.IsNearZero(point6.Z))
                    {
                      double z = point6.Z;
                      if (ValleLia.Entities.FacilityItems.Movement.CanTilt(z / point6.Length()))
                      {
                        point6.Z = 0.0;
                        Matrix matrix = Matrix.RotationV(point6.UnitVector(), 180.0);
                        Point point7 = points[index - 1];
                        point4.op_SubtractionAssignment(point7);
                        point4.op_MultiplicationAssignment(matrix);
                        Point point8 = points[index - 1];
                        point4.op_AdditionAssignment(point8);
                        Point point9 = points[index - 1];
                        Point point10 = point4 - point9;
                        Point point11 = point10.UnitVector();
                        Point yvector3 = routenode.Movement.Vector;
                        if (yvector3.IsParallel(point11))
                          points[index] = point4;
                      }
                    }
                  }
                }
              }
              Point routePoint1 = points[index - 1];
              Point routePoint2 = points[index];
              if (!this.CreateRouteNodes_TrimRoute(node, routenode, routePoint2, routePoint1, arg, commonAttribute))
                routenode = null;
            }
          }
          if (routenode == null)
          {
            Point destination = points[index];
            Point origin = points[index - 1];
            ContainerNode containerNode2 = this.CreateRouteNode(commonAttribute.PurposeID, commonAttribute.PartsSubSetID, origin, destination, routeVector1, shape);
            routenode = containerNode2;
            containerNode2.SetWorkSize(arg.Size);
            routenode.WorkDuctParameter["T16"] = commonAttribute.IsT16.ToString();
            // Here node is the parent of the new route, the reverse of the link made in reverse
            // mode.
            node.AddBranch(routenode);
            if (chainNo != 0)
            {
              if (node.IsParent(routenode))
              {
                node.PortNo.Parent = chainNo;
              }
              else
              {
                var branches = node.PortNo.Branches;
                short portNo = chainNo;
                branches.Add(portNo);
                if (chainNo > 0 && node.Movement.CanChangeParts() && this.FindFacilityEntity(node) != null)
                  node.SortBranchByPortNo(false);
              }
            }
            ChainedItem chainedItem = this.GetChainedItem(node, routenode);
            if (chainedItem != null && arg.Size.IsRectDuctType())
            {
              ValleLia.Entities.FacilityItems.Size size1 = new ValleLia.Entities.FacilityItems.Size();
              size1.Copy(arg.Size);
              size1.SwapWHSize();
              ValleLia.Entities.FacilityItems.Size size2 = arg.Size;
              if (chainedItem.Size.IsEquals(size2, ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings)) || chainedItem.Size.IsEquals(size1, ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings)))
              {
                Point zvector1 = Point.ZVector;
                Point yvector1 = routenode.Movement.Vector;
                if (yvector1.IsParallel(zvector1))
                {
                  Point zvector2 = Point.ZVector;
                  Point yvector2 = chainedItem.Vector;
                  if (yvector2.IsParallel(zvector2))
                  {
                    Point normal = routenode.Movement.Normal;
                    Point yvector3 = chainedItem.Normal;
                    if (!yvector3.IsParallel(normal))
                      routenode.Movement.Set(points[index - 1], points[index], chainedItem.Normal);
                  }
                  else
                    routenode.Movement.Set(points[index - 1], points[index], chainedItem.Vector);
                  if (routenode.WorkSize != null)
                    routenode.WorkSize.Clear();
                  routenode.SetWorkSize(chainedItem.Size);
                }
              }
            }
            nodelist.Add(routenode);
            // As in reverse mode, only interior points create a node. Each new node hangs below
            // the route just created.
            if (index != points.Count - 1)
            {
              ContainerNode containerNode3 = this.CreateNode(commonAttribute.PurposeID, commonAttribute.PartsSubSetID, points[index]);
              node = containerNode3;
              routenode.AddBranch(containerNode3);
              nodelist.Add(node);
              routeVector1 = this.GetVector(node);
            }
          }
        }
        Point point12 = points[points.Count - 1];
        lastPoint = point12;
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Tries to extend the existing route of node so that node sits at p1. It returns true when the
    /// route was trimmed or the segment has zero length, and false when the caller must create a
    /// new route. The segment must be parallel to the route, and node's origin must lie within 0.02
    /// of the line through p1 and p2.
    /// </summary>
    private bool CreateRouteNodes_TrimRoute(
      ContainerNode node,
      ContainerNode routenode,
      Point p1,
      Point p2,
      CreateContainerArg arg,
      FacilityCommonAttribute commonAttribute)
    {
      Point difference = p1 - p2;
      if (difference.IsNear())
      {
        GC.KeepAlive(this);
        return true;
      }
      Point point1 = p1 - p2;
      Point point2 = point1.UnitVector();
      Point yvector = routenode.Movement.Vector;
      if (yvector.IsParallel(point2))
      {
        Point orignPoint1 = node.Movement.OrignPoint;
        Point point3 = ValleLia.Math.Line.Project(p1, p2, orignPoint1);
        Point orignPoint2 = node.Movement.OrignPoint;
        if (point3.IsNear(orignPoint2, 0.02))
        {
          FacilityEntity facility = this.FindFacilityEntity(routenode.ID);
          ValleLia.Entities.FacilityItems.Size size = this.GetSize(routenode, facility, true);
          string routeFolderFullId = this.GetRouteFolderFullID(routenode, facility);
          string str = "";
          if (this.FindEntity(commonAttribute.PartsSubSetID) is PartsSubSet partsSubSet1)
            str = partsSubSet1.GetPipeFolderFullID(size);
          bool trim = false;
          // A route is trimmed only when its size, folder, T16 flag and zero offset or horizontal
          // alignment all match the new request and it is not a module. A neck is always trimmed,
          // whatever else differs.
          if (size.IsEquals(arg.Size, ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings)) && routeFolderFullId == str)
          {
            if (Calc.IsNearZero(arg.OffsetLength) || arg.AlignmentH == (byte) 0)
            {
              if (facility != null)
              {
                bool isT16 = commonAttribute.IsT16;
                if (facility.T16 == isT16 && !((Entity) facility).IsModule)
                  trim = true;
              }
            }
          }
          if (!trim && (facility == null || !facility.IsNeck()))
            return false;
          // node is moved to p1 before TrimNode so the route's end follows it.
          node.Movement.Set(p1);
          this.TrimNode(routenode, node, p1);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Collects the bent run through node, from node itself if it is a route or from its single
    /// neighbour otherwise. It trims the start of the run past any poly header and trims junction
    /// ends. It then sets destination on each facility entity still in the list. A null or empty
    /// destination changes nothing.
    /// </summary>
    private void SetDestinationToEntitys(string destination, ContainerNode node)
    {
      List<ContainerNode> nodelist = null;
      if (node.Movement.IsRoute())
        nodelist = node.GetNodes_BentnessNode();
      else if (node.ParentNodeCount + node.BranchNodeCount == 1)
        nodelist = node.get_Node(0).GetNodes_BentnessNode();
      if (nodelist != null)
      {
        if (nodelist.Count > 0)
        {
          bool headerSeen = false;
          int index1 = -1;
          // index1 tracks the last route seen after a poly header, up to the next main node that
          // is not a header. Example: [R0, H1, R2, N3, R4] with header H1 gives index1 = 2, and
          // removing two entries leaves [R2, N3, R4].
          for (int index2 = 0; index2 < nodelist.Count; ++index2)
          {
            if (nodelist[index2].Movement.IsRoute())
            {
              int index3 = !headerSeen ? index1 : index2;
              index1 = index3;
            }
            else if (nodelist[index2].IsMainNode())
            {
              FacilityEntity entity = null;
              if (this.IsPolyHeaderAndParts(nodelist[index2], ref entity))
                headerSeen = true;
              else if (index1 >= 0)
                break;
            }
          }
          if (index1 > 0)
          {
            while (nodelist.Count > 0)
            {
              nodelist.RemoveAt(0);
              --index1;
              if (index1 <= 0)
                break;
            }
          }
        }
        if (nodelist.Count > 0)
        {
          ContainerNode containerNode1 = nodelist[0];
          // A first node with more than two links is a junction. Non-route entries are stripped
          // from that end until a route leads the list.
          if (containerNode1.ParentNodeCount + containerNode1.BranchNodeCount > 2 && !nodelist[0].Movement.IsRoute())
          {
            if (nodelist.Count > 0)
            {
              while (!nodelist[0].Movement.IsRoute())
              {
                nodelist.RemoveAt(0);
                if (nodelist.Count <= 0)
                  break;
              }
            }
          }
          ContainerNode containerNode3 = nodelist[nodelist.Count - 1];
          // The same stripping is applied at the tail, so a junction at either end is not given
          // the destination.
          if (containerNode3.ParentNodeCount + containerNode3.BranchNodeCount > 2 && !nodelist[nodelist.Count - 1].Movement.IsRoute())
          {
            if (nodelist.Count > 0)
            {
              while (!nodelist[nodelist.Count - 1].Movement.IsRoute())
              {
                nodelist.RemoveAt(nodelist.Count - 1);
                if (nodelist.Count <= 0)
                  break;
              }
            }
          }
          if (nodelist.Count > 0 && !string.IsNullOrEmpty(destination))
          {
            foreach (ContainerNode node1 in nodelist)
            {
              FacilityEntity facility = this.FindFacilityEntity(node1);
              if (facility != null)
                facility.Destination = destination;
            }
          }
        }
      }
      GC.KeepAlive(this);
    }
  }
}
