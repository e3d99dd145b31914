/*
 * Builds new route runs of ContainerNode objects inside a Container from picked route points and
 * splices them into existing equipment or routes. The main CreateContainer overload checks the
 * purpose, parts subset and layer, turns the points into center points and builds nodes with
 * CreateNodes. It then repairs the start and end nodes, creates parts, reconnects joints and
 * finally rewrites connectID and connectNo so the caller can draw the next segment from the new
 * end. The shorter overloads fill in defaults and delegate to it, and the entity-based overload
 * first derives a CreateContainerArg and attribute from the connected entities. Many steps depend
 * on the current command name and on Application.Settings keys that are changed only for the
 * duration of RecoverStartNode.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>同一面移動ベクトルを取得します。</summary>
        /// <returns>成功したらtrue,失敗したらfalse</returns>
        public bool GetEqualSurfaceMoveVector(uint id, int offsetflag,
                                              ref List<ContainerNode> nodes,
                                              ref Point moveVector)
        {
            // The five-argument overload is always called with true as its third argument, and the
            // extra ref flag it reports is discarded, so callers of this form only see the nodes
            // and the vector.
            bool flg = false;
            return GetEqualSurfaceMoveVector(id, offsetflag, true,
                                             ref nodes, ref moveVector, ref flg);
        }

        /// <summary>GetEqualSurfaceParentRouteVector</summary>
        public Point GetEqualSurfaceParentRouteVector(uint id)
        {
            ContainerNode node;
            // Stays the zero vector when the node is missing, when the node is itself a route, or
            // when fewer than two nodes are collected toward the route.
            Point routeVector = new Point(0.0, 0.0, 0.0);
            node = GetNode(id);
            if ((node != null) && (node.Movement.IsRoute() == false))
            {
                List<ContainerNode> nodes = null;
                // The parent side is preferred; branch node 0 is used only when the node has no
                // parent, and if neither exists nodes stays null and the zero vector is returned.
                if (node.Parent != null)
                {
                    nodes = node.Parent.GetNodesToRouteNodeOfOtherNodeSide(node);
                }
                else if (node.GetBranchNode(0) != null)
                {
                    nodes = node.GetBranchNode(0).GetNodesToRouteNodeOfOtherNodeSide(node);
                }
                if ((nodes != null) && (nodes.Count > 1))
                {
                    // All three inputs come from the last node of the collected list, which is the
                    // node reached at the route end, not from the requested node itself.
                    Point defVector = nodes[nodes.Count - 1].Movement.YVector;
                    Point normal = nodes[nodes.Count - 1].Movement.Normal;
                    Point vector = nodes[nodes.Count - 1].Movement.Vector;
                    routeVector = GetEqualSurfaceLVector(vector, normal, defVector);
                }
            }
            // GC.KeepAlive keeps this instance reachable until this point; the same call is
            // repeated before most returns in this file.
            GC.KeepAlive(this);
            return routeVector;
        }

        /// <summary>Containerから直管を削除します。</summary>
        /// <param name="node">削除する直管</param>
        /// <param name="list">戻り値のノードリスト</param>
        public void RemoveNodeOfList(ContainerNode node,
                                             List<ContainerNode> list)
        {
            // An empty list returns at once without calling Backup, so nothing is recorded and
            // nothing is removed.
            if (list.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // Backup runs before the removal so the state before any node is taken out is kept.
            Backup();
            RemoveNodeIncludeLastNode(node, list);
        }

        /// <summary>
        /// Creates a new entity from this one and casts it to Container, which throws if
        /// CreateEntity returns another type; the new container gets topNode as its root, stamps
        /// its own ID on the nodes, then builds its parts with layer 0 and no size.
        /// </summary>
        private DbEntity CreateContainer(ContainerNode topNode)
        {
            DbEntity entity = CreateEntity(this);
            Container container = (Container)entity;
            container.Nodes = topNode;
            container.SetEntityContainerID(container.ID);
            container.CreateParts(0, null);
            GC.KeepAlive(this);
            return entity;
        }

        /// <summary>Container作図ルーチン</summary>
        public bool CreateContainer(CreateContainerArg data,
                                    PointArray routePoints,
                                    ref uint connectID,
                                    ref Int16 connectNo,
                                    uint lastconnectID,
                                    Int16 lastconnectNo,
                                    List<uint> sizeList,
                                    ref ContainerNode exchangeNode,
                                    ref bool addRoute,
                                    ref ChainedItems sizeItems,
                                    List<uint> remakeEntList,
                                    List<ContainerNode> retRoutes,
                                    List<ContainerNode> retCreateRoutes)
        {
            ContainerNode endexchangeNode = null;
            PartsSubSet pipe = null;
            bool separateError = false;
            string shapeName1;
            string shapeName2;
            // Backup is taken before any input check, so even the early false returns happen after
            // a backup.
            Backup();
            // Both outputs are reset here so every failure path leaves the caller with null size
            // items and addRoute false unless the recovery steps below set them.
            sizeItems = null;
            addRoute = false;
            // CreateRoute前接続ノードの始点
            uint preconID = connectID;
            // The original start ID and its computed vector are kept because connectID is
            // overwritten at the end; both are handed to
            // CreateContainer_GetCreatedNodesForPipingCreate along with the end pair.
            Point preconvector1 = default(Point);
            CreateContainer_CreateConnectNodePointForPipingCreate(preconID, connectNo, ref preconvector1);
            // CreateRoute前接続ノードの終点
            uint prelconID = lastconnectID;
            Point prelconvector1 = default(Point);
            CreateContainer_CreateConnectNodePointForPipingCreate(lastconnectID, lastconnectNo, ref prelconvector1);

            // ダクトならその属性をとっておく
            Purpose purpose = FindEntity(this.CommonAttribute.PurposeID) as Purpose;
            // When the attribute has no parts subset yet (ID 0), the purpose's subset is written
            // into it before the subset is looked up.
            if (purpose != null)
            {
                if (this.CommonAttribute.PartsSubSetID == 0)
                {
                    this.CommonAttribute.PartsSubSetID = purpose.SubSetID;
                }
            }
            pipe = FindEntity(this.CommonAttribute.PartsSubSetID) as PartsSubSet;

            // Any missing input, fewer than two route points, an empty pipe subset or layer 0
            // aborts; connectID and connectNo are zeroed so the caller does not continue from a
            // stale connection.
            if ((data == null) || (routePoints.Count < 2) || (purpose == null) || (pipe == null) || (pipe.IsEmptyPipeParts()) || (this.CommonAttribute.LayerID == 0))
            {
                connectID = 0;
                connectNo = 0;
                return false;
            }

            // Debug output is written only when at least one end of the run is connected.
            if (Application.Debug)
            {
                if ((connectID != 0) || (lastconnectID != 0))
                {
                    Application.Message.Debug("DbMessage", "CreateContainer = connectID " + connectID.ToString() +
                        	          "(" + connectNo.ToString() +
                                      ") - lastconnectID " + lastconnectID.ToString() +
                                      "(" + lastconnectNo.ToString() +
                                      ")  points = " + routePoints[0].ToString() +
                                      "----" + routePoints[1].ToString());
                }
            }

            // When both ends name the same entity, the end connection is dropped and only the
            // start connection is used.
            if (connectID == lastconnectID)
            {
                lastconnectID = 0;
                lastconnectNo = 0;
            }
            // Center points are derived from the picked points with the requested vertical
            // alignment and size; the last two are read below as the end point and its preceding
            // point.
            PointArray starts = CreateCenterPoints(routePoints, data.AlignmentV, data.Size);
            SetModuleDataToCommonAttribute(connectID);
            Point veclast = starts[starts.Count - 2];
            Point lastpoint = starts[starts.Count - 1];
            // When the module check returns false for the end entity at the last point, the end
            // connection is cleared and the run is drawn with a free end.
            if (!IsAddProhibitionByModule(FindFacilityEntity(lastconnectID),
                                          lastconnectNo,
                                          lastpoint,
                                          veclast))
            {
                lastconnectID = 0;
                lastconnectNo = 0;
            }
            List<ContainerNode> nodelist = null;
            // CreateNodes returns the nodes for the new run and fills endexchangeNode through ref
            // for RecoverEndNode later.
            nodelist = CreateNodes(data,
                                   starts,
                                   connectID,
                                   connectNo,
                                   lastconnectID,
                                   lastconnectNo,
                                   CommonAttribute,
                                   ref endexchangeNode);
            
            // No nodes means nothing could be built, so the method fails.
            if ((nodelist == null) || (nodelist.Count == 0))
            {
                GC.KeepAlive(this);
                return false;
            }
            // A single node that is only a route also counts as failure.
            if ((nodelist.Count == 1) && (nodelist[0].Movement.IsRoute() == true))
            {
                GC.KeepAlive(this);
                return false;
            }
            // The start connection node has its free chained item vector reset and its bend route
            // parameters and rack parts ID updated.
            if (connectID != 0)
            {
                ContainerNode conNode = GetNode(connectID);
                SetFreeChainedItemVector(conNode, null);
                SetWorkBendRouteParameter(conNode);
                ReviseELRackPartsIDForSubset(conNode);
            }
            if (lastconnectID != 0)
            {
                ContainerNode conNode = GetNode(lastconnectID);
                SetFreeChainedItemVector(conNode, null);
                // Bend route parameters are set on the end node only when there is no start
                // connection, so at most one end gets them.
                if (connectID == 0)
                {
                    SetWorkBendRouteParameter(conNode);
                }
                ReviseELRackPartsIDForSubset(conNode);
            }
            //P&IDの場合で単線表示のとき、一本の場合は上下左右の簡易表示を行う
            if ((nodelist.Count == 1) && (Application.PlanMode) && (data.Viewport != null))
            {
                // The single-line hide mark is updated only for one-node runs in plan mode with a
                // viewport.
                uint vportID = data.Viewport.ID;
                UpdateSinglelineHideMark(vportID, nodelist[0]);
            }
            // With parts creation on and a route node first, the main node on the far side of the
            // second node is flagged RemakeSize so its size is rebuilt.
            if (data.CreatePartsFlag == true)
            {
                if ((nodelist.Count > 1) && (nodelist[0].Movement.IsRoute()))
                {
                    ContainerNode mainNode = nodelist[0].GetMainNodeOfOtherMainNodeSide(nodelist[1]);
                    if (mainNode != null)
                    {
                        mainNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                    }
                }
            }
            else if ((nodelist.Count > 1) && (nodelist[0].Movement.IsRoute()))
            {
                //空調ダクト作図のバグ修正。
                //リストの0番目がルートノード、機器器具用共通STはONのままだが、
                //ダクト作図機能で開始をクリックすると、リストは0番目がルートノード、
                //表で機器器具等設定がONのままだが、
                //終了をクリックするとリストは0番目がパーツ生成ノードになる。
                //そのため、並べ替えができなく作図されない。
                //パーツ生成OFFの場合で、0番目がルートノードのときにダクト作図フラグを立てる。
                if (IsEqualCommandName("Cmd.Facility.PipingCreate"))
                {
                    // Only set under the PipingCreate command; other commands leave the default
                    // duct parameter flag alone.
                    DuctJoint.UseDefaultDuctParameter = true;
                }
            }

            // 開始接続点のチェック
            ContainerNode topnode = nodelist[nodelist.Count - 1];
            // static_model turns false only when the last node is new (ID 0) and the command is
            // PipingCreate; dynamicmodel later decides whether joint reconnection runs.
            Boolean static_model = true;
            if (nodelist[nodelist.Count - 1].ID == 0)
            {
                if (IsEqualCommandName("Cmd.Facility.PipingCreate"))
                {
                    static_model = false;
                }
            }

            Boolean dynamicmodel = !static_model;

            // 終了側が指定されてない場合はParent側
            ContainerNode parentNode = null;
            // parentNode is the node whose ID becomes the next connectID at the end. With no end
            // connection it is the last node; with one it is used only if the last node is new and
            // has exactly one neighbour.
            if (lastconnectID == 0)
            {
                parentNode = nodelist[nodelist.Count - 1];
            }
            else
            {
                ContainerNode lastNode = nodelist[nodelist.Count - 1];
                if ((lastNode.ParentNodeCount + lastNode.BranchNodeCount == 1) &&
                     (nodelist[nodelist.Count - 1].ID == 0))
                {
                    parentNode = nodelist[nodelist.Count - 1];
                }
            }
            // A negative port number from the caller is replaced by a real one only for an
            // existing, fixed, non-route end node. Example: connectNo -1 on existing equipment
            // becomes the port that faces nodelist[1]. These values feed the canvas and L90 steps
            // below.
            Int16 new_connectNo = connectNo;
            Int16 new_lastconnectNo = lastconnectNo;
            if (nodelist.Count > 1)
            {
                if ((new_connectNo < 0) &&
                    (nodelist[0].IsRoute() == false) &&
                    (nodelist[0].Movement.CanChangeParts() == false) &&
                    (nodelist[0].ID != 0))
                {
                    new_connectNo = (Int16)nodelist[0].GetPortNo(nodelist[1]);
                }
                if ((lastconnectNo < 0) &&
                    (nodelist[nodelist.Count - 1].IsRoute() == false) &&
                    (nodelist[nodelist.Count - 1].Movement.CanChangeParts() == false) &&
                    (nodelist[nodelist.Count - 1].ID != 0))
                {
                    new_lastconnectNo = (Int16)nodelist[nodelist.Count - 1].GetPortNo(nodelist[nodelist.Count - 2]);
                }
            }
            // Order matters: the list may be reversed twice, SetSubsetIDByPriority may replace
            // pipe through ref, and the cardboard duct move then works with that pipe.
            ReverseListForDuctWedgeNode(nodelist);
            ReverseListForRefrigerantPipe(nodelist, connectID, lastconnectID, pipe, data);
            SetSubsetIDByPriority(nodelist, ref pipe);
            MoveRectCardboardDuctPartsByThickness(connectID, connectNo, lastconnectID, lastconnectNo, nodelist, ref pipe);
            // nodelist2 is a scratch list shared with RecoverStartNode and RecoverEndNode and
            // reused later for port-side node lists.
            List<ContainerNode> nodelist2 = new List<ContainerNode>();
            Boolean nonameflag = false;
            Boolean existNC18 = false;
            // Both shape names start empty; the recovery calls can set them, and a value of "L90"
            // triggers CreateContainer_90LTo45L later.
            shapeName1 = "";
            shapeName2 = shapeName1;
            // Start-node recovery runs only for runs of more than two nodes.
            if (nodelist.Count > 2)
            {
                // The current TiltMax (2.0 when unset) is saved, TiltMax is raised to 89.999 and
                // StartNodeFlag is set just for RecoverStartNode; both exit paths restore TiltMax
                // and remove StartNodeFlag so the settings do not stay changed.
                double oldtilt = Application.Settings.GetDouble("StaticSettings.Facility.TiltMax", 2.0000000000000000);
                Application.Settings.SetDouble("StaticSettings.Facility.TiltMax", 89.999000000000000);
                Application.Settings.SetBoolean("StaticSettings.Facility.StartNodeFlag", true);
                if (!RecoverStartNode(nodelist, pipe, data, lastconnectID, nodelist2, ref addRoute, ref nonameflag, ref existNC18, ref shapeName1))
                {
                    Application.Settings.Remove("StaticSettings.Facility.StartNodeFlag");
                    Application.Settings.SetDouble("StaticSettings.Facility.TiltMax", oldtilt);
                    GC.KeepAlive(this);
                    return false;
                }
                Application.Settings.Remove("StaticSettings.Facility.StartNodeFlag");
                Application.Settings.SetDouble("StaticSettings.Facility.TiltMax", oldtilt);
            }
            // exchangeNode is cleared so it only reports what RecoverEndNode sets.
            exchangeNode = null;
            if (nodelist.Count > 0)
            {
                if (!RecoverEndNode(nodelist, pipe, data, endexchangeNode, nodelist2, ref addRoute, ref nonameflag, existNC18, ref exchangeNode, ref shapeName2))
                {
                    return false;
                }
            }

            // When the exchanged node's entity has chained items, they are copied into a new
            // sizeItems, and each item's size is refreshed from the last node on that port's side:
            // its WorkSize top entry if present, otherwise that entity's Size.
            ContainerNode changenode = exchangeNode;
            if (changenode != null)
            {
                FacilityEntity ent = FindFacilityEntity(changenode);
                if ((ent != null) && (ent.ChainedItems != null) && (ent.ChainedItems.Count > 0))
                {
                    sizeItems = new ChainedItems();
                    sizeItems.Copy(ent.ChainedItems);
                    foreach (ChainedItem sitem in sizeItems.Values)
                    {
                        nodelist2 = exchangeNode.GetNodesOfPortNoSide(sitem.No);
                        // Ports whose side has fewer than two nodes keep the copied size
                        // unchanged.
                        if ((nodelist2 != null) && (nodelist2.Count > 1))
                        {
                            if ((nodelist2[nodelist2.Count - 1].WorkSize != null) && (nodelist2[nodelist2.Count - 1].WorkSize.Count > 0))
                            {
                                sitem.Size.Copy(nodelist2[nodelist2.Count - 1].WorkSize.Peek());
                            }
                            else
                            {
                                ent = FindFacilityEntity(nodelist2[nodelist2.Count - 1]);
                                if ((ent != null) && (ent.Size != null))
                                {
                                    sitem.Size.Copy(ent.Size);
                                }
                            }
                        }
                    }
                }
            }


            // ダクト：S字曲がりのカット処理　その１

            if ((nodelist.Count > 2) &&
                (nodelist[0].Movement.IsRoute() == false) &&
                (nodelist[0].Movement.CanTurn() == true) &&
                (nodelist[0].ID != 0) &&
                (nodelist[0].IsShapeS()) &&
                (IsCutLengthNode(Database, nodelist[0]) == false) &&
                (IsEqualCommandName("Cmd.Facility.PipingCreate")))
            {
                // This S-shape cut step applies only when the first node is an existing, turnable,
                // non-route S shape that is not a cut-length node, under PipingCreate.
                ContainerNode routePool = null;
                ContainerNode routeNode = null;
                ChainedItem sideItem = null;
                FacilityEntity ent = FindFacilityEntity(nodelist[0]);
                // The search runs only when the entity's chained items are not all the same size
                // according to the document size table.
                if ((ent != null) && (ent.ChainedItems != null) && (!ent.ChainedItems.IsAllSameSize(Size.GetSizeTable(DocumentSettings))))
                {
                    // Each port is walked to its route node; a path qualifies when it does not
                    // pass through nodelist[1] and ends at a route node with more than one branch.
                    // routeNode and routePool are overwritten on every qualifying path, and the
                    // loop stops at the first one that yields a side item.
                    for (int index = 0; index < (nodelist[0].ParentNodeCount + nodelist[0].BranchNodeCount); index++)
                    {
                        nodelist2 = nodelist[0].GetNodesToRouteNode(index);
                        if ((nodelist2 != null) && (nodelist2.Count > 1))
                        {
                            if ((nodelist2.Contains(nodelist[1]) == false) &&
                                (nodelist2[nodelist2.Count - 1].BranchNodeCount > 1))
                            {
                                routeNode = nodelist2[nodelist2.Count - 1];
                                routePool = routeNode.GetBranchNode(routeNode.BranchNodeCount - 1);
                                sideItem = GetChainedItem(nodelist2[nodelist2.Count - 2], nodelist2[nodelist2.Count - 1]);
                                if (sideItem != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                // The bump item comes from a hopper-type duct on the last branch if there is one,
                // otherwise from the wedge branch route node of that branch.
                ChainedItem bumpSideItem = null;
                if ((routePool != null) && (sideItem != null))
                {
                    DuctJoint duct = FindFacilityEntity(routePool) as DuctJoint;
                    if ((duct != null) &&
                        ((duct.IsBumpHopper() == true) || (duct.IsCubeCylinderBumpHopper() == true)))
                    {
                        bumpSideItem = duct.GetBumpChainItem();
                    }
                    else
                    {
                        ContainerNode WedgedBranchRouteNode = routePool.GetWedgeBranchRouteNode();
                        if (WedgedBranchRouteNode != null)
                        {
                            bumpSideItem = GetChainedItem(WedgedBranchRouteNode);
                        }
                    }
                    //分岐ルートの接続点
                    if (bumpSideItem != null)
                    {
                        // connectp is the side item's point projected onto the route line;
                        // bumpLine joins the bump item's side points taken in the minus and plus
                        // route directions, both projected onto the same line.
                        Point connectp = routeNode.Movement.GetOnLinePoint(sideItem.Point);

                        Point bmpbp1;
                        Point bmpbp2 = -routeNode.Movement.Vector;
                        Point bmpbp3 = bumpSideItem.GetSidePoint(bmpbp2);
                        Point bmpbp4 = routeNode.Movement.GetOnLinePoint(bmpbp3);
                        Point bmpbp5 = routeNode.Movement.Vector;
                        Point bmpbp6 = bumpSideItem.GetSidePoint(bmpbp5);
                        Point bmpbp7 = routeNode.Movement.GetOnLinePoint(bmpbp6);
                        Line bumpLine = new Line(bmpbp7, bmpbp4);
                        // The move stays allowed when connectp lies on bumpLine; otherwise it is
                        // allowed only when the offset from bumpLine.S has a positive component
                        // along the side item's vector.
                        bool moveFlag = true;
                        if (bumpLine.IsOnLine(connectp) == false)
                        {
                            Point vec = connectp - bumpLine.S;
                            double comp = vec.ComponentsOfVector(sideItem.Vector);
                            if (!(comp > 0))
                            {
                                moveFlag = false;
                            }
                        }
                        if (moveFlag)
                        {
                            // The bump item's point is replaced by its side point opposite the
                            // side item's vector, so the item itself is changed here.
                            bmpbp1 = -sideItem.Vector;
                            Point bumppoint = bumpSideItem.GetSidePoint(bmpbp1);
                            bumpSideItem.Point = bumppoint;
                            bumppoint = bumpSideItem.Project(connectp) - connectp;
                            Point vec0 = -sideItem.Vector;
                            Double comp0 = bumppoint.ComponentsOfVector(vec0);
                            // comp0 is how far the projected point lies against the side item's
                            // vector. Example: comp0 50 moves the first node 50 units opposite
                            // that vector and then trims it; zero or negative leaves it in place.
                            if (comp0 > 0)
                            {
                                Point movep = -sideItem.Vector * comp0;
                                MoveNode(nodelist[0], movep);
                                TrimNode(nodelist[0]);
                            }
                        }
                    }
                }
            }

            // Runs for every run, after the optional S-shape cut, with the first node and the
            // original last node.
            CreateContainer_MoveModuleNod(connectID, lastconnectID, nodelist[0], topnode);

            // actionMKMR is true under the Paste command, which the entity-based overload sets
            // when it gets a parts subset; actionLine is true under PipingCreate.
            bool actionMKMR = IsEqualCommandName("Cmd.Common.Paste");
            bool actionLine = IsEqualCommandName("Cmd.Facility.PipingCreate");

            // 共通属性を復元する
            FacilityCommonAttribute attr = this.CommonAttribute;
            // A copy of the common attribute is kept for the clean-out and bend attribute steps at
            // the end of the method.
            FacilityCommonAttribute commonAttr = new FacilityCommonAttribute();
            commonAttr.Copy(attr);

            // Skipped when recovery set nonameflag. Otherwise the start connection node outside
            // the new run may have its reverse flag flipped, only when its chained item count
            // equals its neighbour count and the entity's direction item number is not 3.
            if (!nonameflag)
            {
                // 作図始点が機器の時、接続するノードを作図の始点ノードにする
                ContainerNode connectnode = null;
                if (this.Nodes != null)
                {
                    uint sentch = connectID;
                    if (sentch != 0)
                    {
                        connectnode = GetNode(sentch);
                    }
                }
                if ((connectnode != null) && (nodelist.Contains(connectnode) == false))
                {
                    if (IsSameReverseFlagForPortNo(connectnode) == false)
                    {
                        FacilityEntity entity = FindFacilityEntity(connectnode);
                        if ((entity != null) && (entity.ChainedItems != null))
                        {
                            Int32 count = connectnode.ParentNodeCount + connectnode.BranchNodeCount;
                            if (entity.ChainedItems.Count == count)
                            {
                                if (entity.GetDirectionChainedItemNo(CurrentViewport) != 3)
                                {
                                    // The flag is inverted: false becomes 1 (true) and true
                                    // becomes 0 (false).
                                    byte newReverse = (byte)((connectnode.Movement.ReverseFlag == false) ? 1 : 0);
                                    connectnode.Movement.Set(newReverse != 0);
                                }
                            }
                        }
                    }
                }
            }
            // 新しいパーツエンティティから接続点の向きを作成する。
            Boolean ret = CreateParts(CommonAttribute.LayerID, data.Size, false);
            // A failed container check clears the work data before returning false.
            if (!ErrorChackContainer())
            {
                ClearWorkData();
                return false;
            }
            // connectnode1 is the node found in the new run, falling back to the last node; it is
            // the reference point for destinations, separation and the output route lists.
            ContainerNode connectnode1 = FindNode(nodelist, true, false);
            if (connectnode1 == null && nodelist.Count > 0)
            {
                connectnode1 = nodelist[nodelist.Count - 1];
            }


            // 作成したパーツエンティティがShapeFlexibleの場合エラー
            if (ret)
            {
                // The flexible-shape check runs only when CreateParts succeeded.
                if (IsShapeFlexibleErr(connectnode1, nodelist))
                {
                    ClearWorkData();
                    return false;
                }
            }
            SetDestinationToEntitys(data.Destination, connectnode1);

            // Remake IDs reported by this container are merged into the caller's list without
            // duplicates; entries with no node are removed again further down.
            if (remakeEntList != null)
            {
                List<uint> remakeent = GetRemakeEntList();
                if ((remakeent != null) && (remakeent.Count > 0))
                {
                    foreach (uint eid in remakeent)
                    {
                        if (remakeEntList.Contains(eid) == false)
                        {
                            remakeEntList.Add(eid);
                        }
                    }
                }
            }

            // Work data is cleared on the success path too, after the remake list has been read.
            ClearWorkData();

            // Joint reconnection runs for new nodes drawn under PipingCreate or for pasting, and
            // only for a last node that is a joint and not a proxy.
            if ((dynamicmodel == true) || (actionMKMR == true))
            {
                if (nodelist[nodelist.Count - 1].IsJoint())
                {
                    if (nodelist[nodelist.Count - 1].Movement.IsProxy() == false)
                    {
                        ContainerNode node1 = null;
                        ContainerNode node2 = null;
                        ContainerNode node3 = nodelist[nodelist.Count - 1];
                        // node1 and node2 are filled only for a joint with exactly two neighbours;
                        // otherwise both stay null and IsConnectRouteNode decides whether anything
                        // follows.
                        if ((node3.ParentNodeCount + node3.BranchNodeCount) == 2)
                        {
                            node1 = nodelist[nodelist.Count - 1].GetRouteNodeOfBranchSide(0);
                            node2 = nodelist[nodelist.Count - 1].GetRouteNodeOfParentSide();
                            // With no parent-side route node, branch 0 becomes node2 and branch 1
                            // becomes node1.
                            if (node2 == null)
                            {
                                node2 = node1;
                                node1 = nodelist[nodelist.Count - 1].GetRouteNodeOfBranchSide(1);
                            }
                        }
                        if ((IsConnectRouteNode(node2, node1)) && (pipe != null))
                        {
                            if (pipe.IsDuct() == false)
                            {
                                if (connectnode1 != null)
                                {
                                    // The nodes are swapped so that connectnode1, when it is one
                                    // of them, ends up as node2.
                                    if (ReferenceEquals(connectnode1, node1))
                                    {
                                        node1 = node2;
                                        node2 = connectnode1;
                                    }
                                }
                                if (actionMKMR)
                                {
                                    // When pasting, the two route nodes exchange IDs before they
                                    // are connected.
                                    uint cid = node2.ID;
                                    node2.ID = node1.ID;
                                    node1.ID = cid;
                                }

                                // The main node on the joint's other side is looked up before
                                // ConnectNode changes the links; if one is found it replaces the
                                // joint at the end of nodelist so later steps use it.
                                ContainerNode rval = GetMainNode_OtherMainNode(node1, nodelist[nodelist.Count - 1]);
                                ConnectNode(nodelist[nodelist.Count - 1], node1, node2);
                                // exchangeNode is cleared when it was the joint, so the clean-out
                                // step below does not use it.
                                if (ReferenceEquals(exchangeNode, nodelist[nodelist.Count - 1]))
                                {
                                    exchangeNode = null;
                                }
                                if (rval != null)
                                {
                                    nodelist.RemoveAt(nodelist.Count - 1);
                                    nodelist.Add(rval);
                                }
                                SeparateNodes(true, ref separateError);
                                // When separating fails, an error is stocked and the method fails
                                // after parts were already created.
                                if (separateError)
                                {
                                    Application.Message.Stock.Error("ルートを接続すると機器器具と接続が外れるため、" +
                                        			 "接続できません。ルートの角度が補整できませんでした。");
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                            else
                            {
                                // For ducts that are not rectangular, circular or polygon
                                // cardboard, an S-shaped last node is switched to "S(S)" and
                                // flagged for an unconditional remake.
                                if ((pipe != null) &&
                                    (pipe.IsRectDuct() == false) &&
                                    (pipe.IsCircleDuct() == false))
                                {
                                    if (pipe.IsPolygonCardboardDuct() == false)
                                    {
                                        if (nodelist[nodelist.Count - 1].ShapeType == "S")
                                        {
                                            nodelist[nodelist.Count - 1].Movement.Set("S(S)");
                                            nodelist[nodelist.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Canvas nodes are added at both connection ends only under PipingCreate, using the
            // port numbers worked out earlier.
            if (data.AddCanvas == true)
            {
                if (actionLine)
                {
                    CreateContainer_AddCanvas(GetNode(connectID), new_connectNo);
                    CreateContainer_AddCanvas(GetNode(lastconnectID), new_lastconnectNo);
                }
            }

            // A connection end whose recovery reported an "L90" shape is passed to
            // CreateContainer_90LTo45L with its port number.
            if (actionLine)
            {
                if (shapeName1 == "L90")
                {
                    CreateContainer_90LTo45L(GetNode(connectID), new_connectNo);
                }
                if (shapeName2 == "L90")
                {
                    CreateContainer_90LTo45L(GetNode(lastconnectID), new_lastconnectNo);
                }
            }

            SeparateCreateParts(connectnode1);

            if (remakeEntList != null)
            {
                // Removing at i and then stepping back keeps the element that shifts into position
                // i from being skipped.
                for (int i = 0; i < remakeEntList.Count; i++)
                {
                    if (GetNode(remakeEntList[i]) == null)
                    {
                        remakeEntList.RemoveAt(i);
                        i--;
                    }
                }
            }
            // sizeList may be null, as the entity-based overload passes it.
            GetRouteInfomationTextList(nodelist, data.TextMode, sizeList);

            // 空調ダクトで配管されたものがバンドであれば機器作図し　終了側点に機器を伸ばす
            changenode = exchangeNode;
            // When the exchanged node is fixed and no longer in the container, the neighbour of
            // connectnode1 inside the new run becomes the exchange node and sizeItems is dropped;
            // if both parent and branch 0 qualify, branch 0 wins because it is checked second.
            if ((changenode != null) && (changenode.Movement.CanChangeParts() == false) &&
                (GetNode(exchangeNode.ID) == null) && (connectnode1 != null))
            {
                if ((connectnode1.Parent != null) && (nodelist.Contains(connectnode1.Parent)))
                {
                    exchangeNode = connectnode1.Parent;
                    sizeItems = null;
                }
                if ((connectnode1.GetBranchNode(0) != null) && (nodelist.Contains(connectnode1.GetBranchNode(0))))
                {
                    exchangeNode = connectnode1.GetBranchNode(0);
                    sizeItems = null;
                }
            }

            // A clean-out is added at the exchange node with the cap shape and the saved attribute
            // copy.
            CreateContainer_AddCleanOut(exchangeNode, data.CapShapePath, commonAttr);

            // 始点が穴あき蓋エルボ形状の場合で、終点が接続しルートの時
            if ((lastconnectID != 0) && (!string.IsNullOrEmpty(data.TopCapShapePath)))
            {
                // The top cap is added at the first node only when the run is connected at its
                // end, a top cap shape path is given and the first node is not the exchange node
                // already capped above.
                if (!ReferenceEquals(exchangeNode, nodelist[0]))
                {
                    if (Application.Debug)
                    {
                        Application.Message.Debug("DbMessage", "arg->ShapePath = " + data.ShapePath + " ,  arg->TopShapePath = " + data.TopShapePath);
                        Application.Message.Debug("DbMessage", "arg->CapShapePath = " + data.CapShapePath + " ,  arg->TopCapShapePath = " + data.TopCapShapePath);
                        Application.Message.Debug("DbMessage", "exchangeNode->ID = " + exchangeNode.ID +
                        " , exchangeNode->ShapeType = " + exchangeNode.ShapeType);
                        for (int i = 0; i < nodelist.Count; i++)
                        {
                            Application.Message.Debug("DbMessage", "nodelist[" + i + "]->ID = " + nodelist[i].ID + ", nodelist[" + i + "]->ShapeType = " + nodelist[i].ShapeType);
                        }
                    }
                    CreateContainer_AddCleanOut(nodelist[0], data.TopCapShapePath, commonAttr);
                }
            }

            // sentID keeps the original start ID because connectID is rewritten next.
            uint sentID =  connectID;
            ContainerNode connectNode = null;
            // 新しい接続IDを計算
            connectID = 0;
            connectNo = 0;
            // The new connectID is parentNode's ID with port 0. When that ID is 0 or parentNode
            // has one neighbour, its route node 0 is used instead, with port 2 if parentNode lies
            // on its branch side and 1 otherwise. With no parentNode both outputs stay 0.
            if (parentNode != null)
            {
                connectID = parentNode.ID;
                connectNo = 0;
                // 機器自体をIDにしない設定で、親ルートから伸ばしているとき
                if ((connectID == 0) || (parentNode.ParentNodeCount + parentNode.BranchNodeCount == 1))
                {
                    connectNode = parentNode.GetRouteNode(0);
                    if (connectNode != null)
                    {
                        connectID = connectNode.ID;
                        if (connectNode.IsBranchSide(parentNode))
                        {
                            connectNo = 2;
                        }
                        else
                        {
                            connectNo = 1;
                        }
                    }
                }
            }

            if (retRoutes != null)
            {
                // The returned routes are built from the connect node, the top node, connectnode1
                // and the original start ID.
                retRoutes.AddRange(CreateContainer_GetCreateRouteNodes(connectNode, topnode, connectnode1, sentID, true));
            }

            if (retCreateRoutes != null)
            {
                CreateContainer_GetCreatedNodesForPipingCreate(connectnode1, preconID, preconvector1, prelconID, prelconvector1, retCreateRoutes);
            }
            // When no route node was chosen above, connectnode1 becomes the node whose attributes
            // may be unified.
            if (connectNode == null)
            {
                connectNode = connectnode1;
            }
            // A non-route node stops here with success unless its entity is a pipe bend; routes
            // and pipe bends get their bend route attributes unified with the saved copy.
            if (connectNode.IsRoute() == false)
            {
                FacilityEntity ent = FindFacilityEntity(connectNode);
                if ((ent == null) || (ent.IsPipeBend() == false))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            AttributeUnificationBendRouteNodes(connectNode, commonAttr);
            GC.KeepAlive(this);
            return true;
        }
        public bool CreateContainer(CreateContainerArg data,
                            PointArray routePoints,
                            ref uint connectID,
                            ref Int16 connectNo,
                            uint lastconnectID,
                            Int16 lastconnectNo,
                            List<uint> sizeList,
                            ref ContainerNode exchangeNode,
                            ref bool addRoute,
                            ref ChainedItems sizeItems,
                            List<uint> remakeEntList,
                            List<ContainerNode> retRoutes)
        {
            // Same as the full overload with no list of created routes.
            return CreateContainer(
                data,
                routePoints,
                ref connectID,
                ref connectNo,
                lastconnectID,
                lastconnectNo,
                sizeList,
                ref exchangeNode,
                ref addRoute,
                ref sizeItems,
                remakeEntList,
                retRoutes,
                null);
        }
        public bool CreateContainer(CreateContainerArg data,
                    PointArray routePoints,
                    ref uint connectID,
                    ref Int16 connectNo,
                    uint lastconnectID,
                    Int16 lastconnectNo,
                    List<uint> sizeList,
                    ref ContainerNode exchangeNode,
                    ref bool addRoute,
                    List<uint> remakeEntList)
        {
            List<ContainerNode> retRoutes = null;
            ChainedItems sizeItems = null;
            // Passes null route output and a local size item holder, so the copied chained items
            // are discarded.
            return CreateContainer(
                data,
                routePoints,
                ref connectID,
                ref connectNo,
                lastconnectID,
                lastconnectNo,
                sizeList,
                ref exchangeNode,
                ref addRoute,
                ref sizeItems,
                remakeEntList,
                retRoutes);
        }
        public bool CreateContainer(CreateContainerArg data,
                                    PointArray routePoints,
                                    ref uint connectID,
                                    ref Int16 connectNo,
                                    uint lastconnectID,
                                    Int16 lastconnectNo,
                                    List<uint> sizeList)
        {
            bool addRoute = false;
            ChainedItems sizeItems;
            ContainerNode exchangeNode = null;
            // A fresh remake list is passed so remake IDs are gathered but not returned;
            // exchangeNode, addRoute and sizeItems are also local and discarded.
            List<uint> remakeEntList = new List<uint>();
            List<ContainerNode> retRoutes = null;
            sizeItems = null;
            return CreateContainer(
                data,
                routePoints,
                ref connectID,
                ref connectNo,
                lastconnectID,
                lastconnectNo,
                sizeList,
                ref exchangeNode,
                ref addRoute,
                ref sizeItems,
                remakeEntList,
                retRoutes);
        }
        /// <summary>Container離線作図ルーチン</summary>
        /// <param name="connectEnt">接続対象のエンティティ</param>
        /// <param name="points">作図点</param>
        /// <param name="viewport"></param>
        /// <param name="lastContainer">終点接続するルートのコンテナー</param>
        /// <param name="lastConnectEnt">終点接続するルートのエンティティ</param>
        /// <param name="partsSubSet">パーツサブセット</param>
        /// <param name="parameters">SettingsProvider</param>
        /// <param name="error">エラーかどうか</param>
        /// <param name="newRouteID">作成したルートID</param>
        /// <param name="routeSize">ルートサイズ</param>
        /// <returns>作図できたフラグ</returns>
        public bool CreateContainer(FacilityEntity connectEnt,
                                    PointArray points,
                                    Viewport viewport,
                                    Container lastContainer,
                                    FacilityEntity lastConnectEnt,
                                    PartsSubSet partsSubSet,
                                    SettingsProvider parameters,
                                    ref bool error,
                                    ref uint newRouteID,
                                    ref double routeSize)
        {
            // Outputs are reset first so every false return reports size 0, route ID 0 and, apart
            // from the drawing failure below, no error.
            routeSize = 0.0;
            newRouteID = 0;
            error = false;
            if ((points == null) || (points.Count < 2) || (connectEnt == null))
            {
                GC.KeepAlive(this);
                return false;
            }
            //新規配管で併設機器またはルートと併設になったとき、
            //新規機器IDとルートIDを交換する
            if ((lastContainer != null) && (lastContainer.ID == ID) && (lastConnectEnt != null))
            {
                // When the start entity is a route whose branch-side or parent-side main node sits
                // at points[0], drawing is refused if the end route shares that same main node on
                // either side.
                ContainerNode ctn = GetNode(connectEnt.ID);
                if ((ctn != null) && (ctn.IsRoute()))
                {
                    if (ctn.GetMainNodeOfBranchSide() != null)
                    {
                        Point p = points[0];
                        Point p1 = ctn.GetMainNodeOfBranchSide().Movement.OrignPoint;
                        if (p1.IsNear(p))
                        {
                            ContainerNode ctn1 = GetNode(lastConnectEnt.ID);
                            if ((ctn1 != null) && (ctn1.IsRoute()))
                            {
                                if (ReferenceEquals(ctn.GetMainNodeOfBranchSide(), ctn1.GetMainNodeOfBranchSide()))
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                                if (ReferenceEquals(ctn.GetMainNodeOfBranchSide(), ctn1.GetMainNodeOfParentSide()))
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                    }
                    if (ctn.GetMainNodeOfParentSide() != null)
                    {
                        Point p = points[0];
                        Point p1 = ctn.GetMainNodeOfParentSide().Movement.OrignPoint;
                        if (p1.IsNear(p))
                        {
                            ContainerNode ctn1 = GetNode(lastConnectEnt.ID);
                            if ((ctn1 != null) && (ctn1.IsRoute()))
                            {
                                if (ReferenceEquals(ctn.GetMainNodeOfParentSide(), ctn1.GetMainNodeOfBranchSide()))
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                                if (ReferenceEquals(ctn.GetMainNodeOfParentSide(), ctn1.GetMainNodeOfParentSide()))
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            CreateContainerArg arg;
            FacilityCommonAttribute attr;
            // The start port is always 0, and the end port is passed as 0 below.
            uint connectID = connectEnt.ID;
            short connectNo = 0;
            uint lastconnectID = 0;
            ChainedItem lastItem = null;
            // With an end route given, the argument and attribute come from that end entity and
            // its own container, and its chained item 1 is kept for the rectangular duct check.
            if ((lastContainer != null) && (lastConnectEnt != null))
            {
                arg = GetCreateContainerArg(lastConnectEnt, connectEnt);
                attr = lastContainer.GetFacilityCommonAttribute(lastConnectEnt);
                lastconnectID = lastConnectEnt.ID;
                lastItem = lastConnectEnt.GetChainedItem(1);
            }
            else
            {
                arg = GetCreateContainerArg(connectEnt, connectEnt);
                attr = GetFacilityCommonAttribute(connectEnt);
            }
            if ((arg == null) || (attr == null))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Setting CommandName to Paste makes the main overload treat this call as a paste,
            // which enables its joint reconnection and ID swap path.
            if (partsSubSet != null)
            {
                CommandName = "Cmd.Common.Paste";
                SetPipingCreateDuctType(arg, partsSubSet, parameters);
            }
            // When the first two points share XY, the first leg is vertical and the vertical
            // vector becomes the unit direction from the second point to the third.
            if (points.Count > 2)
            {
                Point vp1 = points[1];
                Point point1 = points[0];
                if (point1.IsNearXY(vp1))
                {
                    Point vp2 = points[1];
                    Point vp3 = points[2] - vp2;
                    Point vec = vp3.UnitVector();
                    arg.VerticalVector = vec;
                }
                //着工接続ダクトが長方形の場合は、V方向が合わせるように補正する
                else if (lastItem != null)
                {
                    Point vp = Point.ZVector;
                    // Only when the end item points along Z and both sizes are rectangular ducts:
                    // if the end item's Y vector is parallel to the first leg, width and height
                    // are swapped so the V direction matches.
                    if (lastItem.Vector.IsParallel(vp))
                    {
                        Size size = lastItem.Size;
                        if ((size != null) && (size.IsRectDuctCategory()) && (arg.Size.IsRectDuctCategory()))
                        {
                            Point p2 = points[1];
                            Point p1 = points[0] - p2;
                            Point cp = p1.UnitVector();
                            Point cpu = lastItem.YVector;
                            if (cpu.IsParallel(cp))
                            {
                                arg.Size.SwapWHSize();
                            }
                        }
                    }
                }
            }
            // The main overload reads CommonAttribute for its subset and layer, so it is replaced
            // before the call.
            CommonAttribute = attr;
            if (CreateContainer(arg, points, ref connectID, ref connectNo, lastconnectID, 0, null) == false)
            {
                error = true;
                return false;
            }
            // newRouteID takes connectID as rewritten at the end of the main overload, that is the
            // ID to continue from, not necessarily the first node drawn.
            routeSize = arg.Size.MaxSize;
            newRouteID = connectID;
            GC.KeepAlive(this);
            return true;
        }
    }
}
