/*
 * Rewrites the container's node graph for data updates and for splitting route nodes.
 * FlexibleRouteToRoute splits a flexible route at the pipe's bend points through DivideNode, which
 * builds a junction with CreateNode and a copied route with CreateRouteNode, then gives every
 * resulting piece a straight MvRoute movement. The public conversion methods each walk GetAllNodes
 * or a given entity list and call Backup once, just before their first change. BetweenNodeToNode,
 * BetweenNodeToPoint and CreateNode(node, point) join nodes through a new route node whose vector
 * is copied from an existing route and then passed to AdjustRouteNormal. Most exits call
 * GC.KeepAlive(this), which keeps the container reachable up to that point.
 */
using System;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    partial class Container
    {
        #region publicメソッド

        /// <summary>
        /// フレキシブルダクト管の経路ノードを曲げ点で分割して通常の経路ノードに変換する
        /// </summary>
        /// <param name="flexibleRouteNode"></param>
        /// <param name="facilityEntity"></param>
        /// <param name="path"></param>
        /// <param name="subset"></param>
        /// <param name="pairList"></param>
        private void FlexibleRouteToRoute(ContainerNode flexibleRouteNode, FacilityEntity facilityEntity,
                                          string path,
                                          PartsSubSet subset,
                                          List<KeyValuePair<uint, ContainerNode>> pairList)
        {
            // The list parameter is passed by value, so when it is null a local list takes its
            // place; the Add calls below then never throw, but the caller does not see the pairs
            // recorded.
            if (pairList == null)
            {
                pairList = new List<KeyValuePair<uint, ContainerNode>>();
            }

            //フレキシブルダクト管の経路ノードを曲げ点で分割して通常の経路ノードに変換する
            if (flexibleRouteNode != null &&
                flexibleRouteNode.ID != (uint)0 &&
                flexibleRouteNode.Movement.IsRoute() &&
                flexibleRouteNode.Movement.IsFlexible())
            {
                // The entity is looked up by the node's ID when none was passed or when the one
                // passed belongs to a different ID, so the FlexiblePipe test below always concerns
                // this node.
                if (facilityEntity == null ||
                    facilityEntity.ID != flexibleRouteNode.ID)
                {
                    facilityEntity = this.FindFacilityEntity(flexibleRouteNode.ID);
                }

                FlexiblePipe flexiblePipe = null;

                if (facilityEntity != null)
                {
                    flexiblePipe = facilityEntity as FlexiblePipe;
                }

                // Only a FlexiblePipe whose IsFlexibleRoute() returns false is converted; any
                // other entity, or a missing one, leaves the node untouched.
                if (flexiblePipe != null && flexiblePipe.IsFlexibleRoute() == false)
                {
                    // node is the piece still to be split. It starts as the whole flexible route
                    // and, after each division, becomes the neighbouring piece whose pass points
                    // contain the next bend point.
                    ContainerNode node = flexibleRouteNode;
                    // nodeList gathers the original route and each new neighbour of every inserted
                    // junction; these are the nodes turned into straight routes below.
                    // insertNodeList keeps the junctions returned by DivideNode, which the
                    // neighbour-reset loop skips.
                    List<ContainerNode> nodeList = new List<ContainerNode>();
                    List<ContainerNode> insertNodeList = new List<ContainerNode>();
                    KeyValuePair<uint,ContainerNode> pair;

                    // Every pair added to pairList is keyed by the original flexible route's ID,
                    // so the caller can map each junction and piece back to that one entity.
                    uint workID = flexibleRouteNode.ID;
                    nodeList.Add(flexibleRouteNode);

                    pair = new KeyValuePair<uint, ContainerNode>(workID, flexibleRouteNode);
                    pairList.Add(pair);

                    //曲げ点の取得
                    List<FlexibleVertex> verticesList = flexiblePipe.GetRealBendPoints();

                    Line line;
                    Point startPoint, endPoint, p1, p2;

                    // The bend points come from GetRealBendPoints. With none, no division happens,
                    // but the original node is still rebuilt as a straight route by the loop
                    // below.
                    if (verticesList != null && verticesList.Count > 0)
                    {
                        double maxRadius;

                        // s is the start of the span used for the bend-radius limit. It begins at
                        // the pipe's start arc edge and moves to each bend point in turn; e closes
                        // the span for the last bend.
                        Point s = flexiblePipe.StartArcEdgePoint;
                        Point e = flexiblePipe.EndArcEdgePoint;

                        // Each pass consumes verticesList[0]. It splits node there, records the
                        // junction and its neighbours, then looks for the piece that holds the
                        // next bend point.
                        while (verticesList.Count > 0)
                        {
                            ContainerNode workNode;

                            endPoint = verticesList[0].Point;//ノードを分割したい場所

                            // node is cleared here, so the loop ends after this pass unless the
                            // neighbour search below finds a piece containing the next bend point.
                            workNode = DivideNode(node, endPoint);//ノードを分割する
                            node = null;

                            if (workNode != null)
                            {
                                insertNodeList.Add(workNode);
                                if (string.IsNullOrEmpty(path) == false)
                                {
                                    workNode.SetWorkPath(path);
                                }

                                if (workNode.WorkDuctParameter == null)
                                {
                                    workNode.WorkDuctParameter = new SettingsProvider();
                                }

                                double radius = verticesList[0].Radius;//この曲げ点での適用ラミフレックスの折ったときの最小許容曲げ内径

                                // The limit for a bend uses three points: the previous point s,
                                // the bend, and the next bend or, for the last bend, the end edge
                                // e. With bends B1 and B2, the calls are
                                // GetFlexiblePipeMinRadius(start edge, B1, B2) and then (B1, B2,
                                // end edge).
                                if (verticesList.Count > 1)//分割点から最初の曲げ点
                                {
                                    startPoint = verticesList[0].Point;//分割点
                                    endPoint = verticesList[1].Point;//最初の曲げ点
                                    maxRadius = this.GetFlexiblePipeMinRadius(s, startPoint, endPoint);
                                }
                                else //最後の分割点
                                {
                                    startPoint = verticesList[0].Point;//最後の分割点からの経路線の曲げ点
                                    maxRadius = this.GetFlexiblePipeMinRadius(s, startPoint, e);

                                }

                                // s moves to the bend just used, so the next pass measures its
                                // span from this point.
                                s = verticesList[0].Point;

                                // The stored value is the smaller of the computed limit and the
                                // vertex's own radius. For example, a computed 300 with a vertex
                                // radius of 250 stores 250.
                                if (maxRadius > verticesList[0].Radius)
                                {
                                    maxRadius = verticesList[0].Radius;
                                }

                                //WorkParameterの項目名を直けしない事。以降のフレックスの修正分割など判定できなくなります。
                                workNode.WorkDuctParameter["MaxBendRadius"] = maxRadius.ToString();
                                // Both values are stored as strings in the junction's
                                // WorkDuctParameter. SingleRadiusMode is set to false on every
                                // junction created here.
                                workNode.WorkDuctParameter["SingleRadiusMode"] = false.ToString();
                            }

                            // The vertex is removed even when DivideNode returned null; node is
                            // then still null, so the loop stops just below.
                            verticesList.RemoveAt(0);

                            if (workNode != null)
                            {
                                // The new junction itself is recorded under the original ID before
                                // its neighbours are.
                                pair = new KeyValuePair<uint, ContainerNode>(workID, workNode);
                                pairList.Add(pair);

                                // Walks every neighbour of the junction, parents and branches
                                // alike. Each one not already collected is recorded once in
                                // pairList and nodeList, so shared pieces are never listed twice.
                                for (int i = 0; i < (workNode.ParentNodeCount + workNode.BranchNodeCount); i++)
                                {
                                    if (nodeList.Contains(workNode.Node(i)) == false)
                                    {
                                        pair = new KeyValuePair<uint, ContainerNode>(workID, workNode.Node(i));
                                        pairList.Add(pair);
                                        nodeList.Add(workNode.Node(i));
                                    }

                                    // Only the first matching neighbour is taken, and only while
                                    // bend points remain. Pass points run from index 1 to Count-2,
                                    // so a bend lying on a piece's end point does not select that
                                    // piece.
                                    if (node == null && verticesList.Count > 0)
                                    {
                                        PointArray passpts = workNode.Node(i).Movement.GetPassPoint();
                                        if (passpts != null)
                                        {
                                            for (int j = 1; j < (passpts.Count - 1); j++)
                                            {
                                                Point vector = verticesList[0].Point;
                                                p1 = passpts[j];

                                                if (p1.IsNear(vector))
                                                {
                                                    node = workNode.Node(i);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // No piece contains the next bend point (or the split failed), so any
                            // remaining vertices are left unsplit.
                            if (node == null)
                            {
                                break;
                            }
                        }
                    }

                    // Each collected node gets a fresh MvRoute built from its old movement. The
                    // start is the start of the lower vector line, the end is the end of the upper
                    // vector line, and the vector is LowerVector. The node is then flagged for
                    // unconditional remake.
                    foreach (ContainerNode n in nodeList)
                    {
                        Movement movement = n.Movement;

                        n.Movement = new MvRoute();
                        
                        p2 = movement.LowerVector;

                        line = movement.GetUpperVectorLine();//始点側上段折線
                        p1 = movement.GetLowerVectorLine().S;//始点側下段折線

                        n.Movement.Set(p1, line.E, p2);//直線上にあること

                        n.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;


                        // A Node(0) end that is not one of the inserted junctions is trimmed only
                        // if it is flexible and has more than two connections, and it is then
                        // flagged for remake. Otherwise its flag is cleared so it is not processed
                        // again.
                        if (n.Node(0) != null && insertNodeList.Contains(n.Node(0)) == false)
                        {
                            ContainerNode cn0 = n.Node(0);

                            if (cn0.Movement.IsFlexible() &&
                                (cn0.ParentNodeCount + cn0.BranchNodeCount > 2))
                            {
                                n.Node(0).FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                this.TrimNode(n, n.Node(0), n.Node(0).Movement.OrignPoint);
                            }
                            else
                            {
                                n.Node(0).Flag = ContainerNode.WorkFlag.None;//★親が1だけは判定しない。トリムしている更新されない分岐点がある
                            }
                        }

                        // Node(1) follows the same rule as Node(0). A flexible end with more than
                        // two connections is flagged and trimmed, and any other end has its flag
                        // cleared.
                        if (n.Node(1) != null && insertNodeList.Contains(n.Node(1)) == false)
                        {
                            if (n.Node(1).Movement.IsFlexible())
                            {
                                ContainerNode cn1 = n.Node(1);

                                if ((cn1.ParentNodeCount + cn1.BranchNodeCount > 2))
                                {
                                    n.Node(1).FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                    this.TrimNode(n, n.Node(1), n.Node(1).Movement.OrignPoint);
                                    // continue only skips the Node(1) flag reset, because nothing
                                    // else follows in the loop body.
                                    continue;
                                }
                            }
                            n.Node(1).Flag = ContainerNode.WorkFlag.None;//●親が1だけは判定しない。トリムしている更新されない分岐点がある
                        }


                    }

                    // A shape type read from the first pipe of the subset's assembly, when
                    // present, overrides the shape type of every converted node. Otherwise each
                    // node keeps the shape carried over by Movement.Set.
                    string shapeType = null;
                    //Routeの形状アセンブリが指定されているならそれを尊重する。
                    if (subset != null && subset.Pipes.Count > 0 && subset.Pipes[0] != null)
                    {
                        subset.Pipes[0].GetShapeTypeFromAssembly(ref shapeType);
                    }

                    if (string.IsNullOrEmpty(shapeType) == false)
                    {
                        foreach (ContainerNode n in nodeList)
                        {
                            n.Movement.Set(shapeType);
                        }
                    }
                    
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ELバスダクト：オブジェクトの代表IDを id を ID にもつものだけに差し替える
        /// </summary>
        /// <param name="partsSubsetIDs"></param>
        public void ReplaceSubSetIDByElBusduct(UInt32Collection partsSubsetIDs)
        {
            // Runs only when the container's root subset is electric. Each node whose subset ID is
            // in partsSubsetIDs and that has at least one neighbour takes the subset ID of its
            // Node(0).
            if (this.Nodes != null)
            {
                PartsSubSet refSubset = this.FindEntity(this.Nodes.PartsSubSetID) as PartsSubSet;
                if (refSubset == null)
                {
                    GC.KeepAlive(this);
                }
                else if (refSubset.IsElectric() == false)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    // Nodes are handled in GetAllNodes order, so a node can copy an ID that was
                    // already replaced earlier in this same pass.
                    foreach (ContainerNode node in this.GetAllNodes())
                    {
                        if (partsSubsetIDs.Contains(node.PartsSubSetID) &&
                            node.NodeCount > 0)
                        {
                            node.PartsSubSetID = node.Node(0).PartsSubSetID;
                        }
                    }

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ELラック：2021年までのContainerから経路設定されているストレートを削除する
        /// </summary>
        /// <param name="elRackStraights"></param>
        public void DeleteElRackStraightTo2021Container(DbEntities elRackStraights)
        {
            // Runs only when the root subset is a rack, as reported by IsElRack().
            if (this.Nodes != null)
            {
                PartsSubSet refSubset = this.FindEntity(this.Nodes.PartsSubSetID) as PartsSubSet;
                if (refSubset == null)
                {
                    GC.KeepAlive(this);
                }
                else if (refSubset.IsElRack() == false)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    bool isChanged = false;
                    // A candidate is a node that is not a route, whose parts can change, that is a
                    // main node, and that has at least one notch node around it. Each route node
                    // on its sides is flagged for unconditional remake.
                    foreach (ContainerNode gn in this.GetAllNodes())
                    {
                        if (gn.IsRoute()) continue;
                        if (gn.Movement.CanChangeParts() == false) continue;
                        if (gn.IsMainNode() == false) continue;

                        // Backup runs once, just before the first candidate's routes are flagged;
                        // isChanged records that it has run.
                        if (gn.GetAroundNotchNodes().Count > 0)
                        {
                            if (isChanged == false)
                            {
                                isChanged = true;
                                this.Backup();
                            }
                            for (int i = 0; i < gn.NodeCount; i++)
                            {
                                ContainerNode rn = gn.GetRouteNode(i);
                                if (rn != null)
                                {
                                    rn.Flag = ContainerNode.WorkFlag.RemakeUnconditional;//継続処理で経路まで取り去る
                                }
                            }
                        }
                    }

                    // When no candidate matched, neither Backup nor CreateParts runs, and the
                    // container is unchanged.
                    if (isChanged == false)
                    {
                        GC.KeepAlive(this);
                    }
                    else
                    {
                        this.CreateParts(0, (Size)null);
                    }
                }
            }
        }

        /// <summary>
        /// 経路ノードの端点ノードの欠落や親子の向きの誤りを修正する。
        /// </summary>
        /// <returns>修正したならtrue</returns>
        public bool FixingErrRouteNode07010000()
        {
            // Handles three cases. The first is a parentless route with exactly two branches that
            // both report the route as their parent, where one end is turned into the parent. The
            // second is any other parentless route, which gets a new start junction. The third is
            // a route with a parent but no branches, which gets a new end junction.
            if (this.Nodes == null)
            {
                return false;
            }

            // isBackup is set together with the one-time Backup and is also the return value, so
            // true means at least one change was made.
            bool isBackup = false;

            ContainerNodeCollection nodes = this.GetAllNodes();

            foreach (ContainerNode node in nodes)
            {
                if (node.IsRoute() == false)
                {
                    continue;
                }


                if (node.Parent == null)
                {

                    // In the two-branch case, a branch is used only if it is not ShapeB and
                    // reports the route as its parent. If either check fails, nothing is changed.
                    if (node.NodeCount == 2)
                    {
                        ContainerNode currentNode = node.Branch(0);
                        ContainerNode newNode = node.Branch(1);

                        if (currentNode != null && newNode != null &&
                            currentNode.IsShapeB() == false &&
                            newNode.IsShapeB() == false && 
                            currentNode.IsParent(node) &&
                            newNode.IsParent(node) )
                        {
                            ChainedItem currentChainedItem = null;

                            FacilityEntity facility = null;

                            // isReversed records that the port item came from newNode, so the
                            // direction test below flips the sense of the route vector.
                            bool isReversed = false;

                            // The port item comes from currentNode's entity. If that entity is
                            // absent, newNode's item is compared against the route in the
                            // opposite sense, so both are judged against the same sense of the route.
                            facility = this.FindFacilityEntity(currentNode);
                            if (facility != null)
                            {
                                currentChainedItem = facility.GetChainedItem((short)currentNode.GetPortNo(node));
                            }
                            else
                            {
                                FacilityEntity newFacility = this.FindFacilityEntity(newNode);
                                if (newFacility != null)
                                {
                                    currentChainedItem = newFacility.GetChainedItem((short)newNode.GetPortNo(node));
                                    isReversed = true;
                                }
                            }

                            if (currentChainedItem != null)
                            {
                                // A port item from currentNode is compared with the negated route
                                // vector, and one from newNode with the route vector itself.
                                Point currentVector = isReversed ? node.Movement.Vector : -node.Movement.Vector;

                                // If the port vector points the same way, newNode becomes the
                                // route's parent; otherwise currentNode does. Either way the
                                // chosen end drops the route as parent, its parent port is set to
                                // 0, and the route is re-added as its branch under the same port
                                // number.
                                if (currentChainedItem.Vector.IsSameDirection(currentVector))
                                {
                                    short newPortNo = (short)newNode.GetPortNo(node);

                                    // A port number of 0 leaves the links unchanged, and Backup is
                                    // not taken for this route.
                                    if (newPortNo != 0)
                                    {
                                        if (isBackup == false)
                                        {
                                            this.Backup();
                                            isBackup = true;
                                        }
                                        newNode.RemoveOfNodeSide(node, false);
                                        newNode.PortNo.Parent = 0;

                                        node.RemoveOfNodeSide(newNode, false);
                                        newNode.AddBranch(node);
                                        newNode.PortNo.Branches.Add(newPortNo);
                                    }
                                }
                                else
                                {
                                    short currentPortNo = (short)currentNode.GetPortNo(node);

                                    if (currentPortNo != 0)
                                    {
                                        if (isBackup == false)
                                        {
                                            this.Backup();
                                            isBackup = true;
                                        }
                                        currentNode.RemoveOfNodeSide(node, false);
                                        currentNode.PortNo.Parent = 0;

                                        node.RemoveOfNodeSide(currentNode, false);
                                        currentNode.AddBranch(node);
                                        currentNode.PortNo.Branches.Add(currentPortNo);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any parentless route without exactly two branches gets a new start
                        // junction. Its point is the start of the route line, or the point of the
                        // entity's chained item at port 1 when one exists, in which case port 1 is
                        // marked connected after the entity's own backup.
                        Line line = node.Movement.GetLine();
                        Point startPoint = line.S;
                        FacilityEntity entity = this.FindFacilityEntity(node);
                        if (entity != null)
                        {
                            ChainedItem chainedItem = entity.ChainedItems[1];
                            if (chainedItem != null)
                            {
                                startPoint = chainedItem.Point;

                                entity.Backup(true);
                                entity.SetConnectEnd((short)1, true);
                            }
                        }

                        if (isBackup == false)
                        {
                            this.Backup();
                            isBackup = true;
                        }
                        // The new junction takes the route as its branch, becoming its parent, and
                        // TrimNode is then applied to the junction.
                        ContainerNode newRouteNode = this.CreateNode(node.PurposeID, node.PartsSubSetID, startPoint);
                        newRouteNode.AddBranch(node);
                        this.TrimNode(newRouteNode);
                    }

                }
                else if (node.BranchNodeCount == 0)
                {
                    // A route with a parent but no branches gets a new end junction at the line
                    // end, or at port 2's chained item point, in which case port 2 is marked
                    // connected. The junction is added as the route's branch.
                    Line line = node.Movement.GetLine();
                    Point endPoint = line.E;
                    FacilityEntity entity = this.FindFacilityEntity(node);
                    if (entity != null)
                    {
                        ChainedItem chainedItem = entity.ChainedItems[2];
                        if (chainedItem != null)
                        {
                            endPoint = chainedItem.Point;

                            entity.Backup(true);
                            entity.SetConnectEnd((short)2, true);
                        }
                    }

                    if (isBackup == false)
                    {
                        this.Backup();
                        isBackup = true;
                    }
                    ContainerNode newRouteNode = this.CreateNode(node.PurposeID, node.PartsSubSetID, endPoint);
                    node.AddBranch(newRouteNode);
                    this.TrimNode(newRouteNode);
                }
            }
            // End node creation and the parent swap above both set isBackup.
            if (isBackup)
            {
                // The node collection is fetched again because junctions may have been added, and
                // work data is cleared on every node in it.
                nodes = this.GetAllNodes();
                this.ClearWorkData(nodes, true, true);
            }
            return isBackup;
        }

        #region Damperの接続向きを変更する

        /// <summary>
        /// For each entity with a node in this container that is a Damper, ResetPrimitivesReverse
        /// is called. A terminal damper, with exactly one connection, whose PrimitivesReverse was
        /// true also has Movement.Set(true) applied, after a single Backup.
        /// </summary>
        public void DownConvertDamperTo2022(DbEntities entities)
        {
            int nodeCount;
            Damper d;
            ContainerNode node;
            bool isChanged = false;
            foreach (DbEntity entity in entities)
            {
                node = this.GetNode(entity.ID);

                if (node == null)
                {
                    continue;
                }

                d = entity as Damper;
                if (d == null)
                {
                    continue;
                }

                // Only terminal dampers are told apart; a damper with any other count of
                // connections just has its reverse state reset.
                nodeCount = node.ParentNodeCount + node.BranchNodeCount;
                switch (nodeCount)
                {
                    case 1: //端末
                        if (d.PrimitivesReverse == false)
                        {
                            d.ResetPrimitivesReverse();
                        }
                        else
                        {
                            // Backup runs only before the first terminal damper that was reversed,
                            // so reset-only changes never trigger it.
                            if (isChanged == false)
                            {
                                isChanged = true;
                                this.Backup();
                            }

                            d.ResetPrimitivesReverse();
                            node.Movement.Set(true);
                        }
                        break;
                    default:
                        d.ResetPrimitivesReverse();
                        break;
                }
            }

            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Only nodes whose movement has ReverseFlag set are handled. Their Damper gets
        /// PrimitivesReverse = true, and a terminal damper also gets Movement.Set(false) after a
        /// single Backup.
        /// </summary>
        public void ConvertDamper08010000(DbEntities entities)
        {
            ContainerNode node;
            bool isBackup = false;
            foreach (DbEntity entity in entities)
            {
                node = this.GetNode(entity.ID);

                if (node != null && node.Movement.ReverseFlag)
                {
                    Damper d = entity as Damper;

                    if (d == null)
                    {
                        continue;
                    }

                    d.PrimitivesReverse = true;

                    // A damper with more than one connection keeps its node movement and only has
                    // PrimitivesReverse set, without a Backup.
                    int nodeCount = node.ParentNodeCount + node.BranchNodeCount;
                    switch (nodeCount)
                    {
                        case 1: //端末
                            if (isBackup == false)
                            {
                                this.Backup();
                                isBackup = true;
                            }

                            node.Movement.Set(false);
                            break;
                        default:
                            break;
                    }
                }
            }

            GC.KeepAlive(this);
        }
        #endregion

        #region ジョイント形状タイプがない分は変換する

        public void ConvertJointShapeType0A010000(DbEntities entities)
        {
            // Backup runs unconditionally, even when no node ends up changed.
            this.Backup();

            FacilityEntity f;
            ContainerNode node;

            foreach (DbEntity entity in entities)
            {
                node = this.GetNode(entity.ID);

                // Only nodes with an empty shape type are filled in, and only from a
                // FacilityEntity whose PartsShapeType is not empty. Existing shape types are never
                // overwritten.
                if (node != null && string.IsNullOrEmpty(node.Movement.ShapeType))
                {
                    f = entity as FacilityEntity;
                    if (f != null && String.IsNullOrEmpty(f.PartsShapeType) == false)
                    {
                        node.Movement.Set(f.PartsShapeType);
                    }
                }
            }

            GC.KeepAlive(this);
        }
        #endregion

        #endregion

        #region privateメソッド

        #region NodeのCreateメソッド

        /// <summary>
        /// 新しく作成する経路ノードは元ノードの親を優先する
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private ContainerNode CreateRouteNode(ContainerNode node)
        {
            // The copy is made by CreateNode(node). It has the same purpose, subset and a cloned
            // movement, and it is not connected to any node.
            return this.CreateNode(node); //プロパティを同じにする
        }

        /// <summary>
        /// プロパティを指定したノードを作る。新しく作成する経路ノードは元ノードの親を優先する
        /// </summary>
        /// <param name="purposeID"></param>
        /// <param name="partsSubSetID"></param>
        /// <param name="s"></param>
        /// <param name="e"></param>
        /// <param name="vector"></param>
        /// <param name="shape"></param>
        /// <returns></returns>
        private ContainerNode CreateRouteNode(uint purposeID, uint partsSubSetID,
                                              Point s, Point e, Point vector, string shape)
        {
            // Builds a route node that is not connected to anything. Its MvRoute runs from s to e
            // with the given vector, and the shape is applied after the points are set.
            MvRoute movement = new MvRoute();
            movement.Set(s, e, vector);
            movement.Set(shape);

            GC.KeepAlive(this);
            return new ContainerNode(
                purposeID,
                partsSubSetID,
                movement
            );
        }

        /// <summary>
        /// 新しく作成するノードは新しく作成する経路ノードの子
        /// </summary>
        /// <param name="node"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private ContainerNode CreateNode(ContainerNode node, Point point)
        {
            // Returns the new junction, or null when node is null or has no route on either side.
            // The route template is the route on node's parent side; if there is none, the first
            // branch-side route is used and the new junction is placed upstream instead.
            if (node == null)
            {
                return null;
            }

            // With a parent-side route the links become node → new route → new junction. With a
            // branch-side route they become new junction → new route → node, so the new route
            // always runs from parent origin to branch origin.
            ContainerNode routenode = node.GetRouteNodeOfParentSide();

            Boolean parentFlag = true;

            if (routenode == null)
            {
                routenode = node.GetRouteNodeOfBranchSide(0);

                parentFlag = false;

                if (routenode == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }

            ContainerNode newRoute = this.CreateRouteNode(routenode);
            ContainerNode newNode = this.CreateNode(node.PurposeID, node.PartsSubSetID, point);

            if (newNode != null && newRoute != null)
            {
                Point p1;
                Point p2;

                if (parentFlag)
                {
                    node.AddBranch(newRoute);
                    newRoute.AddBranch(newNode);

                    p1 = node.Movement.OrignPoint;
                    p2 = newNode.Movement.OrignPoint;
                }
                else
                {
                    newNode.AddBranch(newRoute);
                    newRoute.AddBranch(node);

                    p1 = newNode.Movement.OrignPoint;
                    p2 = node.Movement.OrignPoint;
                }

                //VectorはcreateRouteNodeで用意している
                Point vector = routenode.Movement.Vector;
                newRoute.Movement.Set(p1, p2, vector);

                // The copied vector alone may not fit the new span, so AdjustRouteNormal sets the
                // new route's normal against the template route.
                this.AdjustRouteNormal(newRoute, routenode);

                return newNode;
            }

            return null;
        }

        /// <summary>
        /// プロパティを指定したノードを作る。新しく作成するノードはCloneのとおりにつながる
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private ContainerNode CreateNode(ContainerNode node)
        {
            // The copy's WorkID is the source's WorkID, or its ID when WorkID is 0, so pieces
            // split from an entity still trace back to it.
            ContainerNode newNode = new ContainerNode(
                    node.PurposeID,
                    node.PartsSubSetID,
                    node.Movement.Clone()
            );

            newNode.WorkID = node.WorkID;
            if (newNode.WorkID == (uint)0)
            {
                newNode.WorkID = node.ID;
            }

            // The work size is a copy of the top of the source's WorkSize stack when that stack is
            // not empty; otherwise it comes from GetSize(node, null).
            Size size = this.GetSize(node, null);
            if (node.WorkSize != null && node.WorkSize.Count > 0)
            {
                size = new Size();
                size.Copy(node.WorkSize.Peek());
            }

            newNode.SetWorkSize(size);
            GC.KeepAlive(this);
            return newNode;
        }

        /// <summary>
        /// プロパティを指定したノードを作る
        /// </summary>
        /// <param name="purposeID"></param>
        /// <param name="partsSubSetID"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        private ContainerNode CreateNode(uint purposeID, uint partsSubSetID, FacilityEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            // Builds an MvNode junction aligned from the entity's PartsAlignmentInfo. The "動作タイプ"
            // property, when present, replaces the movement first, and "形状タイプ" is applied after
            // that, so the shape lands on the final movement.
            MvNode movement = new MvNode();
            PartsAlignmentInfo alignmentInfo = entity.PartsAlignmentInfo;

            ((MvJunction)movement).Set(alignmentInfo);

            ContainerNode node = new ContainerNode(purposeID, partsSubSetID, movement);
            String type = entity.GetPropertyValue("動作タイプ");

            if (type != null)
            {
                this.ReplaceMovement(node, type);
            }

            type = entity.GetPropertyValue("形状タイプ");

            if (type != null)
            {
                node.Movement.Set(type);
            }

            GC.KeepAlive(this);
            return node;
        }

        /// <summary>
        /// プロパティを指定したノードを作る
        /// </summary>
        /// <param name="purposeID"></param>
        /// <param name="partsSubSetID"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private ContainerNode CreateNode(uint purposeID, uint partsSubSetID, Point point)
        {
            // Builds a bare junction node at point with no links and no work data.
            MvNode movement = new MvNode();

            ((MvJunction)movement).Set(point);
            GC.KeepAlive(this);

            return new ContainerNode(purposeID, partsSubSetID, movement);
        }

        /// <summary>
        /// プロパティを指定した座標ノードを作る
        /// </summary>
        /// <param name="node">参照用ノード</param>
        /// <param name="point">作成するノードの座標</param>
        /// <param name="path">ノードの作成位置を格納している経路ノードのパス</param>
        /// <returns></returns>
        private ContainerNode CreateNotchNode(ContainerNode node, Point point, string path)
        {
            // Unlike DivideNode, WorkID is set straight from node.ID, with no fallback to
            // node.WorkID. Volumes, floor, layer and single flag are copied only when node has
            // work data.
            ContainerNode notchNode = this.CreateNotchNode(node.PurposeID, node.PartsSubSetID, point);
            notchNode.SetWorkPath(path);

            notchNode.WorkID = node.ID;

            if (node.IsWorkNull() == false)
            {
                notchNode.Work.FlowVolume = node.Work.FlowVolume;
                notchNode.Work.AirVolume = node.Work.AirVolume;

                notchNode.Work.BaseFloorName = node.Work.BaseFloorName;
                notchNode.Work.LayerID = node.Work.LayerID;
                notchNode.Work.IsSingle = node.Work.IsSingle;

            }

            GC.KeepAlive(this);
            return notchNode;
        }

        /// <summary>
        /// プロパティを指定した座標ノードを作る
        /// </summary>
        /// <param name="purposeID"></param>
        /// <param name="partsSubSetID"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private ContainerNode CreateNotchNode(uint purposeID, uint partsSubSetID, Point point)
        {
            // Same as the point overload of CreateNode, but the movement is an MvNotch.
            MvNotch movement = new MvNotch();
            ((MvJunction)movement).Set(point);
            GC.KeepAlive(this);

            return new ContainerNode(purposeID, partsSubSetID, movement);
        }


        #endregion

        #region ノード分割メソッド

        /// <summary>
        /// 経路ノードをすべて分割する。dividePointで指定した1の地点で経路配管が分岐している前提とする。
        /// 書式データもコピーできるifを入れている。
        /// </summary>
        /// <param name="routenode"></param>
        /// <param name="point"></param>
        /// <param name="ifText"></param>
        /// <param name="newRouteNode"></param>
        /// <returns></returns>
        private ContainerNode DivideNode(ContainerNode routenode, Point divisionPoint, bool ifText, bool isModuleClear, ref ContainerNode newRouteNode)
        {
            // newRouteNode is set to null first, so callers see null after any early return. On
            // success it receives the copied route, and the junction at divisionPoint is returned.
            newRouteNode = null;

            if (routenode == null)
            {
                return null;
            }

            // A route whose movement reports CanDivide() false is left untouched.
            if (routenode.Movement.CanDivide() == false)
            {
                GC.KeepAlive(this);
                return null;
            }

            //新規ノードを作った時に経路ノードが分岐される。
            List<ContainerNode> changeNodes = this.GetWedgeList(routenode, false);

            // The wedge list is taken before the route is split so that WedgeTransfer can later
            // move those nodes onto the new route pieces collected here.
            List<ContainerNode> normalRouteList = new List<ContainerNode>();

            //該当ノードの折り曲げがなくなり細分化されたノードを作る
            ContainerNode notchNode = this.CreateNode(routenode.PurposeID, routenode.PartsSubSetID, divisionPoint);

            // The junction's WorkID is the route's ID, or its WorkID when the ID is 0.
            if (notchNode == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            notchNode.WorkID = routenode.ID;
            if (notchNode.WorkID == (uint)0)
            {
                notchNode.WorkID = routenode.WorkID;
            }

            // Insulation thickness is copied into the junction only for a route with ID 0 and a
            // non-empty CEQCodeNo; the copied route below follows the same rule.
            if (routenode.ID == (uint)0 && String.IsNullOrEmpty(routenode.CEQCodeNo) == false)
            {
                notchNode.Work.InsulationThickness = routenode.Work.InsulationThickness;
            }

            ContainerNode recycleNode = this.CreateRouteNode(routenode);
            if (recycleNode == null)
            {
                return null;
            }

            // FlagOr merges the original route's flags into those the copy already has.
            recycleNode.FlagOr = routenode.Flag;

            if (routenode.ID == (uint)0 && String.IsNullOrEmpty(routenode.CEQCodeNo) == false)
            {
                recycleNode.Work.InsulationThickness = routenode.Work.InsulationThickness;
            }

            normalRouteList.Add(recycleNode);

            // The copy is inserted as a branch of the original before both movements are divided.
            // The original and the copy each keep one side of divisionPoint, chosen by the first
            // argument of Divide, and the junction is then inserted at index 0.
            routenode.InsertBranch(0, recycleNode);

            routenode.Movement.Divide(2, divisionPoint);

            recycleNode.Movement.Divide(1, divisionPoint);

            routenode.InsertBranch(0, notchNode);
            // With an entity behind the route, a new entity is created from it and assigned to the
            // copy. Linkage items, cover entries, wire management info, hidden viewports and neck
            // sizes are then carried over. A route with ID 0 only copies its hidden viewport IDs.
            if (routenode.ID > 0)
            {
                Pipe pipe;
                DbEntity entity = this.FindEntity(routenode.ID);

                if (entity != null)
                {
                    DbEntity ne = this.CreateEntity(entity);

                    // When isModuleClear is set, a module entity's copy is detached from its
                    // module and marked as not being edited.
                    if (entity.IsModule && isModuleClear)
                    {
                        ne.ModuleID = 0U;
                        ne.EditingModule = false;
                    }

                    recycleNode.ID = ne.ID;
                    this.ReplaceLinkageItem(entity, recycleNode, ne, ifText);

                    pipe = ne as Pipe;
                    if (pipe != null)
                    {
                        int index = pipe.GetCoverIndex(divisionPoint);

                        if (index != -1)
                        {
                            // The index is looked up again after each removal because removing an
                            // entry shifts the indices; the loop ends once GetCoverIndex returns
                            // -1.
                            do
                            {
                                pipe.RemoveCoverList(index);
                                index = pipe.GetCoverIndex(divisionPoint);
                            }
                            while (index != -1);
                        }
                    }

                    this.InsertRouteIDForElectricWireManagementInfo(entity, ne);

                    // The original keeps its hidden viewports except at its end, and the copy
                    // keeps them except at its start, which matches the two sides of the split.
                    routenode.SetWorkHideViewportIDsNotEndCorrect();
                    recycleNode.SetWorkHideViewportIDsNotStartCorrect();

                    this.DivideNode_SetWorkSizeToNeckRoute(routenode, recycleNode);
                }
            }
            else
            {
                recycleNode.SetWorkHideViewportIDs(routenode.GetWorkHideViewportIDs());
            }
            this.WedgeTransfer(changeNodes, normalRouteList);

            newRouteNode = recycleNode;
            return notchNode;
        }

        /// <summary>
        /// 経路ノードをすべて分割する。dividePointで指定した1の地点で経路配管が分岐している前提とする。
        /// 書式データもコピーできるifを入れている
        /// </summary>
        /// <param name="routenode"></param>
        /// <param name="point"></param>
        /// <param name="ifText"></param>
        /// <param name="newRouteNode"></param>
        private ContainerNode DivideNode(ContainerNode routenode, Point divisionPoint, bool ifText, ref ContainerNode newRouteNode)
        {
            // isModuleClear defaults to true, so module links are cleared on the new entity.
            return this.DivideNode(routenode, divisionPoint, ifText, true, ref newRouteNode);
        }

        /// <summary>
        /// 経路ノードをすべて分割する。dividePointで指定した1の地点で経路配管が分岐している前提とする。
        /// 書式データもコピーできるifを入れている
        /// </summary>
        /// <param name="routenode"></param>
        /// <param name="point"></param>
        /// <param name="ifText"></param>
        /// <param name="newRouteNode"></param>
        private ContainerNode DivideNode(ContainerNode routenode, Point divisionPoint, bool ifText)
        {
            ContainerNode newRouteNode = null;
            // The new route is created but not passed back; callers get only the junction.
            return this.DivideNode(routenode, divisionPoint, ifText, ref newRouteNode);
        }

        /// <summary>
        /// 経路ノードをすべて分割する。dividePointで指定した1の地点で経路配管が分岐している前提とする。
        /// </summary>
        /// <param name="routenode"></param>
        /// <param name="point"></param>
        /// <param name="newRouteNode"></param>
        private ContainerNode DivideNode(ContainerNode routeNode, Point divisionPoint)
        {
            ContainerNode newRouteNode = null;
            // ifText defaults to true in this shortest overload.
            return this.DivideNode(routeNode, divisionPoint, true, ref newRouteNode);
        }

        /// <summary>
        /// 合流箇所とねじれ曲がりがのこらないように接続経路部材をねじれ曲がる部材に差し替えていたともに
        /// ワークデータを反映させる。
        /// </summary>
        /// <param name="routeNode"></param>
        /// <param name="nextRouteNode"></param>
        private void DivideNode_SetWorkSizeToNeckRoute(ContainerNode routeNode, ContainerNode nextRouteNode)
        {
            Size size;
            ContainerNode newRouteNode = null;
            PartsSubSet refSubSet;
            String category = null;
            ChainedItem currentChainItem;
            ChainedItem nextChainItem;
            PartsID changeShapeCode = null;

            // Both pieces are checked for a neck chained item. Only when exactly one of them has
            // one does the other piece get a recalculated work size; otherwise nothing changes.
            currentChainItem = this.GetNeckChainedItem(routeNode, ref changeShapeCode);
            nextChainItem = this.GetNeckChainedItem(nextRouteNode, ref changeShapeCode);

            if (currentChainItem == null && nextChainItem != null ||
                currentChainItem != null && nextChainItem == null)
            {
                if (currentChainItem == null)
                {
                    newRouteNode = routeNode;
                }
                else if (nextChainItem == null)
                {
                    newRouteNode = nextRouteNode;
                }
            }

            if (newRouteNode != null)
            {
                refSubSet = this.FindPartsSubSet(newRouteNode.PartsSubSetID);

                category = null;
                // The size is recalculated only for a duct subset with a size category, and only
                // when the node's current size is in a duct category.
                if (refSubSet != null &&
                    refSubSet.GetSizeCategory(ref category) && refSubSet.IsDuct())
                {
                    size = this.GetSize(newRouteNode, null);
                    if (size != null && size.IsDuctCategory())
                    {
                        byte isRectSizeType;
                        // isRectSizeType is 1 when the subset category maps to RectDuct. The size
                        // is converted when its own rect type disagrees; for example, a non-rect
                        // size under a rect category is exchanged through the document's size
                        // table.
                        isRectSizeType = Size.GetSizeType(category) == SizeType.RectDuct ? (byte)1 : (byte)0;

                        if (size.IsRectDuctType() == false && isRectSizeType != 0 ||
                            size.IsRectDuctType() && isRectSizeType == 0)
                        {
                            size = size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), category);
                        }

                        // The category is set and FindPipeSize is called on the size before it is
                        // stored as the node's work size.
                        size.Category = category;
                        refSubSet.FindPipeSize(size);
                        newRouteNode.SetWorkSize(size);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        #endregion

        #region ノード接続メソッド
        /// <summary>
        /// ２つのノードを経路ノードで接続する。
        /// 経路ノードは新しく作る。設備部材間の経路向きは、設備部材が属する経路部材と同じ
        /// </summary>
        /// <param name="node0"></param>
        /// <param name="node1"></param>
        /// <param name="routenode"></param>
        private ContainerNode BetweenNodeToNode(ContainerNode node0, ContainerNode node1, ContainerNode routenode)
        {
            // Returns the new route, or null when either node is null or no template route exists.
            // node0 is the parent unless node0 has no parent and node1 does; in that case node1
            // becomes the parent.
            if (node0 != null && node1 != null)
            {
                ContainerNode parentNode;

                ContainerNode parentNodeCandidate = node0;
                ContainerNode branchNodeCandidate = node1;

                if (node0.Parent == null && node1.Parent != null)
                {
                    parentNodeCandidate = node1;
                    branchNodeCandidate = node0;
                }

                ContainerNode routeNodeCandidate = routenode;

                // With no template given, the parent's own parent route is used, or else its first
                // branch.
                if (routenode == null)
                {
                    routeNodeCandidate = parentNodeCandidate.Parent;
                    if (routeNodeCandidate == null)
                    {
                        routeNodeCandidate = parentNodeCandidate.Branch(0);

                        if (routeNodeCandidate == null)
                        {
                            GC.KeepAlive(this);
                            return null;
                        }
                    }
                }

                parentNode = this.CreateRouteNode(routeNodeCandidate);

                if (parentNode == null)
                {
                    return null;
                }

                //親ノードと経路ノードをつなげる
                parentNodeCandidate.AddBranch(parentNode);

                //経路ノードと子ノードをつなげる
                parentNode.AddBranch(branchNodeCandidate);

                //経路ノードの始点・終点・ベクトルをセットする
                Point p1 = parentNodeCandidate.Movement.OrignPoint;
                // The route runs from the parent's origin to the branch's origin and takes its
                // vector from the template route.
                Point p2 = branchNodeCandidate.Movement.OrignPoint;
                Point vector = routeNodeCandidate.Movement.Vector;
                parentNode.Movement.Set(p1, p2, vector);

                this.AdjustRouteNormal(parentNode, routeNodeCandidate);

                return parentNode;
            }

            return null;
        }

        /// <summary>
        /// ノードから指定したポイントに向けて経路ノードを作成する。
        /// ポイントのノードは作成しない。経路ノードは新しく作る。
        /// </summary>
        /// <param name="node0"></param>
        /// <param name="point"></param>
        /// <param name="routenode"></param>
        private ContainerNode BetweenNodeToPoint(ContainerNode node0, Point point, ContainerNode routenode)
        {
            if (node0 == null)
            {
                return null;
            }

            ContainerNode parentNode;

            // The junction at point is created before the template is looked up. The route node is
            // returned, and the junction is reachable only through its links.
            ContainerNode node = this.CreateNode(node0.PurposeID, node0.PartsSubSetID, point);

            if (node == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            ContainerNode routeNodeCandidate = routenode;
            if (routenode == null)
            {
                routeNodeCandidate = node0.Parent;
                if (routeNodeCandidate == null)
                {
                    routeNodeCandidate = node0.Branch(0);
                    if (routeNodeCandidate == null)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }
            }

            parentNode = this.CreateRouteNode(routeNodeCandidate);

            if (parentNode == null)
            {
                return null;
            }

            Point p1;
            Point p2;
            // When node0 has no parent, the new junction becomes the parent: junction → route →
            // node0, running from point to node0's origin. Otherwise node0 → route → junction,
            // running from node0's origin to point.
            if (node0.Parent == null)
            {
                node.AddBranch(parentNode);
                parentNode.AddBranch(node0);

                p1 = routeNodeCandidate.Movement.Vector;
                p2 = node0.Movement.OrignPoint;
                parentNode.Movement.Set(point, p2, p1);
            }
            else
            {
                node0.AddBranch(parentNode);
                parentNode.AddBranch(node);

                p2 = routeNodeCandidate.Movement.Vector;
                p1 = node0.Movement.OrignPoint;
                parentNode.Movement.Set(p1, point, p2);
            }

            // The new route's normal is aligned with the template route, as in BetweenNodeToNode.
            this.AdjustRouteNormal(parentNode, routeNodeCandidate);

            return parentNode;
        }

        #endregion

        #endregion
    }
}
