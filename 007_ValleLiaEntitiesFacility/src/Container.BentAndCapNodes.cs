/*
 * Private helpers of the piping container that read its node graph through ContainerNode links and
 * FindFacilityEntity: finding which node a point or a pair of routes lands on, collecting paths
 * that a move leaves behind, tracing straight runs and runs through bends, cleanout tees and
 * connect pipes, and choosing the cap side of an edge route. Each overload of GetRemoveList and
 * GetContinuumNode forwards to one worker. GetNodes_BentAndUnitCapRouteNodes builds its two walks
 * with the recursive GetNextNodes_BentAndUnitCapRouteNodes. Database and CommandName are read from
 * the surrounding class.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ValleLia;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
  /// <summary>
  /// 配管コンテナーのクラスです。
  /// </summary>
  public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
  {
    /// <summary>
    /// 指定した地点に一番近いノードを返します。
    /// </summary>
    /// <param name="routenode">調査中のノード。</param>
    /// <param name="point">地点</param>
    /// <returns>一番近いノード</returns>
    private ContainerNode FindNearNode(ContainerNode routenode, Point point)
    {
      // Picks the node a point lands on by comparing it with the start and end of the route's
      // movement line. The start is matched to the parent-side main node and the end to the
      // branch-side main node. A point on the line gives the route itself. Otherwise the result is
      // an end fitting with a single connection. Null means no match, and a null route or a route
      // lacking a main node on either side returns null at once.
      if (routenode == null)
      {
        return null;
      }

      ContainerNode node = routenode.GetMainNodeOfParentSide();
      ContainerNode node1 = routenode.GetMainNodeOfBranchSide();
      if (node == null || node1 == null)
      {
        return null;
      }

      ContainerNode containerNode = null;
      // dis0 is the distance from the point to the line start and disl the distance to the line
      // end; both feed the near-zero tests and the final tie-break.
      Point pline = routenode.Movement.GetLine().S - point;
      double dis0 = pline.Length();
      pline     = routenode.Movement.GetLine().E - point;
      double disl = pline.Length();
      if (Calc.IsNearZero(dis0) == true)
      {
        // Both distances near zero means a zero-length route whose ends coincide with the point.
        // The parent-side main node's CanChangeParts then decides: if it cannot change parts the
        // branch-side node is chosen, otherwise the result stays null.
        if (Calc.IsNearZero(disl) == true)
        {
          bool canChange = node.Movement.CanChangeParts();
          if (canChange == false)
          {
            containerNode = node1;
          }
        }
        else
        {
          containerNode = node;
        }
      }
      else if (Calc.IsNearZero(disl) == true)
      {
        containerNode = node1;
      }
      else if (routenode.Movement.IsOnLine(point) == true)
      {
        // Reached only when the point is off both ends but still on the line, so the route itself
        // is returned.
        containerNode = routenode;
      }
      else if ((node.ParentNodeCount + node.BranchNodeCount) == 1)
      {
        // Off the line, a main node with exactly one connection is an open end. The parent side is
        // preferred, and the branch side wins only if it is also an open end and nearer. Example:
        // dis0 = 5 and disl = 2 with both ends open gives node1.
        containerNode = node;
        if ((node1.ParentNodeCount + node1.BranchNodeCount) == 1
          && dis0 > disl)
        {
          containerNode = node1;
        }
      }
      else if ((node1.ParentNodeCount + node1.BranchNodeCount) == 1)
      {
        // Only the branch side is an open end; when neither side is, containerNode stays null.
        containerNode = node1;
      }

      return containerNode;
    }

    /// <summary>
    /// [nearnode0]と[nearnode1]が接続しているかを判定します。
    /// </summary>
    /// <param name="routenode0">ノード0</param>
    /// <param name="routenode1">ノード1</param>
    /// <param name="node0">近接する親側の場合、[routenode0]の親ノードを返却しない場合は、[nearnode0]を返却します。</param>
    /// <param name="node1">近接する親側の場合、[routenode1]の親ノードを返却しない場合は、[nearnode1]を返却します。</param>
    /// <returns>注目点の判定</returns>
    private bool NearEdgeNode(ContainerNode routenode0
      , ContainerNode routenode1, ref ContainerNode node0
      , ref ContainerNode node1)
    {
      // Measures origin-point distances between the end neighbours (Parent and first branch) of
      // the two routes and returns the closest pair in node0 and node1, true when a pair was
      // found. dis stays 0 until the first pair is measured, and each comparison treats 0 as no
      // candidate yet. A route0 without a Parent yields false. Example: parents at x=0 and x=12,
      // branches at x=10 and x=30 give distances 12, 2, 30 and 20, so route0's branch and route1's
      // parent are returned.
      double dis = 0;
      node0   = null;
      node1   = null;
      if (routenode0.Parent != null)
      {
        if (routenode1.Parent != null)
        {
          Point center = routenode1.Parent.Movement.OrignPoint;
          Point spoint = routenode0.Parent.Movement.OrignPoint - center;
          dis   = spoint.Length();
          node0 = routenode0.Parent;
          node1 = routenode1.Parent;
          if (routenode0.get_Branch(0) != null)
          {
            center       = routenode1.Parent.Movement.OrignPoint;
            spoint       = routenode0.get_Branch(0).Movement.OrignPoint - center;
            double dis00 = spoint.Length();
            if (dis > dis00 || dis == 0)
            {
              dis   = dis00;
              node0 = routenode0.get_Branch(0);
              node1 = routenode1.Parent;
            }
          }
        }
        // Pairs with route1's first branch are tried even when route1 has no Parent; in that case
        // the first pair measured here seeds dis.
        if (routenode1.get_Branch(0) != null)
        {
          Point center = routenode1.get_Branch(0).Movement.OrignPoint;
          Point spoint = routenode0.Parent.Movement.OrignPoint - center;
          double dis00 = spoint.Length();
          if (dis > dis00 || dis == 0)
          {
            dis   = dis00;
            node0 = routenode0.Parent;
            node1 = routenode1.get_Branch(0);
          }
          if (routenode0.get_Branch(0) != null)
          {
            center        = routenode1.get_Branch(0).Movement.OrignPoint;
            spoint        = routenode0.get_Branch(0).Movement.OrignPoint - center;
            double dis010 = spoint.Length();
            // dis is not updated here because no comparison follows this last candidate.
            if (dis > dis010 || dis == 0)
            {
              node0 = routenode0.get_Branch(0);
              node1 = routenode1.get_Branch(0);
            }
          }
        }
      }
      return (node0 != null && node1 != null);
    }

    /// <summary>
    /// 移動後に使われないノードを削除する、移動チェック済みのリストを返します。
    /// </summary>
    /// <param name="selectionNodes">選択中のノードリスト</param>
    /// <param name="moveVector">移動量</param>
    /// <param name="noChackBox">選択中のボックスがない場合に削除対象チェックを外すフラグ</param>
    /// <returns>削除予定のノードリスト</returns>
    private ContainerNodeCollection GetRemoveList(SelectionNodes selectionNodes
      , Point moveVector, bool noChackBox)
    {
      // For every selected route, each connection is followed to the main node on the far side.
      // The whole path is collected when it has more than one node and its far end is neither
      // selected nor able to turn.
      ContainerNodeCollection routIds = new ContainerNodeCollection();
      foreach (ContainerNode node  in selectionNodes.Selection)
      {
        if (node.Movement.IsRoute() == true)
        {
          for (int chiu = 0; chiu < node.NodeCount; chiu++)
          {
            List<ContainerNode> nodes 
              = node.GetNodesToMainNodeOfOtherNodeSide(node.get_Node(chiu));
            if (nodes != null && nodes.Count > 1
              && selectionNodes.ContainsSelection(nodes[nodes.Count - 1]) == false
              && nodes[nodes.Count - 1].Movement.CanTurn() == false)
            {
              // When the end node's port number toward its neighbour on the path is negative, the
              // path is kept only if noChackBox is true. Any port number of 0 or more always keeps
              // it.
              short portno = (short)nodes[nodes.Count - 1].GetPortNo( 
                nodes[nodes.Count - 2]);
              if (portno < 0)
              {
                if (noChackBox == true)
                {
                  routIds.Add(nodes);
                }
              }
              else
              {
                routIds.Add(nodes);
              }
            }
          }
        }
      }
      return routIds;
    }

    /// <summary>
    /// 移動後に使われないノードを削除する、移動チェック済みのリストを返します。
    /// </summary>
    /// <param name="selections">選択中のノードリスト</param>
    /// <param name="moveVector">移動量</param>
    /// <param name="noChackBox">選択中のボックスがない場合に削除対象チェックを外すフラグ</param>
    /// <returns>削除予定のノードリスト</returns>
    private ContainerNodeCollection GetRemoveList(ContainerNodeCollection selections
      , Point moveVector, bool noChackBox)
    {
      // Works on a plain collection and checks each route's two sides, its first-branch side first
      // and then its parent side, adding at most one path per route.
      ContainerNodeCollection routIds = new ContainerNodeCollection();
      foreach (ContainerNode node  in selections)
      {
        if (node.Movement.IsRoute() == true)
        {
          List<ContainerNode> nodes0 
            = node.GetNodesToMainNodeOfOtherNodeSide(node.get_Branch(0));
          List<ContainerNode> nodes1 
            = node.GetNodesToMainNodeOfOtherNodeSide(node.Parent);
          // Each pass tests nodes0 as the candidate and nodes1 as the opposite side. The swap at
          // the bottom lets the second pass test the parent side against the branch side with the
          // same code.
          for (int chiu = 0; chiu < 2; chiu++)
          {
            if (nodes0 != null && nodes0.Count > 1
              && selections.Contains(nodes0[nodes0.Count - 1]) == false
              && nodes0[nodes0.Count - 1].Movement.CanTurn() == false)
            {
              // A side is taken only if the opposite side does not also end at a selected fitting
              // that cannot turn.
              if (nodes1 == null || nodes1.Count <= 1
                || selections.Contains(nodes1[nodes1.Count - 1]) == false
                || nodes1[nodes1.Count - 1].Movement.CanTurn() == true)
              {
                short portno = (short)nodes0[nodes0.Count - 1].GetPortNo( 
                  nodes0[nodes0.Count - 2]);
                // A port number of 0 or more, or noChackBox being true, adds the path and stops
                // for this route. A negative port with noChackBox false falls through, so the
                // other side is still tried.
                if (portno >= 0)
                {
                  routIds.Add(nodes0);
                  break;
                }
                if (noChackBox == true)
                {
                  routIds.Add(nodes0); 
                  break;
                }
              }
            }
            List<ContainerNode> nodes = nodes0;            
            nodes0 = nodes1;
            nodes1 = nodes;
          }
        }
      }
      return routIds;
    }
    /// <summary>
    /// 移動後に使われないノードを削除する、移動チェック済みのリストを返します。
    /// </summary>
    /// <param name="selections">選択中のノードリスト</param>
    /// <param name="moveVector">移動量</param>
    /// <returns>削除予定のノードリスト</returns>
    private ContainerNodeCollection GetRemoveList(ContainerNodeCollection selections
      , Point moveVector)
    {
      // Passes noChackBox as false, so paths whose end yields a negative port number are left out.
      return GetRemoveList(selections, moveVector, false); 
    }

    /// <summary>
    /// 移動後に使われないノードを削除する、移動チェック済みのリストを返します。
    /// </summary>
    /// <param name="selections">選択中のノードリスト</param>
    /// <returns>削除予定のノードリスト</returns>
    private ContainerNodeCollection GetRemoveList(ContainerNodeCollection selections)
    {
      // Uses an empty move vector and noChackBox true, so paths are kept regardless of the port
      // number.
      Point moveVector = Point.Empty;
      return GetRemoveList(selections, moveVector, true); 
    }

    /// <summary>
    /// フレキベンドの相手先の曲がり管を抽出します。
    /// </summary>
    /// <param name="node">ノード</param>
    /// <param name="routelist">フレキベンドリスト</param>
    /// <param name="nodelist">曲がり管リスト</param>
    /// <returns>接続しているフレキベンド系ならtrue（連結ノードを含む方は、連結ノード、それ以外はnullノードを格納）。</returns>
    private bool GetShapeFlexibleBendNode(ContainerNode node
      , ref List<ContainerNode> routelist
      , ref List<ContainerNode> nodelist)
    {
      // Both lists are replaced with fresh empty lists before any check, even for a null node, so
      // callers can read them after a false result.
      routelist = new List<ContainerNode>(); 
      nodelist  = new List<ContainerNode>();
      if (node == null)
      {
        return false;
      }
      bool isBend = false;
      // For a bend node, connections 0 and 1 are checked. Each one that is a route with a flexible
      // shape is followed to the node beyond it, and when that node is not a route, its main node
      // is recorded beside the route. The result is true only if both connections are flexible
      // routes. The lists can still hold fewer than two pairs when the far node is missing or is
      // itself a route.
      if (node.IsBendNode())
      {
        isBend = true;
        int chin = 0;
        do
        {
          ContainerNode node_1 = node.get_Node(chin); 
          if (node_1 != null && node_1.Movement.IsRoute()
            && node_1.Movement.IsShapeFlexible() == true)
          {
            ContainerNode node_2 = node_1.GetNodeToBranchingNodeOfOtherNodeSide(node);
            if (node_2 != null && node_2.Movement.IsRoute() == false)
            {
              node_2 = node_2.GetMainNode();
              routelist.Add(node_1);
              nodelist.Add(node_2);
            }
          }
          else
          {
            // A non-flexible connection clears the flag, but the loop still checks the other
            // connection, so its pair may still be recorded.
            isBend = false;
          }
          ++chin;
        }
        while(chin < 2);
      }
      return isBend;
    }

    /// <summary>
    /// ターゲット保存値に維持管路を追加（検索）します。
    /// </summary>
    /// <param name="node">該当のノード</param>
    /// <param name="targetNodes">ターゲット</param>
    /// <returns>検索結果</returns>
    private ContainerNodeCollection GetAddTargetRouteNode(ContainerNode node
      , ContainerNodeCollection targetNodes)
    {
      // Decides whether a route next to the current target nodes should join them. It returns the
      // route alone, the route plus one open neighbour, or null when it cannot be added.
      // Non-routes, routes with ID 0, routes already in the targets and routes without a facility
      // entity give null.
      if (node != null && node.Movement.IsRoute() == true
      && node.ID != 0 && targetNodes.Contains(node) == false)
      {
        FacilityEntity entity = FindFacilityEntity(node);
        if (entity != null)
        {
          int chin;
          // A neck entity is added as soon as any of its connections is already a target;
          // otherwise the checks below still apply to it.
          if (entity.IsNeck() == true)
          {
            for(chin = 0; chin < node.ParentNodeCount + node.BranchNodeCount; ++chin)
            {
              if (targetNodes.Contains(node.get_Node(chin)) == true)
              {
                ContainerNodeCollection returnNodes = new ContainerNodeCollection();
                returnNodes.Add(node);
                return returnNodes;
              }
            }
          }
          if (entity.IsDisplayPrimitive() == false)
          {
            // Handles a route with two connections whose paths to the main nodes are each two
            // nodes long, so both neighbours are main nodes directly.
            if ((node.ParentNodeCount + node.BranchNodeCount) == 2)
            {
              List<ContainerNode> parents = node.GetNodesToMainNodeOfParentSide();
              List<ContainerNode> branchs = node.GetNodesToMainNodeOfBranchSide();
              if (parents != null && parents.Count == 2
                && branchs != null && branchs.Count == 2)
              {
                ContainerNode node1 = parents[1];
                // If the parent-side neighbour has more than two connections and is a T or X shape
                // joined on port 1 or 2, and the branch-side neighbour is a single-connection end
                // already in the targets, the route is added alone. The same test runs below with
                // the sides swapped.
                if ((node1.ParentNodeCount + node1.BranchNodeCount) > 2)
                {
                  ContainerNode node2 = branchs[1];
                  if ((node2.ParentNodeCount + node2.BranchNodeCount) == 1
                    && targetNodes.Contains(branchs[1]) == true)
                  {
                    if (parents[1].IsShapeT() == true
                      || parents[1].IsShapeX() == true)
                    {
                      short portno = (short)parents[1].GetPortNo(parents[0]);
                      if (portno == 1 || portno == 2)
                      {
                        ContainerNodeCollection returnNodes 
                          = new ContainerNodeCollection();
                        returnNodes.Add(node);
                        return returnNodes;
                      }
                    }
                  }
                }
                node1 = branchs[1];
                if ((node1.ParentNodeCount + node1.BranchNodeCount) > 2)
                {
                  ContainerNode node2 = parents[1];
                  if ((node2.ParentNodeCount + node2.BranchNodeCount) == 1
                    && targetNodes.Contains(parents[1]) == true)
                  {
                    if (branchs[1].IsShapeT() == true
                      || branchs[1].IsShapeX() == true)
                    {
                      short portno = (short)branchs[1].GetPortNo(branchs[0]);
                      if (portno == 1 || portno == 2)
                      {
                        ContainerNodeCollection returnNodes 
                          = new ContainerNodeCollection();
                        returnNodes.Add(node);
                        return returnNodes;
                      }
                    }
                  }
                }
              }
            }
            // Scans the connections not yet in the targets. A single-connection or wedge node with
            // ID 0 stops the scan and is returned with the route. A proxy with ID 0 is skipped
            // when the branching node beyond it is a target. Any other untargeted neighbour makes
            // the result null.
            for (chin = 0; chin < node.ParentNodeCount + node.BranchNodeCount; ++chin)
            {
              if (targetNodes.Contains(node.get_Node(chin)) == false)
              {
                if (((node.get_Node(chin).ParentNodeCount + node.get_Node(chin).BranchNodeCount) == 1
                  || node.get_Node(chin).IsWedgeNode())
                    && node.get_Node(chin).ID == 0)
                {
                  break;
                }
                if (node.get_Node(chin).Movement.IsProxy() == true
                  && node.get_Node(chin).ID == 0)
                {
                  ContainerNode node2 
                    = node.get_Node(chin).GetNodeToBranchingNodeOfOtherNodeSide(node);
                  if (node2 != null && targetNodes.Contains(node2) == true)
                  {
                    continue;
                  }
                }
                node = null;
                break;
              }
            }
            if (node == null)
            {
              return null;
            }
            // chin below the connection count means the scan broke on an open end, which becomes
            // the second element. Example: with two connections, a targeted connection 0 and an ID
            // 0 end at connection 1, chin is 1 and the pair is returned.
            if (chin < node.ParentNodeCount + node.BranchNodeCount)
            {
              ContainerNodeCollection returnNodes = new ContainerNodeCollection();
              returnNodes.Add(node);
              returnNodes.Add(node.get_Node(chin));
              return returnNodes;
            }
            // Every connection was a target or a skipped proxy, so the route is returned alone.
            if (node != null)
            {
              ContainerNodeCollection returnNodes = new ContainerNodeCollection();
              returnNodes.Add(node);
              return returnNodes;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// 一本に有る途切れのない接続ノードを返します。
    /// </summary>
    /// <param name="node">ベースとなるノード</param>
    /// <param name="removeNode">除外対象のノード</param>
    /// <param name="sLength">親方向端部の配管長</param>
    /// <param name="eLength">枝方向端部の配管長</param>
    private List<ContainerNode> GetContinuumNode(ContainerNode node
      , ContainerNode removeNode, ref double sLength, ref double eLength)
    {
      // Collects the nodes of one unbroken run around node. It walks out through connection 0,
      // appending, and through connection 1, inserting at the front. The result therefore runs
      // from the connection 1 end through node to the connection 0 end. Both lengths start at 0
      // and are set only when a walk stops at a route that has an entity.
      sLength = 0;
      eLength = 0;
      List<ContainerNode> containers = new List<ContainerNode>();
      if (node == null)
      {
        return containers;
      }
      if (node.Movement.IsRoute() == true)
      {
        // A route seeds the list only when IsZeroRoute holds; otherwise the list stays empty and
        // no walk happens.
        if (IsZeroRoute(node) == true)
        {
          containers.Add(node);
        }
      }
      else if (IsContinuumNode(node) == true)
      {
        // For a continuum node not of shape C, whose main node's entity has SingleUnContinuumDisp
        // set, the main node's route-node group that contains this node is returned at once. No
        // walk happens and both lengths stay 0. If no group contains it, the list is reset and the
        // node is added alone.
        if (node.ShapeType != "C")
        {
          ContainerNode node1 = node.GetMainNode();
          FacilityEntity entity = FindFacilityEntity(node1);
          if (entity != null && entity.SingleUnContinuumDisp == true)
          {
            int chiu;
            for (chiu = 0; chiu < node1.ParentNodeCount + node1.BranchNodeCount; ++chiu)
            {
              containers = node1.GetNodesToRouteNode(chiu);
              if (containers != null && containers.Contains(node) == true)
              {
                break;
              }
            }
            // chiu equals the connection count only when the loop ran out without finding a group
            // that contains node.
            if (chiu != node1.ParentNodeCount + node1.BranchNodeCount)
            {
              return containers;
            }
            containers = new List<ContainerNode>();
          }
        }
        containers.Add(node);
      }
      if (containers.Count > 0)
      {
        ContainerNode node0 = node;
        ContainerNode node1 = node.get_Node(0);
        if (node1 != null)
        {
          // The walk stops at removeNode, at a node already in the list (which also stops cycles),
          // or when node1 is cleared below.
          while (!object.ReferenceEquals(node1, removeNode))
          {
            if (node1.Movement.IsRoute() == true)
            {
              FacilityEntity entity = FindFacilityEntity(node1);
              // A route with no entity, a displayed primitive, no chained items or a bend-connect
              // chain ends the run without being added. Its route length, when it has an entity,
              // becomes sLength.
              if (entity == null || entity.IsDisplayPrimitive(true) == true
                || entity.ChainedItems == null
                || entity.ChainedItems.IsBendConnectType() == true)
              {
                if (entity != null)
                {
                  sLength = entity.GetRouteLength();
                }
                node1 = null;
              }
            }
            if (node1 != null && containers.Contains(node1) == false)
            {
              containers.Add(node1);
              // A non-route node that is not a continuum node stays as the last element on this
              // side, and then the walk stops.
              if (node1.Movement.IsRoute() == false 
              && IsContinuumNode(node1) == false)
              {
                node1 = null;
              }
              else
              {
                // Advances one step: node0 becomes the node just added and node1 the node beyond
                // it, away from the node before.
                ContainerNode nodn 
                  = node1.GetNodeToBranchingNodeOfOtherNodeSide(node0);
                ContainerNode noden = node0;
                node0 = node1;
                node1 = nodn;
                // When the step added a route and the fitting before it is not shape C, a
                // SingleUnContinuumDisp continuum fitting ahead takes the route just added off the
                // end again and stops the walk.
                if (node0.Movement.IsRoute() == true)
                {
                  if (noden.GetMainNode().ShapeType != "C")
                  {
                    ContainerNode node2 = nodn.GetMainNode();
                    FacilityEntity entity = FindFacilityEntity(node2);
                    if (entity != null && entity.SingleUnContinuumDisp == true)
                    {
                      if (IsContinuumNode(node2) == true)
                      {
                        containers.RemoveAt(containers.Count - 1);
                        node1 = null;
                      }
                    }
                  }
                }
              }
            }
            else
            {
              node1 = null;
            }
            if (node1 == null)
            {
              break;
            }
          }
        }

        // Same walk on the connection 1 side. Nodes are inserted at index 0, the stopping route's
        // length goes to eLength, and a withdrawn route is removed from index 0.
        node0 = node;
        node1 = node.get_Node(1);
        if (node1 != null)
        {
          while (!object.ReferenceEquals(node1, removeNode))
          {
            if (node1.Movement.IsRoute() == true)
            {
              FacilityEntity entity = FindFacilityEntity(node1);
              if (entity == null || entity.IsDisplayPrimitive(true) == true
              || entity.ChainedItems == null || entity.ChainedItems.IsBendConnectType())
              {
                if (entity != null)
                {
                  eLength =  entity.GetRouteLength();
                }
                node1 = null;
              }
            }
            if (node1 != null && containers.Contains(node1) == false)
            {
              containers.Insert(0, node1);
              if (node1.Movement.IsRoute() == false 
              && IsContinuumNode(node1) == false)
              {
                node1 = null;
              }
              else
              {
                ContainerNode node2 = node1.GetNodeToBranchingNodeOfOtherNodeSide(node0);
                ContainerNode node3 = node0;
                node0 = node1;
                node1 = node2;
                
                if (node0.Movement.IsRoute() == true)
                {
                  if (node3.GetMainNode().ShapeType != "C")
                  {
                    ContainerNode node4 = node2.GetMainNode();
                    FacilityEntity entity = FindFacilityEntity(node4);
                    if (entity != null && entity.SingleUnContinuumDisp == true)
                    {
                      if (IsContinuumNode(node4) == true)
                      {
                        containers.RemoveAt(0);
                        node1 = null;
                      }
                    }
                  }
                }
              }
            }
            else
            {
              node1 = null;
            }
            if (node1 == null)
            {
              break;
            }
          }
        }
      }
      return containers;
    }

    /// <summary>
    /// 一本に有る途切れのない接続ノードを返します。
    /// </summary>
    /// <param name="node">ベースとなるノード</param>
    private List<ContainerNode> GetContinuumNode(ContainerNode node)
    {
      // Overload with no node to exclude; the two end lengths are discarded.
      double dis0 = 0;
      double dis1 = 0;
      return GetContinuumNode(node, null, ref dis0, ref dis1);
    }

    /// <summary>
    /// おれ曲がり管、ユニット内に若しくは区画貫通部へ至る間にある最上位配管ノードを返します。
    /// </summary>
    /// <param name="node">管路の親</param>
    /// <param name="befornode">管路の親の前ノード</param>
    /// <param name="findLevel1">レベル１を探す</param>
    /// <returns>確認データ</returns>
    private List<ContainerNode> GetMainNodes_BentAndUnitCapRouteNodes(ContainerNode node
     , ContainerNode befornode, bool findLevel1)
    {
      // Follows the main road from node away from befornode, segment by segment, and gathers its
      // nodes. A segment leads into the next only through a T at its end that has cleanout joints.
      // lPoint holds the direction taken at the first L or such T and persists across segments, so
      // a later L or T pointing the same way ends the gathering. With findLevel1 true, the
      // direction checks are skipped.
      List<ContainerNode> containernodes = new List<ContainerNode>();
      Point lPoint = new Point(0, 0, 0); 
      if (node != null)
      {
        while (befornode != null)
        {
          IList<ContainerNode> nodes = node.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(befornode);

          // node and befornode are cleared so the loop ends unless a cleanout T sets up the next
          // segment.
          node = null;
          befornode = null;
          List<ContainerNode> cleanoutnodes = null;

          int chin;
          for (chin = 0; chin < nodes.Count; ++chin)
          {
            if (nodes[chin].IsRoute() == false)
            {
              if (nodes[chin].IsShapeL() == true
                && findLevel1 == false)
              {
                // The first L after index 0 records the direction back toward its previous node. A
                // later L whose direction toward its next node matches it ends the segment at that
                // L.
                if (lPoint.IsEmpty() == true
                  && chin > 0)
                {
                  lPoint = nodes[chin].GetVectorOfNodeSide(nodes[chin - 1]);
                }
                else
                {
                  if (chin + 1 < nodes.Count)
                  {
                    Point lPoint1 
                      = nodes[chin].GetVectorOfNodeSide(nodes[chin + 1]);
                    if (lPoint1.IsSameDirection(lPoint) == true)
                    {
                      break;
                    }
                  }
                }
              }
              // Only a T that closes the segment is checked for cleanout joints, and a non-null
              // cleanoutnodes is what lets the outer loop continue.
              if (nodes[chin].IsShapeT() == true && chin == nodes.Count - 1)
              {
                cleanoutnodes = GetJointwithCleanoutNodes(nodes[chin], Database);
                if (cleanoutnodes != null && findLevel1 == false)
                {
                  if (lPoint.IsEmpty() == true && chin > 0)
                  {
                    lPoint = nodes[chin].GetVectorOfNodeSide(nodes[chin - 1]);
                  }
                  else
                  {
                    // Once a direction is recorded, it is compared with the T's first neighbour
                    // that is outside both the segment and the cleanout nodes. The same direction
                    // drops the cleanout nodes, so the walk does not go past this T.
                    ContainerNode node1 = nodes[chin];
                    for (int chin1 = 0;
                      chin1 < node1.ParentNodeCount + node1.BranchNodeCount; ++chin1)
                    {
                      if (nodes.Contains(node1.get_Node(chin1)) == true
                        || cleanoutnodes.Contains(node1.get_Node(chin1)) == true)
                      {
                        continue;
                      }
                      Point lPoint1 = node1.GetVectorOfNodeSide(node1.get_Node(chin1));
                      if (lPoint1.IsSameDirection(lPoint) == true)
                      {
                        cleanoutnodes = null;
                      }
                      break;
                    }
                  }
                }
              }
            }
          }
          // A break left chin inside the list, and everything after index chin is removed.
          // Example: 6 nodes with a break at chin 2 leave 3 nodes, the L being last.
          if (chin < nodes.Count)
          {
            int chin1 = chin + 1;
            if (chin + 1 < nodes.Count)
            {
              do
              {
                nodes.RemoveAt(chin + 1);
              }
              while (chin1 < nodes.Count);
            }
          }
          containernodes.AddRange(nodes);
          if (cleanoutnodes != null)
          {
            ContainsAddRangeNodes(cleanoutnodes, containernodes);
            // The next segment starts from the T at the end of this one, heading toward its first
            // neighbour that is not yet gathered and not a cleanout node. With no such neighbour,
            // node stays null and the loop ends.
            befornode = nodes[nodes.Count - 1];
            for (chin = 0; chin < befornode.ParentNodeCount + befornode.BranchNodeCount; ++chin)
            {
              if (cleanoutnodes.Contains(befornode.get_Node(chin)) == false
                && containernodes.Contains(befornode.get_Node(chin)) == false)
              {
                node = befornode.get_Node(chin);
                break;
              }
            }
          }
          if (node == null)
          {
            break;
          }
        }
      }
      return containernodes;
    }

    /// <summary>
    /// 曲がり管、端部ユニット内に若しくは区画貫通部へ至る間にある配管ノードを返します。
    /// </summary>
    /// <param name="routenode">管路</param>
    /// <param name="connectnodes">連絡パイプの親ノードリスト</param>
    /// <returns>検索結果</returns>
    private List<ContainerNode> GetNodes_BentAndUnitCapRouteNodes(ContainerNode routenode
    , List<ContainerNode> connectnodes)
    {
      // Walks outward from the route on both sides. Where one walk reaches a main fitting that
      // holds one of connectnodes, it joins the two walks into one list. Null means no such join
      // was found, the walks met each other, or a route in the result has more than two
      // connections. connectnodes must not be null once both side paths have two or more nodes.
      if (routenode == null)
      {
        return null;
      }
      List<ContainerNode> nodes0 = routenode.GetNodesToMainNodeOfParentSide();
      List<ContainerNode> nodes1 = routenode.GetNodesToMainNodeOfBranchSide();
      if (nodes0 != null && nodes0.Count >= 2
      && nodes1 != null && nodes1.Count >= 2)
      {
        // Each walk starts at the first node of a side's path and heads away from that path's
        // second node.
        List<ContainerNode> routenodes = GetNextNodes_BentAndUnitCapRouteNodes(nodes0[0], nodes0[1]);
        List<ContainerNode> nodes      = GetNextNodes_BentAndUnitCapRouteNodes(nodes1[0], nodes1[1]);
        if (routenodes != null && routenodes.Count >= 2 
        && nodes != null && nodes.Count >= 2)
        {
          // A shared node past the first element means the two walks close a loop, and this is
          // rejected.
          for (int chin = 1; chin < routenodes.Count ; ++chin)
          {
            if (nodes.Contains(routenodes[chin]) == true)
            {
              return null;
            }
          }
          // The first pass searches routenodes. If nothing is found, the lists are swapped and the
          // second pass searches the other walk. A hit empties nodes, which ends both loops.
          for (int chil = 0; chil < 2; chil++)
          {
            int chin = 1;
            if (1 < routenodes.Count)
            {
              while (nodes.Count != 0)
              {
                if (routenodes[chin].IsRoute() == false
                  && routenodes[chin].IsMainNode() == true)
                {
                  for (int chiu = 0;
                  chiu < routenodes[chin].ParentNodeCount + routenodes[chin].BranchNodeCount;
                  chiu++)
                  {
                    ContainerNode routenode1 = routenodes[chin].GetRouteNode(chiu);
                    if (routenode1 != null && connectnodes.Contains(routenode1) == true)
                    {
                      // Keeps routenodes up to the hit, drops its first element, reverses it and
                      // appends the other walk. Example: [A,B,C,D] with a hit at C and other walk
                      // [E,F] gives [C,B,E,F].
                      int chitw = chin + 1;
                      if (chin + 1 < routenodes.Count)
                      {
                        do
                        {
                          routenodes.RemoveAt(chin + 1);
                        }
                        while (chitw < routenodes.Count);
                      }
                      routenodes.RemoveAt(0);
                      routenodes.Reverse();
                      routenodes.AddRange(nodes);
                      nodes.Clear();
                      break;
                    }
                  }                
                }
                chin = chin + 1;
                if (chin >= routenodes.Count)
                {
                  break;
                }
              }
            }
            if (nodes.Count == 0)
            {
              break;
            }
            List<ContainerNode> nodes_           = routenodes;
            routenodes = nodes;
            nodes = nodes_;
          }
          // A joined list needs at least three nodes, and any route in it with more than two
          // connections rejects the whole result.
          if (nodes.Count == 0 && routenodes.Count >= 3)
          {
            int chin;
            for (chin = 0; chin < routenodes.Count; ++chin)
            {
              if (routenodes[chin].IsRoute() == true)
              {
                ContainerNode node0 = routenodes[chin];
                if ((node0.ParentNodeCount + node0.BranchNodeCount) > 2)
                {
                  break;
                }
              }
            }
            if (chin != routenodes.Count)
            {
              return null;
            }
            return routenodes;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// ノードリストを更新します。
    /// </summary>
    /// <param name="node">更新中のノード</param>
    /// <param name="befornode">更新中ノードの参照元</param>
    /// <param name="nodes">更新リスト</param>
    private void GetNextNodes_BentAndUnitCapRouteNodes(ContainerNode node,
    ContainerNode befornode, List<ContainerNode> nodes)
    {
      // Adds node and, unless it is a junction or a non-route wedge, recurses into the next node
      // beyond it, so the stopping node is always the last element. The Contains check before
      // recursing ends the walk on a revisit. Recursion depth grows with the length of the run.
      nodes.Add(node);
      if (node.IsJunction() == false
      && (node.IsRoute() == true || node.IsWedgeNode() == false))
      {
        ContainerNode node1 = node.GetNodeToBranchingNodeOfOtherNodeSide(befornode);
        if (node1 == null)
        {
          // With no branching node beyond, a T with cleanout joints continues through its first
          // connection that is neither a cleanout node nor befornode. A route instead crosses from
          // its parent to its first branch, or back.
          if (node.IsShapeT() == true)
          {
            List<ContainerNode> clenouts = GetJointwithCleanoutNodes(node, Database);
            if (clenouts != null)
            {
              clenouts.Add(befornode);
              for (int chin = 0; chin <node.ParentNodeCount + node.BranchNodeCount
              ; ++chin)
              {
                if (clenouts.Contains(node.get_Node(chin)) == false)
                {
                  node1 = node.get_Node(chin);
                  break;
                }                
              }
            }
          }
          else if (node.IsRoute() == true)
          {
            if (node.IsParent(befornode) == true)
            {
              node1 = node.get_Branch(0);
            }
            else
            {
              node1 = node.Parent;
            }
          }
        }
        if (node1 != null)
        {
          if (nodes.Contains(node1) == false)
          {
            GetNextNodes_BentAndUnitCapRouteNodes(node1, node, nodes);
          }
        }
      }
    }

    /// <summary>
    /// ノードリストを返します。
    /// </summary>
    /// <param name="node">更新中のノード</param>
    /// <param name="befornode">更新中ノードの参照元</param>
    /// <returns>返却ノードリスト</returns>
    private List<ContainerNode> GetNextNodes_BentAndUnitCapRouteNodes(ContainerNode node
      , ContainerNode befornode)
    {
      // Wraps the recursive walk with a fresh list, so the result always starts with node.
      List<ContainerNode> nodes = new List<ContainerNode>();
      GetNextNodes_BentAndUnitCapRouteNodes(node, befornode, nodes);
      return nodes;
    }

    /// <summary>
    /// 枝管用のエッジ管路を移動する際の先端配管を返します。
    /// </summary>
    /// <param name="routeNode">検索対象のノード</param>
    /// <param name="edgeNodes">先端配管</param>
    /// <param name="mainNodes">親配管</param>
    /// <returns>検索結果</returns>
    private bool GetEdgeCapeMoveNodes(ContainerNode routeNode
    , ref List<ContainerNode> edgeNodes, ref List<ContainerNode> mainNodes)
    {
      // Follows the route to the main node on its branch side (edgeNodes) and on its parent side
      // (mainNodes). edgeNodes is kept only when exactly one end is a cap and the checks below
      // pass. The return value is true only for a kept edge whose opposite end has a nonzero ID
      // and whose route entity is a non-primitive chained item that is not bend-connected. Both
      // outputs stay null for a null route, a non-route or ID 0.
      edgeNodes = null;
      mainNodes = null;
      bool isFire = false;

      if (routeNode != null && routeNode.Movement.IsRoute() == true
        && routeNode.ID != 0)
      {
        edgeNodes = routeNode.GetNodesToMainNodeOfOtherNodeSide(routeNode.get_Branch(0));
        mainNodes = routeNode.GetNodesToMainNodeOfOtherNodeSide(routeNode.Parent);
        if (edgeNodes != null && edgeNodes.Count > 1
        && mainNodes != null && mainNodes.Count > 1)
        {
          // An end counts as a cap when it has shape C and can change parts. It also needs a
          // facility entity that is not IsInpreMachine, with either no chained items or a chain
          // item count that IsMatchPortNoForShapeType accepts.
          bool isEdge = (edgeNodes[edgeNodes.Count - 1].ShapeType == "C"
              && edgeNodes[edgeNodes.Count - 1].Movement.CanChangeParts() == true)
            ? true : false;
          if (true == isEdge)
          {
            FacilityEntity entity = FindFacilityEntity(edgeNodes[edgeNodes.Count - 1]);
            if (entity != null && entity.IsInpreMachine() == false
             && (entity.ChainedItems == null
              || edgeNodes[edgeNodes.Count - 1]
                .IsMatchPortNoForShapeType((short)entity.ChainedItems.Count) == true))
            {
              // pass throught.
            }
            else
            {
              isEdge = false;
            }
          }

          bool isMain = (mainNodes[mainNodes.Count - 1].ShapeType == "C"
              && mainNodes[mainNodes.Count - 1].Movement.CanChangeParts() == true)
            ? true : false;
          if (true == isMain)
          {
            FacilityEntity entity = FindFacilityEntity(mainNodes[mainNodes.Count - 1]);
            if (entity != null && entity.IsInpreMachine() == false
            && (entity.ChainedItems == null
             || mainNodes[mainNodes.Count - 1]
               .IsMatchPortNoForShapeType((short)entity.ChainedItems.Count) == true))
            {
              // pass throught.
            }
            else
            {
              isMain = false;
            }
          }

          // Only the branch end is a cap. It is dropped when the parent end is a parallel node
          // during the Move command, or when the parent end is None while the cap is not. It is
          // also dropped when the cap is on a remake move while the parent end is neither remade
          // nor on one.
          if (true == isEdge)
          {
            if (false == isMain)
            {
              if (false == mainNodes[mainNodes.Count - 1].IsParallelNode()
                || CommandName != "Move")
              {
                if (false == edgeNodes[edgeNodes.Count - 1].IsNone())
                {
                  if (true == mainNodes[mainNodes.Count - 1].IsNone())
                  {
                    edgeNodes = null;
                  }
                  else
                  {
                    if (true == edgeNodes[edgeNodes.Count - 1].IsOnRemakeMove())
                    {
                      if (false == mainNodes[mainNodes.Count - 1].IsRemake()
                      && false == mainNodes[mainNodes.Count - 1].IsOnRemakeMove())
                      {
                        edgeNodes = null;
                      }
                    }
                  }
                }
              }
              else
              { 
                edgeNodes = null;
              }
            }
            else
            {
              // Both ends are caps, so neither side is chosen.
              edgeNodes = null;
            }
          }
          else if (true == isMain)
          {
            // Mirror of the branch-end case with the roles of the two ends reversed.
            if (false == edgeNodes[edgeNodes.Count - 1].IsParallelNode()
               || CommandName != "Move")
            {
              if (false == mainNodes[mainNodes.Count - 1].IsNone())
              {
                if (true == edgeNodes[edgeNodes.Count - 1].IsNone())
                {
                  edgeNodes = null;
                }
                else
                {
                  if (true == mainNodes[mainNodes.Count - 1].IsOnRemakeMove())
                  {
                    if (false == edgeNodes[edgeNodes.Count - 1].IsRemake()
                    && false == edgeNodes[edgeNodes.Count - 1].IsOnRemakeMove())
                    {
                      edgeNodes = null;
                    }
                  }
                }
              }
            }
            else
            {
              edgeNodes = null;
            }
            // Swapping puts the cap side in edgeNodes and the branch side in mainNodes.
            if (edgeNodes != null)
            {
              List<ContainerNode> nodes = edgeNodes;
              edgeNodes = mainNodes;
              mainNodes = nodes;
            }
          }
          else
          {
            // Neither end is a cap, so no side is chosen.
            edgeNodes = null;
          }

          if (edgeNodes != null)
          {
            if (mainNodes[mainNodes.Count - 1].ID != 0)
            {
              FacilityEntity entity = FindFacilityEntity(routeNode);
              if (entity != null && entity.IsDisplayPrimitive() == false
                && entity.ChainedItems != null)
              {
                isFire = (entity.ChainedItems.IsBendConnectType() == false);
              }
            }
          }
        }
      }
      return isFire;
    }
  }
}
