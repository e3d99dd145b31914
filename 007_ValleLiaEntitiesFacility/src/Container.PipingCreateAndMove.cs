/*
 * Keeps a container's node graph in step when connections are made and when nodes or entities are
 * moved. One path inserts a canvas node where a machine port meets its route: it splits the route
 * at an offset point, sets the new node up as an "S" part, creates a joint, then sets back the
 * route on one or both sides and trims it. Two helpers support laying piping along a route: one
 * derives a reference point for an entity, and one gathers the nodes the piping run touched. The
 * MoveContainer overloads call base.Backup before changing nodes, shift them with MoveNode, then
 * either trim the affected nodes or flag routes and rebuild them through CreateParts. The main
 * shared state is the node tree, the work flags and work values set on nodes before parts are
 * built, and the drawing settings read during canvas insertion.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Inserts a canvas node on the route leaving port `no` of jNode and returns true once it
        /// is placed. It returns false, having changed nothing, when the port number is not
        /// positive or jNode is null. It also returns false when jNode is a route or a node whose
        /// parts can change, when no machine entity with that port exists, or when there is no
        /// route node on the port side.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CreateContainer_AddCanvas(ContainerNode jNode, short no)
        {
            if (no <= 0 || jNode == null)
            {
                return false;
            }
            if (jNode.IsRoute() || jNode.Movement.CanChangeParts())
            {
                GC.KeepAlive(this);
                return false;
            }
            ChainedItem chainedItem = null;
            FacilityEntity facilityEntity = this.FindFacilityEntity(jNode.ID);
            // The port is only taken from a machine entity; for any other kind of entity
            // chainedItem stays null and the method returns false.
            if (facilityEntity != null && facilityEntity.IsMachine() && facilityEntity.get_ChainedItem(no) != null)
            {
                chainedItem = facilityEntity.get_ChainedItem(no);
            }
            if (chainedItem == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            // routeNode is the route on the port side of jNode; it is the node that will be split
            // to make room for the canvas.
            ContainerNode routeNode = jNode.GetRouteNodeOfPortNoSide(no);
            if (routeNode == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            // isRectDuct is true only when both the route's parts subset and the port size belong
            // to the rectangular duct category. It stops both the notch removal below and the
            // copying of the port size onto the route.
            bool isRectDuct = false;
            PartsSubSet partsSubSet = this.FindPartsSubSet(routeNode.PartsSubSetID);
            if (partsSubSet != null && chainedItem.Size != null && partsSubSet.IsRectDuct() && chainedItem.Size.IsRectDuctCategory())
            {
                isRectDuct = true;
            }
            // When a node other than the route itself sits on the port side, RemoveNotch takes it
            // out before the route is split. Rectangular duct connections keep it.
            ContainerNode nodeOfPortNoSide = jNode.GetNodeOfPortNoSide(no);
            if (nodeOfPortNoSide != null && !object.ReferenceEquals(routeNode, nodeOfPortNoSide) && !isRectDuct)
            {
                this.RemoveNotch(jNode, nodeOfPortNoSide);
            }
            // containerNode becomes the main node at the far end of the route from jNode, but only
            // when its shape is "S". In that case it receives its own set-back step once the
            // canvas is in place.
            ContainerNode containerNode = routeNode.GetMainNodeOfOtherMainNodeSide(jNode);
            if (!containerNode.IsShapeS())
            {
                containerNode = null;
            }
            // gasketLength stays 0.0 unless gaskets are in use and the port is a duct flange
            // connection. In that case it is read from the drawing settings, with 5.0 when the
            // setting is absent.
            double defaultCanvasLength = Canvas.DefaultCanvasLength;
            double gasketLength = 0.0;
            if (this.IsUseGasket() && chainedItem.IsDuctFlangeConnectType())
            {
                gasketLength = base.DrawingSettings.GetDouble("StaticSettings.Facility.GasketLength", 5.0);
            }
            // The split point lies along the port vector from the port point. On the branch side
            // of the route the offset is gasket plus canvas length; otherwise it is the gasket
            // length only. With the port at (0,0,0), vector (1,0,0), gasket 5 and canvas length L,
            // the point is (5+L,0,0) on the branch side and (5,0,0) otherwise.
            Point point = default(Point);
            if (routeNode.IsBranchSide(jNode))
            {
                Point offset = chainedItem.Vector * (gasketLength + defaultCanvasLength);
                point = chainedItem.Point + offset;
            }
            else
            {
                Point offset = chainedItem.Vector * (gasketLength);
                point = chainedItem.Point + offset;
            }
            // DivideNode splits the route at the computed point and returns the new node, which
            // becomes the canvas. betweenRouteNode is the route piece left between the canvas and
            // jNode.
            ContainerNode canvasNode = this.DivideNode(routeNode, point);
            ContainerNode betweenRouteNode = this.GetBetweenRouteNode(canvasNode, jNode);
            // For non-rectangular ducts the piece takes the port's size category. If that changes
            // its parts subset away from the original route's, it also gets the port size as work
            // size and the RemakeAttribute flag.
            if (!isRectDuct)
            {
                this.SetSubsetToSizeCategory(betweenRouteNode, chainedItem.Size);
                if (partsSubSet != null && ((DbEntity)partsSubSet).ID != betweenRouteNode.PartsSubSetID)
                {
                    betweenRouteNode.SetWorkSize(chainedItem.Size);
                    betweenRouteNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                }
            }
            // The canvas node's parts path, shape type "S" and CanvasLength parameter (the default
            // length as text) are all set before CreateJoint is called on it.
            canvasNode.SetWorkPath(PartsID.GetDuctCanvasFolderPartsID().FolderFullID);
            canvasNode.SetWorkShapeType("S");
            SettingsProvider settingsProvider = new SettingsProvider();
            settingsProvider["CanvasLength"] = defaultCanvasLength.ToString();
            canvasNode.WorkDuctParameter = settingsProvider;
            this.CreateJoint(canvasNode, null, 0u, null);
            // SetBackNode for the route between the canvas and jNode runs with
            // SpiralDuctMinimumLength set to 0.0. The previous value (200.0 when absent) is
            // written back right after, so the second set-back below runs with the normal setting.
            double spiralDuctMinimumLength = base.DrawingSettings.GetDouble("StaticSettings.Facility.SpiralDuctMinimumLength", 200.0);
            base.DrawingSettings.set_Double("StaticSettings.Facility.SpiralDuctMinimumLength", 0.0);
            Point backVector = this.SetBackNode(betweenRouteNode, canvasNode, null);
            base.DrawingSettings.set_Double("StaticSettings.Facility.SpiralDuctMinimumLength", spiralDuctMinimumLength);
            // A set-back vector that is not near zero moves the canvas by that amount and trims
            // it. A near-zero vector leaves the canvas where DivideNode put it.
            if (!backVector.IsNear(Point.Empty))
            {
                this.MoveNode(canvasNode, backVector);
                this.TrimNode(canvasNode);
            }
            // Without an S-shaped main node at the far end of the route, the work is done once the
            // canvas side is set back.
            if (containerNode == null)
            {
                return true;
            }
            // The same set-back is applied to the route between the canvas and the far S node.
            // This time the far node is the one moved and trimmed.
            ContainerNode betweenRouteNode2 = this.GetBetweenRouteNode(canvasNode, containerNode);
            backVector = this.SetBackNode(betweenRouteNode2, containerNode, null);
            if (!backVector.IsNear(Point.Empty))
            {
                this.MoveNode(containerNode, backVector);
                this.TrimNode(containerNode);
            }
            return true;
        }

        /// <summary>
        /// コンテナUPDATE-配管生成部分(格納・展開)
        /// </summary>
        /// <param name="nodeID">接続ノードID</param>
        /// <param name="connectNo">接続ポートNo</param>
        /// <param name="nodePoint">ノード位置(参照渡し)</param>
        /// <returns>処理成否</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CreateContainer_CreateConnectNodePointForPipingCreate(uint nodeID, short connectNo, ref Point nodePoint)
        {
            // Returns true and writes a point into nodePoint only when nodeID resolves to a
            // FacilityEntity. For ID 0 or any other entity nodePoint is left as passed in and
            // false is returned.
            if (nodeID == 0)
            {
                return false;
            }
            FacilityEntity facilityEntity = FindEntity(nodeID) as FacilityEntity;
            if (facilityEntity != null)
            {
                // With a valid port number the point is one port vector back from the port point.
                // For example, port (100,0,0) with vector (10,0,0) gives (90,0,0).
                if (connectNo >= 1 && facilityEntity.ChainedItems != null && facilityEntity.ChainedItems[connectNo] != null)
                {
                    ChainedItem chainedItem = facilityEntity.ChainedItems[connectNo] ;
                    nodePoint = chainedItem.Point;
                    nodePoint -= chainedItem.Vector;
                }
                else
                {
                    // Without a port, a route node gives the middle of its line, any other node
                    // gives its origin point, and an entity with no node gives its base point.
                    ContainerNode containerNode = facilityEntity.GetContainerNode();
                    if (containerNode != null)
                    {
                        if (containerNode.IsRoute())
                        {
                            Line line = containerNode.Movement.GetLine();
                            Point middle = line.Middle;
                            nodePoint = middle;
                        }
                        else
                        {
                            Point orignPoint = containerNode.Movement.OrignPoint;
                            nodePoint = orignPoint;
                        }
                    }
                    else
                    {
                        Point basePoint = facilityEntity.BasePoint;
                        nodePoint = basePoint;
                    }
                }
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// コンテナUPDATE-作成ノードリスト
        /// </summary>
        /// <param name="lastRouteNode">最終経路ノード</param>
        /// <param name="backupConnectID">接続ノードID(配管結線時の最終経路ノードから始点側の経路ノードのID)</param>
        /// <param name="backupConnectNodePoint">接続ノード位置(配管結線時の最終経路ノードから始点側の経路ノードの作成位置)</param>
        /// <param name="backupLastConnectID">終点接続ノードID(配管結線時の最終経路ノードから終点側の経路ノードのID)</param>
        /// <param name="backupLastConnectNodePoint">最終接続ノード位置(配管結線時の最終経路ノードから終点側の経路ノードの作成位置)</param>
        /// <param name="retCreateNodes">作成ノードリスト(参照渡し)</param>
        private void CreateContainer_GetCreatedNodesForPipingCreate(ContainerNode lastRouteNode, uint backupConnectID, Point backupConnectNodePoint, uint backupLastConnectID, Point backupLastConnectNodePoint, List<ContainerNode> retCreateNodes)
        {
            // Appends to retCreateNodes and never clears it. A route node with ID 0 and a known
            // start node takes the nodes from that start node straight to its branching node and
            // stops there.
            if (lastRouteNode.ID == 0 && backupConnectID != 0)
            {
                ContainerNode node1 = this.GetNode(backupConnectID);
                if (node1 != null)
                {
                    List<ContainerNode> list = node1.GetNodes_StraightNodeToBranchingNode();
                    retCreateNodes.AddRange(list);
                    GC.KeepAlive(this);
                    return;
                }
            }
            // With neither a start nor an end node recorded, every node under lastRouteNode is
            // collected.
            if (backupConnectID == 0U && backupLastConnectID == 0U)
            {
                List<ContainerNode> allNodes = lastRouteNode.GetAllNodes();
                retCreateNodes.AddRange(allNodes);
                GC.KeepAlive(this);
                return;
            }
            // With a start node, the side of the route facing the start point is collected up to
            // that node, leaving the node out when it is a route. If no end node is recorded, the
            // whole opposite side is collected as well, with no finish node.
            if (backupConnectID != 0U)
            {
                Line line = lastRouteNode.Movement.GetLine();
                Point vector = lastRouteNode.Movement.Vector;
                Point middle = line.Middle;
                // Which end of the route faces the start connection is decided by the sign of the
                // valvavan product between the connection point, taken relative to the route midpoint,
                // and the route direction. A negative value means the branch side. For example,
                // with the midpoint at (0,0,0), the direction (1,0,0) and the point at (-50,0,0),
                // the valvavan product is -50 and the branch side is used.
                bool reverse = Point.Valvavan(backupConnectNodePoint - middle, vector) < 0.0;
                retCreateNodes.AddRange(this.CreateContainer_GetCreatedNodesForPipingCreate_GetParallelNodes(lastRouteNode, reverse, backupConnectID, false));
                if (backupLastConnectID == 0U)
                {
                    retCreateNodes.AddRange(this.CreateContainer_GetCreatedNodesForPipingCreate_GetParallelNodes(lastRouteNode, !reverse, 0U, true));
                }
            }
            // The end node is handled the same way but includes the finish node. When both IDs are
            // set, the two blocks together cover each side once, and neither block adds the
            // opposite side.
            if (backupLastConnectID != 0U)
            {
                Line line2 = lastRouteNode.Movement.GetLine();
                Point vector2 = lastRouteNode.Movement.Vector;
                Point middle2 = line2.Middle;
                bool reverse2 = Point.Valvavan(backupLastConnectNodePoint - middle2, vector2) < 0.0;
                retCreateNodes.AddRange(this.CreateContainer_GetCreatedNodesForPipingCreate_GetParallelNodes(lastRouteNode, reverse2, backupLastConnectID, true));
                if (backupConnectID == 0)
                {
                    retCreateNodes.AddRange(this.CreateContainer_GetCreatedNodesForPipingCreate_GetParallelNodes(lastRouteNode, !reverse2, 0U, false));
                }
            }
            // If any collected node, including ones already in the list on entry, has a non-zero
            // ID, the list is final. Otherwise the start node itself is appended when it exists.
            foreach (ContainerNode current in retCreateNodes)
            {
                if (current.ID != 0)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            if (backupConnectID != 0)
            {
                ContainerNode node2 = this.GetNode(backupConnectID);
                if (node2 != null)
                {
                    retCreateNodes.Add(node2);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテナUPDATE-作成ノードリスト用並行ノードリスト作成処理
        /// </summary>
        /// <param name="mainRouteNode">主経路ノード</param>
        /// <param name="reverse">逆方向の分岐ノードを基準にするか否か</param>
        /// <param name="finishNodeID">ノードID</param>
        /// <param name="containsFinishNode">終点ノードを含むか否か</param>
        /// <returns>ノードリスト</returns>
        private List<ContainerNode> CreateContainer_GetCreatedNodesForPipingCreate_GetParallelNodes(ContainerNode mainRouteNode, [MarshalAs(UnmanagedType.U1)] bool reverse, uint finishNodeID, [MarshalAs(UnmanagedType.U1)] bool containsFinishNode)
        {
            // Collects nodes on one side of mainRouteNode: from its first branch when reverse is
            // true, otherwise from its parent. An empty list comes back when that neighbour is
            // missing.
            List<ContainerNode> retNodes = new List<ContainerNode>();
            // When finishNodeID resolves to a FacilityEntity, the bend nodes on that side are
            // taken and then cut off after the finish node.
            if (finishNodeID != 0 && this.FindEntity(finishNodeID) is FacilityEntity facilityEntity)
            {
                if (reverse)
                {
                    if (mainRouteNode.BranchNodeCount >= 1)
                    {
                        mainRouteNode.GetNodes_BentnessNodeOfOtherNodeSide(mainRouteNode.get_Branch(0), ref retNodes);
                    }
                }
                else if (mainRouteNode.Parent != null)
                {
                    mainRouteNode.GetNodes_BentnessNodeOfOtherNodeSide(mainRouteNode.Parent, ref retNodes);
                }
                // Example: five nodes with the finish at index 2 give removeIndex 3, keeping
                // indices 0 to 2. If containsFinishNode is false and the finish entity is a route,
                // removeIndex becomes 2 and the finish itself is dropped. A finish that is not
                // found leaves the list whole.
                int finishIndex = -1;
                for (int i = 0; i < retNodes.Count; i++)
                {
                    if (retNodes[i].ID == finishNodeID)
                    {
                        finishIndex = i;
                        break;
                    }
                }
                if (finishIndex != -1)
                {
                    int removeIndex = finishIndex + 1;
                    if (!containsFinishNode && facilityEntity.IsRoute())
                    {
                        removeIndex--;
                    }
                    while (retNodes.Count > removeIndex)
                    {
                        retNodes.RemoveAt(removeIndex);
                    }
                }
            }
            else if (reverse)
            {
                // Without a finish entity, a flexible duct takes the main-road nodes with
                // branching nodes. A non-zero finishNodeID that did not resolve to a
                // FacilityEntity takes the parallel nodes with branching nodes. Otherwise the bend
                // nodes are taken.
                if (mainRouteNode.BranchNodeCount >= 1)
                {
                    FacilityEntity facilityEntity2 = FindEntity(mainRouteNode.ID) as FacilityEntity;
                    if (facilityEntity2 != null && facilityEntity2.IsFlexibleDuct())
                    {
                        mainRouteNode.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(mainRouteNode.get_Branch(0), false, ref retNodes);
                    }
                    else if (finishNodeID != 0)
                    {
                        mainRouteNode.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(mainRouteNode.get_Branch(0), ref retNodes);
                    }
                    else
                    {
                        mainRouteNode.GetNodes_BentnessNodeOfOtherNodeSide(mainRouteNode.get_Branch(0), ref retNodes);
                    }
                }
            }
            else if (mainRouteNode.Parent != null)
            {
                FacilityEntity facilityEntity3 = FindEntity(mainRouteNode.ID) as FacilityEntity;
                if (facilityEntity3 != null && facilityEntity3.IsFlexibleDuct())
                {
                    mainRouteNode.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(mainRouteNode.Parent, false, ref retNodes);
                }
                else if (finishNodeID != 0)
                {
                    mainRouteNode.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(mainRouteNode.Parent, ref retNodes);
                }
                else
                {
                    mainRouteNode.GetNodes_BentnessNodeOfOtherNodeSide(mainRouteNode.Parent, ref retNodes);
                }
            }
            GC.KeepAlive(this);
            return retNodes;
        }

        #region //----------経路・配管モデリング----------

        #region //----------移動----------

        /// <summary>
        /// 指定エンティティのノードの移動(前後の主ノードの原点再設定とトリムを行う)
        /// </summary>
        public void MoveContainer(DbEntity entity, Point m_vector)
        {
            // Moves the entity's node, then resets the origin of the main nodes on both its parent
            // and branch sides before trimming either of them. If the entity has no node, nothing
            // is backed up or moved.
            ContainerNode node = this.GetNode(entity.ID);
            if (node == null)
            {
                GC.KeepAlive(this);
                return;
            }
            base.Backup();
            this.MoveNode(node, m_vector);
            this.SetOrignPoint(node.GetMainNodeOfParentSide());
            this.SetOrignPoint(node.GetMainNodeOfBranchSide());
            this.TrimNode(node.GetMainNodeOfParentSide());
            this.TrimNode(node.GetMainNodeOfBranchSide());
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定ノードの移動(ルートは移動不可,移動先へ配管が作成される)
        /// </summary>
        public void MoveContainer(ContainerNode node, Point m_vector)
        {
            // Only a non-route node in this container's tree is moved, and only when m_vector is
            // not IsNear(). After the move and trim, route nodes at indices up to ParentNodeCount
            // + BranchNodeCount are flagged RemakeUnconditional so CreateParts rebuilds them.
            if (node != null && !node.Movement.IsRoute() && !m_vector.IsNear())
            {
                List<ContainerNode> allNodes = this.nodes.GetAllNodes();
                if (allNodes != null && allNodes.Contains(node))
                {
                    base.Backup();
                    this.MoveNode(node, m_vector);
                    this.TrimNode(node);
                    for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                    {
                        ContainerNode routeNode = node.GetRouteNode(i);
                        if (routeNode != null) routeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                    }
                    this.CreateParts(0u, null);
                    return;
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 全ノードを移動(引数は移動ベクタ)
        /// </summary>
        public void MoveContainer(Point m_vector)
        {
            // Backup is taken even when the tree turns out to be empty. Every node is shifted by
            // the same vector with no trimming and no CreateParts call.
            base.Backup();
            List<ContainerNode> allNodes = this.nodes.GetAllNodes();
            if (allNodes != null && allNodes.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            foreach (ContainerNode current in allNodes)
            {
                this.MoveNode(current, m_vector);
            }
        }

        /// <summary>コンテナ移動</summary>
        ///<param name="entities">移動対象エンティティ</param>
        ///<param name="m_vector">ベクタ</param>
        ///<param name="viewport">ビュー</param>
        ///<param name="reversionFlag">禁則処理を実行するか否か</param>
        ///<param name="adjustFlag">微調整を実行するか否か</param>
        ///<param name="slopeFlag">勾配の調整を行うか否か</param>
        ///<param name="separateFlag">ムーブ内分離を行うかどうか</param>
        ///<param name="angle">選択してからの種類で一定角度を超えて移動する場合の補正を行うかどうか</param>
        ///<param name="planMode">平面固定モードかどうか(禁則処理・経路再検索用)</param>
        ///<param name="correctSpFlex">最初にスプリンクラー・フレックスを補正するかどうか</param>
        ///<param name="beforRotate">最初にグループ回転修正を行うかどうか</param>
        ///<param name="lockedFlange">フランジ固定コネクト接続を外さない</param>
        ///<param name="reversion_vector">反転したベクタ(参照渡し)</param>
        /// <returns>移動成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MoveContainer(DbEntities entities, Point m_vector, Viewport viewport, [MarshalAs(UnmanagedType.U1)] bool reversionFlag, [MarshalAs(UnmanagedType.U1)] bool adjustFlag, [MarshalAs(UnmanagedType.U1)] bool slopeFlag, [MarshalAs(UnmanagedType.U1)] bool separateFlag, double angle, [MarshalAs(UnmanagedType.U1)] bool planMode, [MarshalAs(UnmanagedType.U1)] bool correctSpFlex, [MarshalAs(UnmanagedType.U1)] bool beforRotate, [MarshalAs(UnmanagedType.U1)] bool lockedFlange, ref Point reversion_vector)
        {
            // The named debug switch forces禁則 processing on regardless of the caller's
            // reversionFlag.
            if (Application.Debug && Application.get_Debug("禁則強制ON"))
            {
                reversionFlag = true;
            }
            base.Backup();
            this.CommandName = "Move";
            // reversion_vector starts empty and ends as the longest reversion vector returned by
            // any selection group.
            reversion_vector = Point.Empty;
            // Sprinkler correction runs only when angle is not 180.0 and correctSpFlex is set. The
            // shorter overloads pass 180.0 and false, so it never runs from them.
            if (angle != 180.0 && correctSpFlex)
            {
                this.MoveSprinklerHead(entities, m_vector, planMode);
            }
            // separateFlag keeps only bit 256 of the selection flags, dropping bits 16 and 1.
            short workFlags = 16 | 1 | 256;
            if (separateFlag)
            {
                workFlags = 256;
            }
            List<SelectionNodes> list = this.MakeSelectionNodes(entities, workFlags, m_vector);
            UInt32Dictionary uInt32Dictionary = null;
            // The entity dictionary is built only when there is more than one selection group;
            // with one group MoveSelectionGroups receives null.
            if (list != null && list.Count > 1)
            {
                uInt32Dictionary = this.EntitiesToUInt32Dictionary(entities);
            }
            // Gathers the distinct non-zero IDs of every selected node across all groups.
            UInt32Collection uInt32Collection = new UInt32Collection();
            foreach (SelectionNodes item in list)
            {
                foreach (ContainerNode containerNode in item.Selection)
                {
                    if (containerNode.ID != 0 && !uInt32Collection.Contains(containerNode.ID))
                    {
                        uInt32Collection.Add(containerNode.ID);
                    }
                }
            }
            // Entities not represented by any selected node, and not marked deleted, are moved by
            // the negated vector; m_vector (100,0,0) gives (-100,0,0).
            foreach (DbEntity value in entities.Values)
            {
                if (uInt32Collection.Contains(value.ID))
                {
                    continue;
                }
                FacilityEntity facilityEntity = value as FacilityEntity;
                if (facilityEntity != null && !facilityEntity.IsStatusDelete)
                {
                    MoveArg arg = new MoveArg();
                    arg.MoveVector = -m_vector;
                    facilityEntity.Move(arg);
                }
            }
            // Splits the move into vertical and horizontal parts. With m_vector (30,40,50) and a Z
            // component of 50, verticalVector is (0,0,50) and horizontalVector is (30,40,0).
            Point zVector = Point.ZVector;
            Point verticalVector = Point.ZVector * m_vector.ComponentsOfVector(zVector);
            Point horizontalVector = m_vector - verticalVector;
            foreach (SelectionNodes item3 in list)
            {
                List<ContainerNode> boundaryNodes = new List<ContainerNode>();
                // A boundary node is a selected node that is not itself among the moved entities.
                // It must not be a route, must have changeable parts that cannot turn, and must
                // belong to an entity with an extendable port.
                foreach (ContainerNode containerNode2 in item3.Selection)
                {
                    if (!entities.Contains(containerNode2.ID) && !containerNode2.Movement.IsRoute() && containerNode2.Movement.CanChangeParts() && !containerNode2.Movement.CanTurn())
                    {
                        FacilityEntity facilityEntity2 = FindEntity(containerNode2.ID) as FacilityEntity;
                        if (facilityEntity2 != null && facilityEntity2.CanExtendChainedItem() && facilityEntity2.ChainedItems != null && facilityEntity2.ChainedItems.IsExistExtendChainedItem())
                        {
                            boundaryNodes.Add(containerNode2);
                        }
                    }
                }
                // Each boundary node leaves the selection, joins the group's boundary, and has its
                // drop recorded by SetDrop before it is moved. It is moved only by the horizontal
                // part of the vector.
                foreach (ContainerNode item5 in boundaryNodes)
                {
                    item3.RemoveSelection(item5);
                    item3.AddBoundary(item5);
                    item3.AddDrop(item5, SetDrop(item5));
                    MoveNode(item5, horizontalVector);
                }
            }
            // Each group moves with both the original and the adjusted vector. The adjusted one
            // differs only when adjustFlag is set. Of group reversion lengths 3 and 7,
            // reversion_vector keeps the one of length 7.
            foreach (SelectionNodes item6 in list)
            {
                Point m_vector2 = m_vector;
                if (adjustFlag)
                {
                    m_vector2 = AdjustMoveVector(item6, m_vector, viewport);
                }
                Point groupReversionVector = MoveSelectionGroups(item6, m_vector, m_vector2, viewport, reversionFlag, slopeFlag, separateFlag, angle, planMode, true, lockedFlange, uInt32Dictionary);
                if (reversion_vector.Length() < groupReversionVector.Length())
                {
                    reversion_vector = groupReversionVector;
                }
            }
            // When the group rotation repair runs first, isLoop becomes false for the later
            // CreateParts or ClearWorkData call.
            bool isLoop = true;
            if (beforRotate)
            {
                RotateJunction_ConectRouteRecoverMove(list, viewport);
                isLoop = false;
            }
            // When the first CreateParts call succeeds, flagged routes that pass the inversion
            // test are reversed. Routes whose neighbouring main nodes are poly header parts or
            // module-and-route nodes are skipped. After reversal, the route and both neighbours
            // are flagged for unconditional remake, the neighbours are trimmed when their parts
            // can change, and parts are built again. If the first call fails, work data on all
            // nodes is cleared instead.
            if (CreateParts(0u, null, false, false))
            {
                foreach (ContainerNode containerNode3 in Nodes.GetAllNodes())
                {
                    if (containerNode3.Flag != 0 && containerNode3.Movement.IsRoute() && IsInversionContainsReverseRouteEntity(containerNode3) && !IsPolyHeaderParts(containerNode3.GetMainNodeOfParentSide()) && !IsPolyHeaderParts(containerNode3.GetMainNodeOfBranchSide()) && !IsModuleNodeAndRouteNode(containerNode3.GetMainNodeOfParentSide()) && !IsModuleNodeAndRouteNode(containerNode3.GetMainNodeOfBranchSide()))
                    {
                        containerNode3.Movement.ReverseRoute();
                        containerNode3.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                        ContainerNode mainNodeOfParentSide = containerNode3.GetMainNodeOfParentSide();
                        if (mainNodeOfParentSide != null)
                        {
                            mainNodeOfParentSide.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                            if (mainNodeOfParentSide.Movement.CanChangeParts())
                            {
                                this.TrimNode(mainNodeOfParentSide);
                            }
                        }
                        ContainerNode mainNodeOfBranchSide = containerNode3.GetMainNodeOfBranchSide();
                        if (mainNodeOfBranchSide != null)
                        {
                            mainNodeOfBranchSide.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                            if (mainNodeOfBranchSide.Movement.CanChangeParts())
                            {
                                this.TrimNode(mainNodeOfBranchSide);
                            }
                        }
                    }
                }
                this.CreateParts(0u, null, true, isLoop);
            }
            else
            {
                this.ClearWorkData(this.GetAllNodes(), true, isLoop);
            }
            // remake starts from the vertical route result and is also set by the Spot step below.
            // A single extra CreateParts call covers both.
            bool remake = this.Junction_AddVerticalRoute();
            foreach (SelectionNodes item8 in list)
            {
                // A boundary node whose parts can no longer change is switched to Spot movement
                // with its entity's shape type. This applies when the shape type is non-empty and
                // not "J" and the entity's system data for the named motion type is "Spot". The
                // nodes around it are then flagged for unconditional remake.
                foreach (ContainerNode containerNode4 in item8.Boundary)
                {
                    if (!containerNode4.Movement.CanChangeParts())
                    {
                        FacilityEntity facilityEntity3 = this.FindFacilityEntity(containerNode4);
                        if (facilityEntity3 != null)
                        {
                            string partsShapeType = facilityEntity3.PartsShapeType;
                            if (!string.IsNullOrEmpty(partsShapeType) && partsShapeType != "J" && facilityEntity3.get_PartsSystemData("動作タイプ") == "Spot")
                            {
                                SetMovement(containerNode4, "Spot");
                                containerNode4.Movement.Set(partsShapeType);
                                containerNode4.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeUnconditional);
                                remake = true;
                            }
                        }
                    }
                }
            }
            if (remake)
            {
                this.CreateParts(0u, null);
            }
            // SeparateCreateParts runs last on every path, and the method returns true in every
            // case.
            this.SeparateCreateParts();
            return true;
        }

        /// <summary>コンテナ移動を配管モデリング対応(結線情報保持)</summary>
        /// <param name="entities">移動対象エンティティ</param>
        /// <param name="m_vector">ベクタ</param>
        /// <param name="viewport">ビュー</param>
        /// <param name="reversionFlag">禁則処理を実行するか否か</param>
        /// <param name="adjustFlag">微調整を実行するか否か</param>
        /// <param name="slopeFlag">勾配の調整を行うか否か</param>
        /// <param name="separateFlag">ムーブ内分離を行うかどうか</param>
        /// <param name="angle">選択してからの種類で一定角度を超えて移動する場合の補正を行うかどうか</param>
        /// <param name="planMode">平面固定モードかどうか(禁則処理・経路再検索用)</param>
        /// <param name="correctSpFlex">最初にスプリンクラー・フレックスを補正するかどうか</param>
        /// <returns>ムーブが成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MoveContainer(DbEntities entities, Point m_vector, Viewport viewport, [MarshalAs(UnmanagedType.U1)] bool reversionFlag, [MarshalAs(UnmanagedType.U1)] bool adjustFlag, [MarshalAs(UnmanagedType.U1)] bool slopeFlag, [MarshalAs(UnmanagedType.U1)] bool separateFlag, double angle, [MarshalAs(UnmanagedType.U1)] bool planMode, [MarshalAs(UnmanagedType.U1)] bool correctSpFlex, [MarshalAs(UnmanagedType.U1)] bool beforRotate, [MarshalAs(UnmanagedType.U1)] bool lockedFlange)
        {
            // Same as the full overload; the reversion vector goes to a local and is discarded.
            Point zero = default( Point);
            return this.MoveContainer(entities, m_vector, viewport, reversionFlag, adjustFlag, slopeFlag, separateFlag, angle, planMode, correctSpFlex, beforRotate, lockedFlange, ref  zero);
        }

        /// <summary>コンテナ移動</summary>
        /// <param name="entities">移動対象エンティティ</param>
        /// <param name="m_vector">ベクタ</param>
        /// <param name="reversionFlag">禁則処理を実行するか否か</param>
        /// <returns>ムーブが成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MoveContainer(DbEntities entities, Point m_vector, [MarshalAs(UnmanagedType.U1)] bool reversionFlag)
        {
            Point reversion_vector = default( Point);
            // Uses no viewport, no adjustment, slope or separation, angle 180.0, the application's
            // plan mode, no sprinkler correction, no rotation and locked flanges. Only
            // reversionFlag comes from the caller.
            bool result = this.MoveContainer(entities, m_vector, null, reversionFlag, adjustFlag: false, slopeFlag: false, separateFlag: false, 180.0, Application.PlanMode, correctSpFlex: false, beforRotate: false, lockedFlange: true, ref reversion_vector);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>コンテナ移動</summary>
        /// <param name="entities">移動対象エンティティ</param>
        /// <param name="m_vector">ベクタ</param>
        /// <param name="viewport">ビュー</param>
        /// <returns>ムーブが成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MoveContainer(DbEntities entities, Point m_vector, Viewport viewport)
        {
            Point reversion_vector = default( Point);
            // Same defaults as the overload above, with the caller's viewport and 禁則 processing
            // always on.
            bool result = this.MoveContainer(entities, m_vector, viewport, reversionFlag: true, adjustFlag: false, slopeFlag: false, separateFlag: false, 180.0, Application.PlanMode, correctSpFlex: false, beforRotate: false, lockedFlange: true, ref reversion_vector);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>コンテナ移動</summary>
        /// <param name="entities">移動対象エンティティ</param>
        /// <param name="m_vector">ベクタ</param>
        /// <returns>ムーブが成功したか否か</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MoveContainer(DbEntities entities, Point m_vector)
        {
            Point reversion_vector = default( Point);
            // Same defaults with no viewport and 禁則 processing always on.
            bool result = this.MoveContainer(entities, m_vector, null, reversionFlag: true, adjustFlag: false, slopeFlag: false, separateFlag: false, 180.0, Application.PlanMode, correctSpFlex: false, beforRotate: false, lockedFlange: true, ref reversion_vector);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// コンテナ移動(IDリスト用)
        /// </summary>
        /// <param name="ids">移動対象IDリスト</param>
        /// <param name="m_vector">ベクタ</param>
        /// <returns>移動成否</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MoveContainer(List<uint> ids, Point m_vector)
        {
            // Each ID that resolves to an IMove entity is moved by m_vector here and collected;
            // IDs that don't resolve are skipped. The collected set then goes to the main move
            // with reversionFlag false. There, entities outside every selection group get a second
            // Move with the negated vector.
            MoveArg arg = new MoveArg();
            arg.MoveVector = m_vector;
            DbEntities entities = new DbEntities();

            foreach (uint item in ids)
            {
                DbEntity dbEntity = this.FindEntity(item);
                if (dbEntity is IMove iMove)
                {
                    iMove.Move(arg);
                    entities.Add(dbEntity);
                }
            }
            GC.KeepAlive(this);
            return this.MoveContainer(entities, m_vector, reversionFlag: false);
        }

        /// <summary>指定ノードの移動(配管は作成せず、移動したノードをトリムする)</summary>
        public void MoveContainerNonRoute(DbEntity entity, Point m_vector)
        {
            // Backs up, then moves and trims only this node. Neighbouring main nodes are not reset
            // or trimmed, and no parts are rebuilt.
            ContainerNode node = this.GetNode(entity.ID);
            if (node == null)
            {
                GC.KeepAlive(this);
                return;
            }
            base.Backup();
            this.MoveNode(node, m_vector);
            this.TrimNode(node);
        }

        #endregion

        #endregion
    }
}
