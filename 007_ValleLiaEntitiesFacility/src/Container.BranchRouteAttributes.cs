/*
 * Applies floor name, shaft flag, pipe size, drain hose subset and gradient tilt to the branch
 * routes that leave a machine or a straight route in this container's node graph, and returns the
 * database entities of those branches. Each public entry point follows the same order: it finds
 * the ContainerNode for the entity and collects the nodes to change, calls Backup(), edits node
 * sizes, subsets, origins and WorkFlag bits, and calls CreateParts(). After CreateParts() it looks
 * the nodes up again from the graph and gathers the entities with GetNodesEntities.
 * IsHeightReversed reports a branch whose level rises across a vertical route, and GetXYLength
 * measures the horizontal run that the tilt uses.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using db = global::ValleLia.Databases;
using fg = ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Builds the target node set in one of two ways. For a route entity it uses the route's
        /// straight run. For a machine it follows port chainedItemNo to the main road and, if that
        /// road contains a vertical route, switches to that route's straight run. Each changeable
        /// main fitting in the set then has its side branches updated. The result holds one
        /// DbEntities per collected branch. It is null when the node or port route is missing or no
        /// targets are found, and it can be an empty list.
        /// </summary>
        public List<DbEntities> SetAttributeToBranchRouteContainer(FacilityEntity entity, short chainedItemNo,
                                                                   Dictionary<string, DbEntities> branchMachinesDicFloorName, double gradientValue, bool isTiltBaseShaft,
                                                                   uint drainHoseSubsetID, bool isDrainUp, ref bool errorHeightReversed)
        {
            db.DbEntities points = null;
            List<db.DbEntities> points0 = null;
            List<ContainerNode> targetNodes;
            // A null node means the entity is not part of this container, so nothing is changed
            // and nothing is backed up.
            ContainerNode targetNode = GetNode(entity.ID);
            if (targetNode == null) { GC.KeepAlive(this); return null; }

            if (targetNode.IsRoute())
            {
                // パラメータのchainedItemNoは経路アイテム番号
                // 設計上、始終点は何処でも良いので
                targetNodes = targetNode.GetStraight();
            }
            else
            {
                // targetNodeは機器アイテム
                ContainerNode routeNode = targetNode.GetNodeOfPortNoSide(chainedItemNo);
                if (routeNode == null) { GC.KeepAlive(this); return null; }
                // Gathers the main-road nodes reached through the port, together with their
                // branching nodes, walking away from the machine.
                targetNodes = routeNode.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(targetNode, true);

                //分岐始点から辿って鉛直管があれば、その経路を対象にする
                if (targetNodes != null && targetNodes.Count != 0)
                {
                    // Only the first vertical route in list order is used, and its straight run
                    // replaces the whole main-road list.
                    for (int i = 0; i < targetNodes.Count; i++)
                    {
                        if (targetNodes[i].IsRoute() && targetNodes[i].Movement.IsVertical())
                        {
                            targetNodes = targetNodes[i].GetStraight();
                            break;
                        }
                    }
                }
                else { GC.KeepAlive(this); return null; }
            }

            if (targetNodes != null && targetNodes.Count != 0)
            {
                // Backup runs only after a non-empty target set is confirmed, so the early null
                // returns above leave no backup.
                Backup();
                // Filled by SetFloorSizeTiltToBranchRoute with 'S' fittings that have both of
                // their routes inside one branch. They are reconnected below instead of being kept
                // as separate fittings.
                List<ContainerNode> deleteNodes = new List<ContainerNode>();	//デリートしない時はシェイプを'S'に置き換える
                // Receives the first route node of each processed branch. The route case below
                // uses these to decide which ports lead to branches whose entities should be
                // returned.
                List<ContainerNode> targetBranchRoutes = new List<ContainerNode>();	//branchSlopeのラインを作成する時固定していた

                foreach (ContainerNode node in targetNodes)
                {
                    // Routes, machines and secondary nodes are skipped, because only a changeable
                    // main fitting can have branches taken from its non-target ports.
                    if (!node.IsRoute() && node.IsMainNode() && node.Movement.CanChangeParts())
                    {
                        SetFloorSizeTiltToBranchRoute(node, targetNodes, branchMachinesDicFloorName, gradientValue, isTiltBaseShaft, drainHoseSubsetID, deleteNodes, targetBranchRoutes);
                    }
                }

                // In the machine case every entity on the chosen run is marked as shaft. Pipe
                // bends also pass that flag and their floor name on to the bend nodes beside them.
                if (!targetNode.IsRoute())
                {
                    foreach (ContainerNode node in targetNodes)
                    {
                        FacilityEntity facilityEntity = FindEntity(node.ID) as FacilityEntity;
                        if (facilityEntity != null)
                        {
                            facilityEntity.IsShaft = true;

                            if (facilityEntity.IsPipeBend())
                            {
                                List<ContainerNode> nodes = null;

                                //targetNodeの集合に属していないということは、FloorNameに影響を与えないように、セットしてやる
                                if (node.get_Node(0) != null && targetNodes.Contains(node.get_Node(0))) { nodes = node.GetNodes_BendNodeOfOtherNodeSide(node.get_Node(0)); }
                                else if (node.get_Node(1) != null && targetNodes.Contains(node.get_Node(1))) { nodes = node.GetNodes_BendNodeOfOtherNodeSide(node.get_Node(1)); }

                                if (nodes != null && nodes.Count > 0)
                                {
                                    foreach (ContainerNode bNode in nodes)
                                    {
                                        FacilityEntity bendFacilityEntity = this.FindEntity(bNode.ID) as FacilityEntity;
                                        if (bendFacilityEntity != null)
                                        {
                                            bendFacilityEntity.IsShaft = true;
                                            bendFacilityEntity.BaseFloorName = facilityEntity.BaseFloorName;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //デリートしない時はシェイプを'S'に置き換える(置き換えない時はRouteを繋げる
                foreach (ContainerNode node in deleteNodes)
                {
                    // Joins the fitting's two route nodes through the fitting before the parts are
                    // regenerated.
                    ConnectNode(node, node.GetRouteNode(0), node.GetRouteNode(1));
                }

                // Rebuilds parts from the edited nodes and flags. Every node lookup after this
                // point is taken fresh from the graph.
                CreateParts();

                points0 = new List<db.DbEntities>();

                if (targetNode.IsRoute())
                {
                    // The straight run is fetched again here instead of reusing the list gathered
                    // before CreateParts.
                    targetNodes = targetNode.GetStraight();

                    foreach (ContainerNode node in targetNodes)
                    {
                        if (!node.IsRoute() && node.IsMainNode() && node.Movement.CanChangeParts())
                        {
                            // Walks every port of the fitting. A port counts only when the last
                            // node on its path to a route node is one of the branch routes
                            // recorded earlier. Nodes[1] onwards, walking away from nodes[0], then
                            // gives that branch's nodes.
                            for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                            {
                                List<ContainerNode> nodes = node.GetNodesToRouteNode(i);

                                if (nodes != null && nodes.Count > 1 && targetBranchRoutes.Contains(nodes[nodes.Count - 1]))
                                {
                                    // get nodes of OnlyChainedItemConnect
                                    List<ContainerNode> branchs = nodes[1].GetNodes_OmnidirectionalOfOtherNodeSide(nodes[0], true);
                                    points = new DbEntities();

                                    // Any reversed branch sets the flag to true. It is never set
                                    // back to false here, so the caller's starting value remains
                                    // when no branch is reversed.
                                    if (IsHeightReversed(branchs, isDrainUp))
                                    {
                                        errorHeightReversed = true;
                                    }

                                    GetNodesEntities(branchs, ref points);
                                    if (points != null && points.Count > 0)
                                    {
                                        points0.Add(points);
                                    }

                                }
                            }
                        }
                    }
                }
                else
                {
                    // The port route is resolved again after CreateParts. If it no longer exists,
                    // null is returned even though the parts were already rebuilt.
                    ContainerNode routeNode = targetNode.GetNodeOfPortNoSide(chainedItemNo);
                    if (routeNode == null) { GC.KeepAlive(this); return null; }

                    List<ContainerNode> branchs = routeNode.GetNodes_OmnidirectionalOfOtherNodeSide(targetNode, true);
                    // In the machine case the flag is overwritten, not OR-ed, so a false result
                    // clears any earlier true.
                    errorHeightReversed = IsHeightReversed(branchs, isDrainUp);

                    points = new DbEntities();
                    GetNodesEntities(branchs, ref points);
                    if (points != null && points.Count > 0)
                    {
                        points0.Add(points);
                    }

                }

                GC.KeepAlive(this);
                // Points0 may be empty when a branch produced no entities.
                return points0;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 機器の格納ルート
        /// </summary>
        /// <param name="drainHoseSubsetID">分岐ドレンの場合のドレンホースのサブセットID</param>
        /// <param name="isDrainUp">入力サイズ2の時に出口サイズが入口サイズ以上で上向きの場合</param>
        public DbEntities SetAttributeToBranchRouteContainer(FacilityEntity machineEnt, short chainedItemNo, double gradientValue, bool isTiltBaseShaft,
                                                             uint drainHoseSubsetID, bool isDrainUp, ref bool errorHeightReversed)
        {
            // Handles the single branch on a machine port. When the gradient is near zero and the
            // subset ID is 0, nothing is changed: the branch entities are collected without Backup
            // or CreateParts, and errorHeightReversed is left alone. Otherwise it applies the
            // drain hose subset and the tilt, rebuilds the parts, and checks for height reversal.
            // It returns an empty DbEntities when the node, port route or root port is missing or
            // the branch has fewer than two nodes. It returns null only when the port route
            // disappears after CreateParts.
            List<ContainerNode> targetBranchRoutes;
            ContainerNode conNode;
            var point = new DbEntities();
            ContainerNode targetNode = GetNode(machineEnt.ID);
            if (targetNode == null) { GC.KeepAlive(this); return point; }

            ContainerNode routeNode = targetNode.GetNodeOfPortNoSide(chainedItemNo);
            if (routeNode == null) { GC.KeepAlive(this); return point; }

            // The list starts at the route on the port and runs away from the machine. Its last
            // element is treated as the far end of the branch.
            targetBranchRoutes = routeNode.GetNodes_OmnidirectionalOfOtherNodeSide(targetNode, true);
            if (targetBranchRoutes != null && targetBranchRoutes.Count >= 2)
            {
                if (Calc.IsNearZero(gradientValue) && drainHoseSubsetID == 0)
                {
                    GetNodesEntities(targetBranchRoutes, ref point);

                    return point;
                }
                else
                {
                    Backup();

                    // The subset is applied before tilting, so the tilt works on the sizes the
                    // subset step has already set.
                    SetDrainHoseSubset(drainHoseSubsetID, targetBranchRoutes);

                    if (!Calc.IsNearZero(gradientValue))
                    {
                        // Picks the tilt direction. With isTiltBaseShaft the machine is the root
                        // and the last branch node is the opposite end. Otherwise the two ends
                        // swap and the list is reversed so it still starts next to the root.
                        // Example: [R1, F, R2, M2] becomes conNode M2 and list [R1, F, R2].
                        // Without the shaft base, the root is M2, conNode is the machine, and the
                        // list is [R2, F, R1].
                        ContainerNode rootNode = targetNode;
                        conNode = targetBranchRoutes[targetBranchRoutes.Count - 1];
                        targetBranchRoutes.RemoveAt(targetBranchRoutes.Count - 1);
                        if (!isTiltBaseShaft)
                        {
                            rootNode = conNode;
                            conNode = targetNode;
                            targetBranchRoutes.Reverse();
                        }

                        ContainerNode route = null;
                        // Takes the first route in the list. The check at the top of the loop
                        // stops it on the next pass.
                        for (int i = 0; i < targetBranchRoutes.Count; i++)
                        {
                            if (route != null) { break; }

                            if (targetBranchRoutes[i].IsRoute())
                            {
                                route = targetBranchRoutes[i];
                            }
                        }

                        if (route == null) { GC.KeepAlive(this); return point; }

                        fg.ChainedItem rootPort = null;
                        fg.ChainedItem rootOppositePort = null;
                        var rootEnt = FindFacilityEntity(rootNode);
                        // The root's port that faces the first list node supplies both the tilt
                        // start point and the height Z.
                        int rootNo = rootNode.GetPortNo(targetBranchRoutes[0]);

                        if (rootEnt != null) { rootPort = rootEnt.get_ChainedItem((short)rootNo); }
                        if (rootPort == null) { GC.KeepAlive(this); return point; }

                        var oppositeEnt = FindFacilityEntity(conNode);
                        int oppositeNo = conNode.GetPortNo(targetBranchRoutes[targetBranchRoutes.Count - 1]);

                        // The opposite port may stay null. In that case the vertical route
                        // correction below is skipped.
                        if (oppositeEnt != null) { rootOppositePort = oppositeEnt.get_ChainedItem((short)oppositeNo); }

                        var rootHeight = rootPort.Point.Z;
                        // FlagOr adds the RemakePoint bit to conNode without clearing its other
                        // flags.
                        conNode.FlagOr = ContainerNode.WorkFlag.RemakePoint;

                        List<ContainerNode> deleteNodes = null;
                        Dictionary<uint, double> tempPushUpValDic = null;

                        // Called with a null push-up dictionary and null delete list, and with
                        // false for the flag that the floor-size path passes as true.
                        TiltNodes(route, rootPort.Point, gradientValue, targetBranchRoutes, rootHeight, false, tempPushUpValDic, deleteNodes);

                        bool existenceVR = false;
                        // After the tilt, each main fitting gets its origin replaced from SetDrop.
                        // The loop also records whether the branch holds any vertical route.
                        foreach (ContainerNode node in targetBranchRoutes)
                        {
                            if (!node.IsRoute() && node.IsMainNode())
                            {
                                Point orignPoint = Point.ZVector;
                                ReplaceOrignPoint_List(node, SetDrop(node), orignPoint, null, true, false);
                            }
                            else if (node.IsRoute() && node.Movement.IsVertical())
                            {
                                existenceVR = true; ;
                            }
                        }

                        //天井吊りで、垂直ルートがをバースラブに突っ込んでいる場合は修正する
                        if (rootOppositePort != null && existenceVR)
                        {
                            // The nodes on the side of conNode's opposite port. The last of them
                            // is the route whose end is compared with the port.
                            List<ContainerNode> oppSideNodes = conNode.GetNodesOfPortNoSide(rootOppositePort.No);

                            if (oppSideNodes != null && oppSideNodes.Count > 1)
                            {
                                Point orignPoint = new Point();
                                var line = oppSideNodes[oppSideNodes.Count - 1].Movement.GetLine();

                                // Uses the line's start point when conNode is on the route's
                                // parent side and its end point otherwise. The offset is the
                                // port's projection of that point minus the point itself.
                                if (oppSideNodes[oppSideNodes.Count - 1].IsRouteParentSide(conNode))
                                {
                                    orignPoint = rootOppositePort.Project(line.S) - line.S;
                                }
                                else
                                {
                                    orignPoint = rootOppositePort.Project(line.E) - line.E;
                                }

                                // Only a purely vertical offset triggers the move. Example: a
                                // projection at Z 3000 against a line end at Z 3100, with equal X
                                // and Y, gives (0, 0, -100).
                                if (!Calc.IsNearZero(orignPoint.Z) && orignPoint.IsNearXY())
                                {
                                    var moveNodes = oppSideNodes[1].GetNodes_OmnidirectionalOfOtherNodeSide(oppSideNodes[0], false);

                                    int vroutePos = -1;

                                    // Moves each node by the offset until the first vertical
                                    // route. vroutePos ends as the index just before that route,
                                    // so a vertical route at index 0 leaves it at -1 and nothing
                                    // is trimmed.
                                    for (int i = 0; i < moveNodes.Count; i++)
                                    {
                                        if (moveNodes[i].IsRoute() && moveNodes[i].Movement.IsVertical()) { vroutePos = i - 1; break; }
                                        else { MoveNode(moveNodes[i], orignPoint); }
                                    }

                                    if (vroutePos >= 0)
                                    {
                                        // The main node just before the vertical route gets its
                                        // origin reset and is trimmed. This happens after the
                                        // nodes in front of it have been moved.
                                        ContainerNode mainNode = moveNodes[vroutePos].GetMainNode();
                                        SetOrignPoint(mainNode);
                                        TrimNode(mainNode);
                                    }
                                }

                            }

                        }

                        Point point1 = Point.ZVector;
                        // conNode is dropped last, after the optional vertical correction has
                        // moved the nodes on its port side.
                        ReplaceOrignPoint_List(conNode, SetDrop(conNode), point1, null, true, false);

                    }

                    //ドレンホースサブセットのみを変更した際も変更対象ルートに対し及ぼす必要があるから
                    if (drainHoseSubsetID != 0)
                    {
                        foreach (var node in targetBranchRoutes)
                        {
                            if (drainHoseSubsetID == node.PartsSubSetID)
                            {
                                node.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                            }
                        }
                    }

                    CreateParts();

                    // Resolved again because CreateParts rebuilt the graph. The entities and the
                    // reversal check use this new list.
                    routeNode = targetNode.GetNodeOfPortNoSide(chainedItemNo);
                    if (routeNode == null) { GC.KeepAlive(this); return null; }

                    targetBranchRoutes = routeNode.GetNodes_OmnidirectionalOfOtherNodeSide(targetNode, true);
                    errorHeightReversed = IsHeightReversed(targetBranchRoutes, isDrainUp);

                    GetNodesEntities(targetBranchRoutes, ref point);
                }
                GC.KeepAlive(this);
                return point;

            }
            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// コンテナのルート上に高低逆転部があるか
        /// </summary>
        /// <param name="isDrainUp">入力サイズ2の時に出口サイズが入口サイズ以上で上向きの場合</param>
        private bool IsHeightReversed(List<ContainerNode> branchs, bool isDrainUp)
        {
            // Only machine nodes (non-route and not changeable) are checked. For each neighbour
            // inside the list, the bent run leading away from the machine is examined. The first
            // vertical route is used, or the second when isDrainUp is true, and the main-node
            // origin Z before it is compared with the one after it. Example with isDrainUp false:
            // [F0, VR, F2] gives vrPos 1; a Z of 2500 at F0 against 2800 at F2 returns true. The
            // result is false when no such route exists or it sits at either end of the run.
            foreach (var node in branchs)
            {
                if (!node.IsRoute() && !node.Movement.CanChangeParts())
                {
                    for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                    {
                        if (branchs.Contains(node.get_Node(i)))
                        {
                            var nodes = node.get_Node(i).GetNodes_BentnessNodeOfOtherNodeSide(node);

                            int upVRCount = 0;
                            int vrPos = -1;
                            for (int j = 0; j < nodes.Count; j++)
                            {
                                if (nodes[j].IsRoute() && nodes[j].IsVerticalVector())
                                {
                                    upVRCount++;

                                    if (upVRCount == 1 && isDrainUp == false) { vrPos = j; break; }
                                    else if (upVRCount == 2 && isDrainUp == true) { vrPos = j; break; }
                                }
                            }

                            if (vrPos >= 0)
                            {
                                int nodePos = vrPos - 1;

                                if (nodePos >= 0)
                                {
                                    int nextNodePos = vrPos + 1;

                                    if (nextNodePos < nodes.Count)
                                    {
                                        var nowVHPoint = nodes[nodePos].GetMainNode().Movement.OrignPoint;
                                        var nowVHOrignZ = nowVHPoint.Z;

                                        var nextVHPoint = nodes[nextNodePos].GetMainNode().Movement.OrignPoint;
                                        var nextVHOrignZ = nextVHPoint.Z;

                                        // The near-value check keeps tiny rounding differences
                                        // from counting as a rise.
                                        if (nowVHOrignZ < nextVHOrignZ && !Calc.IsNearValue(nowVHOrignZ, nextVHOrignZ)) { GC.KeepAlive(this); return true; }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// レベル傾斜変更の先にbranchSlopeがついている場合レベル傾斜変更の先に来るBranchSlopeに属する
        /// フロア名とサイズの変更
        /// </summary>
        /// <param name="nodes">対象の経路コンテナ</param>
        private void SetFloorSizeTiltToBranchRoute(ContainerNode targetNode, List<ContainerNode> nodes,
                                                   Dictionary<string, DbEntities> branchMachinesDicFloorName, double gradientValue,
                                                   bool isTiltBaseShaft, uint drainHoseSubsetID, List<ContainerNode> deleteNodes, List<ContainerNode> targetBranchRoutes)
        {
            // Works only on changeable fittings. Routes and machines return at once without
            // touching the output lists.
            if (targetNode == null) { return; }
            if (targetNode.IsRoute() || !targetNode.Movement.CanChangeParts()) { return; }

            List<ContainerNode> branchs;
            List<List<ContainerNode>> list = new List<List<ContainerNode>>();
            // Each port whose route node is not already in the main-run list yields one side
            // branch, walked away from the fitting.
            for (int i = 0; i < targetNode.ParentNodeCount + targetNode.BranchNodeCount; i++)
            {
                ContainerNode containerNode = targetNode.GetRouteNode(i);
                if (nodes.Contains(containerNode)) { continue; }
                branchs = containerNode.GetNodes_OmnidirectionalOfOtherNodeSide(targetNode, true);
                if (branchs == null || branchs.Count == 0) { continue; }

                list.Add(branchs);
            }

            if (list == null || list.Count == 0) { GC.KeepAlive(this); return; }
            for (int i = 0; i < list.Count; i++)
            {

                branchs = list[i];
                string floorName = "";
                var tempNode = new List<ContainerNode>();
                foreach (var node in branchs)
                {
                    //機器のみ対象
                    if (!node.IsRoute() && !node.Movement.CanChangeParts())
                    {
                        var ent = FindEntity(node.ID) as FacilityEntity;

                        if (ent != null)
                        {  //対象ノードの機器がチェックリストの機器もしくは格納機器ではない場合は処理しない
                            // When the dictionary is given, the scan stops at the first machine
                            // not listed under its own floor name. Machines accepted before that
                            // one are still kept.
                            if (branchMachinesDicFloorName != null && !(branchMachinesDicFloorName.ContainsKey(ent.BaseFloorName)
                                 && branchMachinesDicFloorName[ent.BaseFloorName].Contains(ent.ID))) { break; }

                            // The branch takes the floor name of the first accepted machine.
                            if (string.IsNullOrEmpty(floorName)) { floorName = ent.BaseFloorName; }

                            tempNode.Add(node);
                        }
                    }
                }
                // A branch with no accepted machine is skipped entirely: no size, floor, tilt or
                // flag change.
                if (string.IsNullOrEmpty(floorName) || tempNode.Count == 0) { continue; }

                foreach (var node in tempNode)
                {
                    // Port numbers below 1 are skipped. For the others, the machine port's size
                    // must be one the neighbour's parts subset accepts. Only then are the bent
                    // nodes beyond that neighbour resized and checked for removable 'S' fittings.
                    for (int j = 0; j < node.ParentNodeCount + node.BranchNodeCount; j++)
                    {
                        var nextNode = node.get_Node(j);
                        if (branchs.Contains(nextNode))
                        {
                            var portNo = node.GetPortNo(nextNode);
                            if (portNo >= 1)
                            {
                                var facilityEntity = FindEntity(node.ID) as FacilityEntity;

                                if (facilityEntity != null)
                                {
                                    fg.ChainedItem chainedItem = facilityEntity.get_ChainedItem((short)portNo);
                                    if (chainedItem != null)
                                    {
                                        Size size = chainedItem.Size;
                                        if (size != null)
                                        {
                                            PartsSubSet partsSubSet = FindPartsSubSet(nextNode.PartsSubSetID);
                                            if (partsSubSet.IsMatchSize(size))
                                            {
                                                partsSubSet.FindPipeSize(size);

                                                List<ContainerNode> bentNodes = nextNode.GetNodes_BentnessNodeOfOtherNodeSide(node);

                                                if (bentNodes != null && bentNodes.Count != 0)
                                                {
                                                    for (int k = 0; k < bentNodes.Count; k++)
                                                    {
                                                        ContainerNode containerNode = bentNodes[k];

                                                        if (containerNode.IsRoute())
                                                        {
                                                            // Routes that belong to the main run keep their
                                                            // size; only branch routes get the machine port's
                                                            // work size.
                                                            if (!nodes.Contains(containerNode)) { containerNode.SetWorkSize(size); }
                                                        }
                                                        else if (containerNode.Movement.CanChangeParts() && containerNode.IsMainNode())
                                                        {
                                                            string shapeType = "S";

                                                            //直管を削除して置き換えないフィッティングが外部ルート内にあるならそこを消す
                                                            if (containerNode.ShapeType == shapeType && containerNode.ParentNodeCount + containerNode.BranchNodeCount == 2
                                                                && bentNodes.Contains(containerNode.GetRouteNode(0)) && bentNodes.Contains(containerNode.GetRouteNode(1)))
                                                            {
                                                                deleteNodes.Add(containerNode);
                                                            }
                                                        }
                                                    }

                                                    //Line Typeをここで決まる
                                                    SetDrainHoseSubset(drainHoseSubsetID, bentNodes);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Routes and changeable fittings in the branch take the floor name. Machines keep
                // their own.
                foreach (var containerNode in branchs)
                {
                    if (containerNode.IsRoute() || containerNode.Movement.CanChangeParts())
                    {
                        var faciltiyEntity = FindEntity(containerNode.ID) as FacilityEntity;
                        if (faciltiyEntity != null) { faciltiyEntity.BaseFloorName = floorName; }
                    }
                }

                var facilityEnt = FindEntity(targetNode.ID) as FacilityEntity;

                // The fitting that owns the branch also takes the floor name and the shaft mark,
                // unless it is a pipe bend.
                if (facilityEnt != null && !facilityEnt.IsPipeBend()) { facilityEnt.BaseFloorName = floorName; facilityEnt.IsShaft = true; }

                if (!Calc.IsNearZero(gradientValue))
                {
                    // The tilt starts at the fitting's origin Z. Without the shaft base it is
                    // lowered by the XY run to the farthest accepted machine times the gradient.
                    // Example: an XY run of 4000 with gradient 0.01 lowers orignZ by 40.
                    var orignPoint = targetNode.Movement.OrignPoint;
                    double orignZ = orignPoint.Z;

                    if (!isTiltBaseShaft)
                    {
                        double distance = 0;
                        ContainerNode firstNode = null;
                        // Picks the machine farthest from the fitting in XY. If every distance is
                        // 0, the first machine is kept.
                        foreach (ContainerNode containerNode1 in tempNode)
                        {
                            var orgPoint = containerNode1.Movement.OrignPoint;
                            var trgerOrgPoint = targetNode.Movement.OrignPoint;

                            var d = trgerOrgPoint.DistanceXY(orgPoint);

                            if (d > distance || firstNode == null)
                            {
                                distance = d;
                                firstNode = containerNode1;
                            }
                        }

                        if (firstNode != null)
                        {
                            orignZ -= GetXYLength(firstNode, targetNode, branchs) * gradientValue;
                        }
                    }

                    // Neighbours outside the branch are flagged RemakePoint only while the tilt
                    // runs. The loop further down clears the flag again, but only where it still
                    // equals exactly RemakePoint.
                    for (int j = 0; j < targetNode.ParentNodeCount + targetNode.BranchNodeCount; j++)
                    {
                        if (!branchs.Contains(targetNode.get_Node(j))) { targetNode.get_Node(j).FlagOr = ContainerNode.WorkFlag.RemakePoint; }
                    }

                    List<ContainerNode> tiltDeleteNodes = null;
                    Dictionary<uint, double> tempPushUpValDic = null;

                    var startPoint = targetNode.Movement.OrignPoint;
                    // Tilting starts from the branch's first node at the fitting's origin. The
                    // true flag here differs from the machine-port overload.
                    TiltNodes(branchs[0], startPoint, gradientValue, branchs, orignZ, true, tempPushUpValDic, tiltDeleteNodes);

                    foreach (ContainerNode node in branchs)
                    {
                        if (!node.IsRoute() && node.IsMainNode())
                        {
                            Point orignPoint1 = Point.ZVector;
                            ReplaceOrignPoint_List(node, SetDrop(node), orignPoint1, null, true, false);
                        }
                    }

                    for (int i1 = 0; i1 < targetNode.ParentNodeCount + targetNode.BranchNodeCount; i1++)
                    {
                        if (!branchs.Contains(targetNode.get_Node(i1)) && targetNode.get_Node(i1).Flag == ContainerNode.WorkFlag.RemakePoint)
                        {
                            targetNode.get_Node(i1).Flag = ContainerNode.WorkFlag.None;
                        }
                    }
                }

                // Only the first route of each branch is recorded. The caller matches that route
                // against the port paths to find the branch again after CreateParts.
                bool existenceRoute = false;

                foreach (ContainerNode node in branchs)
                {
                    //ドレンホースサブセットのみを変更した際も変更対象ルートに対し及ぼす必要があるから
                    if (drainHoseSubsetID == node.PartsSubSetID)
                    {
                        node.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                    }

                    if (node.IsRoute())
                    {
                        if (!existenceRoute)
                        {
                            targetBranchRoutes.Add(node);
                            existenceRoute = true;
                        }

                        // A route holding work sizes marks itself and its main nodes on both sides
                        // with RemakeSize.
                        if (node.CountWorkSize() > 0)
                        {
                            if (node.GetMainNodeOfParentSide() != null) { node.GetMainNodeOfParentSide().FlagOr = ContainerNode.WorkFlag.RemakeSize; }
                            if (node.GetMainNodeOfBranchSide() != null) { node.GetMainNodeOfBranchSide().FlagOr = ContainerNode.WorkFlag.RemakeSize; }

                            node.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                        }
                    }
                }
            }

            // Runs once after all branches. The fitting itself is re-dropped only when it was
            // tilted without a shaft base.
            if (!Calc.IsNearZero(gradientValue) && !isTiltBaseShaft)
            {
                Point orignPoint = Point.ZVector;
                ReplaceOrignPoint_List(targetNode, SetDrop(targetNode), orignPoint, null, true, false);
            }
        }

        /// <summary>
        /// 最初の垂直ルートから次の垂直ルートまでのノードに指定したサブセットIDを設定し、
        /// サイズを最初の垂直ルートのサイズで置き換える。
        /// </summary>
        private void SetDrainHoseSubset(uint drainHoseSubsetID, List<ContainerNode> nodes)
        {
            // A subset ID of 0 means no drain hose change, and the nodes are left as they are.
            if (drainHoseSubsetID != 0)
            {
                var routeCount = 0;
                int firstVirtRouteNo = -1;
                int i = 0;
                // Counts routes and ignores the first route even if it is vertical. The first
                // vertical route after it sets firstVirtRouteNo, and the next one stops the loop
                // with i at its index. Example: [R0, F1, R2v, F3, R4, F5, R6v] gives
                // firstVirtRouteNo 2 and i 6.
                for (i = 0; i < nodes.Count; i++)
                {
                    var node = nodes[i];
                    if (node.IsRoute())
                    {
                        routeCount += 1;

                        if (node.IsVerticalVector() && routeCount != 1)
                        {
                            if (firstVirtRouteNo >= 0) break;

                            firstVirtRouteNo = i;
                        }
                    }
                }

                // Returns without change if no vertical route was found or the loop ran to the end
                // without finding a second one.
                if (firstVirtRouteNo < 0 || i == nodes.Count) return;   // 垂直水平ルートなかったら変更なし

                // The size of the first vertical route becomes the size for the whole span. The
                // subset must accept that size, or nothing changes.
                var topWorkSize = GetSize(nodes[firstVirtRouteNo], null);
                var subset = FindPartsSubSet(drainHoseSubsetID);

                if (subset == null || !subset.IsMatchSize(topWorkSize)) return; // サイズと一致するかチェック
                subset.FindPipeSize(topWorkSize);

                // ここで変更
                for (var c = firstVirtRouteNo; c <= i; c++)
                {
                    nodes[c].PartsSubSetID = drainHoseSubsetID;

                    if (nodes[c].IsRoute())
                    {
                        nodes[c].ClearWorkSize();
                        nodes[c].SetWorkSize(topWorkSize);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// A depth-first walk from node towards eNode that never turns back to beforNode and stays
        /// inside branchRoutes. When the walk reaches eNode, each route on the successful path adds
        /// its XY line length while the recursion unwinds. eNode is checked before list membership,
        /// so it may lie outside the list. Its own length is never added.
        /// </summary>
        private bool GetXYLength(ContainerNode node, ContainerNode beforNode, ContainerNode eNode, List<ContainerNode> branchRoutes, ref double xyLength)
        {
            if (node == null) { return true; }
            if (object.ReferenceEquals(node, eNode)) { GC.KeepAlive(this); return true; }
            if (!branchRoutes.Contains(node)) { GC.KeepAlive(this); return false; }

            double length = 0;

            if (node.IsRoute())
            {
                Line line = node.Movement.GetLine();
                length = line.LengthXY();
            }

            for (int j = 0; j < node.ParentNodeCount + node.BranchNodeCount; j++)
            {
                if (object.ReferenceEquals(node.get_Node(j), beforNode)) { continue; }

                if (GetXYLength(node.get_Node(j), node, eNode, branchRoutes, ref xyLength))
                {
                    xyLength += length;
                    GC.KeepAlive(this); return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Starts from the first neighbour of sNode that is in the list and is not eNode, and
        /// returns the XY length summed to eNode. If no such neighbour exists the result is 0.
        /// Example: routes of 1500 and 2500 in XY on the path give 4000.
        /// </summary>
        private double GetXYLength(ContainerNode sNode, ContainerNode eNode, List<ContainerNode> branchRoutes)
        {
            int i;
            ContainerNode node;
            double length = 0;
            node = null;

            for (i = 0; i < sNode.BranchNodeCount + sNode.ParentNodeCount; i++)
            {
                if (node != null) break;

                if (!object.ReferenceEquals(sNode.get_Node(i), eNode) && branchRoutes.Contains(sNode.get_Node(i)))
                {
                    node = sNode.get_Node(i);
                }
            }

            if (node != null)
            {
                GetXYLength(node, sNode, eNode, branchRoutes, ref length);
            }

            return length;
        }

        /// <summary>
        /// Returns an empty list, never null, for a null entity or an entity with no node in this
        /// container.
        /// </summary>
        public List<ContainerNode> GetStraightRouteNodes(FacilityEntity routeEntity)
        {
            if (routeEntity == null) { GC.KeepAlive(this); return new List<ContainerNode>(); }

            ContainerNode container = GetNode(routeEntity.ID);
            if (container == null) { GC.KeepAlive(this); return new List<ContainerNode>(); }

            List<ContainerNode> entities = container.GetStraight();
            GC.KeepAlive(this); return entities;
        }

        public bool SizeChangByElCable(uint subsetID, Size size)
        {
            // When the condition check fails, nothing is backed up or rebuilt.
            if (!IsElCablePipeContainer(subsetID, size)) return false;    // 特殊配管の条件を満たしてない場合は配置しない
            Backup(); CreateParts(); return true;
        }

        /// <summary>
        /// 円形スパイラルダクト同一ルート上のS(S)をSに置き換える
        /// </summary>
        private void SetS_NippleOfSpiralDuctOnSameRoute(ContainerNode routeNode)
        {
            // Only runs of three or more cut-length nodes are changed. In those runs every 'S(S)'
            // shape becomes 'S', and shorter runs keep their shapes.
            if (routeNode != null)
            {
                List<ContainerNode> resultNodes;

                resultNodes = GetNodes_ToCutLengthNode_Spiral(routeNode);

                if (resultNodes != null)
                {
                    if (resultNodes.Count >= 3)
                    {
                        foreach (ContainerNode node in resultNodes)
                        {
                            if (node.Movement.ShapeType == "S(S)")
                            {
                                string v10 = "S";
                                node.Movement.Set(v10);
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }
    }
}
