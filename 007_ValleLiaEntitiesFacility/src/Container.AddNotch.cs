/*
 * Builds the joint ("notch") entities that a route needs along a list of joint paths, placing one
 * connector node per path and chaining each new joint onto the previous one. AddNotch_CreateNotch
 * drives the loop. AddNotch_GetNotchNode supplies a reused or new connector node,
 * AddNotch_CreateNotchEntity and AddNotch_ReverseNotchEntity create and orient the joint, and
 * AddNotch_CheckRouteLength decides when the remaining route length is used up. The current node,
 * routeSizeItem, changecount and routenodelength are passed by reference and carry state from one
 * joint to the next. AddNotch_GetProxyNotchPaths prepares the path list and starting port item for
 * a proxy node.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using System;
using System.Linq;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {
        /// <summary>
        /// Walks jointpaths in order and creates one joint per path. After each joint, node moves
        /// to the new connector node and routeSizeItem takes the outgoing chained item, so the next
        /// joint attaches where the previous one ends. Paths that are found and IDs that are
        /// flagged are added to questionPartsIDs and notFindSizeIDs without duplicates.
        /// </summary>
        private void AddNotch_CreateNotch(
            ContainerNode targetNode, PartsSubSet subset, uint layerID, Size size, ContainerNode addnode, Size pipesize,
            string materialPath, List<string> jointpaths, ref int changecount, List<ContainerNode> list,
            bool[] arrayBool, ChainedItem item2, string symbolName,
            ref ContainerNode node, ref ChainedItem routeSizeItem, ref double routenodelength, List<uint>? questionPartsIDs, List<uint>? notFindSizeIDs)
        {
            // arrayBool must hold at least five entries: housing stub, unfixed size, shaft,
            // reverse notch, adapter.
            var sususestubhousing = arrayBool[0];
            var unfixedSize = arrayBool[1];
            var isShaft = arrayBool[2];
            var notchRev = arrayBool[3];
            var isAdapter = arrayBool[4];

            // Remembers the last packing connector that has no parts item, so a stopper joint can
            // be built for it after the loop.
            ContainerNode? usesusemateconnectorstub = null;


            // Set by reference inside the CreateJoint calls and read when the size-not-found IDs
            // are recorded.
            var notFindSize = false;
            var housingSocketFound = false;
            // Looked up once and reused; a later iteration only looks it up again while it is
            // still null.
            PartsID? flangeTohousingsocket = null;

            var jointpathstartindex = 0;

            // ジョイントパスでJunction上にコネクタをつなげていく
            //与えられたジョイント数item.countだけn_R_Gを回す（i=0以下）
            ChainedItem? chainedItem0 = null;
            ChainedItem? chainedItem1 = null;
            // The loop reads jointpaths.Count on every pass, so a path appended inside the loop is
            // handled in a later iteration.
            if (jointpathstartindex < jointpaths.Count)
            {
                for (int i = jointpathstartindex; i < jointpaths.Count; i++)
                {
                    var currentRouteSizeItem = routeSizeItem;
                    var currentNode = node;
                    // Returns null when no list node is left to reuse and the path is empty, which
                    // ends the loop.
                    ContainerNode connectornode = AddNotch_GetNotchNode(jointpaths[i], targetNode, currentNode, list, ref changecount, currentRouteSizeItem.Point, sususestubhousing);
                    if (connectornode != null)
                    {
                        var isProxy = node.Movement.IsProxy();
                        // isAdapter goes into the notchRev parameter, which sets the connector's
                        // movement direction before the joint is created.
                        FacilityEntity notchEntity = AddNotch_CreateNotchEntity(targetNode, connectornode, subset, layerID, size, node, isAdapter, ref notFindSize);
                        // A thin stainless pipe meeting a route that is not in that category needs
                        // a joint sized in the pipe's category.
                        if (notchEntity != null && pipesize.IsSusthinPipeCategory())
                        {
                            if (!routeSizeItem.Size.IsSusthinPipeCategory())
                            {
                                if (!isProxy || notchEntity.IsQuestionParts())
                                {
                                    // The empty block skips the resize when the part is not a
                                    // question part and CanNotchParts rejects it.
                                    if (!notchEntity.IsQuestionParts() && !CanNotchParts(connectornode, node, routeSizeItem, notchEntity.ChainedItems)) { }
                                    else
                                    {
                                        // Converts the route size into the pipe's category using
                                        // the reverse size table. The joint is rebuilt only if the
                                        // converted size differs from pipesize.
                                        var chsize = routeSizeItem.Size.ExchangeSizeCategory(
                                            Size.GetRevSizeTable(DocumentSettings), pipesize.Category);
                                        chsize.Category = pipesize.Category;
                                        if (!chsize.IsEquals(pipesize, Size.GetRevSizeTable(DocumentSettings)))
                                        {
                                            // The work size is swapped in only for this
                                            // CreateJoint call, then cleared, and any earlier work
                                            // size is put back.
                                            var workSize = targetNode.GetWorkSize();
                                            targetNode.SetWorkSize(chsize);
                                            notchEntity = CreateJoint(connectornode, subset, layerID, size, ref notFindSize);
                                            targetNode.ClearWorkSize();
                                            if (workSize != null) targetNode.SetWorkSize(workSize);
                                        }
                                    }
                                }
                            }
                        }

                        // Carries the "S(S)" shape type from the current node over to the
                        // connector.
                        if (node.Movement.ShapeType == "S(S)") connectornode.Movement.Set("S(S)");
                        connectornode.Flag = ContainerNode.WorkFlag.Remake;

                        if (notchEntity != null)
                        {
                            // Joints placed on a design-symbol owner are marked non-aggregate.
                            var connectornodeOwner = FindFacilityEntity(node.ID);
                            if (connectornodeOwner != null && connectornodeOwner.IsDesignSymbol())
                                notchEntity.NonAggregate = true;
                            notchEntity.UnfixedSize = unfixedSize;
                            notchEntity.IsShaft = isShaft;

                            if (notFindSizeIDs != null && notFindSize && !notFindSizeIDs.Contains(notchEntity.ID)) notFindSizeIDs.Add(notchEntity.ID);
                            if (questionPartsIDs != null && notchEntity.IsQuestionParts() && !questionPartsIDs.Contains(notchEntity.ID)) questionPartsIDs.Add(notchEntity.ID);
                        }

                        // リバースノッチ
                        notchEntity = AddNotch_ReverseNotchEntity(connectornode, notchEntity, node, routeSizeItem, item2.Normal, targetNode, pipesize, subset, layerID, size, ref notFindSize);

                        // notchEntity now holds the joint returned by the reverse step. That can
                        // be a rebuilt entity, so the name, flags and ID lists are applied again
                        // here.
                        if (notchEntity != null)
                        {
                            if (!string.IsNullOrEmpty(symbolName)) notchEntity.SetPropertyValue("名称", symbolName);
                            notchEntity.UnfixedSize = unfixedSize;
                            notchEntity.IsShaft = isShaft;
                            if (notFindSizeIDs != null && notFindSize && !notFindSizeIDs.Contains(notchEntity.ID)) notFindSizeIDs.Add(notchEntity.ID);
                            if (questionPartsIDs != null && notchEntity.IsQuestionParts() && !questionPartsIDs.Contains(notchEntity.ID)) questionPartsIDs.Add(notchEntity.ID);
                        }

                        // The reverse step can change the flag with Movement.Set and FlagOr, so it
                        // is set to Remake again afterwards.
                        connectornode.Flag = ContainerNode.WorkFlag.Remake;

                        // A joint with chained items can be chained onward. Otherwise one of the
                        // two branches below ends the loop.
                        if (notchEntity != null &&
                            notchEntity.ChainedItems != null && notchEntity.ChainedItems.Count > 0)
                        {
                            // ルートの取り扱いごとに条件分け
                            // item0、item1に規格位置情報を格納
                            chainedItem0 = null;
                            chainedItem1 = null;
                            // chainedItem0 and chainedItem1 receive the joint's incoming and
                            // outgoing port items relative to node.
                            GetNotchCainedItem(connectornode, node, notchEntity.ChainedItems, ref chainedItem0, ref chainedItem1);

                            // ルートがサイズをもつか
                            // ルートが管路延長か
                            // ルートの長さが足りているか
                            if (AddNotch_CheckRouteLength(notchEntity, chainedItem0, chainedItem1, routeSizeItem, addnode, list, targetNode, ref routenodelength))
                            {
                                // When the route length is used up, the connector is removed and
                                // the loop stops.
                                RemoveNode(node, connectornode);
                                // Setting i to Count makes the loop's i++ end it. Every other exit
                                // in this loop uses the same pattern.
                                i = jointpaths.Count;
                            }
                            else if (chainedItem0 != null && chainedItem1 != null)    // 次の経路指定のため、次の経路に伝える情報を準備
                            {
                                // 高カゴ製のジョイントの追従点を次の経路が追従できるように最初に使った規格を基に移動
                                var point = routeSizeItem.Point - chainedItem0.Point;
                                // Shifts the connector so the joint's incoming port lands on the
                                // current route point. For example, route point (100,0,0) and port
                                // (20,0,0) give a move of (80,0,0). routeSizeItem then takes the
                                // outgoing port's data.
                                MoveNode(connectornode, point);
                                //次に延長される現在のルートの情報を保存
                                routeSizeItem.Copy(chainedItem1);

                                // The next path is attached to this connector.
                                node = connectornode;
                                if (notchEntity.IsPacking() && string.IsNullOrEmpty(notchEntity.PartsItemID)) usesusemateconnectorstub = connectornode;

                                if (notchRev)
                                {
                                    // サスマテコネクタスタブの時に２つ目のコネクタ経路にハウジングソケットが指定されている場合は
                                    // 先頭の経路に上書きして建て直し
                                    if (routeSizeItem.IsSUSmateHousingMaleType() && i == 0 && !housingSocketFound)
                                    {
                                        // On the first joint of a reverse notch with a male
                                        // housing type, the conversion joint table is searched for
                                        // a housing socket part.
                                        var conversion = subset.GetConversionJoint(routeSizeItem, pipesize, materialPath);
                                        if (conversion != null)
                                        {
                                            for (int j = 0; j < conversion.Joints.Length; j++)
                                            {
                                                // Only entries starting with "GUID" are parsed as
                                                // PartsID.
                                                if (!string.IsNullOrEmpty(conversion.Joints[j]) && conversion.Joints[j].StartsWith("GUID"))
                                                {
                                                    PartsID partsID = new PartsID(conversion.Joints[j]);
                                                    if (partsID.IsSusmateJHousingSocket())
                                                    {
                                                        housingSocketFound = true;
                                                        // The socket's folder ID replaces the second path,
                                                        // or is appended when there is only one, so the next
                                                        // iteration builds it.
                                                        if (jointpaths.Count > 1) jointpaths[1] = partsID.FolderFullID;
                                                        else if (jointpaths.Count == 1) jointpaths.Add(partsID.FolderFullID);
                                                        sususestubhousing = false;
                                                    }
                                                }
                                            }
                                        }
                                        // Without a housing socket, no further joints are built.
                                        if (!housingSocketFound)
                                            i = jointpaths.Count;
                                    }

                                    // フランジ隣接管に違うサイズのフランジを挿入して建て直し
                                    if (flangeTohousingsocket == null)
                                        flangeTohousingsocket = PartsID.GetFlangeAdapterToHousingSocket(notchEntity.PartsID);
                                    // A flange adapter for this part overrides the second path in
                                    // the same way, after any housing socket override.
                                    if (flangeTohousingsocket != null && !flangeTohousingsocket.IsEmpty())
                                    {
                                        if (jointpaths.Count > 1) jointpaths[1] = flangeTohousingsocket.FolderFullID;
                                        else if (jointpaths.Count == 1) jointpaths.Add(flangeTohousingsocket.FolderFullID);

                                        sususestubhousing = false;
                                    }
                                }

                            }
                        }
                        else if (connectornode.ID != 0)
                        {
                            // jointpathに配置予定ジョイントがあるがジョイントがないRSE取扱い
                            // 高カゴ野間のジョイントの追従点を次の経路が追従できるようにノード全体を移動
                            var position = connectornode.Movement.OrignPoint;
                            // If the connector has an ID but no chained items, the whole node is
                            // moved so its origin sits on the route point. The connect type is
                            // then cleared and the loop stops.
                            var point = routeSizeItem.Point - position;
                            MoveNode(connectornode, point);

                            node = connectornode;
                            routeSizeItem.ConnectTypeName = "";
                            i = jointpaths.Count;
                        }
                        else if (connectornode.ID == 0) // コネクタ部品指定はされてるが、ジョイントインスタンスがない場合はperl側でスキップされてるので、グラフィック系でスキップ
                        {
                            // An ID of 0 means no joint instance exists, for example after
                            // AddNotch_CreateNotchEntity discarded it, so the node is removed.
                            if (connectornode.ID == 0) RemoveNode(node, connectornode);
                            i = jointpaths.Count;
                        }
                    }
                    else
                    {
                        i = jointpaths.Count;
                    }
                }
            }

            // サスマテ用ストッパを作る
            if (usesusemateconnectorstub != null)
            {
                // The stopper is built only when the stub connects to more than one node and
                // neither of its first two neighbours is a route.
                if (usesusemateconnectorstub.ParentNodeCount + usesusemateconnectorstub.BranchNodeCount > 1
                    && !usesusemateconnectorstub.get_Node(0).IsRoute() && !usesusemateconnectorstub.get_Node(1).IsRoute())
                {
                    // CreateJoint may move the node's origin. The difference between the old and
                    // new origins is applied to move it back to where it was.
                    var shmarVector = usesusemateconnectorstub.Movement.OrignPoint;
                    CreateJoint(usesusemateconnectorstub, subset, layerID, size);
                    var neworiPoint = usesusemateconnectorstub.Movement.OrignPoint;
                    var point = shmarVector - neworiPoint;
                    MoveNode(usesusemateconnectorstub, point);
                }
            }

            // Keeps this instance reachable until the method finishes.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// With changecount at 1 or more, reuses list[changecount] and counts down. Index 0 is
        /// never reused, because a count of 0 falls through to creating a new node. For example,
        /// starting at 2, the first call uses list[2], the second list[1], and the third creates a
        /// node.
        /// </summary>
        private ContainerNode? AddNotch_GetNotchNode(string jointpath, ContainerNode targetNode, ContainerNode node, List<ContainerNode> list, ref int changecount, Point point,bool isfullpath)
        {
            ContainerNode? connectornode = null;
            if (changecount >= 1)
            {
                connectornode = list[changecount];
                if (jointpath != "")
                {
                    // A path is set only on a reused node that has none yet. isfullpath chooses
                    // between a full path and a relative path.
                    if (connectornode.WorkPath == null || connectornode.WorkPath.Count == 0)
                    {
                        if(isfullpath)
                        {
                            connectornode.SetWorkFullPath(jointpath);
                        }
                        else
                        {
                            connectornode.SetWorkPath(jointpath);
                        }
                    }
                }
                // The count goes down even when jointpath is empty, so empty entries still use up
                // reused nodes.
                changecount--;
            }
            else if (!string.IsNullOrEmpty(jointpath))
            {
                uint purposeID = node.PurposeID;
                uint subsetID = node.PartsSubSetID;

                if (node.Movement.IsJunction())
                {
                    // A junction node takes its purpose and subset IDs from list[0] rather than
                    // from itself.
                    purposeID = list[0].PurposeID;
                    subsetID = list[0].PartsSubSetID;
                }

                connectornode = CreateNotchNode(node, point, jointpath);
                connectornode.PurposeID = purposeID;
                connectornode.PartsSubSetID = subsetID;
                if (isfullpath)
                {
                    connectornode.SetWorkFullPath(jointpath);
                    // With a full path, any relative work path left on the new node is cleared.
                    connectornode.WorkPath.Clear();
                }
                // The new connector is inserted beside node within targetNode.
                targetNode.InsertOfNodeSide(node, connectornode);
            }
            GC.KeepAlive(this);
            // Returns null when changecount is 0 and jointpath is null or empty.
            return connectornode;
        }

        /// <summary>
        /// Creates the joint on the connector. The joint is kept only for an S-shaped connector, or
        /// for a "U" shape when targetNode is a module-and-route node. Otherwise it is deleted and
        /// the connector ID is set to 0, which leads the caller to remove the node.
        /// </summary>
        private FacilityEntity? AddNotch_CreateNotchEntity(ContainerNode targetNode, ContainerNode connectornode, PartsSubSet subset, uint layerID,
        Size size, ContainerNode node, bool notchRev, ref bool notFindSize)
        {
            // Read before the flag is overwritten, because assigning Flag replaces the packing
            // remake bit. It is ORed back in below.
            var isOnRemakePacking = connectornode.IsOnRemakePacking();
            connectornode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
            if (isOnRemakePacking) connectornode.FlagOr = ContainerNode.WorkFlag.RemakePacking;
            connectornode.Movement.Set(notchRev);
            FacilityEntity? notchEntity = CreateJoint(connectornode, subset, layerID, size, ref notFindSize);
            if (!connectornode.IsShapeS() && (connectornode.ShapeType != "U" || !IsModuleNodeAndRouteNode(targetNode)))
            {
                if (notchEntity != null)
                {
                    notchEntity.Delete();
                    notchEntity = null;
                }
                connectornode.ID = 0;
            }
            GC.KeepAlive(this);
            return notchEntity;
        }

        /// <summary>
        /// Orients the joint and recreates it. Joints with no chained items, rectangular-duct size
        /// type or gasket joints are returned unchanged, and so is a null wfent.
        /// </summary>
        private FacilityEntity? AddNotch_ReverseNotchEntity(ContainerNode connectornode, FacilityEntity? wfent, ContainerNode node, ChainedItem routeSizeItem, Point item2Normal,
        ContainerNode targetNode, Size pipesize, PartsSubSet subset, uint layerID, Size size, ref bool notFindSize)
        {
            ChainedItem? chainedItem0 = null;
            ChainedItem? chainedItem1 = null;
            bool revinfo = false;

            // チャイルドアイテムがなかったらリバースノッチしない
            if (wfent != null && wfent.ChainedItems != null && wfent.ChainedItems.Count > 0 && wfent.ChainedItems.GetSizeType() != SizeType.RectDuct && !wfent.IsGasket())
            {
                // Edits made to placementInfo reach the node only through Movement.Set in the
                // branch that does not rebuild.
                var placementInfo = connectornode.Movement.PartsAlignmentInfo;
                chainedItem0 = null;
                chainedItem1 = null;
                GetNotchCainedItem(connectornode, node, wfent.ChainedItems, ref chainedItem0, ref chainedItem1);
                bool chkItems = false;
                bool rebuildFullPath = false;
                // ②の場合
                if (!node.Movement.IsProxy())
                {
                    // For a module route node, the port items are copied with the route's size, so
                    // only the size from routeSizeItem is compared against them.
                    if (IsModuleRouteNode(targetNode))
                    {
                        var item0 = new ChainedItem();
                        item0.Copy(chainedItem0);
                        item0.Size.Copy(routeSizeItem.Size);

                        var item1 = new ChainedItem();
                        item1.Copy(chainedItem1);
                        item1.Size.Copy(routeSizeItem.Size);

                        chkItems = CanNotchParts(routeSizeItem, item0, item1, ref revinfo);
                    }
                    else chkItems = CanNotchParts(routeSizeItem, chainedItem0, chainedItem1, ref revinfo);

                    // A rejected fit can still be repaired by reversing: the joint's direction is
                    // flipped, its anchor moves to the outgoing port and the two port numbers are
                    // swapped. An accepted fit rebuilds from the part's full path instead.
                    if (chkItems == false)
                    {
                        if (revinfo)
                        {
                            placementInfo.Vector = -placementInfo.Vector;
                            placementInfo.Point = chainedItem1.Point;
                            connectornode.PortNo.Swap(chainedItem0.No, chainedItem1.No);
                        }
                    }
                    else rebuildFullPath = true;
                }
                else
                {
                    // 補足を接続反対方向に
                    FlangeConnectTypeReverse(chainedItem0, chainedItem1, ref placementInfo, connectornode);
                    // Proxy case: a thin stainless route meets a pipe that is not thin stainless.
                    // A flange of the pipe's size is tried when both ports share the pipe's
                    // category but differ from the pipe's size.
                    if (chainedItem0 != null && chainedItem1 != null)       // フランジ補足ノッチは非配管管ではできないこと
                    {
                        if (pipesize.IsPipeCategory() && pipesize.IsPipeType())
                        {
                            if (!pipesize.IsSusthinPipeCategory() && routeSizeItem.Size.IsSusthinPipeCategory())
                            {
                                if (chainedItem0.Size.Category == chainedItem1.Size.Category && pipesize.Category == chainedItem0.Size.Category)
                                {
                                    if (!pipesize.Equals(chainedItem0.Size))
                                    {
                                        rebuildFullPath = true;
                                        var filepath = wfent.PartsFolderFullID;
                                        // The item path is the folder plus the inside size twice.
                                        // For example, inside 50 gives folder\50×50.
                                        var path = filepath + @"\" + pipesize.Inside.ToString() + "×" + pipesize.Inside.ToString();
                                        if (wfent.GetPartsItem(path) != null)
                                        {
                                            connectornode.SetWorkFullPath(path);
                                            connectornode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                            // When the sized flange is created, the port items are
                                            // read again and the flange is reversed. It is not
                                            // rebuilt afterwards.
                                            wfent = CreateJoint(connectornode, subset, layerID, size, ref notFindSize);
                                            if (wfent != null)// フランジ補足ノッチがRのパイプと一緒に生成された場合に違うサイズのフランジは反転しない仕様
                                            {
                                                var flangeInfo = connectornode.Movement.PartsAlignmentInfo;
                                                GetNotchCainedItem(connectornode, node, wfent.ChainedItems, ref chainedItem0, ref chainedItem1);
                                                FlangeConnectTypeReverse(chainedItem0, chainedItem1, ref flangeInfo, connectornode);
                                                rebuildFullPath = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (rebuildFullPath)
                {
                    // If the sized flange could not be created, null is returned and no rebuild
                    // happens.
                    if (wfent == null) return wfent;
                    connectornode.SetWorkFullPath(wfent.PartsFolderFullID);
                    connectornode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                    wfent = CreateJoint(connectornode, subset, layerID, size, ref notFindSize);
                }
                else
                {
                    // Unless IsVertical holds, the normal is recomputed to lie perpendicular to
                    // the joint vector, in the plane of the vector and item2Normal.
                    if (!placementInfo.Vector.IsVertical(item2Normal))
                    {
                        // For example, vector (1,0,0) and normal (1,0,1): the first cross product
                        // gives (0,-1,0) and the second gives (0,0,-1). Its component along the
                        // normal is negative, so the result is flipped to (0,0,1).
                        var vector = Point.Cross(placementInfo.Vector, item2Normal);
                        var unitp = vector.UnitVector();
                        var tempvector = Point.Cross(placementInfo.Vector, unitp);
                        var curVector = tempvector.UnitVector();
                        if (curVector.ComponentsOfVector(item2Normal) < 0)
                        {
                            curVector = -curVector;
                        }
                        item2Normal = curVector;
                    }

                    placementInfo.Normal = item2Normal;
                    connectornode.Movement.Set(placementInfo);
                    connectornode.Flag = ContainerNode.WorkFlag.Remake;
                    wfent = CreateJoint(connectornode, subset, layerID, size, ref notFindSize);
                }
            }
            return wfent;
        }

        /// <summary>
        /// Returns true when the caller should stop placing joints and remove the connector. This
        /// happens when either port item is null, or when the remaining route length has gone below
        /// zero.
        /// </summary>
        private bool AddNotch_CheckRouteLength(FacilityEntity? wfent, ChainedItem? chainedItem0, ChainedItem? chainedItem1,
        ChainedItem routeSizeItem, ContainerNode addnode, List<ContainerNode> list, ContainerNode targetNode, ref double routenodelength)
        {
            var check = true;

            if (!(chainedItem0 == null || chainedItem1 == null))
            {
                // オートレイアウトで渡されるroutenodelengthはまだ形状などが決まっていない状態で計算しているので
                // 上下水ポンピングラインのポンプサイズと軌道板の側溝の幅でバグが発生するので
                // ６０ｍｍ整数倍の加算ではなく配置した２コネクタ部品の軸線長さ分差し引くようにする
                if (chainedItem0.IsMoveStopSingleFollowConnectType() || chainedItem1.IsMoveStopSingleFollowConnectType())
                {
                    // routenodelength is passed by reference, so this deduction carries over to
                    // later joints. For example, 100 with port lengths 30 and 40 leaves 30.
                    routenodelength -= chainedItem0.Length + chainedItem1.Length;
                }

                if (routeSizeItem.IsElRackFittingConnectType())
                {
                    // Joints on a rack fitting route never end the loop here.
                    check = false;
                }
                else
                {
                    // Stops only when the length is below 0.001 without Calc.IsNearZero judging it
                    // zero, and no add node is given. For example, -5 stops, while 0 does not.
                    check = routenodelength < 0.001 && !Calc.IsNearZero(routenodelength) && addnode == null;

                    if (check && wfent != null && wfent.IsDuct())
                    {
                        // ダクトの処理でルートの管路長さを考慮して配置したらジョイントより長く作って2つ目の配置がはみ出るのを回避する
                        var cutLengthNodes = GetNodes_ToCutLengthNode(targetNode);
                        // For ducts with more than two cut-length nodes, the distance between the
                        // first and last nodes is measured after projecting both onto the route
                        // line.
                        if (cutLengthNodes != null && cutLengthNodes.Count > 2)
                        {
                            var lastPoint = cutLengthNodes[cutLengthNodes.Count - 1].Movement.OrignPoint;
                            var lastonline = targetNode.Movement.GetOnLinePoint(lastPoint);
                            var position = cutLengthNodes[0].Movement.OrignPoint;
                            var firstOnline = targetNode.Movement.GetOnLinePoint(position);
                            var connectorDis = firstOnline.Distance(lastonline);
                            var routeLine = targetNode.Movement.GetLine();
                            var routeDis = routenodelength;

                            // For example, a line length of 1000 and routenodelength of -20 allow
                            // 1020. A connector span of 1030 exceeds that, so placement continues.
                            if (connectorDis - (routeLine.Length() - routeDis) > 0.001)
                            {
                                check = false;
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return check;
        }

        /// <summary>
        /// Fills jointpaths from the node's full or relative work path, and sets fullpath when the
        /// full path is used. It also builds the starting port item when none is given and decides
        /// whether keepNotch stays set.
        /// </summary>
        private void AddNotch_GetProxyNotchPaths(ContainerNode targetNode, ContainerNode node, List<ContainerNode> list, List<string> jointpaths,
        Size pipesize, bool rev, ref bool fullpath, ref ChainedItem? item, ref bool keepNotch)
        {
            var i = list.Count - 2;
            var path = node.GetWorkFullPath(targetNode);
            if (string.IsNullOrEmpty(path))
            {
                path = node.GetWorkPath(targetNode);
            }
            else fullpath = true;

            if (!string.IsNullOrEmpty(path))
            {
                // Each '$'-separated part of the path becomes one joint path, empty parts
                // included.
                var ways = path.Split('$');
                for (var j = 0; j < ways.Length; j++)
                {
                    jointpaths.Add(ways[j]);
                }
            }
            else
            {
                // With no path, list.Count-2 empty entries are added. For example, a list of 4
                // gives 2. Each empty entry can still reuse a list node in AddNotch_GetNotchNode.
                for (; i > 0; i--)
                {
                    jointpaths.Add("");
                }
            }

            if (jointpaths.Count > 0)
            {
                // 別ルートが指示したノッチ医場がわかり、管路より内側に余計なノッチを入れてはねられた情報を渡した
                if (item == null)
                {
                    // The default item starts at the node's origin and points along the target's
                    // upper vector, or along its lower vector when rev is set.
                    item = new ChainedItem();
                    item.Point = node.Movement.OrignPoint;

                    if (!rev)
                        item.Vector = targetNode.Movement.UpperVector;
                    else
                        item.Vector = targetNode.Movement.LowerVector;

                    item.Normal = targetNode.Movement.Normal;
                    item.Size.Copy(pipesize);
                }

                var routenode = GetRouteNode_OtherRouteNode(node, targetNode);
                if(routenode != null )
                {
                    // The size of another route node attached to this node takes precedence over
                    // pipesize when that size is not empty.
                    var useRouteSize = GetSize(routenode, null);
                    if (!useRouteSize.IsEmpty())
                    {
                        item.Size.Copy(useRouteSize);
                    }
                }
            }

            // An explicit first joint path turns keepNotch off.
            if(keepNotch && jointpaths.Count > 0 && !(string.IsNullOrEmpty(jointpaths[0]))) keepNotch = false;

            // When the second-to-last node is already marked for rebuilding, keepNotch is turned
            // off and the list is cut down to its first path.
            if (list.Count > 2 && list[list.Count - 2].IsOnRemakeAttribute())
            {
                // すでに建て直しパスがセットされているノードのノッチでautolayoutで再生成やりなおしの直前の管路に
                // グラフィックス系がノッチをいれてしまうバグへの対応
                // 建て直し時はノッチを入れないように修正
                keepNotch = false;
                // すでにパスを持っている場合はバッドパスをセットしない
                if (jointpaths.Count > 1)
                {
                    while (jointpaths.Count > 1)
                    {
                        jointpaths.RemoveAt(jointpaths.Count - 1);
                    }
                }
            }

            GC.KeepAlive(this);
        }
    }
}
