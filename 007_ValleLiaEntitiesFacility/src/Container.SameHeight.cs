/*
 * Collects connected facility entities that sit at one floor height, and node lists built from
 * straight runs. The main SameHeight method works in rounds: for each entity in the current work
 * set it asks the per-entity SameHeight overload for the nodes judged level within the TiltMax
 * setting, adds their entities to the result and queues neighbours reached through cell parts or
 * movable junctions for the next round. GetEdgeVerticalNodes picks nodes from vertical straight
 * runs with a free end. GetStraightWithMovableJunction lengthens a straight run through movable
 * junctions whose entry and exit ports line up. GetNodesPartsArrangementFirstLevel merges the
 * lists built by DivisionFirstLevel.
 */
#region using

using System;
using System.Windows.Forms;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

#endregion

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 収納器クラス
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region Public メソッド

        /// <summary>
        /// 連続設備でフロアの高さが同じと思われる設備リストを返す
        /// </summary>
        /// <param name="entities">対象エンティティ</param>
        /// <param name="addCell">収納物を追加するフラグ</param>
        /// <param name="addMovableJunction">移動被機構を追加するフラグ</param>
        /// <returns>連続設備リスト</returns>
        public DbEntities SameHeight(DbEntities entities, bool addCell, bool addMovableJunction)
        {
            // sameEntities is the growing result, workEntities is the set scanned in the current
            // round, and checkEntities gathers the entities first found in this round, which
            // become the next round's work set.
            DbEntities sameEntities;
            DbEntities workEntities;
            DbEntities checkEntities = null;

            //収納物付き
            double tiltMax = Settings.GetDouble(@"StaticSettings.Facility.TiltMax", 2.0);
            // A setting below 0.001, including zero or a negative value, falls back to 2.0, so the
            // angle test below never runs with a near-zero tolerance.
            if (tiltMax < 0.001)
                tiltMax = 2.0;

            sameEntities = new DbEntities();
            // The first round scans the caller's entities directly.
            workEntities = entities;

            ContainerNode node;
            ContainerNode nodeMain;
            FacilityEntity cell = null;
            FacilityEntity cell2;
            FacilityEntity cell3;
            // Each round feeds the entities it discovered into the next one, and the loop stops
            // after a round that discovers nothing new.
            do
            {
                // A fresh set each round means only this round's discoveries drive the next scan.
                checkEntities = new DbEntities();
                foreach (DbEntity entity in workEntities.Values)
                {
                    // Entities already in the result are not scanned again, which keeps a round
                    // from reprocessing earlier work.
                    if (sameEntities.Contains(entity.ID))
                        continue;
                    // A null list means no level nodes were found for this entity, so it adds
                    // nothing.
                    List<ContainerNode> nodes = SameHeight(entity, tiltMax);
                    if (nodes == null)
                        continue;
                    // Neighbour expansion runs only when at least one flag is set; otherwise only
                    // the level node lists below feed the result.
                    if (addCell || addMovableJunction)
                    {
                        foreach (ContainerNode tmpNode in nodes)
                        {
                            // For a route node, the nearest main node is examined first on the
                            // parent side and then on the branch side, each only when that main
                            // node is not already in the level list.
                            if (tmpNode.IsRoute())
                            {
                                nodeMain = tmpNode.GetMainNodeOfParentSide();
                                if (nodeMain != null && !nodes.Contains(nodeMain))
                                {
                                    cell = null;
                                    // A cell part wins: it is only queued for the next round. The
                                    // movable-junction branch runs when addCell is false or
                                    // IsCellParts fails, and that branch requires the cell to be
                                    // new to both sets.
                                    if (addCell && IsCellParts(nodeMain, ref cell))
                                    {
                                        if (!sameEntities.Contains(cell.ID) && !checkEntities.Contains(cell.ID))
                                            checkEntities.Add(cell);
                                    }
                                    else if (addMovableJunction && IsMoveByRoute(nodeMain, ref cell) && !sameEntities.Contains(cell.ID) && !checkEntities.Contains(cell.ID))
                                    {
                                        // The movable junction goes straight into the result, then
                                        // its other ports decide which far-side neighbours
                                        // continue the level search.
                                        sameEntities.Add(cell);
                                        List<ContainerNode> straightNode = tmpNode.GetNodesToMainNodeOfParentSide();
                                        if (straightNode != null)
                                        {
                                            if (straightNode.Count >= 2)
                                            {
                                                // The second-to-last entry of the path is looked up
                                                // among nodeMain's branches; a negative index
                                                // selects the parent port as the entry port,
                                                // otherwise the port at that branch index is used.
                                                // For a path [tmpNode, a, nodeMain], a is looked up.
                                                int index = nodeMain.GetBranchIndex(straightNode[straightNode.Count - 2]);
                                                //親側
                                                short moveport = index < 0 ? nodeMain.PortNo.Parent : nodeMain.PortNo[index];
                                                ChainedItem ci = cell.get_ChainedItem(moveport);
                                                // The plane test runs only when the junction has a
                                                // chained item at the entry port and that item's
                                                // vector fails IsNearXY.
                                                if (ci != null && !ci.Vector.IsNearXY())
                                                {
                                                    Point p = ci.Point;
                                                    Point zplane = ci.Vector;
                                                    // zeye = (Z × v) × v is perpendicular to v and lies
                                                    // in the plane of Z and v. For v = (1,0,0), Z × v =
                                                    // (0,1,0) and then (0,1,0) × v = (0,0,-1), so the
                                                    // test plane through p is horizontal.
                                                    Point zeye = Point.Cross(Point.Cross(Point.ZVector, zplane), zplane);
                                                    foreach (ChainedItem chain in cell.ChainedItems.Values)
                                                    {
                                                        // Every other port of the junction that is not
                                                        // ConnectEnd is a candidate exit toward a further
                                                        // neighbour.
                                                        if (chain.No != moveport && !chain.ConnectEnd)
                                                        {
                                                            //ルート平面チェック
                                                            Point projectpointProject = Plane.Project(p, zeye, chain.Point, chain.Vector);
                                                            Point projectpointEntity = Plane.Project(p, zeye, chain.Point);
                                                            Point projectpointProjectEntity = chain.Point - projectpointProject;
                                                            // The angle is measured at projectpointProject,
                                                            // between the direction to the plain projection of
                                                            // the port point and the direction to the port point
                                                            // itself. Ports above tiltMax plus a 0.001 margin
                                                            // are treated as leaving the level and skipped.
                                                            double angle = Point.Angle(projectpointEntity - projectpointProject, projectpointProjectEntity);
                                                            if (angle > tiltMax + 0.001)
                                                                continue;

                                                            cell3 = null;
                                                            short port = chain.No;
                                                            // The port is matched to a neighbour: the parent
                                                            // port leads to the parent-side route node, and a
                                                            // branch port leads to the route node at its branch
                                                            // index. A port that is neither yields no neighbour.
                                                            if (port == nodeMain.PortNo.Parent)
                                                            {
                                                                cell3 = FindFacilityEntity(nodeMain.GetRouteNodeOfParentSide());
                                                            }
                                                            else
                                                            {
                                                                int brIndex = nodeMain.PortNo.FindBranchIndex(port);
                                                                if (brIndex >= 0)
                                                                    cell3 = FindFacilityEntity(nodeMain.GetRouteNodeOfBranchSide(brIndex));
                                                            }
                                                            // A neighbour is queued only if it is in neither the
                                                            // result nor this round's queue, so no entity is
                                                            // queued twice.
                                                            if (cell3 != null)
                                                            {
                                                                if (!sameEntities.Contains(cell3.ID) && !checkEntities.Contains(cell3.ID))
                                                                    checkEntities.Add(cell3);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The same expansion is repeated toward the branch side of the
                                // route node.
                                nodeMain = tmpNode.GetMainNodeOfBranchSide();
                                if (nodeMain != null && !nodes.Contains(nodeMain))
                                {
                                    cell = null;
                                    if (addCell && IsCellParts(nodeMain, ref cell))
                                    {
                                        if (!sameEntities.Contains(cell.ID) && !checkEntities.Contains(cell.ID))
                                            checkEntities.Add(cell);
                                    }
                                    else if (addMovableJunction && IsMoveByRoute(nodeMain, ref cell) && !sameEntities.Contains(cell.ID) && !checkEntities.Contains(cell.ID))
                                    {
                                        sameEntities.Add(cell);
                                        List<ContainerNode> straightNode = tmpNode.GetNodesToMainNodeOfBranchSide();
                                        if (straightNode != null)
                                        {
                                            if (straightNode.Count >= 2)
                                            {
                                                // The entry port is chosen here exactly as on the
                                                // parent side.
                                                int index = nodeMain.GetBranchIndex(straightNode[straightNode.Count - 2]);
                                                //親側
                                                short moveport = index < 0 ? nodeMain.PortNo.Parent : nodeMain.PortNo[index];
                                                ChainedItem ci = cell.get_ChainedItem(moveport);
                                                // A port vector parallel to Z gives a zero line of
                                                // sight in the cross product below, so it is skipped.
                                                bool zdirection = false;
                                                // Here the entry vector is tested with IsParallel
                                                // against Z instead of IsNearXY; a parallel vector
                                                // would make zeye zero.
                                                if (ci != null && !ci.Vector.IsParallel(Point.ZVector, ref zdirection))
                                                {
                                                    Point p = ci.Point;
                                                    Point zplane = ci.Vector;
                                                    Point zeye = Point.Cross(Point.Cross(Point.ZVector, zplane), zplane);

                                                    foreach (ChainedItem chain in cell.ChainedItems.Values)
                                                    {
                                                        if (chain.No != moveport && !chain.ConnectEnd)
                                                        {
                                                            Point projectpointProject = Plane.Project(p, zeye, chain.Point, chain.Vector);
                                                            Point projectpointEntity = Plane.Project(p, zeye, chain.Point);
                                                            Point projectpointProjectEntity = chain.Point - projectpointProject;
                                                            double angle = Point.Angle(projectpointEntity - projectpointProject, projectpointProjectEntity);
                                                            // The same tolerance as on the parent side, tiltMax
                                                            // plus 0.001, decides whether this exit port stays
                                                            // level.
                                                            if (angle > tiltMax + 0.001)
                                                                continue;

                                                            cell3 = null;
                                                            short port = chain.No;
                                                            if (port == nodeMain.PortNo.Parent)
                                                            {
                                                                cell3 = FindFacilityEntity(nodeMain.GetRouteNodeOfParentSide());
                                                            }
                                                            else
                                                            {
                                                                int brIndex = nodeMain.PortNo.FindBranchIndex(port);
                                                                if (brIndex >= 0)
                                                                    cell3 = FindFacilityEntity(nodeMain.GetRouteNodeOfBranchSide(brIndex));
                                                            }
                                                            // A neighbour found on this side is queued only when
                                                            // it is in neither the result nor the queue.
                                                            if (cell3 != null)
                                                            {
                                                                if (!sameEntities.Contains(cell3.ID) && !checkEntities.Contains(cell3.ID))
                                                                    checkEntities.Add(cell3);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (tmpNode.IsJunction())
                            {
                                // A junction node that is itself a cell part, or a movable
                                // junction when that flag is set, queues every route neighbour it
                                // has.
                                cell = null;
                                if ((addCell && IsCellParts(tmpNode, ref cell)) || (addMovableJunction && IsMoveByRoute(tmpNode, ref cell)))
                                {
                                    // r runs over ParentNodeCount + BranchNodeCount indices of
                                    // GetRouteNode, and null entries are skipped.
                                    for (int r = 0; r < tmpNode.ParentNodeCount + tmpNode.BranchNodeCount; r++)
                                    {
                                        node = tmpNode.GetRouteNode(r);
                                        if (node != null)
                                        {
                                            if (sameEntities.Contains(node.ID))
                                                continue;
                                            if (checkEntities.Contains(node.ID))
                                                continue;
                                            // Nodes with no facility entity are not queued.
                                            cell2 = FindFacilityEntity(node);
                                            if (cell2 != null)
                                                checkEntities.Add(cell2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Each level node's entity joins the result unless its ID is 0, it is already
                    // present, it is not a FacilityEntity, IsInpreMachine holds, or it is a
                    // sprinkler pipe whose chained items contain an extend item.
                    foreach (ContainerNode checkNode in nodes)
                    {
                        if (checkNode.ID == 0)
                            continue;

                        if (sameEntities.Contains(checkNode.ID))
                            continue;

                        DbEntity checkEntity = FindEntity(checkNode.ID);
                        if (checkEntity == null)
                            continue;
                        FacilityEntity entity2 = checkEntity as FacilityEntity;
                        if (entity2 == null)
                            continue;
                        if (entity2.IsInpreMachine())
                            continue;
                        if (entity2.IsPipe_Sprinkler())
                        {
                            if (entity2.ChainedItems != null && entity2.ChainedItems.IsExistExtendChainedItem())
                                continue;
                        }
                        sameEntities.Add(checkEntity);
                    }
                }
                // This round's discoveries become the next round's work set.
                workEntities = checkEntities;
            } while (checkEntities != null && checkEntities.Count > 0);

            // The caller's entities are added again at the end, so they are part of the result
            // even when no level node was found for them.
            sameEntities.Add(entities);

            // GC.KeepAlive keeps this container reachable until the method returns.
            GC.KeepAlive(this);
            return sameEntities;
        }

        /// <summary>
        /// 連続設備でフロアの高さが同じと思われる設備リストを返す
        /// </summary>
        /// <param name="entities">対象エンティティ</param>
        /// <param name="addCell">収納物を追加するフラグ</param>
        /// <returns>連続設備リスト</returns>
        public DbEntities SameHeight(DbEntities entities, bool addCell)
        {
            // Movable junctions are not added in this form.
            return SameHeight(entities, addCell, false);
        }

        /// <summary>
        /// 連続設備でフロアの高さが同じと思われる設備リストを返す
        /// </summary>
        /// <param name="entities">対象エンティティ</param>
        /// <returns>連続設備リスト</returns>
        public DbEntities SameHeight(DbEntities entities)
        {
            // Neither cell parts nor movable junctions are added in this form.
            return SameHeight(entities, false);
        }

        /// <summary>
        /// 連続設備の上下部分にあるエッジ縦節点を返す
        /// </summary>
        /// <param name="entities">連続設備リスト</param>
        /// <returns>エッジ縦節点リスト</returns>
        public List<ContainerNode> GetEdgeVerticalNodes(DbEntities entities)
        {
            List<ContainerNode> straightNodes;
            // The result list; each Contains check keeps any node from being added twice.
            List<ContainerNode> verticals = new List<ContainerNode>();

            foreach (DbEntity entity in entities.Values)
            {
                ContainerNode node = this.GetNode(entity.ID);
                // Entities without a node in this container are skipped, as are nodes already
                // collected.
                if (node == null || verticals.Contains(node))
                    continue;

                // Only route nodes with a vertical vector start a run.
                if (node.Movement.IsRoute() && node.IsVerticalVector())
                {
                    straightNodes = node.GetStraight();
                    // A run needs at least three nodes, so it has at least one interior node.
                    if (straightNodes == null || straightNodes.Count <= 2)
                        continue;

                    ContainerNode stnode = straightNodes[0];
                    ContainerNode enode = straightNodes[straightNodes.Count - 1];
                    // A run is skipped when neither end has exactly one connection, that is, when
                    // neither end is free.
                    if (stnode.ParentNodeCount + stnode.BranchNodeCount != 1 && enode.ParentNodeCount + enode.BranchNodeCount != 1)
                        continue;

                    ContainerNode mnode = straightNodes[0];
                    // An end is added only if it is free.
                    if (mnode.ParentNodeCount + mnode.BranchNodeCount == 1)
                    {
                        if (!verticals.Contains(straightNodes[0]))
                            verticals.Add(straightNodes[0]);
                    }

                    ContainerNode lnode = straightNodes[straightNodes.Count - 1];
                    if (lnode.ParentNodeCount + lnode.BranchNodeCount == 1)
                    {
                        if (!verticals.Contains(straightNodes[straightNodes.Count - 1]))
                            verticals.Add(straightNodes[straightNodes.Count - 1]);
                    }

                    // Interior nodes are always added. For a run [a, b, c, d] where a is free and
                    // d has two connections, a, b and c are collected.
                    for (int i = 1; i < straightNodes.Count - 1; i++)
                    {
                        if (!verticals.Contains(straightNodes[i]))
                            verticals.Add(straightNodes[i]);
                    }
                }
            }
            GC.KeepAlive(this);
            return verticals;
        }

        /// <summary>
        /// 直線経路と可動被機構も含めた配管経路を返す
        /// </summary>
        /// <param name="routenode">対象経路節点</param>
        /// <returns>配管経路リスト</returns>
        public List<ContainerNode> GetStraightWithMovableJunction(ContainerNode routenode)
        {
            FacilityEntity cell = null;
            ContainerNode lastNode;
            ContainerNode parent;
            ContainerNode branch;
            ChainedItem branchci;
            // sameDirection is set by IsParallel and must be true for an exit port to match.
            bool sameDirection = false;

            // The run starts from the straight run through routenode.
            List<ContainerNode> straight = routenode.GetStraight();
            if (straight.Count >= 1)
            {
                // Pass 0 extends the run before its first node through that node's Parent. Pass 1
                // extends it after its last node through its first branch.
                for (int loop = 0; loop < 2; loop++)
                {
                    List<ContainerNode> straight2;
                    if (loop == 0)
                    {
                        lastNode = straight[0];
                        parent = lastNode.Parent;
                    }
                    else
                    {
                        lastNode = straight[straight.Count - 1];
                        parent = lastNode.get_Branch(0);
                    }

                    // insertIndex 0 prepends and 1 appends.
                    int insertIndex = loop;

                    if (parent != null)
                    {
                        // Extension goes on only through nodes with at least two connections that
                        // are junctions accepted by IsMoveByRoute.
                        while (parent.ParentNodeCount + parent.BranchNodeCount >= 2)
                        {
                            cell = null;
                            if (!parent.IsJunction() || !IsMoveByRoute(parent, ref cell))
                                break;

                            if (insertIndex == 0)
                            {
                                // The junction stays in the list even if a later check ends the
                                // extension.
                                straight.Insert(0, parent);
                            }
                            else
                            {
                                straight.Add(parent);
                            }

                            // With fewer than two chained items the junction has no exit port, so
                            // extension ends.
                            if (cell.ChainedItems == null || cell.ChainedItems.Count < 2)
                                break;

                            // The index of lastNode among the junction's branches picks the entry
                            // port; a negative index means it was entered through its parent port.
                            int index = parent.GetBranchIndex(lastNode);
                            //親側
                            short moveport = index < 0 ? parent.PortNo.Parent : parent.PortNo[index];
                            branchci = cell.get_ChainedItem(moveport);
                            if (branchci == null)
                                break;

                            bool find = false;
                            foreach (ChainedItem chain in cell.ChainedItems.Values)
                            {
                                // An exit port must be another, unconnected port whose vector is
                                // parallel to and in the same direction as the entry vector.
                                if (chain.No != moveport && !chain.ConnectEnd && chain.Vector.IsParallel(branchci.Vector, ref sameDirection) && sameDirection)
                                {
                                    // The exit port's point must lie on the line through the entry
                                    // point along the entry vector, so the two ports are
                                    // collinear.
                                    if (Calc.IsNearZero(Line.Distance(branchci.Point, (branchci.Point + branchci.Vector), chain.Point)))
                                    {
                                        branch = null;
                                        short port = chain.No;
                                        if (port == parent.PortNo.Parent)
                                        {
                                            branch = parent.Parent;
                                        }
                                        else
                                        {
                                            int brIndex = parent.PortNo.FindBranchIndex(port);
                                            if (brIndex >= 0)
                                                branch = parent.get_Branch(brIndex);
                                        }

                                        // Only a neighbour with straight movement continues the
                                        // run. Its whole straight run is added, and the next
                                        // candidate is taken from that run's outer end: its first
                                        // branch when prepending, its Parent when appending.
                                        if (branch != null && branch.Movement.IsStraight())
                                        {
                                            straight2 = branch.GetStraight();

                                            if (insertIndex == 0)
                                            {
                                                straight.InsertRange(0, straight2);
                                                lastNode = straight2[0];
                                                parent = lastNode.get_Branch(0);
                                            }
                                            else
                                            {
                                                straight.AddRange(straight2);
                                                lastNode = straight2[straight2.Count - 1];
                                                parent = lastNode.Parent;
                                            }

                                            find = true;
                                        }
                                    }
                                }
                            }
                            // Extension stops when no exit port matched or there is no further
                            // node.
                            if (!find || parent == null)
                                break;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return straight;
        }

        /// <summary>
        /// 連続設備で機器配置で被機器を一番合わせる時にその被処置機器第一階層を返す
        /// </summary>
        /// <param name="entities">連続設備機器リスト</param>
        /// <returns>編集可能な被処置機器第一階層</returns>
        public List<ContainerNode> GetNodesPartsArrangementFirstLevel(DbEntities entities)
        {
            List<List<ContainerNode>> divisionIDs = null;
            List<ContainerNode> divisionFirstIDs;
            divisionIDs = null;
            ContainerNodeCollection FirstLevelContainerNodes = null;
            FirstLevelContainerNodes = new ContainerNodeCollection();
            divisionIDs = new List<List<ContainerNode>>();
            // DivisionFirstLevel fills divisionIDs and FirstLevelContainerNodes; on failure the
            // method returns null.
            if (!DivisionFirstLevel(entities, ref divisionIDs, ref FirstLevelContainerNodes, true))
                return null;

            // With no divisions there is nothing to merge, so null is returned.
            if (divisionIDs == null || divisionIDs.Count == 0)
            {
                GC.KeepAlive(this);
                return null;
            }

            for (int i = 0; i < divisionIDs.Count; ++i)
            {
                int index = divisionIDs[i].Count - 1;
                // Only the last node of each division is examined. It is dropped when its movement
                // can change parts or when it does not have exactly one connection.
                ContainerNode Node = divisionIDs[i][index];
                // 可動被機構、可動被機構の親側と分岐側にさらに追加機器がらない、可動被機構は可動被機構のずらすに出した
                if (Node.Movement.CanChangeParts() || Node.ParentNodeCount + Node.BranchNodeCount != 1)
                {
                    divisionIDs[i].Remove(Node);
                }
            }
            // 一つのの連続設備までに配置される被機器が一番大きい数値の第一階層です
            divisionFirstIDs = divisionIDs[0];
            for (int i = 1; i < divisionIDs.Count; ++i)
            {
                ContainsAddRangeNodes(divisionFirstIDs, divisionIDs[i]);
            }
            // 一つのの連続設備までに配置される被機器が一番大きい数値の第一階層処理
            for (int i = 0; i < divisionFirstIDs.Count; ++i)
            {
                // The loop rereads Count on each pass, so nodes merged in from
                // GetJointwithCleanoutNodes are themselves visited too.
                List<ContainerNode> JCNodeList = GetJointwithCleanoutNodes(divisionFirstIDs[i], Database);
                if (JCNodeList != null)
                {
                    ContainsAddRangeNodes(divisionFirstIDs, JCNodeList);
                }
            }

            return divisionFirstIDs;
        }
        #endregion
    }
}
