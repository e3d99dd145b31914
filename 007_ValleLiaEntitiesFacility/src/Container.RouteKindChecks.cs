/*
 * Classifies container route nodes and decides whether two route nodes may be joined. The kind
 * predicates share one pattern: each resolves a node to its FacilityEntity or PartsSubSet, reuses
 * the caller's object when its ID already matches the node, and then lets that object's own
 * classification answer. The join checks run as a chain. IsConnectRouteNode first requires
 * IsStraight, which in turn requires IsParallel. It then passes the nodes to
 * IsConnectRouteNodeByAttribute, which compares topology flags, purpose, layer, parts ID, drawing
 * attributes and finally size. IsElCablePipeContainer with a size does more than test: it writes
 * work sizes and remake flags onto matching nodes.
 */
using System;
using System.Linq;

using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

/// <summary>
/// コンテナ(IsLogic)
/// </summary>
namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity
    {
        /// <summary>
        /// 収集配管パーツか？
        /// </summary>
        bool IsCollectingPipe(ContainerNode node, ref FacilityEntity fEntity)
        {
            // A null node, or one whose movement allows its parts to be changed, is never reported
            // as a collecting pipe, and no lookup is made for it.
            if (node != null && !node.Movement.CanChangeParts())
            {
                // The ref entity is reused only when its ID equals the node's. Otherwise it is
                // looked up again and the result is written back to the caller, even when the
                // method then returns false. Repeated calls on the same node therefore skip the
                // lookup.
                if (fEntity == null || fEntity.ID != node.ID)
                {
                    fEntity = FindFacilityEntity(node);
                }

                // Being a collecting-pipe aggregate is not enough on its own; design symbols are
                // excluded.
                if (fEntity != null && fEntity.IsCollectingPipeAggregate() && (!fEntity.IsDesignSymbol()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 収集配管パーツか？
        /// </summary>
        bool IsCollectingPipe(ContainerNode node)
        {
            // This overload starts with no entity, so a lookup always happens and the result is
            // discarded.
            FacilityEntity fEntity = null;
            return IsCollectingPipe(node, ref fEntity);
        }

        /// <summary>
        /// 図形的なルートの役割のノードか？
        /// </summary>
        bool IsRouteDisplayPrimitive(ContainerNode node, ref FacilityEntity fEntity)
        {
            // Only route nodes qualify; the entity is not looked up for any other kind of node.
            if (node != null && node.IsRoute())
            {
                // This uses the same ref caching rule as IsCollectingPipe: the entity is replaced
                // and handed back when its ID differs from the node's.
                if (fEntity == null || fEntity.ID != node.ID)
                {
                    fEntity = FindFacilityEntity(node);                    
                }

                if (fEntity != null)
                {
                    // Once the entity is found, the answer comes entirely from the entity's
                    // display-primitive flag.
                    return fEntity.IsDisplayPrimitive();
                }   
            }

            return false;
        }

        /// <summary>
        /// 図形的なルートの役割のノードか？
        /// </summary>
        bool IsRouteDisplayPrimitive(ContainerNode node)
        {
            FacilityEntity fEntity = null;
            return IsRouteDisplayPrimitive(node, ref fEntity);
        }

        /// <summary>
        /// 冷媒配管パーツか？
        /// </summary>
        bool IsRefrigerantRouteNode(ContainerNode routenode, FacilityEntity fEntity)
        {
            if (routenode == null)
            {
                return false;
            }

            // Unlike the ref overloads above, fEntity is passed by value here, so any entity
            // looked up by this method is not returned to the caller.
            FacilityEntity searchEntity = fEntity;

            if (fEntity == null || routenode.ID != fEntity.ID)
            {
                searchEntity = FindFacilityEntity(routenode.ID);
            }

            if (searchEntity != null)
            {
                // Only the chained item at index 1 is examined. A missing item or a missing size
                // simply falls through to the parts-subset test below.
                ChainedItem chainedItem = searchEntity.GetChainedItem(1);
                if (chainedItem != null)
                {
                    Size size = chainedItem.Size;
                    if (size != null)
                    {
                        if (size.IsRefrigerantPipeCategory())
                        {
                            return true;
                        }
                    }
                }
            }

            // This fallback also runs when an entity was found but its size is not a refrigerant
            // category. Either source alone is enough to return true.
            PartsSubSet partsSubSet = FindEntity(routenode.PartsSubSetID) as PartsSubSet;
            if (partsSubSet != null)
            {
                if (partsSubSet.IsRefrigerantPipe())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 配管か？
        /// </summary>
        bool IsPipeNode(ContainerNode node, PartsSubSet subset)
        {
            if (node == null)
            {
                return false;
            }

            // The supplied subset is reused only when its ID equals the node's PartsSubSetID.
            // Because the parameter is not ref, a fresh lookup is not handed back to the caller.
            PartsSubSet partsSubSet = subset;
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }

            // A subset with a null or empty Pipes list yields false, whatever its own pipe flag
            // says.
            if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
            {
                // This method asks the subset itself, whereas the duct-family and electrical
                // checks below ask its first pipe.
                return partsSubSet.IsPipe();
            }

            return false;
        }

        /// <summary>
        /// 配管か？
        /// </summary>
        bool IsPipeNode(ContainerNode node)
        {
            PartsSubSet subset = null;
            // Passing null forces IsPipeNode to look the subset up from the node.
            return IsPipeNode(node, subset);
        }

        /// <summary>
        /// ダクトか？
        /// </summary>
        bool IsDuctNode(ContainerNode node, PartsSubSet subset)
        {
            if (node == null)
            {
                return false;
            }

            PartsSubSet partsSubSet = subset;
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }

            if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
            {
                // As with IsPipeNode, the subset decides, but only after the non-empty Pipes
                // guard.
                return partsSubSet.IsDuct();
            }

            return false;
        }

        /// <summary>
        /// ダクトか？
        /// </summary>
        bool IsDuctNode(ContainerNode node)
        {
            PartsSubSet subset = null;
            return IsDuctNode(node, subset);
        }

        /// <summary>
        /// スパイラルダクトか？
        /// </summary>
        bool IsSpiralDuctNode(ContainerNode node, PartsSubSet subset)
        {
            if (node == null)
            {
                return false;
            }

            PartsSubSet partsSubSet = subset;
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }

            if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
            {
                // Only Pipes[0] decides; any further pipes in the subset are not consulted.
                return partsSubSet.Pipes[0].IsSpiraDuct();
            }

            return false;
        }

        /// <summary>
        /// スパイラルダクトか？
        /// </summary>
        bool IsSpiralDuctNode(ContainerNode node)
        {
            PartsSubSet subset = null;
            return IsSpiralDuctNode(node, subset);
        }

        /// <summary>
        /// 角ダクトか円形ダクトか？
        /// </summary>
        bool IsRectDuctOrCircleDuctNode(ContainerNode node, PartsSubSet subset)
        {
            if (node == null)
            {
                return false;
            }

            PartsSubSet partsSubSet = subset;
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }

            if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
            {
                // A polygon cardboard duct also satisfies this check, so IsCardboardDuctNode can
                // be true for the same node.
                return partsSubSet.Pipes[0].IsRectDuct() || partsSubSet.Pipes[0].IsCircleDuct() || partsSubSet.Pipes[0].IsPolygonCardboardDuct();
            }

            return false;
        }

        /// <summary>
        /// ダンボールダクトか
        /// </summary>
        bool IsCardboardDuctNode(ContainerNode node, PartsSubSet subset)
        {
            if (node == null)
            {
                return false;
            }

            PartsSubSet partsSubSet = subset;
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }

            if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
            {
                // Rectangular and polygon cardboard ducts both count here; the polygon kind
                // overlaps IsRectDuctOrCircleDuctNode.
                return partsSubSet.Pipes[0].IsRectCardboardDuct() || partsSubSet.Pipes[0].IsPolygonCardboardDuct();
            }

            return false;
        }

        /// <summary>
        /// 電線が通る配管か？
        /// </summary>
        bool IsElCablePipeNode(ContainerNode node, PartsSubSet subset)
        {
            if (node == null)
            {
                return false;
            }

            PartsSubSet partsSubSet = subset;
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }

            if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
            {
                // The answer comes from the first pipe only, after the same subset resolution and
                // empty-list guard.
                return partsSubSet.Pipes[0].IsElCablePipe();
            }

            return false;
        }

        /// <summary>
        /// 電線管カテゴリか？
        /// </summary>
        bool IsElPipeNode(ContainerNode node, PartsSubSet subset)
        {
            if (node == null)
            {
                return false;
            }

            PartsSubSet partsSubSet = subset;
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }

            if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
            {
                // As above, the first pipe of the resolved subset decides the category.
                return partsSubSet.Pipes[0].IsElPipe();
            }

            return false;
        }

        /// <summary>
        /// 電線ダクトか？
        /// </summary>
        bool IsElBusDuctNode(ContainerNode node, PartsSubSet subset)
        {
            if (node == null)
            {
                return false;
            }

            PartsSubSet partsSubSet = subset;
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }

            if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
            {
                // The first pipe's bus-duct flag decides.
                return partsSubSet.Pipes[0].IsElBusduct();
            }

            return false;
        }

        /// <summary>
        /// 電線ラックか？
        /// </summary>
        bool IsElRackNode(ContainerNode node, PartsSubSet subset)
        {
            if (node == null)
            {
                return false;
            }

            PartsSubSet partsSubSet = subset;
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }

            if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
            {
                // The first pipe's rack flag decides.
                return partsSubSet.Pipes[0].IsElRack();
            }

            return false;
        }

        /// <summary>
        /// 電線ダクトか？
        /// </summary>
        bool IsElDuctNode(ContainerNode node, PartsSubSet subset)
        {
            if (node == null)
            {
                return false;
            }

            PartsSubSet partsSubSet = subset;
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }

            if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
            {
                // The first pipe's duct flag decides.
                return partsSubSet.Pipes[0].IsElDuct();
            }

            return false;
        }

        /// <summary>
        /// 電線レースウェイか？
        /// </summary>
        bool IsElRacewayNode(ContainerNode node, PartsSubSet subset)
        {
            if (node == null)
            {
                return false;
            }

            PartsSubSet partsSubSet = subset;
            if (subset == null || subset.ID != node.PartsSubSetID)
            {
                partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            }

            if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
            {
                // The first pipe's raceway flag decides.
                return partsSubSet.Pipes[0].IsElLaceway();
            }

            return false;
        }

        /// <summary>
        /// コンテナ内に電線が通る配管があるか？
        /// subsetIDでコンテナ内の電線配管ノードを取得し、そのノードがルートだったらsizeに設定して再作成し、親側と分岐側の主ノードは
        /// RemakeUnconditionalに設定する。ルートでない場合は、RemakeUnconditionalに設定する。
        /// </summary>
        public bool IsElCablePipeContainer(uint subsetID, Size size)
        {
            // Only the head node Nodes is classified. If it is not an electric cable pipe, no node
            // is scanned or flagged, even if other nodes match subsetID.
            if (IsElCablePipeContainer() == false)
            {
                return false;
            }

            bool result = false;
            // Every node in the container whose PartsSubSetID equals subsetID is visited; nodes
            // with other subsets are never touched.
            foreach (ContainerNode node in GetAllNodes())
            {
                if (subsetID == node.PartsSubSetID)
                {
                    if (node.IsRoute())
                    {
                        result = true;

                        // A null size makes this a pure query. The loop stops at the first
                        // matching route node and changes no flags, and matching non-route nodes
                        // are also left unflagged.
                        if (size == null)
                        {
                            break;
                        }

                        // The route node gets the new work size and the RemakeSize flag. The main
                        // nodes on its parent and branch sides are flagged RemakeUnconditional, so
                        // the neighbours are rebuilt along with it.
                        node.SetWorkSize(size);
                        node.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                        node.GetMainNodeOfParentSide().FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        node.GetMainNodeOfBranchSide().FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                    }
                    else
                    {
                        // A matching non-route node is only flagged, and only when a size is
                        // given. It does not make the result true, so if only non-route nodes
                        // match, the method returns false.
                        if (size != null)
                        {
                            node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 電線が通る配管あるか？
        /// </summary>
        bool IsElCablePipeContainer()
        {
            // Only the head node is tested, and null forces the subset lookup.
            return IsElCablePipeNode(Nodes, null);
        }

        /// <summary>
        /// subsetIDで指定したパーツが、電線管カテゴリならtrue、そうでない場合falseを返却する
        /// </summary>
        public bool IsElPipeContainer(uint subsetID)
        {
            // The head node's category gates the scan. For example, if the head is an electric
            // pipe and some node has PartsSubSetID 5, calling with 5 returns true; calling with an
            // ID that no node uses returns false.
            if (IsElPipeNode(Nodes, null) == false)
            {
                return false;
            }

            foreach (ContainerNode node in GetAllNodes())
            {
                if (subsetID == node.PartsSubSetID)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// 桁高さアップの電線ラック分岐ノードか？
        /// </summary>
        public bool IsGirderHeightUpElRackSpBranchNode(ContainerNode node, ref double grderwidth)
        {
            ElRackSpBranch elRackSpBranch;

            // The entity is looked up on every call, but it is consulted only when the node has no
            // pending WorkPath.
            var elrack = FindFacilityEntity(node);

            // A pending work path takes priority. The parts ID on top of the WorkPath stack is
            // read from the parts cache, and the result is final here: it returns false when that
            // part is not a rack branch, even if the entity is one.
            if (node.WorkPath != null && node.WorkPath.Count > 0)
            {
                string partsID = node.WorkPath.Peek();
                if (FacilityEntity.IsRackSpBranch(GetEntityTypeNameToCacheParts(partsID)))
                {
                    string kind = "桁高さアップ";
                    if (GetParameterToCacheParts(partsID, "接続条件") == kind)
                    {
                        // The width defaults to 12 and is overwritten only by a non-empty
                        // parameter value. On any false return, the caller's grderwidth is left
                        // unchanged.
                        grderwidth = 12;

                        string paramGriderWidth = GetParameterToCacheParts(partsID, "親桁幅");
                        if (string.IsNullOrEmpty(paramGriderWidth) == false)
                        {
                            grderwidth = StringConvert.ToDouble(paramGriderWidth);
                        }

                        return true;
                    }
                }

                return false;
            }

            if (elrack != null && elrack.IsRackSpBranch())
            {
                elRackSpBranch = elrack as ElRackSpBranch;
                if (elRackSpBranch != null && elRackSpBranch.IsGirderHeightUpElRackSpBranch())
                {
                    // With no work path, the width comes from the placed entity's BeamWidth
                    // instead of the parts cache.
                    grderwidth = elRackSpBranch.BeamWidth;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when moveVector is non-empty, the Vertical() of its unit vector is
        /// parallel to that of the route's movement vector, and IsHeightAdjust accepts the move.
        /// </summary>
        bool IsTiltCheckRoute(ContainerNode routeNode, Point moveVector)
        {
            if (moveVector.IsEmpty())
            {
                return false;
            }

            // The route's current movement vector is the reference direction for the parallel
            // test.
            Point moveRouteVector = routeNode.Movement.Vector;

            Point rvector = moveRouteVector.Vertical();
            Point mvector = moveVector.Vertical();

            Point mvector2 = mvector.UnitVector();
            Point rvector2 = rvector.UnitVector();
            
            if(rvector2.IsParallel(mvector2))
            {                
                // After the parallel test passes, the result rests only on whether the move's Z
                // component is near zero.
                return IsHeightAdjust(moveVector);
            }            

            return false;
        }

        bool IsHeightAdjust(Point moveVector)
        {
            // A move with a Z component near zero returns true; any noticeable Z component returns
            // false.
            if (Calc.IsNearZero(moveVector.Z))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// ノード0とノード1が向きの反対の直線状に配置されているならtrue、そうでない場合falseを返却する
        /// </summary>
        bool IsStraight(ContainerNode node0, ContainerNode node1)
        {
            // Parallelism is required first. A null node or a degenerate vector fails there, so
            // the null check below is only reached with two parallel nodes.
            if (IsParallel(node0, node1) == false)
            {
                return false;
            }

            if (node0 != null && node1 != null)
            {
                // When no main node lies between the two nodes, the direction test is skipped and
                // only the line-coincidence tests below decide.
                ContainerNode branchNode01 = GetBetweenMainNode(node0, node1);
                if (branchNode01 != null)
                {
                    Point v1 = branchNode01.GetVectorOfRouteNodeSide(node0);
                    Point v2 = branchNode01.GetVectorOfRouteNodeSide(node1);
                    //ベクトルが同じ方向を向いている場合は線が平行になるので、C字の線はfalse
                    if (v1.IsSameDirection(v2))
                    {
                        return false;
                    }
                }

                // The start point of node1's line is projected onto node0's movement line with
                // GetOnLinePoint. If the projected point lands near node1's start, the method
                // returns true.
                Line line = node1.Movement.GetLine();
                Line lineN1 = node1.Movement.GetLine();
                Point p1 = node0.Movement.GetOnLinePoint(lineN1.S);
                if (p1.IsNear(line.S))
                {
                    return true;
                }

                Line lineN2 = node1.Movement.GetLine();
                Line lineN3 = node1.Movement.GetLine();
                // The same test is then repeated with node1's end point, and it is the last chance
                // before returning false.
                Point p2 = node0.Movement.GetOnLinePoint(lineN3.E);
                if (p2.IsNear(lineN2.E))
                {
                    return true;
                } 
                return false;
            }

            return false;
        }

        /// <summary>
        /// ノード0とノード1が平行ならtrue、そうでない場合falseを返却する
        /// </summary>
        bool IsParallel(ContainerNode node0, ContainerNode node1)
        {
            // Nulls, or a vector for which IsNear() holds, give false; a node with such a vector
            // is never parallel to anything.
            if (node0 != null && node1 != null)
            {
                Point v0 = node0.Movement.Vector;
                Point v1 = node1.Movement.Vector;

                if ((v0.IsNear() == false) && (v1.IsNear() == false))
                {
                    return v0.IsParallel(v1);
                }
            }

            return false;
        }

        // 向きが反対向きかどうかを判定する
        bool IsInversion(ContainerNode node0, ContainerNode node1)
        {
            // The result is true only when the vectors are parallel and the IsParallel overload
            // reports them as opposite. A same-direction pair, or a non-parallel pair, gives
            // false.
            bool isOpposite = false;

            if (node0 != null && node1 != null)
            {
                Point v0 = node0.Movement.Vector;
                Point v1 = node1.Movement.Vector;

                if ((v0.IsNear() == false) && (v1.IsNear() == false))
                {
                    if (v0.IsParallel(v1, ref isOpposite))
                    {
                        return isOpposite;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// ノードで使用するパーツの本数が、主となるパーツノードのパーツの本数を越えていないならtrue、そうでない場合falseを返却する
        /// </summary>
        bool IsConnectRouteNode(ContainerNode node, int chainedItemsCount)
        {
            // By default, capacity is the number of parent slots plus branch slots, counted
            // whether or not they are filled.
            int count = node.ParentNodeCount + node.BranchNodeCount;
            ContainerNode mainNode = node.GetMainNode();

            //続かない分岐点の場合、線属性を無視して順番関係なく繋がってるかどうかをチェックする処理に切り替える
            if (mainNode == null || node.IsSame(mainNode) || node.Movement.CanFollow() == false)
            {
                // In this mode only slots that actually resolve to a route node are counted; empty
                // slots no longer add capacity.
                count = 0;
                for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    ContainerNode nextNode = node.GetRouteNode(i);
                    
                    if (nextNode != null)
                    {
                        count += 1;
                    }
                }
            }

            // For example, 3 chained items with 2 connected route nodes gives false, while 2 items
            // with 2 nodes gives true.
            if (chainedItemsCount > count)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ルートノードを結合する事ができる状態ならtrue、そうでない場合falseを返却する。
        /// </summary>
        /// <param name="checkWorkSize">同型号チェック</param>
        /// <param name="checkUnfixedSize">配置途中の型号(default = false)</param>
        bool IsConnectRouteNode(ContainerNode routenode0, ContainerNode routenode1, bool checkWorkSize, bool checkUnfixedSize)
        {
            // The remaining flags default to false: full topology checks, module route nodes
            // rejected, and size compared.
            return IsConnectRouteNode(routenode0, routenode1, checkWorkSize, checkUnfixedSize, false, false, false);
        }

        /// <summary>
        /// ルートノードを結合する事ができる状態ならtrue、そうでない場合falseを返却する。
        /// </summary>
        /// <param name="checkWorkSize">同型号チェック</param>
        /// <param name="checkUnfixedSize">配置途中の型号(default = false)</param>
        /// <param name="checkAttributeOnly">線と属性チェック(default = false)</param>
        /// <param name="checkZeroModuleRoute0">引数のノードは直径０のルート座標判定用ダミーを判定するか</param>
        /// <param name="checkZeroModuleRoute1">引数のノードは直径０のルート座標判定用ダミーを判定するか</param>
        bool IsConnectRouteNode(ContainerNode routenode0, ContainerNode routenode1, bool checkWorkSize, bool checkUnfixedSize, bool checkAttributeOnly, bool checkZeroModuleRoute0, bool checkZeroModuleRoute1)
        {
            // Straightness gates everything. The attribute check is then run with notCheckSize
            // false, so the sizes are always compared.
            if (IsStraight(routenode0, routenode1))
            {
                if (IsConnectRouteNodeByAttribute(routenode0, routenode1, checkWorkSize, checkUnfixedSize, checkAttributeOnly, checkZeroModuleRoute0, checkZeroModuleRoute1, false))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ルートノードを結合する事ができる状態ならtrue、そうでない場合falseを返却する。
        /// </summary>
        bool IsConnectRouteNode(ContainerNode routenode0, ContainerNode routenode1)
        {
            // Every option is false: topology and size are checked, and module route nodes are
            // rejected.
            return IsConnectRouteNode(routenode0, routenode1, false, false, false, false, false);
        }

        /// <summary>
        ///  ノードのパーツが、パーツの型号（サイズ、色、線種等）が同じならtrue、そうでない場合falseを返却する。
        ///  notCheckSize:型号を見ない操作の場合true
        /// </summary>
        /// <param name="checkWorkSize">同型号チェック</param>
        /// <param name="checkUnfixedSize">配置途中の型号(default = false)</param>
        /// <param name="checkAttributeOnly">線と属性チェック(default = false)</param>
        /// <param name="checkZeroModuleRoute0">引数のノードは直径０のルート座標判定用ダミーを判定するか</param>
        /// <param name="checkZeroModuleRoute1">引数のノードは直径０のルート座標判定用ダミーを判定するか</param>
        /// <param name="notCheckSize">型号を見ないか</param>
        bool IsConnectRouteNodeByAttribute(ContainerNode routenode0, ContainerNode routenode1, bool checkWorkSize, bool checkUnfixedSize, bool checkAttributeOnly, bool checkZeroModuleRoute0, bool checkZeroModuleRoute1, bool notCheckSize)
        {
            // If either node is null, the method returns false.
            if (routenode0 != null && routenode1 != null)
            {
                //新規作成時のルート座標判定用の「直径0」の円ダクトである場合
                if (this.IsModuleRouteNode(routenode0))
                {
                    //ルート座標要素の結合可否をチェックしない場合
                    if (checkZeroModuleRoute0 == false)
                    {
                        // A module route node is rejected unless its own flag allows it. Even with
                        // the flag set, it is still rejected when its entity is a display
                        // primitive.
                        return false;
                    }

                    FacilityEntity dummy0 = this.FindFacilityEntity(routenode0);
                    if (dummy0 != null && dummy0.IsDisplayPrimitive())
                    {
                        return false;
                    }
                }

                //新規作成時のルート座標判定用の「直径0」の円ダクトである場合
                if (this.IsModuleRouteNode(routenode1))
                {
                    //ルート座標要素の結合可否をチェックしない場合
                    if(checkZeroModuleRoute1 == false)
                    {
                        return false;
                    }

                    FacilityEntity dummy1 = this.FindFacilityEntity(routenode1);
                    if (dummy1 != null && dummy1.IsDisplayPrimitive())
                    {
                        return false;
                    }
                }

                // checkAttributeOnly skips the trim, flexibility, identity and fit-count checks
                // and goes straight to the attribute comparison.
                if (checkAttributeOnly == false)
                {
                    //ルートが座標変更、スナップ対象物としては有効でなければならない
                    if (routenode0.Movement.CanTrim() && routenode1.Movement.CanTrim())
                    {
                        //軟質の親にしか、軟質の子はくっつかないように制限する。
                        if (routenode0.Movement.IsShapeFlexible() != routenode1.Movement.IsShapeFlexible())
                        {
                            // A flexible node and a rigid node never join, whichever of the two is
                            // the parent.
                            return false;
                        }

                        if (routenode0.IsSame(routenode1))
                        {
                            // A node cannot be joined to itself.
                            return false;
                        }

                        //結合できる空間が1つしかない事をチェック         
                        int fitCount0 = 0;
                        // For each parent or branch slot of routenode0, the main node at that slot
                        // is taken. The method counts how many of those main nodes have routenode1
                        // on their branch or parent side.
                        int nodeCount0 = routenode0.ParentNodeCount + routenode0.BranchNodeCount;
                        for (int i = 0; i < nodeCount0; i++)
                        {
                            ContainerNode branchNode0 = routenode0.GetNode(i).GetMainNode();                            
                            if (branchNode0 != null && branchNode0.IsBranchOrParentSide(routenode1))
                            {
                                fitCount0++;
                            }
                        }

                        // Exactly one shared junction is required: zero means the nodes are not
                        // adjacent, and two or more makes the join ambiguous.
                        if (fitCount0 != 1)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // If either node cannot be trimmed, the join is refused outright.
                        return false;
                    }
                }

                //制御属性チェック
                if (routenode0.PurposeID != routenode1.PurposeID)
                {
                    // Nodes with different purpose IDs never join, even if every other attribute
                    // matches.
                    return false;
                }

                //属性チェック
                FacilityEntity entity0 = FindFacilityEntity(routenode0.ID);
                // If no entity exists under the node's ID, the work ID is tried next, so nodes
                // still being placed can be compared too.
                if (entity0 == null)
                {
                    entity0 = FindFacilityEntity(routenode0.WorkID);
                }

                FacilityEntity entity1 = FindFacilityEntity(routenode1.ID);
                if (entity1 == null)
                {
                    entity1 = FindFacilityEntity(routenode1.WorkID);
                }

                // If either entity is still missing, the method falls through to the false return
                // at the end.
                if (entity0 != null && entity1 != null)
                {
                    if (entity0.LayerID != entity1.LayerID)
                    {
                        return false;
                    }

                    if (notCheckSize == false)
                    {
                        // Parts IDs are compared by both full ID and folder ID. A mismatch is
                        // tolerated only for two display primitives, or for a pair of ducts that
                        // are both rectangular metal or both circular and where neither is a
                        // polygon cardboard duct.
                        if (entity0.PartsID.FullID != entity1.PartsID.FullID
                            || entity0.PartsID.FolderFullID != entity1.PartsID.FolderFullID)
                        {
                            if (entity0.IsDisplayPrimitive() && entity1.IsDisplayPrimitive())
                            {
                                //ダクトは型号違いは許さない。それ以外は、ルート要素同志は型号違いでも結合を認める。
                                //アイテムとして願したい場合は、ルート要素同志で結合はさせない。
                            }
                            else
                            {
                                PartsID partsID0 = entity0.PartsID;
                                PartsID partsID1 = entity1.PartsID;

                                if (entity0.IsDuct() && entity1.IsDuct() &&
                                    ((partsID0.IsRectMetalDuct() && partsID1.IsRectMetalDuct()) ||
                                        (partsID0.IsCircleDuct() && partsID1.IsCircleDuct())) && !(partsID0.IsPolygonCardboardDuct() || partsID1.IsPolygonCardboardDuct()))
                                {
                                    //＜異形ダクト型号マスター使用の異形ダクト＞
                                    //表示要素同士かつダクト　かつ　（角ダクト＝＞角ダクト　円形ダクト＝＞円形ダクト）の場合は結合して良い
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }

                    //表示する線の色チェック
                    if (entity0.PenColor != entity1.PenColor)
                    {
                        // From here on, every drawing attribute must match exactly. The first
                        // difference returns false.
                        return false;
                    }

                    //実態配管などを表さない記号としての図形とCG等の属性色チェック
                    if (entity0.CGColor != entity1.CGColor)
                    {
                        return false;
                    }

                    //線種チェック
                    if (entity0.PenPattern != entity1.PenPattern)
                    {
                        return false;
                    }

                    //線太さチェック
                    if (entity0.PenWidth != entity1.PenWidth)
                    {
                        return false;
                    }
                    
                    //ハッチング線の種類 (波線,受攻)チェック
                    if (entity0.HatchStyle != entity1.HatchStyle)
                    {
                        return false;
                    }

                    //ハッチング線の間隔チェック
                    if (entity0.HatchPitch != entity1.HatchPitch)
                    {
                        return false;
                    }

                    //ハッチング線の太さチェック
                    if (entity0.HatchWidth != entity1.HatchWidth)
                    {
                        return false;
                    }

                    //塗りつぶしチェック
                    if (entity0.Paint != entity1.Paint)
                    {
                        return false;
                    }

                    //表示配管家チェック
                    if (entity0.Destination != entity1.Destination)
                    {
                        return false;
                    }

                    //試算の対象型号を固定するかどうか
                    if (checkUnfixedSize)
                    {
                        //型号数量をとる時は捨て線と表示型号が同じものが繋がらないようにチェック
                        if (entity0.UnfixedSize != entity1.UnfixedSize)
                        {
                            // With checkUnfixedSize set, the unfixed-size flag must also agree.
                            return false;
                        }
                    }

                    //型号を無視する場合は、属性のみでチェックを終わらせる。
                    if (notCheckSize == true)
                    {
                        // With notCheckSize set, an attribute match alone allows the join, and the
                        // chained items are never read.
                        return true;
                    }

                    //記号として存在している型号も可変しないようにする。
                    ChainedItem chainedItem1 = entity0.GetChainedItem(1);
                    ChainedItem chainedItem2 = entity1.GetChainedItem(1);
                    // Both entities need a chained item at index 1; otherwise there is no size to
                    // compare and the join is refused.
                    if (chainedItem1 == null || chainedItem2 == null)
                    {
                        return false;
                    }

                    // With checkWorkSize set, the top of each node's WorkSize stack is assigned to
                    // its chained item's Size before comparing, so pending sizes are compared
                    // instead of stored ones. A node with an empty stack keeps its stored size.
                    if (checkWorkSize)
                    {
                        if (routenode0.WorkSize != null && 1 <= routenode0.WorkSize.Count)
                        {
                            chainedItem1.Size = routenode0.WorkSize.Peek();
                        }
                        if (routenode1.WorkSize != null && 1 <= routenode1.WorkSize.Count)
                        {
                            chainedItem2.Size = routenode1.WorkSize.Peek();
                        }
                    }

                    // Both sizes must be duct types for the chained-item comparison to be used,
                    // which the existing comment calls a near match. Every other pair is compared
                    // with Size.IsEquals. Both paths use the document's size table.
                    if (chainedItem1.Size.IsDuctType() && chainedItem2.Size.IsDuctType())
                    {
                        //表示型号を見る場合付近一致で結合判定
                        return chainedItem1.IsEqualsSize(chainedItem2, ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings));
                    }
                    else
                    {
                        Size s2 = chainedItem2.Size;
                        return chainedItem1.Size.IsEquals(s2, ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings));
                    }
                }
                
                // This is reached only when an entity could not be resolved by either its ID or
                // its work ID.
                return false;
            } 
            return false;
        } 
    }
}
