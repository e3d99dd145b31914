/*
 * Sets the flow direction along routes, carries route ends along connected routes, joins a fitting
 * into the routes on either side, and rebuilds nodes after property changes. Each operation
 * resolves ContainerNode objects from entity IDs and walks the node graph through parent, branch
 * and port links. Each one calls Backup before it changes nodes. UnifyRouteContainer and
 * ReplacePointContainer then mark nodes with work flags and rebuild parts through CreateParts.
 * ReplacePointContainer runs a longer, ordered chain of cleanup and rebuild steps when a size
 * change is requested. During that chain the static DuctJoint.UseDefaultDuctParameter stays
 * switched on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Drawing;
using System.Collections;
using static ValleLia.Application;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 物の集合を表します
    /// </summary>
    public partial class Container : SystemEntity ,IMove,IFireCompartmentRoute
    {
        /// <summary>
        /// ルートの流れの方向を設定します
        /// </summary>
        /// <param name="facilityEntity">ルートを決定するエンティティ(ダクト,配管,電気図,フレキダクト,ケーブルラック,チューブの何れか)</param>
        /// <param name="defaultSet">全フリーの継手に対して默认値を设定します</param>
        /// <param name="allRoute">对象ルートの异径线接続までの同サイズルートを设定</param>
        /// <param name="setNodes">方向設定したノードのリスト</param>
        public bool UnifyRouteContainer(FacilityEntity facilityEntity,bool defaultSet , bool allRoute, ref List<ContainerNode> setNodes)
        {
            // Returns true once parts are rebuilt. It returns false on a null entity, on an entity
            // that is neither route nor canvas, on an unresolvable start, on a chain shorter than
            // two nodes, or when SetBranchNodes fails. setNodes is replaced with a new list before
            // any check, so the caller's list is never reused. On a SetBranchNodes failure it is
            // emptied.
            ContainerNode next = null;
            ContainerNode first = null;
            ContainerNode node = null;
            List<ContainerNode> chain = null;
            setNodes = new List<ContainerNode>();
            // addChain records nodes that are put into setNodes only so they take part in
            // direction setting. They are removed from setNodes again before CreateParts, so the
            // caller does not get them back.
            List<ContainerNode> addChain = new List<ContainerNode>();

            if(facilityEntity == null)
            {
                return false;
            }
            // Entities that are neither route nor canvas are rejected. GC.KeepAlive keeps this
            // container reachable up to each return.
            if(!facilityEntity.IsRoute() && !facilityEntity.IsCanvas())
            {
                GC.KeepAlive(this);
                return false;
            }


            first  = null;
            next   = null;
            node   = null;
            // In allRoute mode, FindUnifyRouteEntity resolves the start pair from the entity ID. A
            // null next means no start could be found, and the message asks for an end route.
            if (allRoute)
            {
                FindUnifyRouteEntity(facilityEntity.ID, ref next, ref first);
                if (next == null)
                {
                    Message.Stock.Error("指定のルートから流れを設定できません。末端のルートを選んでください");
                    GC.KeepAlive(this);
                    return false;
                }

                
                //---ノードの矛盾クリア
                Backup();
                // When next cannot change its parts or has more than one neighbour, the walk
                // starts at next and moves toward first. If next is currently parent of first, its
                // branch route is reversed beforehand and next is marked. Otherwise node stays
                // null and only next is passed on.
                if (!next.Movement.CanChangeParts() || (next.ParentNodeCount + next.BranchNodeCount) > 1)
                {
                    if(next.IsParent(first))
                    {
                        setNodes.Add(next);
                        next.ReverseRouteOfBranch(null);
                    }
                    node = next;
                    next = first;
                }
            }
            else
            {
                first = GetNode(facilityEntity.ID);
                if (first == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // In single-route mode the chain runs between the branching nodes on both sides of
                // the entity's node.
                chain = GetNodes_BunkiToBunki(first);
                if (chain == null || chain.Count < 2)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // The chain is narrowed to the stretch that shares first's PurposeID. Scanning
                // outward, the first route with a different, nonzero PurposeID and a nonzero ID
                // cuts the chain there. Example: chain [A,B,C,D], first is B with purpose 5, and D
                // is a route with purpose 7. RemoveRange(3,1) leaves [A,B,C].
                uint pID = first.PurposeID;
                int idx = chain.IndexOf(first);
                int ei = idx +1;
                if (ei < chain.Count)
                {
                    for (; ei < chain.Count; ei++)
                    {
                        if (pID != chain[ei].PurposeID && chain[ei].ID != 0 && chain[ei].PurposeID != 0 && chain[ei].IsRoute())
                        {
                            chain.RemoveRange(ei,chain.Count - ei);
                            // After the cut, trailing nodes that are neither route nor main node
                            // are dropped, so the chain ends on one of those. The loop also stops
                            // if the chain empties.
                            if (chain.Count > 0)
                            {
                                while (true)
                                {
                                    if(chain[chain.Count - 1].IsRoute() || chain[chain.Count - 1].IsMainNode())
                                    {
                                        break;
                                    }
                                    chain.RemoveAt(chain.Count - 1);

                                    if(chain.Count <= 0)
                                    {
                                        break;
                                    }
                                }     
                            }
                            break;
                        }
                    }
                }
                
                // The backward scan runs after the forward cut. That cut only removed indices
                // above idx, so idx still points at first.
                int si = idx - 1;              
                if (si >= 0)
                {
                    for (; si >= 0; si--)
                    {
                        if (pID != chain[si].PurposeID && chain[si].ID != 0 && chain[si].PurposeID != 0 && chain[si].IsRoute())
                        {
                            // RemoveRange(0, si) followed by RemoveAt(0) drops indices 0 through
                            // si inclusive, so the differing node goes too. Example: si = 1
                            // removes two nodes. Leading nodes that are neither route nor main
                            // node are then trimmed.
                            chain.RemoveRange(0, si);
                            chain.RemoveAt(0);
                            if (chain.Count > 0)
                            {
                                while (true)
                                {
                                    if (chain[0].IsRoute() || chain[0].IsMainNode())
                                    {
                                        break;
                                    }
                                    chain.RemoveAt(0);

                                    if (chain.Count <= 0)
                                    {
                                        break;
                                    }                                    
                                }
                            }
                            break;
                        }
                    }
                }

                // The two cuts can leave fewer than two nodes, and then no start pair exists.
                if(chain.Count < 2)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                Backup();

                // After reversing, chain[0] and chain[1] become the start pair that is handed to
                // SetBranchNodes.
                chain.Reverse();

                // Sometimes walking from a route chain[0] away from chain[1] reaches the chain's
                // own last node. In that case the last node is moved to the front. Example:
                // [P,Q,R] with r equal to R becomes [R,P,Q].
                if (chain[0].IsRoute())
                {
                    ContainerNode r = chain[0].GetNodeToBranchingNodeOfOtherNodeSide(chain[1]);
                    if(r != null && ReferenceEquals(r, chain[chain.Count - 1]))
                    {
                        chain.RemoveAt(chain.Count - 1);
                        chain.Insert(0, r);
                    }
                }

                // There are two passes: the last chain node first, then chain[0]. Each neighbour
                // outside the chain is marked. A route neighbour is replaced by the node at its
                // far branching end, but only when its entity is found and is not a display
                // primitive. A null result from that walk is not added.
                node = chain[chain.Count - 1];
                for (uint j = 2; j >0; j--)
                {
                    for (int i = 0; i < (node.ParentNodeCount + node.BranchNodeCount); ++i)
                    {
                        ContainerNode n = node.get_Node(i);
                        if (!chain.Contains(n))
                        {
                            if (n.Movement.IsRoute())
                            {
                                FacilityEntity fe = FindFacilityEntity(n);
                                if (fe != null && !fe.IsDisplayPrimitive())
                                {
                                    n =  n.GetNodeToBranchingNodeOfOtherNodeSide(node);
                                }
                            }
                            if (n != null)
                            {
                                setNodes.Add(n);
                                addChain.Add(n);
                            }
                        }
                    }
                    node = chain[0];
                }

                // A changeable last node is also marked when one of its in-chain neighbours sits
                // on a port number above 2. The break keeps it from being added twice.
                if (chain[chain.Count - 1].Movement.CanChangeParts())
                {
                    node = chain[chain.Count - 1];
                    for (int i = 0; i < (node.ParentNodeCount + node.BranchNodeCount); ++i)
                    {
                        ContainerNode n = node.get_Node(i);
                        if (!chain.Contains(n))
                        {
                            continue;
                        }

                        int m = node.GetPortNo(n);
                        if(m > 2)
                        {
                            setNodes.Add(node);
                            addChain.Add(node);
                            break;
                        }
                    }
                }

                // Each wedge neighbour for which IsWedgeParentRouteNode holds is added once. The
                // Contains check stops duplicates when several chain nodes share a wedge.
                foreach(ContainerNode n in chain)
                {
                    //Wedgeになる継手のうち自サイズになる側の始点部
                    if(n.HaveWedgeNode())
                    {
                        for (int i = 0; i < (n.ParentNodeCount + n.BranchNodeCount); ++i)
                        {
                            if(n.get_Node(i).IsWedgeNode())
                            {
                                if (n.IsWedgeParentRouteNode(n.get_Node(i)))
                                {
                                    if (!setNodes.Contains(n.get_Node(i)))
                                    {
                                        setNodes.Add(n.get_Node(i));
                                        addChain.Add(n.get_Node(i));
                                    }
                                }
                            }
                        }
                    }
                }

                // If chain[0] is currently parent of chain[1], its links run against the new
                // start, so chain[0]'s branch route is reversed. The first branch is passed when
                // there is one and it is not chain[0]'s parent; otherwise null is passed.
                if (chain[0].IsParent(chain[1]))
                {                    
                    if (chain[0].BranchNodeCount > 0)
                    {
                        if (chain[0].get_Branch(0).IsParent(chain[0]))
                        {
                            chain[0].ReverseRouteOfBranch(null);
                        }
                        else
                        {
                            chain[0].ReverseRouteOfBranch(chain[0].get_Branch(0));
                        }
                    }
                    else
                    {
                        chain[0].ReverseRouteOfBranch(null);
                    }                   
                }

                node = chain[0];
                next = chain[1];
            }

            // SetBranchNodes receives the start pair and the marked nodes, with allRoute passed
            // for both of its last two flags. On false, the message is shown, setNodes is emptied
            // and no parts are rebuilt.
            if (!SetBranchNodes(next, node, setNodes, defaultSet, allRoute, allRoute))
            {
                Message.Stock.Error("流れを設定できません。ダクトのドン付けや、配管のサドルで取り出されたルートからは設定できません");
                setNodes.Clear();
                GC.KeepAlive(this);
                return false;
            }


            // In single-route mode the start node is added with FlagOr set to RemakeUnconditional,
            // and SetPartsDirection gets true as its second argument. In allRoute mode it gets
            // false.
            if (!allRoute)
            {
                if (!setNodes.Contains(node))
                {
                    node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                    setNodes.Add(node);
                }
               
                SetPartsDirection(defaultSet, true, setNodes);
            }
            else
            {
                SetPartsDirection(defaultSet, false, setNodes);
            }


            // The helper nodes are removed only after SetPartsDirection has used them. The final
            // CreateParts call still sees them through their flags, not through setNodes.
            if (addChain.Count > 0)
            {
                foreach (ContainerNode n in addChain)
                {
                    setNodes.Remove(n);
                }
            }

            
            CreateParts(0u, null);            
            return true;
        }

        /// <summary>
        /// ルートの端を流れに合わせます
        /// ルート直下に別ルートを作り、終端点を伝えします。
        /// 異径、ドン付け、流れ変更は行いません
        /// </summary>
        /// <param name="facilityEntity">ルートを特定するエンティティ</param>
        public void UnifyRouteEdgeContainer(FacilityEntity facilityEntity)
        {
            // Nothing happens unless the entity is non-null and IsStatusEnable is set. Otherwise
            // it walks outward from the resolved start pair using an explicit stack of (before,
            // next) pairs. map records visited nonzero IDs, so each such node is entered at most
            // once.
            ContainerNode next = null;
            ContainerNode first = null;
            ContainerNode node = null;
            HashSet<uint> map = new HashSet<uint>();
            Stack<ChainedNodePair> stack = new Stack<ChainedNodePair>();

            if (facilityEntity != null)
            {
                if (facilityEntity.IsStatusEnable)
                {
                    first = null;
                    next = null;
                    node = null;
                    FindUnifyRouteEntity(facilityEntity.ID, ref next, ref first);
                    if (next != null && first != null)
                    {
                        Backup();
                        // Two pairs are pushed so that both sides of first are walked. The pair
                        // pushed last, (first, next), is popped first.
                        stack.Push(new ChainedNodePair(next, first));
                        stack.Push(new ChainedNodePair(first, next));

                        if (stack.Count > 0)
                        {
                            do
                            {
                                ChainedNodePair pair = stack.Pop();
                                node = pair.BeforeNode;
                                next = pair.NextNode;
                                ContainerNode bunki = null;
                                int port = 0;
                                bool branching = false;

                                // Each pop walks one strand: node is the node just left and next
                                // is the node being entered.
                                if (next != null)
                                {
                                    while (true)
                                    {
                                        // Nodes with ID 0 are never recorded, so only nonzero IDs
                                        // stop a revisit.
                                        if (next.ID != 0 && map.Contains(next.ID))
                                        {
                                            break;
                                        }

                                        if (next.ID != 0)
                                        {
                                            map.Add(next.ID);
                                        }

                                        // bunki and port keep the last route passed and the port
                                        // it leaves through. UnifyRouteEdge uses them at a
                                        // junction.
                                        if (node.IsRoute())
                                        {
                                            bunki = node;
                                            port = node.GetPortNo(next);
                                        }

                                        //継ぎ手の種類事に分岐
                                        if (next.IsRoute())
                                        {
                                            //配管の螺旋は含めない
                                            if(IsShaftVerticalNode(next, 4000))
                                            {
                                                // IsShaftVerticalNode(next, 4000) ends the strand at
                                                // this route.
                                                break;
                                            }

                                            //Wedgeは親支線がWedgeのルートへの支線になる。
                                            if (next.HaveWedgeNode())
                                            {
                                                // Each wedge branch of this route starts its own
                                                // strand, with the route as the before node.
                                                for (int i = 0; i < next.BranchNodeCount; ++i)
                                                {
                                                    if (next.get_Branch(i).IsWedgeNode())
                                                    {
                                                         stack.Push(new ChainedNodePair(next, next.get_Branch(i)));
                                                    }
                                                }
                                            }
                                        }
                                        else if (next.IsJunction())
                                        {
                                            //重なっているルートが存在する分岐はスキップ
                                            if (bunki == null || UnifyRouteEdge(node, next, bunki, port))
                                            {
                                                // A junction ends the strand when no route has been
                                                // passed yet or when UnifyRouteEdge returns true.
                                                // Otherwise the walk continues through it.
                                                break;
                                            }
                                        }
                                        else if (next.ParentNodeCount + next.BranchNodeCount > 2)
                                        {
                                            // A node that is neither route nor junction and has
                                            // more than two links ends the strand. Its remaining
                                            // neighbours are pushed below.
                                            branching = true;
                                            break;
                                        }

                                        //次のノードへ移る
                                        ContainerNode v = next;
                                        // To advance, the walk goes from next away from node. A
                                        // null result ends the strand.
                                        next = next.GetNodeToBranchingNodeOfOtherNodeSide(node);
                                        node = v;

                                        if (next == null)
                                        {
                                            break;
                                        }
                                    }

                                    // Every neighbour of the split except the one just arrived
                                    // from starts a new strand. The split's ID, if nonzero, is
                                    // already in map, so those strands stop when they lead back to
                                    // it.
                                    if (branching)
                                    {
                                        //残のルートへ分岐点を伝える
                                        for (int i = 0; i < (next.ParentNodeCount + next.BranchNodeCount); ++i)
                                        {
                                            if (!ReferenceEquals(node, next.get_Node(i)))
                                            {
                                                stack.Push(new ChainedNodePair(next, next.get_Node(i)));

                                            }
                                        }
                                    }
                                }
                            }
                            while (stack.Count > 0);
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
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 指定継ぎ手を別継ぎ手へ接続します
        /// </summary>
        /// <param name="node">接続強制対象継ぎ手</param>
        public bool TryConnect(ContainerNode node)
        {
            // Proceeds only when CanConnectNode accepts node and IsConnectRouteNode accepts both
            // the parent-side route and the first branch-side route. After ConnectNode succeeds,
            // node and the parent-side route are deleted and endNode is kept. Backup runs before
            // ConnectNode, so a false result from ConnectNode still leaves a backup taken.
            if (node != null && CanConnectNode(node))
            {
                ContainerNode startNode = node.GetRouteNodeOfParentSide();
                ContainerNode endNode = node.GetRouteNodeOfBranchSide(0);

                if (IsConnectRouteNode(startNode, endNode) == true)
                {
                    //操作前復元用データバックアップ
                    Backup();
                    if (ConnectNode(node, startNode, endNode) == true)
                    {
                        DeleteEntity(node);
                        DeleteEntity(startNode);
                        return true;
                    }
                }                
            }
            return false;
        }

        /// <summary>
        /// 方向設定や設定変更したルートモデルのエンティティ識別子からノードを置き換えます
        /// </summary>
        /// <param name="entities">プロパティで設定するエンティティ</param>
        /// <param name="fittingRoute">true:ルート変更時に分岐もルートを変更する</param>
        /// <param name="setSizeMode">サイズ設定モード true:1[mm]毎にサイズ設定,false:現サイズで設定</param>
        public bool ReplacePointContainer(DbEntities entities, ContainerNode.WorkFlag workFlag, bool fittingRoute, bool setSizeMode , bool jointUnfixedSizeChange, bool baseWidthAuto)
        {
            // The backup is taken and the equal-side map is captured before any change. The map
            // can be written back after regeneration when baseWidthAuto is set.
            // GetEntitiesSingleToDouble supplies the targets actually processed.
            Backup();

            Dictionary<ContainerNode, bool> remakeNodes = new Dictionary<ContainerNode, bool>();
            Dictionary<uint, EqualSideFlag> equalSide = GetEqualSideDictionary();
            DbEntities targets = GetEntitiesSingleToDouble(entities);

            if (targets != null && targets.Count > 0)
            {
                List<ContainerNode> setNodes = new List<ContainerNode>();
                List<ContainerNode> jointChange = new List<ContainerNode>();
                bool airConRoot = false;        //サンダー(エアコン)ルートがあるか

                // remakeFlag is the flag spread to the nodes around each target. When workFlag has
                // RemakeAttribute, XOR clears that bit (it is known to be set here), and
                // RemakeSize is added if it is missing. Example: workFlag = RemakeAttribute gives
                // remakeFlag = RemakeSize. The targets themselves still get the full workFlag
                // through FlagOr.
                ContainerNode.WorkFlag remakeFlag = workFlag;
                bool fl = false;
                if (ContainerNode.IsOnRemakeAttribute(workFlag))
                {
                    fl = true;
                    remakeFlag = workFlag ^ ContainerNode.WorkFlag.RemakeAttribute;
                    if (!ContainerNode.IsOnRemakeSize(remakeFlag))
                    {
                        remakeFlag |= ContainerNode.WorkFlag.RemakeSize;     //ロックを解く為に取り敢えずサイズを変更
                    }
                }
                
                foreach (DbEntity entity in targets.Values)
                {
                    FacilityEntity f = entity as FacilityEntity;
                    if (f != null)
                    {
                        //破線条件設定で、サイズ解除条件の場合、解除
                        if (!setSizeMode && ContainerNode.IsOnRemakeSize(workFlag))
                        {
                            // UnfixedSize is cleared on every target when a size change is
                            // requested outside setSizeMode.
                            f.UnfixedSize = false;
                        }

                        // airConRoot becomes true if any target is a duct or an electric entity
                        // that is neither ElPipe nor ElCablePipe. It is then passed to every
                        // FittingRoute call below.
                        if (f.IsDuct() || (f.IsElectric() && !f.IsElPipe() && !f.IsElCablePipe()))
                        {
                            airConRoot = true;
                        }

                        ContainerNode rem = GetNode(entity.ID);
                        if (rem != null)
                        {
                            if (rem.Movement.IsRoute())
                            {
                                jointChange.Add(rem);
                            }

                            // The ushort cast tests only the low 16 bits of remakeFlag. When any
                            // of them is set, SetRemakeFlag_AroundNode flags the surrounding nodes
                            // through setNodes.
                            if ((ushort)remakeFlag != 0)
                            {
                                rem.SetRemakeFlag_AroundNode(remakeFlag, ref setNodes);
                            }

                            if (fl)
                            {
                                rem.FlagOr = workFlag;
                            }

                            // The Contains check keeps each node once in setNodes.
                            if (!setNodes.Contains(rem))
                            {
                                setNodes.Add(rem);
                            }
                        }
                    }
                }
                

                if(jointUnfixedSizeChange)
                {
                    // JointUnfixedSizeChange receives only targets whose Movement is a route.
                    JointUnfixedSizeChange(jointChange);
                }

                //統一設定は処理対象が限られているのでパス
                if (!ContainerNode.IsRemakeSingle(workFlag))
                {
                    // setNodes is not changed inside this loop, so iterating it with foreach
                    // holds. Nodes with no links are skipped.
                    foreach (ContainerNode rem in setNodes)
                    {
                        if(rem.ParentNodeCount + rem.BranchNodeCount == 0)
                        {
                            continue;
                        }

                        //破線継手の分岐配下のルートの調整
                        if (rem.IsOnRemakeSize())
                        {
                            // remakeNodes is read only by AwayHopperFromWedge further down.
                            remakeNodes[rem] = true;    //Work用
                        }

                        // Non-route nodes split two ways. Fixed fittings, where CanChangeParts is
                        // false, move the routes around them only when fittingRoute is set.
                        // Changeable fittings get origin and trim adjustments instead.
                        if (!rem.Movement.IsRoute())
                        {
                            if (!rem.Movement.CanChangeParts())
                            {
                                //depthによる変更は分岐位置のルート調整
                                if (fittingRoute)
                                {
                                    for(int i = 0;i < rem.ParentNodeCount + rem.BranchNodeCount;i++)
                                    {
                                        // A negative port sends the node to ReplaceOrignPoint,
                                        // once for each such neighbour. Otherwise the path from
                                        // that neighbour to the next route gives a vector via
                                        // GetBetweenMoveVector. FittingRoute then applies that
                                        // vector to the path's first two nodes.
                                        if(rem.GetPortNo(rem.get_Node(i)) < 0)
                                        {
                                            //バーチャル線の場合1次ポートが-1になっている
                                            ReplaceOrignPoint(rem);
                                        }
                                        else
                                        {
                                            List<ContainerNode> chain = rem.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(rem);
                                            if (chain != null && chain.Count >= 2)
                                            {
                                                Point movement = GetBetweenMoveVector(chain);   //方向算出
                                                FittingRoute(chain[0], chain[1], movement, airConRoot, false);
                                            }
                                        }
                                    }
                                }
                            }
                            //曲がり、斜め、長さ調整のみのパターン
                            else
                            {
                                // Flag is saved before the adjustments. When a size request hits a
                                // node that had no size flag, the saved value is written back,
                                // which discards any flag changes made in between. The adjustments
                                // are skipped only for requested entities under a size change.
                                ContainerNode.WorkFlag w = rem.Flag;
                                if (!ContainerNode.IsOnRemakeSize(workFlag) || !entities.Contains(rem.ID))
                                {
                                    //破線の傾斜固定
                                    SetOrignPoint(rem);
                                    //直線、斜め直線の最短値以下を最短値に変更
                                    TrimNode(rem);
                                }

                                if (ContainerNode.IsOnRemakeSize(workFlag) && !ContainerNode.IsOnRemakeSize(w))
                                {
                                    rem.Flag = w;
                                }
                            }
                        }
                        //パターン3:分岐の2本目の場合でサイズ変更の場合は、
                        //対象が分岐の1本目のみの場合は1本目内部で長さ調整　
                        //対象が複数本線の場合で必ず2本目内部で長さ調整する。
                        else if (ContainerNode.IsOnRemakeSize(workFlag))
                        {
                            // For a size change on a route, the main node on the parent side is
                            // checked first, then the one on the branch side. A changeable main
                            // node whose link count is not one yields a parallel route, main. If
                            // main was not requested itself and IsZeroRoute holds, its chain to
                            // the main node is examined.
                            ContainerNode n = rem.GetMainNodeOfParentSide();
                            for(uint i = 2;i > 0;i--)
                            {
                                //分岐で2本目の場合、シートレベルでサイズ調整を考慮し1本目のみの調整であれば抜け;
                                if (n != null && (n.ParentNodeCount + n.BranchNodeCount) != 1 && n.Movement.CanChangeParts())
                                {
                                    ContainerNode main = GetRouteNode_ParalleVector(n, rem);
                                    if (main != null && !entities.Contains(main.ID))
                                    {
                                        if (IsZeroRoute(main))
                                        {
                                            List<ContainerNode> chain = main.GetNodes_ToMainNode();
                                            if (chain != null && chain.Count > 2)
                                            {
                                                // The chain must run from n to a changeable node of
                                                // ShapeType "C" with a nonzero ID, in either
                                                // direction. main receives a copy of rem's size as
                                                // work size only when n's chained items are parallel
                                                // and of the same size by the document's size table.
                                                if ((ReferenceEquals(chain[0], n) && chain[chain.Count - 1].ShapeType == "C" && chain[chain.Count - 1].Movement.CanChangeParts() && chain[chain.Count - 1].ID != 0) ||
                                                    (ReferenceEquals(chain[chain.Count - 1], n) && chain[0].ShapeType == "C" && chain[0].Movement.CanChangeParts() && chain[0].ID != 0))
                                                {
                                                    FacilityEntity bf = FindFacilityEntity(n);
                                                    if (bf != null && bf.ChainedItems != null)
                                                    {
                                                        SizeTable st = Size.GetSizeTable(DocumentSettings);
                                                        if (bf.ChainedItems.IsParallelSameSize(st, false))
                                                        {
                                                            FacilityEntity af = FindFacilityEntity(rem);
                                                            if (af != null && af.Size != null)
                                                            {
                                                                Size size = new Size();
                                                                size.Copy(af.Size);
                                                                main.SetWorkSize(size);
                                                            }
                                                        }
                                                    }

                                                    // Chain nodes not already in setNodes get workFlag
                                                    // through FlagOr, whether or not the size was
                                                    // copied.
                                                    foreach (ContainerNode nd in chain)
                                                    {
                                                        if (!setNodes.Contains(nd))
                                                        {
                                                            nd.FlagOr = workFlag;
                                                        }
                                                    }
                                                }
                                            }
                                        }                                                                       
                                    }
                                }

                                n = rem.GetMainNodeOfBranchSide();
                            }
                        }
                        //ダクトの継ぎ手は横、縦の属性のみ
                        else if (workFlag == ContainerNode.WorkFlag.RemakeAttribute)
                        {
                            // Reached only when workFlag is exactly RemakeAttribute with no other
                            // bits, and rem is a route.
                            SetRemakeAttributeByDuct(rem);

                            //直線接続でサイズ変更を考慮
                            if (rem.Movement.IsShapeFlexible())
                            {
                                // For a flexible-shape route, each side's main node is tried if it
                                // has exactly two links and can change parts and turn. When
                                // IsConnectRouteNodeBySubsetChange accepts rem and the other route
                                // m, ConnectNode joins them through n.
                                ContainerNode n = rem.GetMainNodeOfParentSide();
                                for (uint i = 2; i > 0; i--)
                                {
                                    if (n != null && (n.ParentNodeCount + n.BranchNodeCount) == 2 && n.Movement.CanChangeParts() && n.Movement.CanTurn())
                                    {
                                        ContainerNode m = GetRouteNode_OtherRouteNode(n, rem);
                                        if(m != null)
                                        {
                                            if(IsConnectRouteNodeBySubsetChange(rem, m))
                                            {
                                                ConnectNode(n,m,rem);
                                            }
                                        }
                                    }

                                    n = rem.GetMainNodeOfBranchSide();
                                }    
                            }
                        }
                    }
                }
            }

            // Without a size request, parts are rebuilt once and the method returns. This path
            // never sets DuctJoint.UseDefaultDuctParameter.
            if (!ContainerNode.IsOnRemakeSize(workFlag))
            {
                CreateParts(0, null);

                SeparateCreateParts();
                return true;
            }


            //サイズ設定の場合
            List<ContainerNode> findEdge = new List<ContainerNode>();
            // These are snapshots taken before regeneration. findEdge holds nodes flagged for
            // deletion. move holds each route's direction vector by nonzero ID, for the check at
            // the end. girderHeightRackList holds non-None wedge nodes that
            // IsGirderHeightUpElRackSpBranchNode accepts.
            Dictionary<uint, Point> move = new Dictionary<uint, Point>();
            List<ContainerNode> girderHeightRackList = new List<ContainerNode>();

            List<ContainerNode> allNodes = nodes.GetAllNodes();
            if (allNodes != null && allNodes.Count > 0)
            {
                for (int i = 0; i < allNodes.Count; ++i)
                {
                    ContainerNode n = allNodes[i];
                    if (n.IsOnRemakeDelete())
                    {
                        findEdge.Add(allNodes[i]);
                    }

                    if (n.ID != 0 && n.IsRoute())
                    {
                        Point p = n.Movement.Vector;
                        move[n.ID] = p;
                    }
                    
                    if(!allNodes[i].IsNone())
                    {
                        double height = 0;
                        if(allNodes[i].IsWedgeNode() &&  IsGirderHeightUpElRackSpBranchNode(allNodes[i], ref height))
                        {
                            //EL+FAT > ブリッジ > 桁下ラック
                            girderHeightRackList.Add(allNodes[i]);
                        }
                    }
                }
            }


            // The static flag stays true for every rebuild call below and is set back to false
            // just before the final return.
            DuctJoint.UseDefaultDuctParameter = true;
            //拡大縮小で方向が変わらない角度変更が変更の場合、線幅を保持
            if (baseWidthAuto && equalSide != null && equalSide.Count > 0)
            {
                // Writes back the equal-side map captured at entry. This happens only when
                // baseWidthAuto is set and the map is non-empty.
                SetEqualSideDictionary(equalSide);
            }

            bool ud = false;
            //同径ソケットの径違い化を除去
            if (!setSizeMode)
            {
                // The order matters here. Same-diameter sockets are cleaned before the first
                // CreateParts, hoppers are cleaned after it, and in setSizeMode unneeded sockets
                // are then removed before the per-route rebuild.
                RemoveDifferentDiameterToSameDiameterSocket(findEdge);
            }

            //全体に対して継手の接続調整
            ud =  CreateParts(0, null, false);
            //詰まりホッパに対して、直接接続を試みる
            RemoveUnnecessityHopper(findEdge);

            if (setSizeMode)
            {
                RemoveUnnecessitySocket(findEdge);
            }

            //各計上ルート対して
            CreateParts_Route(0, null, false,true, ref ud, null, null);

            // vars keeps only non-route, non-wedge nodes that are flagged for size remake and
            // whose IsReversDirection is nonzero. Removing by index and stepping i back keeps the
            // following element from being skipped. The list is built before ClearWorkData runs.
            List<ContainerNode> vars = nodes.GetAllNodes();
            for (int i = 0; i < vars.Count; i++)
            {
                if (vars[i].Movement.IsRoute() || vars[i].IsWedgeNode() || !vars[i].IsOnRemakeSize() || IsReversDirection(vars[i], null) == 0)
                {
                    vars.RemoveAt(i);
                    i--;
                }
            }

           //詰りホッパを末端Entityへ移動
           if(!setSizeMode)
           {
                // Hoppers are moved away from wedges only outside setSizeMode. This uses the nodes
                // recorded in remakeNodes.
                AwayHopperFromWedge(remakeNodes);
           }

            // Route entities are deleted for findEdge and work data is cleared before the
            // direction fixes below.
            DeleteRouteEntitiesBySizeChange(findEdge);

            //作業対象をクリア
            ClearWorkData();

            // For each fitting, the first neighbour whose path to the next route leaves through
            // port 1 gives fn, the far end of that path. fm is found at fn's branch-side end. If
            // CanReverseParentNodes(fm, null, 2, ...) succeeds, the returned nodes are flagged
            // RemakeUnconditional, the parent chain is reversed recursively and directions are
            // reapplied to those nodes.
            foreach (ContainerNode var in vars)
            {
                ContainerNode fn = null;
                for (int j = 0; j < var.ParentNodeCount + var.BranchNodeCount; j++)
                {
                    List<ContainerNode> vns = var.get_Node(j).GetNodesToRouteNodeOfOtherNodeSide(var);
                    if (vns != null && vns.Count > 1)
                    {
                        //通常ルートが未接続の場合、未接続ルートが設定済のルート端になっているか
                        if ((vns[0].GetPortNo(vns[1]) == 1))
                        {
                            fn = vns[vns.Count - 1];
                            break;
                        }
                    }
                }

                if (fn != null)
                {
                    ContainerNode fm = fn.FindEndNodeOfBranchSide();
                    if (fm != null)
                    {
                        List<ContainerNode> dd = null;
                        if (CanReverseParentNodes(fm, null, 2, ref dd))
                        {
                            if (dd != null && dd.Count > 0)
                            {
                                SetWorkChainedItems(dd);
                                SetRemakeFlag(dd, ContainerNode.WorkFlag.RemakeUnconditional);
                            }
                            var.Movement.Set(false);    //未使用ではないが方向を算出しているので、再設定する必要があるか判断できない

                            fm.RecursionReverseRouteOfParent(null);
                            SetPartsDirection(false, false, dd);
                        }
                    }
                }
            }

            //EL+FAT > ブリッジ > 桁下ラック
            foreach (ContainerNode n in girderHeightRackList)
            {
                // Each qualifying wedge node is passed to ReplaceOrignPoint_List with
                // Point.ZVector. RemoveOverlapELReckByGirderHeightUpSpBranch then runs on it.
                Point p = Point.ZVector;
                ReplaceOrignPoint_List(n, null, p, null);
                RemoveOverlapELReckByGirderHeightUpSpBranch(n, null);
            }

            //ここまで作ると形式が奇麗になり、長さ調整もその後ならせん配管のケーブルラックの長さ調整はエラーにならない。
            ud = CreateParts(0, null);

            // The last full rebuild comes after all node edits. SeparateCreateParts follows it, as
            // on the non-size path.
            SeparateCreateParts();

            // This compares routes that existed before regeneration. When IsParallel sets on for
            // the old and new vectors, the measure of a Pipe or Duct entity is reversed. Other
            // entity types are left unchanged, as are routes whose ID is not in move.
            List<ContainerNode> nList = nodes.GetAllNodes();
            foreach (ContainerNode n in nList)
            {
                if (n.ID == 0 || (!n.IsRoute()))
                {
                    continue;
                }

                if (!move.ContainsKey(n.ID))
                {
                    continue;
                }

                bool on = false;

                Point p = move[n.ID];
                Point z = n.Movement.Vector;

                //移動方向が同じで、向きが反対になった場合は距離測定(Pipe/Duct測定の反転のみ行う。Elは行わない)
                if (z.IsParallel(p, ref on))
                {
                    if (on)
                    {
                        FacilityEntity fe = FindFacilityEntity(n);
                        if (fe != null)
                        {
                            Pipe pipe = fe as Pipe;
                            if (pipe != null)
                            {
                                pipe.ReverseMeasure();
                            }
                            else
                            {
                                Duct duct = fe as Duct;
                                if (duct != null)
                                {
                                    duct.ReverseMeasure();
                                }
                            }
                        }
                    }
                }
            }
            // The static flag is reset so that later part creation outside this method does not
            // see it.
            DuctJoint.UseDefaultDuctParameter = false;
            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// 方向設定や設定変更したルートモデルのエンティティ識別子からノードを置き換えます
        /// </summary>
        /// <param name="entities">プロパティで設定するエンティティ</param>
        /// <param name="fittingRoute">true:ルート変更時に分岐もルートを変更する</param>
        public bool ReplacePointContainer(DbEntities entities, ContainerNode.WorkFlag workFlag, bool fittingRoute)
        {
            // Uses these defaults: setSizeMode false, so the current size is kept;
            // jointUnfixedSizeChange false; baseWidthAuto true.
            return ReplacePointContainer(entities, workFlag, fittingRoute, false,false,true);
        }
    }
}
