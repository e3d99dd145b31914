/*
 * Builds the working node graph of a facility container from a drawn list of route points, and
 * supplies helpers for size labels and heights. CreateNodes works in three stages. The start node
 * is attached to an existing entity through CreateNodeToConnect or made fresh through
 * CreateNodeToNew. CreateRouteNodes then lays the route nodes along the points. Finally the end
 * node is joined to the last-connected entity, which may belong to another container that is
 * deleted afterwards. CreateSizeList picks the routes that need a size label, CreateCenterPoints
 * lifts points by a height offset, and GetRouteVectorFromDiffuser turns a chained item's normal
 * into the start direction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{

    /// <summary>
    /// コンテナクラスです。
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region プライベート メソッド
        /// <summary>
        /// 作図ノードからサイズ表記対象となるルートのIDリストを作ります。
        /// </summary>
        /// <param name="node">作図ノード</param>
        /// <param name="textMode">ルート情報表記モード</param>
        /// <returns>ルートのIDリスト</returns>
        List<uint> CreateSizeList(ContainerNode node, CreateContainerArg.RouteInfomationTextMode textMode)
        {
            // A junction node never gets size labels. Null is the same "nothing to label" answer
            // that the end of the method gives.
            if (node.Movement.IsJunction() == true) return null;

            // In AllRoute mode every route is labelled. In other modes labelling is switched on
            // only by a size difference below, or by a horizontal-to-vertical turn.
            var isCreate = textMode == CreateContainerArg.RouteInfomationTextMode.AllRoute;
            var idList = new List<uint>();
            // The wedge parent route is left out of the returned IDs by reference comparison. Its
            // size still takes part in the size comparison.
            var parentNode = node.GetWedgeParentRouteNode();

            ValleLia.Entities.FacilityItems.Size size = null;
            // Parent and branch indexes are walked as one range. Slots that are null or not
            // routes, and routes with no facility entity, are skipped.
            for (int j = 0; j < node.ParentNodeCount + node.BranchNodeCount; j++)
            {
                var rNode = node.GetRouteNode(j);
                if (rNode != null && rNode.Movement.IsRoute())
                {
                    var entity = this.FindFacilityEntity(rNode);
                    if (entity != null)
                    {
                        if (object.ReferenceEquals(parentNode, rNode) == false)
                            idList.Add(entity.ID);

                        // The first route size found becomes the reference. A later route whose
                        // size differs under the document's size table turns labelling on.
                        // Example: sizes 100, 100, 150 give isCreate true at the third route.
                        if (size == null)
                            size = this.GetSize(rNode, entity);
                        else
                        {
                            var wSize = this.GetSize(rNode, entity);
                            // A route without a size is ignored and does not replace the reference
                            // size.
                            if (wSize != null)
                            {
                                if (wSize.IsEquals(size, ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings)) == false)
                                    isCreate = true;
                            }
                            
                        }
                    }
                }
            }

            // With exactly two connections, a horizontal route meeting a vertical one is labelled
            // even when sizes match. Its ID is added only if non-zero, and only in
            // SizeAndHeightCheck or AllRoute mode.
            if( (node.ParentNodeCount + node.BranchNodeCount) == 2)
            {
                if (textMode == CreateContainerArg.RouteInfomationTextMode.SizeAndHeightCheck ||
                    textMode == CreateContainerArg.RouteInfomationTextMode.AllRoute)
                {

                    var node0 = node.GetRouteNode(0);
                    var node1 = node.GetRouteNode(1);
                    if (node0 != null && node1 != null)
                    {
                        if (node0.ID != 0 && node0.IsVerticalVector() == false && node1.IsVerticalVector() == true)
                        {
                            idList.Add(node0.ID);
                            isCreate = true;
                        }
                        else if (node1.ID != 0 && node1.IsVerticalVector() == false && node0.IsVerticalVector() == true)
                        {
                            idList.Add(node1.ID);
                            isCreate = true;
                        }
                    }


                }
            }

            // Without a reason to label, a list is still returned for a node with exactly one
            // connection (a route end). Example: a one-route end node in a size-only mode returns
            // that route's ID.
            if (isCreate == false && node.ParentNodeCount + node.BranchNodeCount != 1)
                return null;

            return idList;
        }
        /// <summary>
        /// ルート点列から、高さをオフセットした点列を作ります。（配管の種類を考慮して位置を調整します） 
        /// </summary>
        /// <param name="routePoints">ルート点列</param>
        /// <param name="offsetFlagV">接続フラグ</param>
        /// <param name="size">サイズ</param>
        /// <returns>オフセット点列</returns>
        Math.PointArray CreateCenterPoints(Math.PointArray routePoints, int offsetFlagV, ValleLia.Entities.FacilityItems.Size size)
        {
            // Null or empty input yields an empty array, never null.
            var centenPoints = new Math.PointArray();
            if (routePoints != null && routePoints.Count > 0)
            {
                var offsetPoint = Math.Point.Empty;
                // The offset is derived only when there are at least two points. It comes from the
                // first segment, taken from the second point toward the first, together with the
                // size and flag. A near-zero result is discarded, so single points and tiny
                // offsets leave the heights unchanged.
                if (routePoints.Count > 1)
                {
                    var startPoint1 = routePoints[0];
                    offsetPoint = GetOffsetVectorV(routePoints[1], startPoint1, size, offsetFlagV);
                    if (offsetPoint.IsNear())
                        offsetPoint = Math.Point.Empty;
                }

                for (int i = 0; i < routePoints.Count; i++)
                {
                    var point = routePoints[i];
                    // Only the Z part of the offset is applied, so plan positions stay the same.
                    // Example: an offset Z of 50 moves a point at Z 2800 to 2850.
                    point.Z += offsetPoint.Z;
                    centenPoints.Add(point);
                }
            }
            return centenPoints;
        }

        /// <summary>
        /// ノードを作ります。
        /// </summary>
        /// <param name="arg">作図時のコンテナ情報</param>
        /// <param name="points">ルート点列</param>
        /// <param name="connectID">接続先エンティティID</param>
        /// <param name="connectNo">接続番号</param>
        /// <param name="lastconnectID">終点側の接続先エンティティID</param>
        /// <param name="lastconnectNo">終点側の接続番号</param>
        /// <param name="commonAttribute">設備共通属性</param>
        /// <param name="outRouteNode">複合部材作成ルート</param>
        /// <returns>出力グラフ(作成した新しいノード)</returns>
        List<ContainerNode> CreateNodes(CreateContainerArg arg, PointArray points,
            uint connectID, short connectNo,
            uint lastconnectID, short lastconnectNo,
            FacilityCommonAttribute commonAttribute,
            ref ContainerNode outRouteNode)
        {

            // outRouteNode is cleared first so that every early return leaves it null. It is set
            // again only when a collapsed route is rebuilt below.
            ContainerNode endNode = null;
            var outRouteList = new List<ContainerNode>();
            FacilityEntity connect = null;
            short connectNo0 = 0;
            var isReverseVector = false;
            Container sidePipe = null;
            outRouteNode = null;

            // At least two points are needed to get a direction. Invalid input returns the empty
            // list at the bottom rather than null.
            if (points != null && points.Count >= 2 && arg != null && commonAttribute != null)
            {
                // TopUseSaddle governs the start connection; the end connection below uses
                // UseSaddle instead.
                var flagH = arg.TopUseSaddle;
                isReverseVector = arg.Direction;

                ContainerNode connectNode = null;
                // 接続
                connect = null;
                connectNo0 = 0;

                // A connectID of 0 means the start is drawn free, so connectNo0 stays 0.
                if (connectID > 0)
                {
                    connect = base.FindEntity(connectID) as FacilityEntity;
                    if(connect != null)
                    {
                        // A route entity cannot be the start while this container has no graph
                        // yet, so the drawing is rejected.
                        if(connect.IsRoute() == true && this.nodes == null)
                        {
                            return null;
                        }

                        if(this.nodes != null && this.IsChangeElectricLayer(connect, commonAttribute.PartsSubSetID) == true)
                        {
                            this.SetElectricLayer(commonAttribute.LayerID, commonAttribute.PartsSubSetID);
                        }


                        // Unless flow display is set by hand, it is inherited from the start
                        // entity. The end entity can still switch it on later.
                        if (arg.ManualFlowDisp == false)
                        {
                            commonAttribute.FlowDisp = connect.FlowDisp;
                        }

                        // The start entity's own node in this container is looked up first. If it
                        // is missing, it is retried below only when a graph exists.
                        connectNode = this.GetNode(connectID);

                        if(connectNode != null)
                        {
                            var removeEntities = new DbEntities();
                            if(connectNode.IsRoute() == true)
                            {
                                removeEntities.Add(connect);
                            }
                            else
                            {
                                for (int i = 0; i < connectNode.ParentNodeCount + connectNode.BranchNodeCount; i++)
                                {
                                    var node = connectNode.GetRouteNode(i);
                                    if(node != null && node.ID != 0)
                                    {
                                        var entity = base.FindEntity(node.ID);
                                        removeEntities.Add(entity);
                                    }
                                }
                            }
                            
                        }


                        // For a pipe cell, direction comes from the heights of the first two
                        // points. Level points invert the requested direction, a rising route
                        // gives false and a falling route gives true. A flow-reversing purpose
                        // flips the result again. Example: Z 0 to 300 gives false, or true with a
                        // reversing purpose.
                        if (connect.IsPipe_Cell() == true)
                        {
                            var pointV1 = points[0];
                            var pointV2 = points[1];

                            if (Math.Calc.IsNearValue(pointV1.Z, pointV2.Z))
                                isReverseVector = !isReverseVector;
                            else if (points[0].Z < points[1].Z)
                                isReverseVector = false;
                            else
                                isReverseVector = true;
                           var purpose2 =  base.FindEntity(commonAttribute.PurposeID) as Purpose;
                            if(purpose2 != null && purpose2.IsFlowReverse())
                                isReverseVector = !isReverseVector;
                            
                        }

                    }
                    // With an existing graph, the start must resolve to one of its nodes.
                    // Otherwise the route cannot attach and null is returned.
                    if (this.nodes != null && connectNode == null)
                    {
                        connectNode = this.GetNode(connectID);
                        if (connectNode == null)
                            return null;
                    }
                   

                    connectNo0 = connectNo;
                }
                // The end entity can only switch flow display on. It is consulted when display is
                // still off and not set manually.
                if(lastconnectID > 0 && arg.ManualFlowDisp == false && commonAttribute.FlowDisp == false)
                {
                    var lastconnect = base.FindEntity(lastconnectID) as FacilityEntity;
                    if (lastconnect != null)
                    {
                        commonAttribute.FlowDisp = lastconnect.FlowDisp;
                    }
                }
                // The shape type of the subset's first pipe is compared with "S(F)". The result is
                // passed as a flag to CreateNodeToConnect for both ends.
                string shapeType = null;
                var subSet = base.FindEntity(commonAttribute.PartsSubSetID) as PartsSubSet;
                if(subSet != null)
                {
                    if(subSet.Pipes != null && subSet.Pipes.Count > 0)
                    {
                        subSet.Pipes[0].GetShapeTypeFromAssembly(
                            ref shapeType
                        );
                    }
                }

                var verticalVector = arg.VerticalVector; // 垂直ベクトル

                #region 始点
                // If the first two points coincide, the unit vector is empty and the argument's
                // vertical vector is used instead.
                var startVector = points[1] - points[0];
                var startVector2 = startVector.UnitVector();
                if (startVector2.IsEmpty())
                    startVector2 = verticalVector;

                if (connectNode != null)
                {
                    // CreateNodeToConnect may replace the node, the entity, the port number and
                    // the direction through the ref arguments. A null node afterwards rejects the
                    // drawing.
                    CreateNodeToConnect(ref connectNode, ref connect, points[0], startVector2, flagH, shapeType == "S(F)", commonAttribute, outRouteList, ref connectNo0, ref isReverseVector);

                    if (connectNode != null)
                    {
                        // A wedge node that already has two connections takes no further route, so
                        // the drawing is rejected.
                        if (connectNode.IsWedgeNode() && connectNode.ParentNodeCount + connectNode.BranchNodeCount == 2)
                        {
                            // Keeps this container reachable until the return; it does not affect
                            // the result.
                            System.GC.KeepAlive(this);
                            return null;
                        }

                        // When the connection was moved to a different entity that is neither a
                        // notch nor a route, the start point is replaced. The node's origin is
                        // projected onto the first segment's line, and the route starts at that
                        // foot point.
                        if (connect.ID != connectID && connectNode.Movement.IsNotch() == false
                            && connectNode.IsRoute() == false)
                        {
                            var oldPoint = connectNode.Movement.OrignPoint;
                            var prjPoint = Math.Line.Project(points[0], points[1], oldPoint);
                            points[0] = prjPoint;
                        }

                        // s_newSubset applies the drawing's parts subset to the start node.
                        // Otherwise the subset is restored from the node's edge.
                        if (arg.s_newSubset == true)
                            connectNode.PartsSubSetID = commonAttribute.PartsSubSetID;
                        else
                            this.RecoverSubSetIDByEdgeNode(connectNode);

                        // An already connected start node supplies its own vector as the route's
                        // vertical vector, unless that vector is empty or has no XY part. A node
                        // that cannot change parts takes the direction from the chained item
                        // instead.
                        if ((connectNode.ParentNodeCount + connectNode.BranchNodeCount) > 0)
                        {
                            startVector = this.GetVector(connectNode);
                            if (startVector.IsEmpty() == false && startVector.IsEmptyXY() == false)
                                verticalVector = startVector;

                            //移動差分ならパーツ作成するのでGetRouteVectorFromDiffuserを実施する。
                            if (connectNode.Movement.CanChangeParts() == false)
                            {
                                verticalVector = this.GetRouteVectorFromDiffuser(connect, connectNo0, lastconnectID, lastconnectNo, verticalVector);
                            }
                        }
                    }
                    else
                    {
                        System.GC.KeepAlive(this);
                        return null;
                    }
                }
                else
                {
                    // A fresh start node is stored as this container's Nodes. The direction then
                    // comes from the chained item if the start entity has one at that port.
                    CreateNodeToNew(ref connectNode, connect, points[0], startVector2, commonAttribute, outRouteList, ref connectNo0, ref isReverseVector);
                    this.Nodes = connectNode;
                    verticalVector = this.GetRouteVectorFromDiffuser(connect, connectNo0, lastconnectID, lastconnectNo, verticalVector);
                }
                #endregion
                #region ルート
                // The route stage runs only when the start node exists and is the single node in
                // the output list.
                ContainerNode outRouteNode2 = null;
                var outRoutePoint = default(Math.Point);
                var isRemoveStart = false;
                if (connectNode != null && outRouteList.Count == 1)
                {
                    // 始点の接続部材を接続先とするかの判定
                    if (connect != null && connectNo0 != 0 && connectNode.ID == connect.ID && connectNode.Movement.IsNotch() == false)
                    {
                        var startItem = connect.GetChainedItem(connectNo0);
                        if (startItem != null)
                        {
                            isRemoveStart = true;
                            // Entities other than chambers and hoods are tested here. Chambers and
                            // hoods keep the start node instead, and may have their chained item
                            // raised by AutoRemoveHeightDuct.
                            if (!(connect is Chamber) && connect.IsHood() == false)
                            {
                                // Free-size cell parts, and diffusers with no connected box, keep
                                // their start node.
                                if (this.IsFreeSizeCellParts(connect))
                                {
                                    isRemoveStart = false;
                                }
                                else
                                {
                                    var startDiffuser = connect as Diffuser;
                                    if (startDiffuser != null && startDiffuser.GetConnectedBox() == null)
                                    {
                                        isRemoveStart = false;
                                    }
                                    else
                                    {
                                        var isReverse = false;
                                        var routeVector = (points[1] - points[0]).UnitVector();
                                        if (routeVector.IsEmpty())
                                            routeVector = arg.VerticalVector;

                                        // The chained item must point the same way as the first
                                        // segment. For machines with pipe or duct items, an angle
                                        // below the TiltMax setting (default 2) plus 0.001 also
                                        // counts as parallel.
                                        var isParallel = startItem[routeVector].IsParallel(routeVector, ref isReverse);
                                        if (isParallel == false && connect.IsMachine())
                                        {
                                            if (startItem.Size.IsPipeCategory() || startItem.Size.IsDuctCategory())
                                            {
                                                var tiltMax = ValleLia.Application.Settings.GetDouble("StaticSettings.Facility.TiltMax", 2d);
                                                if (startItem[routeVector].Angle(routeVector) < tiltMax + 0.001)
                                                    isParallel = true;
                                            }
                                        }

                                        // When parallel and not reversed, a start point lying on
                                        // the item's projected point allows removal. Otherwise
                                        // removal needs changeable parts, no plan mode, a duct
                                        // category matching the subset, and an overlap test.
                                        // Reversed or non-parallel items keep the start.
                                        var projectPoint = startItem.Project(points[0], routeVector);
                                        if (isReverse == false && isParallel == true)
                                        {
                                            if (projectPoint.IsNear(points[0]) == false)
                                            {
                                                if (connectNode.Movement.CanChangeParts())
                                                {
                                                    if (ValleLia.Application.PlanMode)
                                                    {
                                                        isRemoveStart = false;
                                                    }
                                                    else if (startItem.Size.IsRectDuctCategory() && subSet.IsRectDuct() ||
                                                        startItem.Size.IsCircleDuctCategory() && subSet.IsCircleDuct())
                                                    {
                                                        // A copy of the chained item is moved to the start
                                                        // point with the drawing size and tested for
                                                        // overlap. This leaves the entity's real item
                                                        // untouched.
                                                        var workItem = new ValleLia.Entities.FacilityItems.ChainedItem();
                                                        workItem.Copy(startItem);
                                                        workItem.Point = points[0];
                                                        workItem.Size.Copy(arg.Size);
                                                        if (startItem.IsLapOver_Part(workItem, 0d) == false)
                                                            isRemoveStart = false;
                                                    }
                                                    else
                                                    {
                                                        isRemoveStart = false;
                                                    }
                                                }
                                                else
                                                {
                                                    isRemoveStart = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            isRemoveStart = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                isRemoveStart = false;
                                // A non-zero AutoRemoveHeightDuct raises the chamber or hood
                                // chained item by that height and writes it back to the entity.
                                if (Math.Calc.IsNearZero(arg.AutoRemoveHeightDuct) == false)
                                {
                                    var offset = new Math.Point(0d, 0d, arg.AutoRemoveHeightDuct);
                                    startItem.Point += offset;
                                    connect.UpdateChainedItem(startItem);
                                }
                            }
                        }
                    }

                    EdgeProxyToNode(connectNode);
                    // CreateRouteNodes appends the route nodes to outRouteList and returns the
                    // last route node in outRouteNode2. It may also change the port number and the
                    // output point.
                    CreateRouteNodes(ref connectNode, isReverseVector, points, verticalVector, arg, commonAttribute, outRouteList, ref connectNo0, ref outRoutePoint, ref outRouteNode2, shapeType);
                    
                    if (outRouteNode2 == null)
                    {
                        return null;
                    }

                    // A crossover that hits a dumper is rejected only in the two crossover error
                    // modes. The work data is cleared first.
                    if(this.IsCrossoverNode(outRouteList[0]) == true)
                    {
                        var err  = arg.Error;
                        if(err == ErrorChakeMode.CrossoverRoute ||
                            err == ErrorChakeMode.CrossoverRoutePlus)
                        {
                            if(this.IsDumperCrossover(outRouteList[0]) == true)
                            {
                                this.ClearWorkData();
                                return null;
                            }
                        }
                    }

                    // A list that still holds one node means the route collapsed into the start
                    // part. The route node is reversed and the chain to the main node is taken,
                    // which needs at least three nodes. The route node is deleted, and the
                    // unconnected end of the chain becomes the new start. That start must have
                    // exactly one connection.
                    if(outRouteList.Count == 1)
                    {
                        this.ReverseNode(outRouteNode2);
                        if(outRouteList[0].ParentNodeCount + outRouteList[0].BranchNodeCount == 0)
                        {
                            System.GC.KeepAlive(this);
                            return null;
                        }
                        if(outRouteNode2.ParentNodeCount + outRouteNode2.BranchNodeCount == 0)
                        {
                            if(outRouteList[0].ParentNodeCount + outRouteList[0].BranchNodeCount == 1)
                            {
                                outRouteNode2 = outRouteList[0].GetRouteNode(0);
                            }
                        }

                        if(outRouteNode2 == null)
                        {
                            System.GC.KeepAlive(this);
                            return null;
                        }

                        var lines = outRouteNode2.GetNodes_ToMainNode();
                        if(lines != null && lines.Count >= 3)
                        {
                            this.DeleteNode(outRouteList[0], outRouteNode2, false);

                            if(lines[0].ParentNodeCount + lines[0].BranchNodeCount == 0)
                            {
                                outRouteList[0] = lines[lines.Count -1];
                            }
                            else if (lines[lines.Count - 1].ParentNodeCount + lines[lines.Count - 1].BranchNodeCount == 0)
                            {
                                outRouteList[0] = lines[0];
                            }

                            if(outRouteList[0].ParentNodeCount + outRouteList[0].BranchNodeCount != 1)
                            {
                                System.GC.KeepAlive(this);
                                return null;
                            }
                            outRouteNode2 = outRouteList[0].GetRouteNode(0);
                            // This is where the ref parameter is given a value after its initial
                            // null.
                            outRouteNode = outRouteNode2;
                        }
                        else
                        {
                            System.GC.KeepAlive(this);
                            return null;
                        }
                    }
                    // The start node gets the layer, purpose and subset where none are set.
                    this.SetNoSettingPurposeChangeLayer(connectNode, commonAttribute.LayerID, commonAttribute.PurposeID, commonAttribute.PartsSubSetID );

                    // The start connector is dropped only when other nodes remain. It is trimmed,
                    // its route end is bound to the entity, its work flag is cleared and it is
                    // removed from the list.
                    if (outRouteList.Count > 1 && isRemoveStart == true)
                    {
                        this.TrimNode(outRouteList[0]);
                        this.SetConnectEndNode(outRouteList[0], connect);
                        outRouteList[0].Flag = ContainerNode.WorkFlag.None;
                        outRouteList.RemoveAt(0);
                    }
                }
                #endregion
                #region 終点
                // The end stage needs a route node; otherwise the list built so far is returned as
                // is.
                if (outRouteNode2 != null)
                {
                    var useSaddle = arg.UseSaddle;
                    sidePipe = null;
                    connect = null;
                    endNode = null;
                    var last = points[points.Count - 1];
                    // endVector points from the last point back toward the one before it.
                    var endVector = (points[points.Count - 2] - last).UnitVector();
                    //すでにUnique処理で同一点除外しているが天井内配管の場合には取り除くと天井内配管位置に形状作成されてしまうための対応。
                    if( arg.AddDummyPoint == true )
                        points[points.Count - 1] = points[points.Count - 2];
                    // 接続
                    if (lastconnectID > 0 && lastconnectID != connectID && lastconnectID != outRouteNode2.ID)
                    {
                        // The end entity is used only when it differs from the start entity and
                        // from the last route node.
                        connect = base.FindEntity(lastconnectID) as FacilityEntity;
                        if (connect != null)
                        {
                            // A zero-length last segment falls back to the vertical vector. A
                            // collapsed route uses the part's vector toward the route node.
                            if (endVector.IsEmpty() == true)
                                endVector = arg.VerticalVector;

                            if (outRouteList.Count == 1 && outRouteList[0].Movement.IsRoute() == false)
                            {
                                endVector = outRouteList[0].GetVectorOfRouteNodeSide(outRouteNode2);
                            }

                            // When the route cannot reach a chained item, only hoods get another
                            // try. The taper item is searched at the end point's XY and the item's
                            // Z, and its vector must match the direction from that point to the
                            // end. Any other entity leaves the end free.
                            if (this.ConnectChackRouteToChainedItem(arg, connect, lastconnectNo, points[points.Count - 1], endVector, outRouteNode2) == false)
                            {
                                var diffuser = connect as Diffuser;
                                if (diffuser != null && diffuser.IsHood())
                                {
                                    var isChained = false;
                                    var cItem = diffuser.GetChainedItemTaperHood();
                                    var pos = points[points.Count - 1];
                                    var nPos = points[points.Count - 1];
                                    nPos.Z = cItem.Point.Z;
                                    cItem = diffuser.GetChainedItem(nPos, cItem.Vector, false);
                                    if (cItem != null)
                                    {
                                        var cItemVector = (pos - nPos).UnitVector();
                                        if (cItem.Vector.IsNear(cItemVector))
                                        {
                                            // Without a parent, the new connector and route go
                                            // upstream from nPos to pos. Without a branch, they go
                                            // downstream from pos to nPos. Otherwise a single
                                            // route is hung on the last listed node, oriented by
                                            // whether that node has a parent.
                                            if (outRouteNode2.Parent == null)
                                            {
                                                var cNode = CreateNode(outRouteNode2.PurposeID, outRouteNode2.PartsSubSetID, pos);
                                                var rNode = CreateRouteNode(outRouteNode2.PurposeID, outRouteNode2.PartsSubSetID, nPos, pos, outRouteNode2.Movement.Vector, outRouteNode2.ShapeType);
                                                cNode.AddBranch(outRouteNode2);
                                                rNode.AddBranch(cNode);
                                                rNode.SetWorkSize(arg.Size);
                                                outRouteNode2 = rNode;
                                                outRouteList.Add(cNode);
                                                outRouteList.Add(rNode);
                                            }
                                            else if (outRouteNode2.get_Branch(0) == null)
                                            {
                                                var cNode = CreateNode(outRouteNode2.PurposeID, outRouteNode2.PartsSubSetID, pos);
                                                var rNode = CreateRouteNode(outRouteNode2.PurposeID, outRouteNode2.PartsSubSetID, pos, nPos, outRouteNode2.Movement.Vector, outRouteNode2.ShapeType);
                                                outRouteNode2.AddBranch(cNode);
                                                cNode.AddBranch(rNode);
                                                rNode.SetWorkSize(arg.Size);
                                                outRouteNode2 = rNode;
                                                outRouteList.Add(cNode);
                                                outRouteList.Add(rNode);
                                            }
                                            else
                                            {
                                                if (outRouteList[outRouteList.Count - 1].ParentNodeCount + outRouteList[outRouteList.Count - 1].BranchNodeCount == 1)
                                                {
                                                    if (outRouteList[outRouteList.Count - 1].Parent == null)
                                                    {
                                                        var rNode = CreateRouteNode(outRouteNode2.PurposeID, outRouteNode2.PartsSubSetID, nPos, pos, outRouteNode2.Movement.Vector, outRouteNode2.ShapeType);
                                                        rNode.AddBranch(outRouteList[outRouteList.Count - 1]);
                                                        rNode.SetWorkSize(arg.Size);
                                                        outRouteNode2 = rNode;
                                                        outRouteList.Add(rNode);
                                                    }
                                                    else
                                                    {
                                                        var rNode = CreateRouteNode(outRouteNode2.PurposeID, outRouteNode2.PartsSubSetID, pos, nPos, outRouteNode2.Movement.Vector, outRouteNode2.ShapeType);
                                                        outRouteList[outRouteList.Count - 1].AddBranch(rNode);
                                                        rNode.SetWorkSize(arg.Size);
                                                        outRouteNode2 = rNode;
                                                        outRouteList.Add(rNode);
                                                    }
                                                }
                                            }
                                            // The last two points are rewritten so the end
                                            // connection is made at the taper item's height.
                                            points[points.Count - 2] = pos;
                                            points[points.Count - 1] = nPos;
                                            isChained = true;
                                        }


                                    }

                                    if (isChained == false)
                                    {
                                        // The message is stocked and the route ends free instead
                                        // of failing.
                                        ValleLia.Application.Message.Stock.Error("接続できない方向に作図された為、接続できませんでした");
                                        connect = null;
                                    }
                                }
                                else
                                {
                                    connect = null;
                                }
                                
                            }
                            
                            if (connect != null)
                            {
                                // An entity owned by another container makes that container the
                                // side container. The end node is taken from its graph when it has
                                // one.
                                if (connect.ContainerID != this.ID)
                                {
                                    sidePipe = base.FindEntity(connect.ContainerID) as Container;
                                }

                                if (sidePipe != null && sidePipe.Nodes != null)
                                {
                                    endNode = sidePipe.GetNode(lastconnectID);
                                }
                                else
                                {
                                    endNode = this.GetNode(lastconnectID);
                                }

                                if (endNode != null)
                                {
                                    // For a route end, a point at the lower or upper end of the
                                    // route is accepted only when the neighbour there can change
                                    // parts and is not a wedge. Flexible shapes are accepted
                                    // without checks, and other cases depend on
                                    // ConnectChackRouteToRoute.
                                    if (endNode.Movement.IsRoute())
                                    {
                                        var cPoint = endNode.Movement.GetOnLinePoint(points[points.Count - 1]);

                                        if (endNode.Parent != null && endNode.Movement.IsOnLowerPoint(cPoint))
                                        {
                                            if (endNode.Parent.Movement.CanChangeParts() && endNode.Parent.IsWedgeNode() == false)
                                            {
                                                //次が機器でパーツエッジ作成であれば続行
                                            }
                                            else
                                            {
                                                endNode = null;
                                            }
                                        }
                                        else if (endNode.get_Branch(0) != null && endNode.Movement.IsOnUpperPoint(cPoint))
                                        {
                                            if (endNode.get_Branch(0).Movement.CanChangeParts() && endNode.get_Branch(0).IsWedgeNode() == false)
                                            {
                                                //次が機器でパーツエッジ作成であれば続行
                                            }
                                            else
                                            {
                                                endNode = null;
                                            }
                                        }
                                        else if (endNode.Movement.IsShapeFlexible() == true)
                                        {
                                        }
                                        else if (outRouteNode2.Movement.IsShapeFlexible() == true)
                                        {
                                            //自由形状は障害を意識しない
                                        }
                                        else if (this.ConnectChackRouteToRoute(endNode, outRouteNode2, useSaddle) == true)
                                        {
                                        }
                                        else
                                        {
                                            endNode = null;
                                        }
                                    }
                                    else
                                    {   

                                        // A part end that crosses the route is dropped when the
                                        // crossover hits a dumper. A collapsed route is tested
                                        // with its part rather than with the route node.
                                        if (endNode != null && endNode.Movement.IsRoute() == false &&
                                            endNode.Movement.CanChangeParts() == true &&
                                            this.IsCrossoverNode(endNode, outRouteNode2) == true)
                                        {
                                            var pDump = false;
                                            if (outRouteList.Count == 1 && outRouteList[0].IsRoute() == false)
                                                pDump = this.IsDumperCrossover(endNode, outRouteList[0]);
                                            else
                                                pDump = this.IsDumperCrossover(endNode, outRouteNode2);

                                            if (pDump == true)
                                            {
                                                endNode = null;
                                            }
                                        }
                                       
                                    }
                                    // Dropping the end also forgets the side container and the
                                    // entity, so the end is made free below.
                                    if (endNode == null)
                                    {
                                        sidePipe = null;
                                        connect = null;
                                    }
                                }
                            }
                        }
                        // The end port number replaces the start port from here on, whether or not
                        // the end connection succeeded.
                        connectNo0 = lastconnectNo;
                    }
                    

                    if (endNode != null)
                    {
                        var isReverseDir = false;
                        if (sidePipe != null && sidePipe.Nodes != null)
                        {
                            // The side container is backed up and purposes are merged before its
                            // graph is changed. Its layer is switched when the end entity needs a
                            // different electric layer.
                            sidePipe.Backup();
                            this.UnionPurpose(sidePipe, outRouteNode2, endNode, true );

                            var psid = this.CommonAttribute.PartsSubSetID;

                            if (this.IsChangeElectricLayer(this.FindFacilityEntity(endNode), psid) == true)
                            {
                                var cAtt = this.CommonAttribute;
                                sidePipe.SetElectricLayer(cAtt.LayerID, cAtt.PartsSubSetID);
                            }
                            sidePipe.CreateNodeToConnect(ref endNode, ref connect,
                                points[points.Count - 1], endVector, useSaddle, shapeType == "S(F)", commonAttribute, outRouteList, ref connectNo0, ref isReverseDir);
                        }
                        else
                        {
                            this.UnionPurpose(this, outRouteNode2, endNode,true);
                            CreateNodeToConnect(ref endNode, ref connect, points[points.Count - 1], endVector, useSaddle, shapeType == "S(F)", commonAttribute, outRouteList, ref connectNo0, ref isReverseDir);
                        }

                        // A failed end connection rejects the whole drawing.
                        if (endNode == null)
                        {
                            System.GC.KeepAlive(this);
                            return null;
                        }

                        if (arg.e_newSubset == true)
                            endNode.PartsSubSetID = commonAttribute.PartsSubSetID;
                        else
                            this.RecoverSubSetIDByEdgeNode(endNode);

                        // A part end that cannot turn, or a duct with reversed edge length,
                        // receives the entity's chained items as work items. This happens only
                        // when it has none yet.
                        if (endNode.Movement.IsRoute() == false)
                        {
                            var duct2= connect as DuctParts;
                            if (endNode.Movement.CanTurn() == false || (duct2 != null && duct2.IsReverseEdgeLength() == true))
                            {
                                if (endNode.WorkChainedItems == null || endNode.WorkChainedItems.Count == 0 )
                                    endNode.SetWorkChainedItems(connect.ChainedItems);
                            }
                        }
                        
                    }
                    else
                    {
                        var node2 = outRouteNode2;
                        // A free end node is made when the route node has fewer than two
                        // connections, or when it belongs to some entity other than the end
                        // entity. Without a port, no entity is passed.
                        if (node2.ParentNodeCount + node2.BranchNodeCount < 2 || lastconnectID > 0 && outRouteNode2.ID != lastconnectID)
                        {
                            if (connectNo0 == 0)
                                connect = null;
                            var isReverseDir = false;
                            CreateNodeToNew(ref endNode, connect, points[points.Count - 1], endVector, commonAttribute, outRouteList, ref connectNo0, ref isReverseDir);

                            if (endNode.WorkChainedItems == null || endNode.WorkChainedItems.Count == 0)
                            {
                                var duct2 = connect as DuctParts;
                                if (duct2 != null && duct2.IsReverseEdgeLength() == true)
                                {
                                    if (endNode.WorkChainedItems == null || endNode.WorkChainedItems.Count == 0)
                                        endNode.SetWorkChainedItems(connect.ChainedItems);
                                }
                            }
                        }


                    }
                    if(endNode != null)
                    {
                        // If the drawing size differs from the end port's size while parts are
                        // being created, the RemakeSize flag is OR'ed onto the end node.
                        if (connect != null && connect.get_ChainedItem(connectNo0) != null)
                        {
                            var size2 = connect.get_ChainedItem(connectNo0).Size;
                            if (arg.Size.IsEquals(size2, ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings)) == false &&
                                arg.CreatePartsFlag == true)
                            {
                                endNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                            } 
                        }

                        this.EdgeProxyToNode(endNode);
                        // A route node with two or more connections is already joined at both
                        // sides. The end and start nodes are merged, and the drawing is rejected
                        // if both neighbours share one main node, which would close a loop.
                        if (outRouteNode2.ParentNodeCount + outRouteNode2.BranchNodeCount > 1)
                        {
                            UnionNode(endNode, connectNode, false);
                            {
                                var nn1 = outRouteNode2.get_Node(0);
                                var nn2 = outRouteNode2.get_Node(1);

                                if (nn1 != null && nn2 != null && object.ReferenceEquals(nn1.GetMainNode(), nn2.GetMainNode()) == true)
                                {
                                    System.GC.KeepAlive(this);
                                    return null;
                                }
                            }
                            // The merged node is removed from the list. When the end node is next
                            // to the route node, the start node's entry goes instead and the end
                            // node takes the start's role.
                            var n = outRouteList.IndexOf(endNode);
                            if (outRouteNode2.IsBranchOrParent(endNode) == true)
                            {
                                n = outRouteList.IndexOf(connectNode);
                                connectNode = endNode;
                            }

                            if (n >= 0 && n < outRouteList.Count)
                            {
                                outRouteList[n].Flag = ContainerNode.WorkFlag.None;
                                outRouteList.RemoveAt(n);
                            }

                            // A real port number is recorded on the parent or branch side,
                            // whichever links to the route node. The origin is then reset and the
                            // node trimmed.
                            if (connectNo0 != 0)
                            {
                                this.TrimNode(connectNode);

                                if (connectNode.IsParent(outRouteNode2) == true)
                                    connectNode.PortNo.Parent = connectNo0;
                                else
                                    connectNode.PortNo.Branches.Add(connectNo0);

                            }
                            this.SetOrignPoint(connectNode, false, true);
                            this.TrimNode(connectNode);
                        }
                        else
                        {
                            // When direction is not reversed, the end node becomes the route's
                            // parent; when reversed, it becomes its branch.
                            if (isReverseVector == false)
                                endNode.AddBranch(outRouteNode2);
                            else
                                outRouteNode2.AddBranch(endNode);

                            if (connectNo0 != 0)
                            {
                                this.TrimNode(endNode);

                                if (endNode.IsParent(outRouteNode2) == true)
                                    endNode.PortNo.Parent = connectNo0;
                                else
                                    endNode.PortNo.Branches.Add(connectNo0);
                            }

                            // When the start node's ID equals the end entity's ID and parts can
                            // change, the last listed node is bound to the entity and dropped.
                            if (connect != null && connectNo0 != 0 && connectNode.ID == connect.ID && connectNode.Movement.CanChangeParts() == true)
                            {
                                var eIdx = outRouteList.Count - 1;
                                this.SetConnectEndNode(outRouteList[eIdx], connect );
                                outRouteList[outRouteList.Count - 1].Flag = ContainerNode.WorkFlag.None;
                                outRouteList.RemoveAt(outRouteList.Count - 1);
                            }

                            connectNode = endNode;
                        }

                        // Bends are added on both entity sides. The joint direction is then kept,
                        // using the end port, the layer and the size.
                        this.AddRouteToOtherSideBend(connectID, connectNo, null );
                        this.AddRouteToOtherSideBend(lastconnectID, lastconnectNo, null);
                        this.KeepJointDirectionByReverseFlag(endNode, connectNo0, commonAttribute.LayerID,  arg.Size);

                    }

                    // Any side container still referenced after the end connection is deleted.
                    if (sidePipe != null)
                    {
                        DeleteContainer(sidePipe);
                    }

                }
                #endregion


                return outRouteList;
            }

            System.GC.KeepAlive(this);
            // Reached only for invalid input, so the list is empty here.
            return outRouteList;
        }

        /// <summary>
        /// Returns defVector unless the entity has a chained item at no0, in which case that item's
        /// normal is used. A negative port with a diffuser at port 1 as the last entity, whose item
        /// is a rectangular duct type, uses that item's normal instead. Example: no0 = -1, lastNo =
        /// 1, rectangular diffuser gives the diffuser's normal.
        /// </summary>
        private Math.Point GetRouteVectorFromDiffuser(FacilityEntity entity, short no0, uint lastID, short lastNo, Math.Point defVector )
        {
            var outVector = defVector;
            if(entity != null && entity.ChainedItems.ContainsKey(no0) == true)
            {
                var cItem = entity.get_ChainedItem(no0);
                if(cItem != null)
                {
                    outVector = cItem.Normal;
                    if(no0 < 0)
                    {
                        var last = base.FindEntity(lastID) as FacilityEntity;
                        if(last != null && last.IsDiffuser() == true && lastNo == 1)
                        {
                            var cLast = last.GetChainedItem(1);
                            if(cLast.Size.IsRectDuctType() == true)
                            {
                                outVector = cLast.Normal;
                            }
                        }
                    }
                }
            }

            System.GC.KeepAlive(this);
            return outVector;
        }



        #endregion
    }
}
