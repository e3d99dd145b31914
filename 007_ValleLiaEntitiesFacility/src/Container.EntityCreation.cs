/*
 * Builds and refreshes the drawing entities for the straight and flexible runs of a pipe, duct or
 * rack container from its route nodes, and adjusts the chained end items that join those runs to
 * neighbouring parts. CreateMvRoute and CreateMvFlexibleRoute both start from GetRouteParts, which
 * either reuses the node's current entity or looks up parts again by size. Each then calls
 * CreateRouteChainedItem once per end before writing the size and the two end items onto the
 * entity. When the existing entity's class no longer matches the parts folder, a new entity is
 * made through the CreateFacilityEntity overloads, takes over the old entity's linkage, and the
 * old entity is deleted. The other helpers rework copies of chained item sets (outside sizes,
 * cardboard or metal duct kind) and weld connection types along a node chain. They also set loose
 * flange thickness, linked layout dimension text and the base floor name.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    #region 配管・配線
    /// <summary>
    /// 配管・配線クラス
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region メソッド
        #region 変更
        /// <summary>
        /// 外形寸法設定
        /// </summary>
        /// <param name="node"></param>
        /// <param name="items"></param>
        /// <param name="partsSubset"></param>
        /// <returns></returns>
        private ChainedItems SetOutsideSize(ContainerNode node, ChainedItems items, PartsSubSet partsSubset)
        {
            // Returns the input set untouched when either argument is null. Otherwise all work is
            // done on a copy, so the caller's set keeps its values and the copy is returned.
            if (items != null && node != null)
            {
                ChainedItems catalogItem = new ChainedItems();
                catalogItem.Copy(items);

                // With the remake-attribute flag on, every port's size goes to one subset. That is
                // the given subset if its ID matches the node's subset ID, otherwise the one found
                // by that ID.
                if (node.IsOnRemakeAttribute())
                {
                    PartsSubSet subset = partsSubset;
                    if (subset == null || subset.ID != node.PartsSubSetID)
                    {
                        // Looking up by ID only on a mismatch avoids a FindEntity call when the
                        // caller already passed the node's own subset. A failed cast leaves subset
                        // null, and the loop below is skipped.
                        subset = FindEntity(node.PartsSubSetID) as PartsSubSet;
                    }

                    if (subset != null)
                    {
                        foreach (ChainedItem item in catalogItem.Dictionary.Values)
                        {
                            subset.FindPipeSize(item.Size);
                        }
                    }
                }
                else
                {
                    PartsSubSet subset = partsSubset;
                    // Otherwise each port is checked against the subset of the run node on that
                    // port's side, so a fitting joining runs of two different subsets sizes each
                    // port from its own run.
                    foreach (short portNo in catalogItem.Dictionary.Keys)
                    {
                        ChainedItem item = catalogItem[portNo];
                        // GetRouteNodeOfPortNoSide gives the run node on that port's side. A port
                        // with no such node or no item is skipped.
                        ContainerNode checknode = node.GetRouteNodeOfPortNoSide(portNo);
                        if (checknode != null && item != null)
                        {
                            // The subset is cached across ports and fetched again only when the
                            // next run's subset ID differs. For example, ports 1 and 2 on the same
                            // subset cost a single lookup.
                            if (subset == null || subset.ID != checknode.PartsSubSetID)
                            {
                                subset = FindEntity(checknode.PartsSubSetID) as PartsSubSet;
                            }

                            string categoryName = null;
                            // GetSizeCategory must succeed and give the category name. Ports whose
                            // subset reports no size category are left as they are.
                            if (subset != null && subset.GetSizeCategory(ref categoryName))
                            {
                                Size size = item.Size;
                                if (size != null)
                                {
                                    // A size is looked up again when its outside size is empty, or
                                    // when it is a polygon cardboard duct size whose category
                                    // differs from the run's category. Filled sizes of any other
                                    // kind are kept.
                                    if (size.IsEmptyOutsideSize()
                                        || (item.Size.IsPolygonCardboardDuctCategory()
                                        && item.Size.Category != categoryName))
                                    {
                                        subset.FindPipeSize(item.Size);
                                    }
                                }
                            }
                        }
                    }
                }
                // GC.KeepAlive keeps this container reachable up to this point, so it cannot be
                // collected while the calls above still run. The same call ends most methods
                // below.
                GC.KeepAlive(this);

                return catalogItem;
            }
            return items;
        }

        /// <summary>
        /// 段ボールダクト外形寸法設定
        /// </summary>
        /// <param name="node"></param>
        /// <param name="items"></param>
        /// <param name="partsSubset"></param>
        /// <returns></returns>
        private ChainedItems SetCardboardOutsideSize(ContainerNode node, ChainedItems items, PartsSubSet partsSubset)
        {
            // As in SetOutsideSize, a null node or item set returns the input as is, and all
            // changes go to a returned copy.
            if (items != null && node != null)
            {
                ChainedItems catalogItem = new ChainedItems();
                catalogItem.Copy(items);

                PartsSubSet subset = partsSubset;
                // GetEmptyOutsideSize gives the port number of an item lacking an outside size.
                // Zero or less means there is none, so the loop is skipped and the unchanged copy
                // is returned.
                short portNo = catalogItem.GetEmptyOutsideSize();
                if (portNo > 0)
                {
                    // The loop runs at most Count times. Each pass handles the port found last and
                    // then asks for the next empty one.
                    for (int no = 0; no < catalogItem.Count; no++)
                    {
                        ChainedItem item = catalogItem[portNo];
                        ContainerNode checknode = node.GetRouteNodeOfPortNoSide(portNo);
                        // portNo is cleared before the checks, so a missing node or item for the
                        // port makes the break below end the loop instead of retrying the same
                        // port.
                        portNo = 0;
                        if (checknode != null && item != null)
                        {
                            if (subset == null || subset.ID != checknode.PartsSubSetID)
                            {
                                subset = FindEntity(checknode.PartsSubSetID) as PartsSubSet;
                            }

                            // Rect cardboard ducts get their outside size from
                            // UpdateRectDuctOutsize, and polygon cardboard ducts from a size
                            // lookup. The subset and the item size must be of the same kind,
                            // otherwise the port is left as is.
                            if (subset != null)
                            {
                                if (subset.IsRectCardboardDuct() && item.Size.IsRectCardboardDuctCategory())
                                {
                                    subset.UpdateRectDuctOutsize(item.Size);
                                }
                                else if (subset.IsPolygonCardboardDuct() && item.Size.IsPolygonCardboardDuctCategory())
                                {
                                    subset.FindPipeSize(item.Size);
                                }
                            }
                            // Example: ports 1 and 3 are empty; pass one handles port 1, and this
                            // call then finds port 3. If the same port is reported again, the pass
                            // repeats it and only the Count limit ends the loop.
                            portNo = catalogItem.GetEmptyOutsideSize();
                        }
                        if (portNo <= 0) break;
                    }
                }
                GC.KeepAlive(this);

                return catalogItem;
            }
            return items;
        }

        /// <summary>
        /// 矩形ダクトのとき、部材の形状に合わせて
        /// アイテムを段ボールダクトまたはメタルダクトに切り替える。
        /// </summary>
        /// <param name="targetEntity"></param>
        /// <param name="items"></param>
        /// <param name="subset"></param>
        /// <returns></returns>
        private ChainedItems SwitchRectDucType(FacilityEntity targetEntity, ChainedItems items, PartsSubSet subset)
        {
            // Only duct parts are switched. Any other entity, or a null one, gets the caller's own
            // item set back, not a copy.
            DuctParts duct = targetEntity as DuctParts;
            if (duct == null)
            {
                return items;
            }

            // Cardboard rect flanges, cardboard polygon hoppers and cardboard collars keep their
            // items exactly as given.
            if (duct.IsCardboardRectFlange()
                || duct.IsCardboardRectPolygonHopper()
                || duct.IsCardboardCollar())
            {
                return items;
            }

            // From here a copy is returned even when nothing is switched, for example when the
            // subset is null or is not a rectangular duct.
            ChainedItems catalogItem = new ChainedItems();
            catalogItem.Copy(items);
            if (subset != null && subset.IsRectDuct())
            {
                // Cardboard branch, elbow, S-curve, hopper and edge-flange shapes turn every item
                // into a rectangular cardboard duct. Every other duct shape turns every item into
                // a rectangular metal duct.
                if (duct.IsCardboardRectBranch()
                    || duct.IsCardboardRectElbow()
                    || duct.IsCardboardRectSCurve()
                    || duct.IsCardboardRectHopper()
                    || duct.IsCardboardRectEdgeFlange())
                {
                    foreach (ChainedItem item in catalogItem.Dictionary.Values)
                    {
                        item.RectMetalDuctToRectCardboardDuct();
                    }
                }
                else
                {
                    foreach (ChainedItem item in catalogItem.Dictionary.Values)
                    {
                        item.RectCardboardDuctToRectMetalDuct();
                    }
                }
            }
            GC.KeepAlive(this);

            return catalogItem;
        }

        /// <summary>
        /// ルーズフランジの管厚設定
        /// </summary>
        /// <param name="jointEntity"></param>
        /// <param name="pipeThickness"></param>
        /// <param name="jointNode"></param>
        /// <param name="jointItem"></param>
        /// <returns></returns>
        private bool SetLooseFlangeTubeThickness(FacilityEntity jointEntity, double pipeThickness,
            ContainerNode jointNode, ChainedItem jointItem)
        {
            // Non-joint entities return false with nothing changed. For a joint, the joint sets
            // the thickness itself and reports through vector how far its connection point
            // shifted.
            Joint joint = jointEntity as Joint;
            if (joint != null)
            {
                Point vector = new Point();

                if (joint.SetLooseFlangeTubeThickness(pipeThickness, ref vector))
                {
                    // A near-zero vector means the joint kept its position, so node and item stay
                    // put. The method still returns true because the thickness was set.
                    if (!vector.IsNear())
                    {
                        if (jointNode != null)
                        {
                            // The node is moved first. It is then trimmed only when it is a main
                            // node with exactly one connection, counted over parent and branch
                            // nodes.
                            MoveNode(jointNode, vector);

                            // 接続ノードが1つのとき
                            if (jointNode.IsMainNode()
                                && jointNode.ParentNodeCount + jointNode.BranchNodeCount == 1)
                            {
                                TrimNode(jointNode);
                            }
                        }
                        if (jointItem != null)
                        {
                            // The chained item is moved by the same vector, so its point stays
                            // with the node.
                            jointItem.Move(vector);
                        }
                    }
                    GC.KeepAlive(this);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 末端と中間の部材の継手を溶接接続にする。
        /// 溶接削除を指定したときは、末端と配管の継手を溶接削除にする。
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="setDelWeldConnectType"></param>
        /// <param name="nodes"></param>
        private void SetWeldConnectTypeToDelWeldConnectType(FacilityEntity pipe,
            bool setDelWeldConnectType, List<ContainerNode> nodes)
        {
            // The chain needs at least two nodes: nodes[0] is on the pipe side and the last node
            // is the far end. With fewer nodes, nothing but the KeepAlive call runs.
            if (nodes != null && nodes.Count > 1)
            {
                bool result = true;
                // 末端対象設定
                FacilityEntity fEntity = FindFacilityEntity(nodes[nodes.Count - 1]);
                if (fEntity != null)
                {
                    // The end entity's port is the one facing the second-to-last node. For nodes
                    // A, B, C, that is C's port toward B.
                    short portNo = (short)nodes[nodes.Count - 1].GetPortNo(
                        nodes[nodes.Count - 2]);
                    fEntity.SetWeldConnectType(portNo);
                    if (setDelWeldConnectType)
                    {
                        // Deleting the weld at the far end also switches the pipe's own port to
                        // weld deletion below, through result. If no end entity is found, result
                        // stays true and the pipe gets a weld instead.
                        fEntity.SetDelWeldConnectType(portNo);
                        result = false;
                    }
                }

                // 中間対象設定
                for (int loop = 1; loop < nodes.Count - 1; loop++)
                {
                    // Intermediate nodes whose movement is a notch are skipped. Every other
                    // intermediate entity gets welds on both ports 1 and 2.
                    if (!nodes[loop].Movement.IsNotch())
                    {
                        FacilityEntity pipeEntity = FindFacilityEntity(nodes[loop]);
                        if (pipeEntity != null)
                        {
                            pipeEntity.SetWeldConnectType(1);
                            pipeEntity.SetWeldConnectType(2);
                        }
                    }
                }

                // The pipe's port is the one on nodes[0] that faces nodes[1].
                short sPortNo = (short)nodes[0].GetPortNo(nodes[1]);
                if (result)
                {
                    pipe.SetWeldConnectType(sPortNo);
                }
                else
                {
                    pipe.SetDelWeldConnectType(sPortNo);
                }
            }
            GC.KeepAlive(this);
        }
        #endregion 変更

        #region 作画
        #region 構成
        /// <summary>
        /// 移動退避量と取り合い表示の作成
        /// </summary>
        /// <param name="routeNode"></param>
        /// <param name="subset"></param>
        /// <param name="parent"></param>
        /// <param name="size"></param>
        /// <param name="facilityEntity"></param>
        /// <param name="jointNode"></param>
        /// <returns></returns>
        private ChainedItem CreateRouteChainedItem(
            ContainerNode routeNode, PartsSubSet subset
            , bool parent, Size size
            , ref FacilityEntity facilityEntity, ref ContainerNode jointNode)
        {
            // Both out arguments are cleared first, so the caller sees null when no neighbour is
            // found. The item is new on every call, and ConnectEnd starts true until the far node
            // is checked below.
            facilityEntity = null;
            jointNode = null;
            ChainedItem retItem = new ChainedItem();
            retItem.ConnectEnd = true;

            Line line = routeNode.Movement.GetLine();
            List<ContainerNode> nodes;
            // With parent true, the end is built at line.S from the node list reached through
            // branch 0. With parent false, it is built at line.E from the list reached through the
            // parent.
            if (parent)
            {
                retItem.Point = line.S;
                nodes = routeNode.GetNodesToMainNodeOfOtherNodeSide(routeNode.get_Branch(0));
            }
            else
            {
                retItem.Point = line.E;
                nodes = routeNode.GetNodesToMainNodeOfOtherNodeSide(routeNode.Parent);
            }
            // nodes[1] is the node next to this run on that side. With fewer than two nodes, only
            // the insert type handling and the length sign flip below are applied.
            if (nodes != null && nodes.Count > 1)
            {
                // jointNode goes back to the caller even when no entity is found on it.
                jointNode = nodes[1];

                // 複合管の判定
                ChainedItem chain = null;
                FacilityEntity entity = FindFacilityEntity(nodes[1]);
                if (entity != null)
                {
                    facilityEntity = entity;
                    ChainedItem item = GetChainedItem(nodes[1], routeNode, entity);
                    if (item != null)
                    {
                        // When a size is given and the neighbour allows size updates, the
                        // neighbour is backed up and its item facing this run is rewritten with
                        // the run's size. That item is then copied, so both sides carry the same
                        // size.
                        if (size != null && facilityEntity.IsUpdateSize())
                        {
                            facilityEntity.Backup();
                            item.Size = size;
                            facilityEntity.UpdateChainedItem(item);
                        }
                        retItem.Copy(item);

                        // 可とう管の差し込み長さ補正
                        if (routeNode.Movement.IsFlexible())
                        {
                            // For a flexible run meeting a wedge node, the length of the wedge's
                            // other item is added. For example, item 1 of length 30 and item 2 of
                            // length 20 give 50 before the sign flip at the end.
                            if (IsWedgeNode(nodes[1]))
                            {
                                // ノードのセットアイテムがどちらなのか判定
                                ChainedItem other;
                                if (item.No == 1)
                                {
                                    other = GetChainedItem(nodes[1].ID, 2);
                                }
                                else
                                {
                                    other = GetChainedItem(nodes[1].ID, 1);
                                }
                                if (other != null)
                                {
                                    retItem.Length = other.Length + retItem.Length;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a chained item toward this run, only the neighbour's origin
                        // point is taken as the end point.
                        Point point = nodes[1].Movement.OrignPoint;
                        retItem.Point = point;
                    }
                }
                else if (jointNode.IsSeparate())
                {
                    // A separate node with no entity marks a division position, which is recorded
                    // as the connect type name.
                    retItem.ConnectTypeName = "分割位置";
                }
                else
                {
                    // Otherwise, for cup-type pipes, the next straight-run nodes are searched for
                    // an insert-type pipe, and this end takes that pipe's connection details.
                    PartsSubSet checkSubSet = FindPartsSubSet(routeNode, subset);
                    if (checkSubSet != null
                        && checkSubSet.IsCupTypePipe(GetSize(routeNode, null)))
                    {
                        List<ContainerNode> checks = GetNextNodes_ToStraightPartsExistNode(jointNode, routeNode);
                        if (checks != null && checks.Count > 2)
                        {
                            // 次のスプール配管で、差し込みタイプの配管が存在するノードを探す
                            int startIndex = 0;
                            // startIndex ends on the last route node, from index 2, reached before
                            // a route node of another subset; non-route nodes are passed over.
                            // Example: six nodes with routes at 2 and 4 in this subset and 5 in
                            // another give startIndex 4.
                            for (int chkNo = 2; chkNo < checks.Count; chkNo++)
                            {
                                if (checks[chkNo].Movement.IsRoute())
                                {
                                    if (checks[chkNo].PartsSubSetID != checkSubSet.ID)
                                    {
                                        break;
                                    }
                                    startIndex = chkNo;
                                }
                            }

                            // startIndex must be followed by at least one node, because the item
                            // on checks[startIndex + 1] facing checks[startIndex] is read below.
                            if (startIndex > 0 && startIndex < checks.Count - 1)
                            {
                                // スプール配管で、差し込みタイプの配管、直管を再作成の対象にする
                                for (int chkNo = 2; chkNo <= startIndex; chkNo++)
                                {
                                    if (checks[chkNo].Movement.IsRoute()
                                        && !checks[chkNo].CreateRemakeFlag())
                                    {
                                        // Route nodes from index 2 up to startIndex whose
                                        // CreateRemakeFlag returns false are set to be remade
                                        // unconditionally.
                                        checks[chkNo].Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                                    }
                                }
                                FacilityEntity chainedEntity = null;
                                ChainedItem item = GetChainedItem(checks[startIndex + 1], checks[startIndex], chainedEntity);
                                if (item != null)
                                {
                                    // The connect, insert and pipe type names are copied only when
                                    // that item has a non-empty insert type name.
                                    if (item.InsertTypeName != "")
                                    {
                                        retItem.ConnectTypeName = item.ConnectTypeName;
                                        retItem.InsertTypeName = item.InsertTypeName;
                                        retItem.PipeTypeName = item.PipeTypeName;
                                    }
                                }
                            }
                        }
                    }
                }

                ContainerNode last = nodes[nodes.Count - 1];
                // If the chain's last node has more than one connection, counted over parent and
                // branch nodes, this end is not marked as a connection end.
                if (last.ParentNodeCount + last.BranchNodeCount > 1)
                {
                    retItem.ConnectEnd = false;
                }

                FacilityEntity entity2 = facilityEntity;
                double insertLength = retItem.InsertLength;
                // The insert length is passed through GetCardboardDuctInsertLength with the run's
                // size, the neighbour entity (null if none) and nodes[1].
                retItem.InsertLength = GetCardboardDuctInsertLength(insertLength, size, entity2, nodes[1]);
            }
            // The revised insert type name replaces the stored one. For the literal "メス", the
            // insert length becomes zero.
            string value = retItem.GetReviseInsertTypeName();
            retItem.InsertTypeName = value;
            if (value == "メス")
            {
                retItem.InsertLength = 0;
            }
            // The length is negated on every call, so 50 becomes -50. Callers receive the end item
            // with this sign.
            retItem.Length = retItem.Length * -1;
            GC.KeepAlive(this);
            return retItem;
        }

        /// <summary>
        /// 複合管向けの差込め図表示情報作成
        /// </summary>
        /// <param name="item"></param>
        /// <param name="facilityEntity"></param>
        private void ItemCellConvert(ChainedItem item, FacilityEntity facilityEntity)
        {
            // 作成不要
        }

        /// <summary>
        /// ﾚｲｱｳﾄ寸法線が配管線との位置関係が不正になったときは、
        /// ﾚｲｱｳﾄ寸法線を削除する。
        /// </summary>
        /// <param name="remakeEntity"></param>
        private void ReviceRouteInfomationPoint(FacilityEntity remakeEntity)
        {
            // Only route entities that have links are checked. Any other entity goes straight to
            // the KeepAlive call.
            if (remakeEntity != null && remakeEntity.IsRoute() && remakeEntity.IsLinked())
            {
                List<uint> linkedIDs = remakeEntity.GetLinkedList();
                if (linkedIDs != null && linkedIDs.Count > 0)
                {
                    // Linked IDs that no longer find an entity, or that find something other than
                    // a route information text, are skipped.
                    foreach (uint infomationID in linkedIDs)
                    {
                        DbEntity entity = FindEntity(infomationID);
                        if (entity != null)
                        {
                            RouteInfomationText text = entity as RouteInfomationText;
                            if (text != null)
                            {
                                // Tentative texts are checked against the run line from item 1's
                                // point to item 2's point. Other texts simply follow the entity.
                                if (text.IsRouteCreateTentative())
                                {
                                    // Both end items are needed to build the line; without them
                                    // the text is kept.
                                    if (remakeEntity.get_ChainedItem(1) != null
                                        && remakeEntity.get_ChainedItem(2) != null)
                                    {
                                        Point end = remakeEntity.get_ChainedItem(2).Point;
                                        Point start = remakeEntity.get_ChainedItem(1).Point;
                                        Line routeLine = new Line(start, end);

                                        // 配管上に伸ばしたレイアウト寸法線が存在しているか
                                        if (!text.IsOnLineTextArea(CurrentViewport, routeLine))
                                        {
                                            // ダクトの場合はカット長で判定
                                            if (remakeEntity.IsRectDuct())
                                            {
                                                // 配管ノードでサブセットを取得
                                                ContainerNode node = GetNode(remakeEntity.ID);
                                                if (node != null)
                                                {
                                                    PartsSubSet checkSubSet
                                                        = FindEntity(node.PartsSubSetID) as PartsSubSet;
                                                    if (checkSubSet != null)
                                                    {
                                                        // A rectangular duct keeps its off-line text when
                                                        // the subset's first pipe gives no cut length, or
                                                        // when half the cut length does not exceed the line
                                                        // length.
                                                        if (checkSubSet.Pipes[0].IsGetCutLength())
                                                        {
                                                            double cutLength = 0.0d;
                                                            // 既定のカット長の取得
                                                            cutLength
                                                                = checkSubSet.GetDuctCutLength(0, 0);
                                                            // The size-specific cut length is taken from item
                                                            // 1's size, with the default cut length passed as
                                                            // the second argument.
                                                            if (remakeEntity.get_ChainedItem(1) != null)
                                                            {
                                                                // ﾀﾞｸﾄのｻｲｽﾞ寸法で長方形ﾀﾞｸﾄかどうか判定し取得
                                                                cutLength
                                                                    = checkSubSet.GetDuctCutLength(
                                                                        remakeEntity.get_ChainedItem(1).Size,
                                                                        cutLength);
                                                            }
                                                            // ﾀﾞｸﾄのカット長の半分が配管線の長さより
                                                            // 大きい場合は削除する
                                                            if (cutLength > 0.0d
                                                                && cutLength * 0.5d > routeLine.Length())
                                                            {
                                                                text.Delete();
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Off-line texts on any other kind of route are
                                                // deleted outright.
                                                text.Delete();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    Point p = text.BasePoint;
                                    // Non-tentative texts keep their base point and have their
                                    // link point updated against the entity.
                                    text.UpdateLinkPoint(remakeEntity, p);
                                }
                            }
                        }
                    }
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 直管ルート（配管・ダクト・ラック）の作成
        /// </summary>
        /// <param name="node">直管のルートノード</param>
        /// <param name="subset">部材セット</param>
        /// <param name="commonAttribute">共通属性（null ならコンテナのもの）</param>
        /// <param name="notFindSize">サイズの検索で寸法が変わったとき true</param>
        /// <returns>直管の要素。部品が見つからないときは既存の要素（null もある）</returns>
        private FacilityEntity CreateMvRoute(ContainerNode node, PartsSubSet subset,
            FacilityCommonAttribute commonAttribute, ref bool notFindSize)
        {
            // notFindSize is reset first, so every return reports false unless the size search
            // below changed the size.
            notFindSize = false;
            if (node == null || subset == null)
            {
                return null;
            }
            // The parts and size are found as for flexible pipes.
            FacilityEntity retEntity, tmpEntity;
            Size size, sourceSize;
            // GetRouteParts gives the parts, the entity found by node ID (retEntity), the entity
            // to take attributes from (tmpEntity), and the size to use. When parts were looked up
            // again, it also gives the size that was asked for.
            PartsID partsID = GetRouteParts(node, subset, out retEntity, out tmpEntity, out size, out sourceSize);
            if (partsID == null || partsID.IsEmpty())
            {
                GC.KeepAlive(this);
                return retEntity;
            }
            // With no parts item for the ID, the existing entity is returned unchanged.
            PartsItem partsItem = GetPartsItem(partsID);
            if (partsItem == null)
            {
                return retEntity;
            }

            FacilityEntity tmp1 = null;
            FacilityEntity tmp2 = null;
            ContainerNode node1 = null;
            ContainerNode node2 = null;
            // Each call builds one end item, and may rewrite the size of the neighbouring entity
            // on that side.
            ChainedItem startItem = CreateRouteChainedItem(node, subset, true, size, ref tmp1, ref node1);
            ChainedItem endItem = CreateRouteChainedItem(node, subset, false, size, ref tmp2, ref node2);
            if (startItem == null || endItem == null)
            {
                return retEntity;
            }
            // The ends of a straight run face outwards: the start against the route, the end
            // along it.
            Line line = node.Movement.GetLine();
            // Example: S (0,0,0) and E (0,0,3000) give the unit vector (0,0,1), so the start faces
            // (0,0,-1) and the end faces (0,0,1). Both ends share the run's normal and copy its
            // size.
            Point vector = (line.E - line.S).UnitVector();
            startItem.Vector = -vector;
            endItem.Vector = vector;
            startItem.Normal = node.Movement.Normal;
            endItem.Normal = node.Movement.Normal;
            startItem.Size.Copy(size);
            endItem.Size.Copy(size);

            // An entity of another shape class is replaced by a new one (composite pipe).
            bool outfitting = false;
            if (retEntity != null)
            {
                PartsFolder folder = partsItem.ParentFolder;
                if (folder != null)
                {
                    string containerDllName = folder.DllName;
                    string className = folder.ClassName;
                    // The existing entity is kept only if its runtime type name ends with the
                    // folder's DLL and class names joined by a dot. Its entity type name is then
                    // updated to add the folder's entity name.
                    if (retEntity.GetType().FullName.EndsWith(containerDllName + "." + className))
                    {
                        retEntity.EntityTypeName = containerDllName + "." + className + "." + folder.EntityName;
                    }
                    else
                    {
                        // Otherwise the old entity becomes tmpEntity, to hand its links to the new
                        // entity and be deleted at the end.
                        tmpEntity = retEntity;
                        retEntity = null;
                        outfitting = true;
                    }
                }
            }
            if (retEntity == null)
            {
                // A new entity is made from the folder. Null is returned if none can be created,
                // for example when the folder's entity name is "-".
                retEntity = CreateFacilityEntity(partsItem.ParentFolder);
                if (retEntity == null)
                {
                    return null;
                }
                // The node is pointed at the new entity and its work ID is cleared, so the next
                // pass finds the entity through node.ID.
                node.ID = retEntity.ID;
                node.WorkID = 0;
                // Attributes come from the passed commonAttribute or, when that is null, from the
                // container's own, together with tmpEntity.
                SetCommonAttribute(retEntity, commonAttribute ?? CommonAttribute, tmpEntity, node);
            }

            // notFindSize is set when the size found for the parts differs from the size asked
            // for, compared through the document's size table. sourceSize is null when the entity
            // was reused, so the flag stays false then.
            if (sourceSize != null && !sourceSize.IsEquals(size, Size.GetSizeTable(DocumentSettings)))
            {
                notFindSize = true;
            }
            // Purpose, parts ID and size are written to reused and new entities alike.
            retEntity.PurposeID = node.PurposeID;
            retEntity.PartsID = partsID;
            retEntity.Set(size);
            // Only pipes, ducts and racks receive the two end items. Other entity classes get only
            // size and parts.
            if (retEntity is Pipe pipe)
            {
                pipe.Set(startItem, endItem);
            }
            else if (retEntity is Duct duct)
            {
                duct.Set(startItem, endItem);
            }
            else if (retEntity is ElRack rack)
            {
                rack.Set(startItem, endItem);
            }

            // A reused entity of the node has its linked layout texts checked. A replaced one
            // passes its linkage to the new entity, and is then deleted.
            if (object.ReferenceEquals(retEntity, tmpEntity))
            {
                ReviceRouteInfomationPoint(retEntity);
            }
            else if (outfitting)
            {
                ReplaceLinkageItem(tmpEntity, retEntity);
            }
            if (outfitting && tmpEntity != null)
            {
                tmpEntity.Delete();
            }
            GC.KeepAlive(this);
            return retEntity;
        }

        /// <summary>
        /// The parts and size of a straight or flexible run: the node's own entity is reused unless
        /// its size or attributes are to be remade, the work entity only lends its size and
        /// attributes; otherwise the parts are looked up again by the size, and the size asked for is
        /// kept in sourceSize.
        /// </summary>
        private PartsID GetRouteParts(ContainerNode node, PartsSubSet subset, out FacilityEntity retEntity,
            out FacilityEntity tmpEntity, out Size size, out Size sourceSize)
        {
            retEntity = null;
            // retEntity is only ever the node's own entity. An entity found through WorkID serves
            // only as tmpEntity, a source of size and attributes.
            if (node.ID != 0)
            {
                tmpEntity = FindEntity(node.ID) as FacilityEntity;
                retEntity = tmpEntity;
            }
            else
            {
                tmpEntity = null;
            }
            if (node.WorkID != 0 && tmpEntity == null)
            {
                tmpEntity = FindEntity(node.WorkID) as FacilityEntity;
            }
            PartsID partsID;
            sourceSize = null;
            // Example: a node with an entity and neither remake flag keeps a clone of its parts ID
            // and its own size. With either flag set, or with no entity, parts are looked up
            // again.
            if (retEntity != null && !node.IsOnRemakeSize() && !node.IsOnRemakeAttribute())
            {
                partsID = retEntity.PartsID.Clone();
                size = GetSize(node, retEntity);
            }
            else
            {
                // The lookup uses the folder from GetRouteFolderFullID when that is non-empty, and
                // otherwise searches the subset by size alone. sourceSize is a separate copy, so
                // the caller can compare it with size after the lookup.
                partsID = new PartsID(GetRouteFolderFullID(node, retEntity, subset));
                size = GetSize(node, tmpEntity);
                sourceSize = new Size();
                sourceSize.Copy(size);
                if (partsID != null && !partsID.IsEmpty())
                {
                    partsID = subset.FindPipeSize(partsID, size);
                }
                else
                {
                    partsID = subset.FindPipeSize(size);
                }
            }
            return partsID;
        }

        /// <summary>
        /// 可とう管の作成
        /// </summary>
        /// <param name="node"></param>
        /// <param name="subset"></param>
        /// <param name="commonAttribute"></param>
        /// <param name="notFindSize"></param>
        /// <returns></returns>
        private FacilityEntity CreateMvFlexibleRoute(ContainerNode node, PartsSubSet subset,
            FacilityCommonAttribute commonAttribute, ref bool notFindSize)
        {
            // Uses the same GetRouteParts rules as straight runs. With empty parts, the existing
            // entity, possibly null, is returned.
            notFindSize = false;
            FacilityEntity retEntity, tmpEntity;
            Size size, sourceSize;
            PartsID partsID = GetRouteParts(node, subset, out retEntity, out tmpEntity, out size, out sourceSize);
            if (partsID != null && !partsID.IsEmpty())
            {
                PartsItem partsItem = GetPartsItem(partsID);
                if (partsItem == null)
                {
                    return retEntity;
                }
                double retract = 0;
                // The retract amount is computed only when parts were looked up again (sourceSize
                // set) and the size is a pipe type other than refrigerant. It is half the
                // difference between the parts' insulation outer diameter and size.Value2.
                if (sourceSize != null && !size.IsRefrigerantPipeType() && size.IsPipeType())
                {
                    //退避量が－の保温厚だと配管径より大きくなる可能性があるため
                    //退避量は最大で0にしている
                    string pipeID = partsItem.GetPropertyValue("保温外径");
                    if (!String.IsNullOrEmpty(pipeID))
                    {
                        // Example: an outer diameter of 60 and a Value2 of 48 give (60 - 48) * 0.5
                        // = 6.
                        retract = (StringConvert.ToDouble(pipeID) - size.Value2) * 0.5;
                    }
                }

                //複合管の対応
                FacilityEntity tmp1, tmp2;
                tmp2 = null;
                tmp1 = null;
                ContainerNode node1, node2;
                node1 = null;
                node2 = null;
                //多分注意しないといけないのは、CreateRouteChainedItemの戻り値は
                //常にnewしているので、必ず別なインスタンスの違うポインタを持っている
                //それでもMoveメソッドを使用するとき注意が必要。
                ChainedItem startItem, endItem;
                // Both end items come from CreateRouteChainedItem, which may also resize the
                // neighbouring entities to size.
                startItem = CreateRouteChainedItem(node, subset, true, size, ref tmp1, ref node1);
                endItem = CreateRouteChainedItem(node, subset, false, size, ref tmp2, ref node2);

                //法線の設定
                if (startItem != null && endItem != null)
                {
                    // End items with a non-zero vector set the movement's lower (start) or upper
                    // (end) vector and normal. A zero vector leaves the stored one in place.
                    if (!startItem.Vector.IsNear())
                    {
                        node.Movement.LowerVector = startItem.Vector;
                        node.Movement.LowerNormal = startItem.Normal;
                    }

                    if (!endItem.Vector.IsNear())
                    {
                        node.Movement.UpperVector = endItem.Vector;
                        node.Movement.UpperNormal = endItem.Normal;
                    }
                    // Each item's vector then becomes the negated movement vector, so an end with
                    // a zero vector still gets a direction from the stored value.
                    startItem.Vector = -node.Movement.LowerVector;
                    endItem.Vector = -node.Movement.UpperVector;
                    startItem.Normal = node.Movement.LowerNormal;
                    endItem.Normal = node.Movement.UpperNormal;
                    startItem.Size.Copy(size);
                    endItem.Size.Copy(size);


                    bool outfitting = false;
                    if (retEntity != null)
                    {
                        PartsFolder folder = partsItem.ParentFolder;
                        if (folder != null)
                        {
                            string containerDllName = folder.DllName;
                            string className = folder.ClassName;
                            //まったく同じ形状部材であることが条件
                            if (retEntity.GetType().FullName.EndsWith(
                                containerDllName + "." + className))
                            {
                                string entityName = partsItem.ParentFolder.EntityName;
                                retEntity.EntityTypeName = containerDllName + "." + className + "." + entityName;
                            }
                            else
                            {
                                // A different class means the old entity is replaced; it is kept
                                // in tmpEntity for link transfer and deletion.
                                tmpEntity = retEntity;
                                retEntity = null;
                                outfitting = true;
                            }
                        }
                    }

                    if (retEntity == null)
                    {
                        retEntity = CreateFacilityEntity(partsItem.ParentFolder);
                        if (retEntity == null)
                        {
                            return retEntity;
                        }
                        node.ID = retEntity.ID;
                        node.WorkID = 0;
                        // New flexible entities take the container's CommonAttribute together with
                        // tmpEntity.
                        SetCommonAttribute(retEntity, CommonAttribute, tmpEntity, node);
                        // Only a positive retract is written as the insulation thickness; zero or
                        // a negative value leaves the thickness as set.
                        if (retract > 0d)
                        {
                            retEntity.InsulationThickness = retract;
                        }

                        FlexiblePipe item = retEntity as FlexiblePipe;
                        if (item != null)
                        {
                            String itemName = "StaticSettings.Facility.PurposeMarkHide";
                            // A new flexible pipe's mark hiding follows the application parameter,
                            // with false as the default.
                            item.MarkHide = ValleLia.Application.Parameters.GetBoolean(itemName, false);
                        }
                    }

                    if (sourceSize != null && !sourceSize.IsEquals(size,
                            Size.GetSizeTable(DocumentSettings)))
                    {
                        notFindSize = true;
                        // Under the named debug switch, entities whose size changed get pen color
                        // 11 and hatch style 8.
                        if (ValleLia.Application.get_Debug("BE-Bridgeの確認表示"))
                        {
                            retEntity.PenColor = 11;
                            retEntity.HatchStyle = 8;
                        }
                    }
                    retEntity.PurposeID = node.PurposeID;
                    // Size is written to every entity here, while the parts ID is set only for
                    // flexible pipes below.
                    retEntity.Set(size);
                    if (retEntity is FlexiblePipe)
                    {
                        FlexiblePipe flexiblePipe = retEntity as FlexiblePipe;
                        flexiblePipe.PartsID = partsID;

                        //用途線図形の引き継ぎ
                        if (tmpEntity != null && tmpEntity.ID != flexiblePipe.ID)
                        {
                            // When the previous flexible pipe is a different entity, its hide
                            // areas, vertices, mark hiding and purpose mark points carry over to
                            // the new one.
                            FlexiblePipe tmpPipe = tmpEntity as FlexiblePipe;
                            if (tmpPipe != null)
                            {
                                flexiblePipe.AddHideArea(tmpPipe.HideAreas);
                                flexiblePipe.AddVertexs(tmpPipe);
                                flexiblePipe.MarkHide = tmpPipe.MarkHide;
                                flexiblePipe.AddPurposeMarkPoints(tmpPipe.PurposeMarkPoints);
                            }
                        }
                        // The pass points are read from the movement before the pipe's Set calls,
                        // and are then given to the pipe.
                        PointArray points = node.Movement.GetPassPoint();
                        flexiblePipe.Set(startItem, endItem);
                        flexiblePipe.Set(points);
                        // With at least two vertices, the movement takes the pipe's vertex list as
                        // its pass points. Its first and last points are then replaced by the
                        // original first and last pass points projected by the start and end
                        // items.
                        if (flexiblePipe.VertexPoints != null && flexiblePipe.VertexPoints.Count > 1)
                        {
                            ((MvFlexibleRoute)node.Movement).PassPoints = flexiblePipe.VertexPoints;
                            Point nextPoint = points[0];
                            node.Movement[0] = startItem.Project(nextPoint);
                            nextPoint = points[points.Count - 1];
                            int dmyPos = flexiblePipe.VertexPoints.Count - 1;
                            // The last index comes from the vertex count, so 5 vertices give index
                            // 4.
                            node.Movement[dmyPos] = endItem.Project(nextPoint);
                        }
                    }

                    // Links are handled as for straight runs. A reused entity revises its linked
                    // texts, a replaced one hands its linkage to the new entity, and the old
                    // entity is then deleted.
                    if (object.ReferenceEquals(retEntity, tmpEntity))
                    {
                        ReviceRouteInfomationPoint(retEntity);
                    }
                    else if (outfitting) // 複合管のとき
                    {
                        ReplaceLinkageItem(tmpEntity, retEntity);
                    }

                    if (outfitting && tmpEntity != null)
                    {
                        tmpEntity.Delete();
                    }

                    GC.KeepAlive(this);
                    return retEntity;
                }
                return retEntity;
            }
            GC.KeepAlive(this);
            return retEntity;
        }

        #endregion 構成
        #region エンティティ
        /// <summary>
        /// 新規部材作成
        /// </summary>
        /// <param name="copyEntity"></param>
        /// <returns></returns>
        private FacilityEntity CreateFacilityEntity(FacilityEntity copyEntity)
        {
            // The created entity is tied to this container through ContainerID. A result that is
            // not a FacilityEntity gives null.
            FacilityEntity retEntity = CreateEntity(copyEntity) as FacilityEntity;
            if (retEntity != null)
            {
                retEntity.ContainerID = ID;
            }
            GC.KeepAlive(this);
            return retEntity;
        }

        /// <summary>
        /// 新規部材作成
        /// </summary>
        /// <param name="projectName"></param>
        /// <param name="className"></param>
        /// <param name="entityName"></param>
        /// <returns></returns>
        private FacilityEntity CreateFacilityEntity(string projectName, string className, string entityName)
        {
            // An entity name of "-" means no entity: null is returned before CreateEntity is
            // called.
            if (entityName == "-")
            {
                GC.KeepAlive(this);
                return null;
            }
            FacilityEntity retEntity = CreateEntity(projectName, className) as FacilityEntity;
            if (retEntity != null)
            {
                string valvavan = ".";
                // The type name joins the project, class and entity names with dots. CreateMvRoute
                // compares the runtime type name against the first two of these parts.
                retEntity.EntityTypeName = projectName + valvavan + className + valvavan + entityName;
                retEntity.ContainerID = ID;
            }
            GC.KeepAlive(this);
            return retEntity;
        }

        /// <summary>
        /// 新規部材作成
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        private FacilityEntity CreateFacilityEntity(PartsFolder folder)
        {
            {
                // A null folder gives null; otherwise the folder's DLL, class and entity names are
                // used.
                if (folder == null)
                {
                    return null;
                }
                return CreateFacilityEntity(folder.DllName, folder.ClassName, folder.EntityName);
            }
        }

        /// <summary>
        /// 基準階名を設定する。
        /// エンティティ部材が作成した後に呼び出されること。
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="node"></param>
        private void SetBaseFloorName(FacilityEntity entity, ContainerNode node)
        {
            // Both arguments must be non-null; otherwise nothing happens.
            if (entity != null && node != null)
            {
                // An existing base floor name is never overwritten. Otherwise the purpose found by
                // the node's PurposeID gives a category, and that category's LookUp drives the
                // floor search.
                if (string.IsNullOrEmpty(entity.BaseFloorName))
                {
                    DbEntity object1 = FindEntity(node.PurposeID);
                    if (object1 != null)
                    {
                        Purpose purpose = object1 as Purpose;
                        if (purpose != null && !string.IsNullOrEmpty(purpose.Category))
                        {
                            // A category missing from the application's purpose list leaves the
                            // name unset at this step.
                            PurposeCategory category = ValleLia.Application.PurposeList[purpose.Category];
                            if (category != null)
                            {
                                string name = "";
                                // The height used is the first pass point of a flexible run, the
                                // start point of a straight run, or the origin point of any other
                                // movement.
                                if (node.Movement.IsRoute())
                                {
                                    if (node.Movement.IsFlexible())
                                    {
                                        MvFlexibleRoute flexible = node.Movement as MvFlexibleRoute;
                                        if (flexible != null && flexible.PassPoints != null && flexible.PassPoints.Count > 0)
                                        {
                                            Point point = flexible[0];
                                            double reviceHeight = 0;
                                            FloorHeightSetting.GetReviceHeight(category.LookUp, point.Z, ref name, ref reviceHeight);
                                        }
                                    }
                                    else
                                    {
                                        MvRoute route = node.Movement as MvRoute;
                                        if (route != null)
                                        {
                                            Line line = route.GetLine();
                                            double reviceHeight = 0;
                                            FloorHeightSetting.GetReviceHeight(category.LookUp, line.S.Z, ref name, ref reviceHeight);
                                        }
                                    }
                                }
                                else
                                {
                                    Point point2 = node.Movement.OrignPoint;
                                    double reviceHeight = 0;
                                    FloorHeightSetting.GetReviceHeight(category.LookUp, point2.Z, ref name, ref reviceHeight);
                                }
                                // The name is written even when the lookup left it empty, which
                                // lets the fallback below run.
                                entity.BaseFloorName = name;
                            }
                        }
                    }
                }
                // Fallback when the name is still empty: the floor is found from the origin
                // point's height alone, without a purpose category.
                if (string.IsNullOrEmpty(entity.BaseFloorName))
                {
                    string text = entity.BaseFloorName;
                    double reviceHeight = 0;
                    FloorHeightSetting.GetReviceHeight(node.Movement.OrignPoint.Z, ref text, ref reviceHeight);
                    entity.BaseFloorName = text;
                }

                GC.KeepAlive(this);
            }
        }

        #region ユーティリティ
        /// <summary>
        /// 共通情報の設定
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="sourceEntity"></param>
        public static void SetCommonAttribute(FacilityEntity entity, FacilityEntity sourceEntity)
        {
            // Copies drawing and design attributes from sourceEntity to entity. A null on either
            // side does nothing.
            if (entity != null && sourceEntity != null)
            {
                entity.LayerID = sourceEntity.LayerID;
                entity.PenColor = sourceEntity.PenColor;
                entity.CGColor = sourceEntity.CGColor;
                entity.PenPattern = sourceEntity.PenPattern;
                entity.PenWidth = sourceEntity.PenWidth;
                entity.SinglePenPattern = sourceEntity.SinglePenPattern;
                entity.SinglePenWidth = sourceEntity.SinglePenWidth;
                entity.HatchStyle = sourceEntity.HatchStyle;
                entity.HatchPitch = sourceEntity.HatchPitch;
                entity.HatchWidth = sourceEntity.HatchWidth;
                entity.Paint = sourceEntity.Paint;
                // Module membership is copied only from a source that is not a module itself.
                if (!sourceEntity.IsModule)
                {
                    entity.ModuleID = sourceEntity.ModuleID;
                    entity.EditingModule = sourceEntity.EditingModule;
                }

                entity.Single = sourceEntity.Single;
                // Insulation thickness is copied only when neither entity has InsulationFlag set.
                if (!entity.InsulationFlag && !sourceEntity.InsulationFlag)
                {
                    entity.InsulationThickness = sourceEntity.InsulationThickness;
                }

                entity.BaseFloorName = sourceEntity.BaseFloorName;
                entity.FlowDisp = sourceEntity.FlowDisp;
                entity.ReverseFlowDirectionDisplay = sourceEntity.ReverseFlowDirectionDisplay;
                entity.AirVolume = sourceEntity.AirVolume;
                entity.FlowVolume = sourceEntity.FlowVolume;
                entity.FlowVolumeDistribution = sourceEntity.FlowVolumeDistribution;
                entity.UnfixedSize = sourceEntity.UnfixedSize;

                // プロパティ情報を引き継ぐ
                entity.SetCustomProperties(sourceEntity.GetCustomProperties());
                entity.SetZoneProperties(sourceEntity.GetZoneProperties());
                entity.TargetRooms = sourceEntity.TargetRooms;
                entity.T16 = sourceEntity.T16;

                // 保温設定の制御
                if (entity.IsDefInsulationEnt())
                {
                    // Default-insulation targets start with automatic insulation on and basic
                    // display hidden. They take the source's settings only when the source is also
                    // a default-insulation entity.
                    entity.IsAutoInsulation = true;
                    entity.InsulationBasicNotDisp = true;
                    if (sourceEntity.IsDefInsulationEnt())
                    {
                        entity.IsAutoInsulation = sourceEntity.IsAutoInsulation;
                        entity.InsulationBasicNotDisp = sourceEntity.InsulationBasicNotDisp;
                        if (!entity.InsulationFlag && !sourceEntity.InsulationFlag)
                        {
                            entity.InsulationThickness = sourceEntity.InsulationThickness;
                        }
                    }
                }
                // シャフトの制御
                ContainerNode node = entity.GetContainerNode();
                // Shaft status is copied only when the target's node is not a route or has a
                // vertical vector. With any other node, or no node, it is left unchanged.
                if (node != null)
                {
                    if (!node.IsRoute()
                        || node.IsVerticalVector())
                    {
                        entity.IsShaft = sourceEntity.IsShaft;
                    }
                }

                entity.Destination = sourceEntity.Destination;
                // ラック直付けバスダクトのとき設定する
                String busName = "Facility.ElRack.Busduct";
                // The busduct side cover and case values are copied only when both entities have
                // exactly this entity type string.
                if (entity.EntityType == busName)
                {
                    String otherName = "Facility.ElRack.Busduct";
                    if (sourceEntity.EntityType == otherName)
                    {
                        ElRack dEntity = entity as ElRack;
                        ElRack sEntity = sourceEntity as ElRack;
                        if (dEntity != null && sEntity != null)
                        {
                            dEntity.BusductSideCoverVector = sEntity.BusductSideCoverVector;
                            dEntity.BusductSideCoverWidth = sEntity.BusductSideCoverWidth;
                            dEntity.BusductDuctCaseWidth = sEntity.BusductDuctCaseWidth;
                        }
                    }
                }

                // ラック用蓋種類のとき設定する
                if (entity.IsElRack()
                    && sourceEntity.IsElRack())
                {
                    // The rack cover type passes only between two racks that are both ElRackParts.
                    ElRackParts dEntity = entity as ElRackParts;
                    ElRackParts sEntity = sourceEntity as ElRackParts;
                    if (dEntity != null && sEntity != null)
                    {
                        dEntity.RackCoverType = sEntity.RackCoverType;
                    }
                }

                // 電気以外のラインのとき 勾配の引き継ぎの処理をする
                if (!entity.IsElectric()
                    && entity.IsRoute()
                    && !sourceEntity.IsElectric()
                    && sourceEntity.IsRoute())
                {
                    // Slope input moves only between non-electric routes of the same kind: pipe to
                    // pipe or duct to duct.
                    Pipe dEntity1 = entity as Pipe;
                    Pipe sEntity1 = sourceEntity as Pipe;
                    if (dEntity1 != null && sEntity1 != null)
                    {
                        dEntity1.SetInputSlope(sEntity1.GetInputSlope());
                    }
                    Duct dEntity = entity as Duct;
                    Duct sEntity = sourceEntity as Duct;
                    if (dEntity != null && sEntity != null)
                    {
                        dEntity.SetInputSlope(sEntity.GetInputSlope());
                    }
                }

                // The viewport, hidden viewport and insulation display viewport lists are each
                // cleared before copying. The target ends up with exactly the source's IDs, or
                // none.
                entity.ViewportIDClear();
                if (sourceEntity.ViewportIDCount() > 0)
                {
                    foreach (uint vport in sourceEntity.ViewportIDs)
                    {
                        entity.ViewportIDAdd(vport);
                    }
                }
                entity.HideViewportIDClear();
                if (sourceEntity.HideViewportIDCount() > 0)
                {
                    foreach (uint vport in sourceEntity.HideViewportIDs)
                    {
                        entity.HideViewportIDAdd(vport);
                    }
                }
                entity.InsulationDispViewportIDClear();
                if (sourceEntity.InsulationDispViewportIDCount() > 0)
                {
                    foreach (uint vport in sourceEntity.InsulationDispViewportIDs)
                    {
                        entity.InsulationDispViewportIDAdd(vport);
                    }
                }
                entity.CopyEachViewProperties(sourceEntity);
            }
        }
        #endregion ユーティリティ
        #endregion エンティティ
        #endregion 作画
        #endregion メソッド
    }

    #endregion 配管・配線
}
