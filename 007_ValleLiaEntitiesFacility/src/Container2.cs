/*
 * Post-edit corrections on this Container's node graph: moving a joint or route so a dragged
 * branch lines up, substituting fittings at externally referenced ends, and converting pipes,
 * branches and fittings to other forms. Most mutating paths call Backup() first, mark nodes with
 * ContainerNode.WorkFlag values (FlagOr adds bits, Flag replaces them), move and trim nodes, and
 * then rebuild entities with CreateParts(0u, null) or RemakeSingleLine. Several conversions report
 * pairs of old and new entity IDs through a ref UInt32PairList, which is created when the caller
 * passes null. Many early returns are preceded by GC.KeepAlive(this).
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     モジュールの取合いを変更できるモジュールノードかどうかを判定する
        //
        // パラメーター:
        //   entity:
        //     判定するモジュール
        //
        // 戻り値:
        //     変更できるのか・できないのか [true:変更できる次の理由を確認する, false:変更できない]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsChangePartsAroundModule(DbEntity entity)
        {
            // Anything that is not a FacilityEntity cannot have its surroundings changed.
            if (!(entity is FacilityEntity))
            {
                return false;
            }
            // Only entities that are neither modules nor routes are examined further; modules and
            // routes fall through to the false at the end.
            if (!((Entity)entity).IsModule && !((FacilityEntity)entity).IsRoute())
            {
                // An entity with no node in this container gives false.
                ContainerNode node = GetNode(entity.ID);
                if (node == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // When IsModuleNodeAndRouteNode rejects the node, the answer is true with no
                // further checks; the remaining tests apply only to nodes it accepts.
                if (!IsModuleNodeAndRouteNode(node))
                {
                    return true;
                }
                // The remaining tests look at the main node that owns this node, not at the node
                // itself.
                ContainerNode mainNode = node.GetMainNode();
                // A straight (S-shape) main node with exactly two connections is changeable when
                // exactly one of its two route nodes is a module route node.
                if (mainNode.IsShapeS() && mainNode.ParentNodeCount + mainNode.BranchNodeCount == 2 && IsModuleRouteNode(mainNode.GetRouteNode(0)) != IsModuleRouteNode(mainNode.GetRouteNode(1)))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                // A main node that failed the test above ends at false; only a non-main node
                // searches the path that contains it.
                if (!node.IsMainNode())
                {
                    // The index runs over every parent and branch connection of the main node;
                    // GetNodesToRouteNode(i) gives the chain of nodes from the main node toward
                    // route i.
                    for (int i = 0; i < mainNode.ParentNodeCount + mainNode.BranchNodeCount; i++)
                    {
                        List<ContainerNode> nodesToRouteNode = mainNode.GetNodesToRouteNode(i);
                        if (nodesToRouteNode != null && nodesToRouteNode.Contains(node))
                        {
                            // Only the first chain that contains the node decides: when the
                            // chain's last entry is not a module route node the answer is true,
                            // otherwise the break leads to false.
                            if (!IsModuleRouteNode(nodesToRouteNode[nodesToRouteNode.Count - 1]))
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                            break;
                        }
                    }
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     TEEジョイントのときに支管起点線上に合流管をドラッグした場合に、合流管と主管起点線を結合させる
        //
        // パラメーター:
        //   remakeEntList:
        //     再作成用の識別番号リスト list(原本番号)
        //
        //   point:
        //     移動前のマウスダウン位置
        //
        //   vector:
        //     移動前のマウスダウン位置からの移動差分
        public void Connect_MoveJoinBranchToCenter(List<uint> remakeEntList, Point point, Point vector)
        {
            // Zero means no candidate found yet; the loop accepts at most one straight joint and
            // two non-90-degree elbows, and returns at once when it finds more.
            uint straightJointID = 0u;
            uint firstElbowID = 0u;
            uint secondElbowID = 0u;
            foreach (uint remakeEnt in remakeEntList)
            {
                // Route entities are skipped, and only main nodes that IsCutLengthNode rejects are
                // classified.
                if (!(FindEntity(remakeEnt) as FacilityEntity).IsRoute())
                {
                    ContainerNode node = GetNode((FindEntity(remakeEnt) as FacilityEntity).ID);
                    if (node.IsMainNode() && !IsCutLengthNode(base.Database, node))
                    {
                        if (node.IsShapeS())
                        {
                            // A second straight joint makes the situation ambiguous, so the whole
                            // method returns without moving anything.
                            if (straightJointID != 0)
                            {
                                GC.KeepAlive(this);
                                return;
                            }
                            straightJointID = remakeEnt;
                        }
                        if (node.IsShapeL() && !node.IsShapeL90())
                        {
                            // The first elbow is stored and continue skips the second-elbow check;
                            // a third elbow returns without moving anything.
                            if (firstElbowID == 0)
                            {
                                firstElbowID = remakeEnt;
                                continue;
                            }
                            if (secondElbowID != 0)
                            {
                                GC.KeepAlive(this);
                                return;
                            }
                            secondElbowID = remakeEnt;
                        }
                    }
                }
            }
            // Two cases are handled: exactly one straight joint and no elbows, or exactly two
            // elbows and no straight joint; any other mix returns.
            if (straightJointID != 0 && firstElbowID == 0 && secondElbowID == 0)
            {
                ContainerNode node2 = GetNode(straightJointID);
                if (node2 == null)
                {
                    return;
                }
                FacilityEntity facilityEntity = FindFacilityEntity(node2);
                if (facilityEntity == null)
                {
                    return;
                }
                // The reference point is the joint's base point, but for a reverse-route DuctJoint
                // with ports 1 and 2 it is their midpoint, e.g. ports at (0,0) and (10,0) give
                // (5,0).
                Point point2 = facilityEntity.BasePoint;
                if (facilityEntity is DuctJoint)
                {
                    DuctJoint ductJoint = (DuctJoint)facilityEntity;
                    if (ductJoint.IsReverseRouteEntity() && ductJoint.get_ChainedItem(1) != null && ductJoint.get_ChainedItem(2) != null)
                    {
                        Point point3 = ductJoint.get_ChainedItem(2).Point;
                        point2 = (ductJoint.get_ChainedItem(1).Point + point3) / 2.0;
                    }
                }
                // The drag end b is the mouse-down point plus the drag delta; Line.Project is
                // given the drag start, the drag end and the reference point, and the offset is
                // the drag start minus the projected point.
                Point b = point + vector;
                Point to = Line.Project(point, b, point2);
                Point point4 = point - to;
                // A near-zero offset means the joint is already aligned, so no backup or rebuild
                // is done.
                if (point4.IsNear())
                {
                    GC.KeepAlive(this);
                    return;
                }
                // The node is flagged RemakeUnconditional before moving so that CreateParts
                // rebuilds it even if its shape is unchanged, and TrimNode adjusts it after the
                // move.
                Backup();
                node2.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                MoveNode(node2, point4);
                TrimNode(node2);
                CreateParts(0u, null);
            }
            else
            {
                if (!(firstElbowID != 0) || !(secondElbowID != 0) || straightJointID != 0)
                {
                    return;
                }
                ContainerNode node3 = GetNode(firstElbowID);
                ContainerNode node4 = GetNode(secondElbowID);
                if (node3 != null && node4 != null)
                {
                    // In the two-elbow case the route node between the elbows is moved instead;
                    // with no such route nothing happens.
                    ContainerNode betweenRouteNode = GetBetweenRouteNode(node3, node4);
                    if (betweenRouteNode != null)
                    {
                        Point ownerPoint = node4.Movement.OrignPoint;
                        // The reference point is the midpoint of the two elbows' original points,
                        // e.g. (0,0) and (4,2) give (2,1).
                        Point from = (node3.Movement.OrignPoint + ownerPoint) * 0.5;
                        Point b2 = point + vector;
                        Point to2 = Line.Project(point, b2, from);
                        Point point5 = point - to2;
                        if (point5.IsNear())
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                        Backup();
                        betweenRouteNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        MoveNode(betweenRouteNode, point5);
                        // After the shared route moves, each elbow's origin point is reset with
                        // SetOrignPoint and the elbow is trimmed again before the single
                        // CreateParts.
                        SetOrignPoint(node3);
                        TrimNode(node3);
                        SetOrignPoint(node4);
                        TrimNode(node4);
                        CreateParts(0u, null);
                    }
                }
            }
        }

        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     外部参照時のつなぎ込み補正
        //
        // パラメーター:
        //   dummyID:
        //     処理開始要素の識別番号
        //
        // 戻り値:
        //     フランジの優先処理成否 [true:正常終了, false:失敗]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ConnectionCorrectionForExternalReferencesForFlange(uint dummyID)
        {
            // The start node must exist, must not be a route and must have exactly one connection,
            // parent or branch.
            ContainerNode node = GetNode(dummyID);
            if (node == null || node.IsRoute() || node.ParentNodeCount + node.BranchNodeCount != 1)
            {
                GC.KeepAlive(this);
                return false;
            }
            // That single connection must lead to a route node.
            ContainerNode routeNode = node.GetRouteNode(0);
            if (routeNode == null || !routeNode.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }
            FacilityEntity facilityEntity = FindFacilityEntity(dummyID);
            if (facilityEntity == null)
            {
                return false;
            }
            // The property value is read as the parts ID that should stand in for this end; it is
            // parsed with PartsID below.
            string propertyValue = facilityEntity.GetPropertyValue("ExternalReferenceSubstituteEntity");
            List<ContainerNode> nodesToRouteNode = node.GetNodesToRouteNode(0);
            // The chain to the route needs more than two entries, so there is at least one node
            // between the ends.
            if (nodesToRouteNode != null && nodesToRouteNode.Count > 2)
            {
                ContainerNode containerNode = null;
                // Only inner entries are searched, skipping the first and last; with four entries,
                // indices 1 and 2 are checked, and the first notch movement found is used.
                for (int i = 1; i < nodesToRouteNode.Count - 1; i++)
                {
                    if (nodesToRouteNode[i].Movement.IsNotch())
                    {
                        containerNode = nodesToRouteNode[i];
                        break;
                    }
                }
                PartsID partsID = new PartsID(propertyValue);
                // Nothing changes if the substitute parts ID is empty or no notch lies between the
                // ends.
                if (!partsID.IsEmpty() && containerNode != null)
                {
                    FacilityEntity facilityEntity2 = FindFacilityEntity(containerNode.ID);
                    // When the notch already carries the substitute parts, false is returned so
                    // the caller goes on to the general correction.
                    if (facilityEntity2 != null && facilityEntity2.PartsID.Equals(partsID))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    Backup();
                    // The notch's parts path is replaced, the start node is flagged for an
                    // attribute remake and the route for an unconditional remake, and then
                    // CreateParts rebuilds them.
                    containerNode.SetWorkFullPath(partsID.FullID);
                    node.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                    routeNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                    CreateParts(0u, null);
                    // Only in debug mode with the "DbMessage" switch, the entity of the start
                    // node's first linked node is recolored and repainted.
                    if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("DbMessage"))
                    {
                        FacilityEntity facilityEntity3 = FindFacilityEntity(node.get_Node(0));
                        if (facilityEntity3 != null)
                        {
                            facilityEntity3.PenColor = 130;
                            facilityEntity3.Paint = PaintFlags.Repaint;
                        }
                    }
                    // A true result tells ConnectionCorrectionForExternalReferences(uint) that the
                    // flange case was handled and no more correction is needed.
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     外部参照時のつなぎ込み補正
        //
        // パラメーター:
        //   dummyEntities:
        //     処理開始ノードの要素配列
        public void ConnectionCorrectionForExternalReferences(DbEntities dummyEntities)
        {
            // Each start entity is corrected on its own by the uint overload, so each may make its
            // own backup and parts rebuild.
            foreach (DbEntity dummyEntity in dummyEntities)
            {
                ConnectionCorrectionForExternalReferences(dummyEntity.ID);
            }
            GC.KeepAlive(this);
        }

        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     外部参照時のつなぎ込み補正
        //
        // パラメーター:
        //   dummyID:
        //     処理開始要素の識別番号
        public void ConnectionCorrectionForExternalReferences(uint dummyID)
        {
            // The flange substitution is tried first; when it makes a change, the rest of the
            // correction is skipped.
            if (ConnectionCorrectionForExternalReferencesForFlange(dummyID))
            {
                return;
            }
            // Same preconditions as the flange case: a non-route start node with exactly one
            // connection, and that connection is a route node.
            ContainerNode node = GetNode(dummyID);
            if (node == null || node.IsRoute() || node.ParentNodeCount + node.BranchNodeCount != 1)
            {
                GC.KeepAlive(this);
                return;
            }
            ContainerNode routeNode = node.GetRouteNode(0);
            if (routeNode == null || !routeNode.IsRoute())
            {
                GC.KeepAlive(this);
                return;
            }
            FacilityEntity facilityEntity = FindFacilityEntity(dummyID);
            if (facilityEntity == null)
            {
                return;
            }
            // The substitute property is read here and checked further down only for the "FALSE"
            // value that stops the socket replacement.
            string propertyValue = facilityEntity.GetPropertyValue("ExternalReferenceSubstituteEntity");
            ContainerNode containerNode = null;

            // The main node on the far side of the route is chosen: if the start node is on the
            // route's parent side, the branch-side main node is taken, and the reverse.
            if (routeNode.IsRouteParentSide(node))
            {
                containerNode = routeNode.GetMainNodeOfBranchSide();
            }
            else if (routeNode.IsRouteBranchSide(node))
            {
                containerNode = routeNode.GetMainNodeOfParentSide();
            }

            if (containerNode == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // This flag chooses between two corrections: moving the far main node so its port
            // meets the start node, or replacing the start node with a socket joint.
            bool bMoveMainNode = false;
            // Only a straight main node with exactly two connections can be moved; if its entity
            // is not found the flag stays true.
            if (containerNode.IsShapeS() && containerNode.ParentNodeCount + containerNode.BranchNodeCount == 2)
            {
                bMoveMainNode = true;
                FacilityEntity facilityEntity2 = FindFacilityEntity(containerNode);
                if (facilityEntity2 != null)
                {
                    // A main node that is not in the create state, or that
                    // IsModuleNodeAndRouteNode accepts, is not moved.
                    if (!facilityEntity2.IsStatusCreate || IsModuleNodeAndRouteNode(containerNode))
                    {
                        bMoveMainNode = false;
                    }
                    else if (facilityEntity2.ChainedItems != null && facilityEntity2.ChainedItems.IsAllSameSize(ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings)))
                    {
                        string value = "S(H)";
                        if (containerNode.ShapeType != value)
                        {
                            bMoveMainNode = false;
                        }
                    }
                    else
                    {
                        // With mixed port sizes, the move is allowed only if
                        // IsConnectRouteNodeByAttribute accepts its two route nodes with these
                        // flag arguments; if either route node is missing the flag is left
                        // unchanged.
                        ContainerNode routeNode2 = containerNode.GetRouteNode(0);
                        ContainerNode routeNode3 = containerNode.GetRouteNode(1);
                        if (routeNode2 != null && routeNode3 != null)
                        {
                            bool bHexSole = IsConnectRouteNodeByAttribute(routeNode2, routeNode3, false, false, true, false, false, true);
                            if (!bHexSole)
                            {
                                bMoveMainNode = false;
                            }
                        }
                    }
                }
            }

            if (bMoveMainNode)
            {
                // The first item is the start node's port toward the route; the second is the far
                // main node's port toward the same route and is the default point to align.
                ChainedItem chainedItemForMainNodeSide = GetChainedItem(dummyID, (short)node.GetMainNodePortNoOfNodeSide(routeNode));
                short mainNodePortNoOfNodeSide = (short)containerNode.GetMainNodePortNoOfNodeSide(routeNode);
                ChainedItem chainedItem = GetChainedItem(containerNode.ID, mainNodePortNoOfNodeSide);
                if (chainedItemForMainNodeSide != null && chainedItem != null)
                {
                    List<ContainerNode> nodesToMainNodeOfBranchSide = routeNode.GetNodesToMainNodeOfBranchSide();
                    List<ContainerNode> nodesToMainNodeOfParentSide = routeNode.GetNodesToMainNodeOfParentSide();

                    // When both sides have exactly three nodes and both middle nodes are chips,
                    // the notch at the start node is removed and both chains are read again.
                    if (nodesToMainNodeOfBranchSide.Count == 3 && nodesToMainNodeOfParentSide.Count == 3 && nodesToMainNodeOfBranchSide[1].Movement.IsChip() && nodesToMainNodeOfParentSide[1].Movement.IsChip())
                    {
                        RemoveNotch(node);
                        nodesToMainNodeOfBranchSide = routeNode.GetNodesToMainNodeOfBranchSide();
                        nodesToMainNodeOfParentSide = routeNode.GetNodesToMainNodeOfParentSide();
                    }

                    // When one side's chain is only two long and the other is longer, the point to
                    // align changes: it becomes the port of the second node on the longer side, or
                    // null, which cancels the move, depending on which side holds the start node.
                    if (nodesToMainNodeOfBranchSide.Contains(node))
                    {
                        if (nodesToMainNodeOfBranchSide.Count == 2 && nodesToMainNodeOfParentSide.Count > 2)
                        {
                            short mainNodePortNoOfNodeSide2 = (short)nodesToMainNodeOfParentSide[1].GetMainNodePortNoOfNodeSide(routeNode);
                            chainedItem = GetChainedItem(nodesToMainNodeOfParentSide[1].ID, mainNodePortNoOfNodeSide2);
                        }
                        else if (nodesToMainNodeOfBranchSide.Count > 2 && nodesToMainNodeOfParentSide.Count == 2)
                        {
                            chainedItem = null;
                        }
                    }
                    else if (nodesToMainNodeOfParentSide.Count == 2 && nodesToMainNodeOfBranchSide.Count > 2)
                    {
                        short mainNodePortNoOfNodeSide3 = (short)nodesToMainNodeOfBranchSide[1].GetMainNodePortNoOfNodeSide(routeNode);
                        chainedItem = GetChainedItem(nodesToMainNodeOfBranchSide[1].ID, mainNodePortNoOfNodeSide3);
                    }
                    else if (nodesToMainNodeOfParentSide.Count > 2 && nodesToMainNodeOfBranchSide.Count == 2)
                    {
                        chainedItem = null;
                    }

                    if (chainedItem != null)
                    {
                        Backup();
                        containerNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        // The offset is the start port minus the target port, so the target port
                        // lands on the start port, e.g. (100,0) minus (90,0) gives (10,0); the far
                        // main node is moved even when the target port belongs to its neighbour.
                        Point b = chainedItemForMainNodeSide.Point - chainedItem.Point;
                        MoveNode(containerNode, b);
                        TrimNode(containerNode);
                        CreateParts(0u, null);
                    }
                }
                // Once the move path is chosen, the method ends here even if no move took place,
                // so the socket replacement below is not tried.
                return;
            }

            // A substitute property of "FALSE" turns off the socket replacement.
            if (propertyValue == "FALSE")
            {
                GC.KeepAlive(this);
                return;
            }
            // The start node must be the route's direct parent, or its first branch, when those
            // are set; otherwise nothing is done.
            if (routeNode.IsRouteParentSide(node) && routeNode.Parent != null && node.ID != routeNode.Parent.ID)
            {
                GC.KeepAlive(this);
                return;
            }
            if (routeNode.IsRouteBranchSide(node) && routeNode.get_Branch(0) != null && node.ID != routeNode.get_Branch(0).ID)
            {
                GC.KeepAlive(this);
                return;
            }

            // A socket is placed only when the route gives a non-null, non-empty socket parts ID.
            PartsID sokketPartsID = GetSokketPartsID(routeNode);
            if (!(sokketPartsID == null) && !sokketPartsID.IsEmpty())
            {
                Backup();
                // The start node's entity is deleted and the node itself is reused as a straight
                // socket joint, with movement "C", the socket's folder path, shape "S" and an
                // unconditional remake flag.
                DeleteEntity(node, true);
                SetMovement(node, "Node");
                // On the parent side the movement is set reversed before being set to "C".
                if (routeNode.IsParentSide(node))
                {
                    node.Movement.Set(true);
                }
                string s = "C";
                node.Movement.Set(s);
                node.SetWorkPath(sokketPartsID.FolderFullID);
                node.SetWorkShapeType("S");
                node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                // CreateJoint builds the socket entity at once so its port positions can be read
                // before the final rebuild.
                FacilityEntity facilityEntity3 = CreateJoint(node);
                if (facilityEntity3 != null)
                {
                    // The port opposite the route is chosen: if port 1 faces the route, port 2 is
                    // used, and if port 2 faces it, port 1 is used.
                    short mainNodePortNoOfNodeSide4 = (short)node.GetMainNodePortNoOfNodeSide(routeNode);
                    ChainedItem chainedItem2 = null;
                    if (mainNodePortNoOfNodeSide4 == 1)
                    {
                        if (facilityEntity3.get_ChainedItem(2) != null)
                        {
                            chainedItem2 = facilityEntity3.get_ChainedItem(2);
                        }
                    }
                    else if (mainNodePortNoOfNodeSide4 == 2 && facilityEntity3.get_ChainedItem(1) != null)
                    {
                        chainedItem2 = facilityEntity3.get_ChainedItem(1);
                    }

                    if (chainedItem2 != null)
                    {
                        // The node is moved by the node's origin minus that port's point, so that
                        // port ends up on the original origin; a zero offset leaves it in place.
                        Point point = node.Movement.OrignPoint - chainedItem2.Point;
                        if (!point.IsEmpty())
                        {
                            node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                            MoveNode(node, point);
                            TrimNode(node);
                        }
                    }
                }
                // Parts are rebuilt even when CreateJoint returned null.
                CreateParts(0u, null);
            }
        }

        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     バーに分割したときに区画を再作製する
        //
        // パラメーター:
        //   entities:
        //     区画を再作製するバー
        public void DivisionToConstantLengthContainer(DbEntities entities)
        {
            // One backup covers all the bars; each is flagged and all are rebuilt together at the
            // end.
            Backup();
            foreach (DbEntity entity in entities)
            {
                ContainerNode node = GetNode(entity.ID);
                // Only route nodes that have a first branch are processed.
                if (node == null || !node.Movement.IsRoute() || node.get_Branch(0) == null)
                {
                    continue;
                }
                // The chain runs from the bar along its first branch to the straight SS joint on
                // the other side.
                List<ContainerNode> nodes_StraightNodeToJointSSNodeOfOtherNodeSide = node.GetNodes_StraightNodeToJointSSNodeOfOtherNodeSide(node.get_Branch(0));
                if (nodes_StraightNodeToJointSSNodeOfOtherNodeSide != null && nodes_StraightNodeToJointSSNodeOfOtherNodeSide.Count > 1)
                {
                    // At least two entries are needed because the last and second-to-last are
                    // used; the last is flagged only if it is not a route, while the
                    // second-to-last is always flagged.
                    ContainerNode containerNode = nodes_StraightNodeToJointSSNodeOfOtherNodeSide[nodes_StraightNodeToJointSSNodeOfOtherNodeSide.Count - 1];
                    if (containerNode != null && !containerNode.Movement.IsRoute())
                    {
                        containerNode.FlagOr = ContainerNode.WorkFlag.RemakeReallocate;
                    }
                    ContainerNode containerNode2 = nodes_StraightNodeToJointSSNodeOfOtherNodeSide[nodes_StraightNodeToJointSSNodeOfOtherNodeSide.Count - 2];
                    if (containerNode2 != null)
                    {
                        containerNode2.FlagOr = ContainerNode.WorkFlag.RemakeReallocate;
                    }
                }
            }
            CreateParts(0u, null);
        }

        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     ダクト支管を曲面にする
        //
        // パラメーター:
        //   divisionDuct:
        //     バー分割時は true
        public void DuctBranchToBump([MarshalAs(UnmanagedType.U1)] bool divisionDuct)
        {
            Backup();
            ContainerNodeCollection allNodes = GetAllNodes();
            List<ContainerNode> list = new List<ContainerNode>();
            foreach (ContainerNode item in allNodes)
            {
                // When divisionDuct is true, the flag of every node, routes included, is
                // overwritten with RemakeReallocate, not combined, before the filter below.
                if (divisionDuct)
                {
                    item.Flag = ContainerNode.WorkFlag.RemakeReallocate;
                }
                // Only non-route nodes with flexible movement that are T or X joints are
                // collected.
                if (item.IsRoute() || !item.Movement.IsFlexible())
                {
                    continue;
                }
                else if (item.IsJointT() || item.IsJointX())
                {
                    list.Add(item);
                }
            }

            // The collected joints are reshaped in a second pass after enumeration ends: shape "B"
            // is set and WedgeToNode is applied before the single rebuild.
            for (int i = 0; i < list.Count; i++)
            {
                string s = "B";
                list[i].SetWorkShapeType(s);
                WedgeToNode(list[i]);
            }
            CreateParts(0u, null);
        }

        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     フレキ発管を連絡管に変更
        //
        // パラメーター:
        //   uInt32list:
        //     変更後のなった要素情報
        public void FlexibleRouteToRouteContainer(ref UInt32PairList uInt32list)
        {
            Backup();
            // FlexibleRouteToRoute fills this list with pairs of the original entity ID and the
            // node that now stands for it.
            List<KeyValuePair<uint, ContainerNode>> list = new List<KeyValuePair<uint, ContainerNode>>();
            PartsSubSet partsSubSet = null;
            string pipeBendFolderFullID = "";
            foreach (ContainerNode node in nodes.GetAllNodes())
            {
                // The parts subset is looked up again only when a node's subset ID differs from
                // the cached one; the bend folder is reset to "" first so a failed lookup does not
                // reuse the previous subset's folder.
                if (partsSubSet == null || partsSubSet.ID != node.PartsSubSetID)
                {
                    pipeBendFolderFullID = "";
                    partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
                    if (partsSubSet != null)
                    {
                        pipeBendFolderFullID = partsSubSet.GetPipeBendFolderFullID(0.0);
                    }
                }
                FlexibleRouteToRoute(node, null, pipeBendFolderFullID, partsSubSet, list);
            }
            // The ID pairs are read only after CreateParts has run.
            CreateParts(0u, null);
            // When nothing was converted, the caller's list is left as it was, possibly null.
            if (list == null || list.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            if (uInt32list == null)
            {
                uInt32list = new UInt32PairList();
            }
            foreach (KeyValuePair<uint, ContainerNode> item in list)
            {
                uint key = item.Key;
                ContainerNode value = item.Value;
                // Pairs with a zero key or a node with ID zero are skipped; each valid pair
                // records key to node ID, then key to each nonzero single ID not already in the
                // list.
                if (key != 0 && value != null && value.ID != 0)
                {
                    uInt32list.Add(key, value.ID);
                    if (value.SingleIDCount <= 0)
                    {
                        continue;
                    }
                    for (int i = 0; i < value.SingleIDCount; i++)
                    {
                        UInt32PairList.Item item2 = new UInt32PairList.Item
                        {
                            Key = key
                        };
                        uint single = value.get_SingleID(i);
                        item2.Value = single;
                        if (single != 0 && !uInt32list.List.Contains(item2))
                        {
                            uInt32list.Add(item2.Key, item2.Value);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     EL配管を単線配管に変更
        //
        // パラメーター:
        //   uInt32list:
        //     変更後のなった要素情報
        public void ElPipeToSingleLineContainer(ref UInt32PairList uInt32list)
        {
            Backup();
            PartsSubSet partsSubSet = null;
            // The subset is taken from the container's root node.
            ContainerNode nodes = this.nodes;
            if (nodes != null)
            {
                partsSubSet = FindEntity(nodes.PartsSubSetID) as PartsSubSet;
            }
            // An EL-purpose container is converted only when its subset is an EL pipe; containers
            // that are not EL-purpose are converted without this check.
            if (IsElPurpose() && (partsSubSet == null || !partsSubSet.IsElPipe()))
            {
                GC.KeepAlive(this);
                return;
            }
            ContainerNodeCollection allNodes = GetAllNodes();
            // Non-route nodes convert their own entities through EntityConvert2, while route nodes
            // are flagged Remake (replacing any other flags) so RemakeSingleLine rebuilds them.
            foreach (ContainerNode item in allNodes)
            {
                if (!item.Movement.IsRoute())
                {
                    FacilityEntity facilityEntity = FindFacilityEntity(item);
                    if (facilityEntity != null)
                    {
                        facilityEntity.EntityConvert2();
                    }
                }
                else if (item.Movement.IsRoute())
                {
                    item.Flag = ContainerNode.WorkFlag.Remake;
                }
            }
            RemakeSingleLine(allNodes);
            if (uInt32list == null)
            {
                uInt32list = new UInt32PairList();
            }
            // Only route nodes with a nonzero ID and at least one single ID give pairs of route ID
            // to single ID; zero and duplicate pairs are skipped.
            foreach (ContainerNode item2 in allNodes)
            {
                if (!item2.Movement.IsRoute() || item2.ID == 0 || item2.SingleIDCount <= 0)
                {
                    continue;
                }
                for (int i = 0; i < item2.SingleIDCount; i++)
                {
                    UInt32PairList.Item item3 = new UInt32PairList.Item
                    {
                        Key = item2.ID
                    };
                    uint single = item2.get_SingleID(i);
                    item3.Value = single;
                    if (single != 0 && !uInt32list.List.Contains(item3))
                    {
                        uInt32list.Add(item3.Key, item3.Value);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     冷媒配管の接続口サイズを、接続するルートのサイズに合わせる
        //
        // パラメーター:
        //   entities:
        //     対象の要素配列
        //
        //   uInt32list:
        //     要素情報のリスト(未作成のときは作成する)
        public void MachineToRefrigerantPipeSizeContainer(DbEntities entities, ref UInt32PairList uInt32list)
        {
            // With no nodes, the method returns before the backup and without creating the list.
            if (Nodes == null)
            {
                return;
            }

            Backup();
            if (uInt32list == null)
            {
                uInt32list = new UInt32PairList();
            }

            // Entities without a node, that are not FacilityEntity, or that have no ports are
            // skipped.
            foreach (DbEntity value in entities.Values)
            {
                ContainerNode node = GetNode(value.ID);
                if (node == null || !(value is FacilityEntity) || ((FacilityEntity)value).ChainedItems == null || ((FacilityEntity)value).ChainedItems.Count <= 0)
                {
                    continue;
                }

                // Resized copies of the ports are gathered here and applied only after the loop
                // over the port keys ends.
                List<ChainedItem> list = new List<ChainedItem>();
                foreach (short key in ((FacilityEntity)value).ChainedItems.Dictionary.Keys)
                {
                    ValleLia.Entities.FacilityItems.Size size2 = ((FacilityEntity)value).get_ChainedItem(key).Size;

                    // Only ports whose size is a refrigerant pipe type are adjusted.
                    if (size2 == null || size2.IsRefrigerantPipeType() != true)
                    {
                        continue;
                    }
                    ContainerNode routeNodeOfPortNoSide = node.GetRouteNodeOfPortNoSide(key);
                    if (routeNodeOfPortNoSide != null)
                    {
                        FacilityEntity facilityEntity = FindFacilityEntity(routeNodeOfPortNoSide);
                        if (facilityEntity != null)
                        {
                            ValleLia.Entities.FacilityItems.Size size = facilityEntity.Size;
                            // A port is resized when the route on that port has a size of the same
                            // type that is not equal per the document's size table; the copy takes
                            // the route's size.
                            if (size != null && size2.Type == size.Type && !((FacilityEntity)value).get_ChainedItem(key).Size.IsEquals(size, ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings)))
                            {
                                ChainedItem chainedItem = ((FacilityEntity)value).get_ChainedItem(key);
                                ChainedItem chainedItem2 = new ChainedItem();
                                chainedItem2.Copy(chainedItem);
                                chainedItem2.Size.Set(size);
                                list.Add(chainedItem2);
                            }
                        }
                    }
                }
                if (list == null || list.Count <= 0)
                {
                    continue;
                }
                // Each collected copy is written back with UpdateChainedItem.
                foreach (ChainedItem item in list)
                {
                    ((FacilityEntity)value).UpdateChainedItem(item);
                }
            }
            GC.KeepAlive(this);
        }

        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     セル変換で区画を置き換え、部品を作成する
        //
        // パラメーター:
        //   entities:
        //     変換するバー配列
        public void CellConvertContainer(DbEntities entities)
        {
            // Containers are replaced with every node flagged for an unconditional remake, and
            // then SeparateCreateParts builds the parts.
            ReplaceContainer(entities, ContainerNode.WorkFlag.RemakeUnconditional);
            SeparateCreateParts();
        }

        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     t16 を短管に変換
        //
        // パラメーター:
        //   entities:
        //     変換する要素配列
        //
        //   uInt32list:
        //     変換前の要素番号,短管要素番号の組
        public void T16ConvertContainer(DbEntities entities, ref UInt32PairList uInt32list)
        {
            if (Nodes == null)
            {
                return;
            }
            Backup();
            if (uInt32list == null)
            {
                uInt32list = new UInt32PairList();
            }
            List<ContainerNode> list = new List<ContainerNode>();
            foreach (DbEntity value in entities.Values)
            {
                // Only t16 entities are converted, and those whose ConvertCreateEntity returns
                // null are skipped.
                t16 tsub16 = value as t16;
                if (tsub16 == null)
                {
                    continue;
                }
                ShortPipe shortPipe = tsub16.ConvertCreateEntity();
                if (shortPipe == null)
                {
                    continue;
                }
                // The pair from the t16 ID to the short pipe ID is recorded even when the t16 has
                // no node in this container.
                uInt32list.Add(tsub16.ID, shortPipe.ID);
                ContainerNode node = GetNode(value.ID);
                if (node != null)
                {
                    // The node is re-pointed to the new short pipe's ID, and its first route is
                    // flagged Remake and remembered.
                    node.ID = shortPipe.ID;
                    ContainerNode routeNode = node.GetRouteNode(0);
                    if (routeNode != null)
                    {
                        list.Add(routeNode);
                        routeNode.FlagOr = ContainerNode.WorkFlag.Remake;
                    }
                }
            }
            // After all the routes are rebuilt, the remembered routes' flags are reset to None,
            // which also clears any other bits they held.
            RemakeSingleLine(GetAllNodes());
            foreach (ContainerNode item in list)
            {
                item.Flag = ContainerNode.WorkFlag.None;
            }
            GC.KeepAlive(this);
        }

        // 名前空間: ValleLia.Entities.Facility
        //
        // 要約:
        //     セパレータ分岐の 3 分岐を直線+2Sに変更する
        //
        // パラメーター:
        //   entities:
        //     変更するセパレータ配列
        public void EntityConvert_Separator(DbEntities entities)
        {
            // Null or empty input returns before any backup.
            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            Backup();
            foreach (DbEntity value in entities.Values)
            {
                // Only junction-type separators whose container ID resolves to a Container are
                // changed into the straight-plus-two-S form.
                if (value is Separator tsubseparator && tsubseparator.IsJunctionType() && tsubseparator.ContainerID != 0 && (Container)FindEntity(tsubseparator.ContainerID) != null)
                {
                    SeparatorToSeparator2Node(tsubseparator);
                }
            }
            // Parts are rebuilt once for all converted separators, even if none qualified.
            CreateParts(0u, null);
        }
    }
}
