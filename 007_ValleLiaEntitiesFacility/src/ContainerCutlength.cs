/*
 * Divides selected facility routes into pieces no longer than a maximum division length, and also
 * edits gaskets at route joints and moves a single joint node. Both CutlengthContainerM overloads
 * group the selected route nodes into connected chains by walking parent and branch links. Each
 * chain consumes its nodes from a work queue. A division length is chosen per chain from the parts
 * subset, drawing settings or a caller value, and the chain is handed to MoveNodeM or
 * DivisionToConstantLength. Node edits come after Backup and are followed by a CreateParts call
 * that rebuilds parts from the node flags set along the way. The drawing settings act as shared
 * state: some keys are read, some are overridden for one call and then restored or removed.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 設備コンテナクラス
    /// </summary>
    public partial class Container
    {
        /// <summary>
        /// カット長
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="partsID"></param>
        /// <param name="rev"></param>
        /// <param name="divLength"></param>
        /// <param name="usePurposePacking"></param>
        /// <param name="usePacking"></param>
        /// <param name="packingForceWidth"></param>
        /// <param name="centerLengthMode"></param>
        /// <param name="once"></param>
        public void CutlengthContainerM(DbEntities entities,
            PartsID partsID,
            bool rev,
            double divLength,
            bool usePurposePacking,
            bool usePacking,
            bool packingForceWidth,
            bool centerLengthMode,
            bool once)
        {
            // Shift applied to the joints of the current chain. It is reset to zero for every
            // chain at 137, summed from neighbouring pipe and bend lengths in the barrel region,
            // and reduced below the division length at 485 before being passed to MoveNodeM.
            double jointMoveLength;

            // A selection that holds any module entity ends the call at once. This happens before
            // Backup and CreateParts, so nothing is recorded, changed or rebuilt.
            foreach (var entity in entities.Values)
            {
                if (entity.IsModule)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            // Holds the wedge node of the most recently processed wedge entity whose parent route
            // is also selected. A later wedge overwrites it, and a wedge whose parent route is not
            // selected resets it to null. The final value is passed to every MoveNodeM call.
            ContainerNode partsOpeLength_parentWedgeNode = null;
            List<ContainerNode> targetNodes = new List<ContainerNode>();
            // Collects bend-chain members that lie outside the selection. The barrel-length sum
            // later skips them, and subtracts the chained item 1 length of any PipeBend among them
            // that sits next to a counted node.
            var notTargetEntities = new DbEntities();                        //移動必要なし

            // Collection pass only: each selected entity is turned into queued route nodes, and no
            // node is edited until the queue is complete.
            foreach (var query in entities.Values)
            {
                //コンテナの取得
                var node = GetNode(query.ID);
                if (node != null)
                {
                    // A selected wedge is replaced by its parent route node. The wedge is
                    // remembered only when that parent route is itself part of the selection.
                    if (node.IsWedgeNode())
                    {
                        partsOpeLength_parentWedgeNode = node;
                        node = node.GetWedgeParentRouteNode();
                        if (node == null || !entities.Contains(node.ID))
                        {
                            partsOpeLength_parentWedgeNode = null;
                        }
                    }

                    // Only movable route nodes that are not yet queued go further, so an entity
                    // reached twice, directly or through a bend chain, is queued once.
                    if (node != null && node.Movement.IsRoute() && targetNodes.Contains(node) == false)
                    {
                        FacilityEntity facilityEntity = (FacilityEntity)query;

                        //ゼロルートではない、またはPipeBendルートである
                        if (facilityEntity.IsRouteZeroLength() == false || facilityEntity.IsPipeBendRoute())
                        {
                            // Zero-length routes are ignored unless they are pipe-bend routes. The
                            // type test is exact, so subclasses of Duct take the bend-chain path.
                            // Clearing centerLengthMode here affects every chain, because all
                            // cutting happens after this loop ends.
                            if (query.GetType() == typeof(Duct))
                            {
                                targetNodes.Add(node);
                                centerLengthMode = false;
                            }
                            else
                            {
                                //カットするターゲットになるノードリストの作成
                                var bendNodeListStr = node.GetNodes_BendNode();
                                // Non-duct entities queue their whole bend chain rather than one
                                // node. With rev set, the chain order is reversed, so for a chain
                                // A, B, C the queue receives C, B, A, and C becomes the first seed
                                // taken at 133.
                                if (bendNodeListStr != null && bendNodeListStr.Count > 0)
                                {
                                    if (rev)
                                    {
                                        bendNodeListStr.Reverse();
                                    }

                                    foreach (var _node in bendNodeListStr)
                                    {
                                        // Chain members the user did not select are recorded as
                                        // not-targets instead of being queued. Selected members
                                        // are queued only if they are route nodes not already
                                        // present.
                                        if (entities.Contains(_node.ID) == false)
                                        {
                                            notTargetEntities.Add(base.FindEntity(_node.ID));
                                        }
                                        else
                                        {
                                            if (_node.Movement.IsRoute() && targetNodes.Contains(_node) == false)
                                            {
                                                targetNodes.Add(_node);
                                            }
                                        }
                                    }
                                }
                            }                            
                        }
                    }
                }
            }

            // An empty queue means nothing can be cut. The call returns before Backup, leaving the
            // container untouched.
            if (targetNodes == null || targetNodes.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // One Backup covers the whole operation and is taken before the first flag change at
            // 147.
            Backup();

            string settingName = "PackingBaseCenter";
            // Defaults to true. In centre length mode it chooses between the centre-line pipe
            // length with packing and the one without packing.
            bool packingBaseCenter = ValleLia.Application.Settings.GetBoolean(settingName, true);

            if (targetNodes.Count > 0)
            {
                do
                {
                    List<ContainerNode> jointMoveNodes = new List<ContainerNode>();
                    List<ContainerNode> routeNodes = new List<ContainerNode>();
                    List<ContainerNode> wedgeNodes = new List<ContainerNode>();
                    List<ContainerNode> gasketNodes = new List<ContainerNode>();
                    // Takes the first queued node as the seed of a new chain. Nodes absorbed into
                    // this chain are removed from targetNodes, so later passes never process them
                    // again.
                    ContainerNode node = targetNodes[0];   //ルートノードを抜き出す
                    targetNodes.RemoveAt(0);
                    if (node != null)
                    {
                        // jointMoveNodes keeps every node of the chain in parent-to-branch order,
                        // joints included. routeNodes keeps only the trimmable route segments,
                        // wedgeNodes keeps their wedges, and gasketNodes keeps the joints for
                        // which IsMoveJointCutLength reports twoNodes.
                        jointMoveLength = 0.0;
                        jointMoveNodes.Add(node);//ジョイント移動リストに開始ルートノードを追加する
                        routeNodes.Add(node);//ルートセグメント移動ターゲットリストに開始ルートノードを追加する
                        wedgeNodes.AddRange(GetWedgeList(node, false));
                        ContainerNode parentSideNode = node.Parent;
                        //親側ラインをカット長の対象とする
                        if (parentSideNode != null)
                        {
                            // Walks toward the parent. Every visited node is flagged Remake,
                            // including the node where the walk stops. A trimmable node extends
                            // the chain only while it is still queued, and it is prepended so list
                            // order stays parent first.
                            do
                            {
                                parentSideNode.FlagOr = ContainerNode.WorkFlag.Remake;
                                if (parentSideNode.Movement.CanTrim())
                                {
                                    var ids = targetNodes.IndexOf(parentSideNode);
                                    if (ids < 0)
                                    {
                                        break;
                                    }

                                    jointMoveNodes.Insert(0, parentSideNode);//ジョイント移動リストに追加する(親)
                                    routeNodes.Insert(0, parentSideNode);//ルートセグメント移動ターゲットリストに追加する(親側)
                                    wedgeNodes.AddRange(GetWedgeList(parentSideNode, false));
                                    targetNodes.RemoveAt(ids);
                                }
                                else
                                {//ターゲットセグメントではないが、ジョイント移動リストに挿入する
                                    // A non-trimmable node, such as a joint, goes into
                                    // jointMoveNodes only. The walk continues past it only when
                                    // IsMoveJointCutLength accepts it for partsID.
                                    jointMoveNodes.Insert(0, parentSideNode);
                                    bool twoNodes = false;
                                    if (IsMoveJointCutLength(parentSideNode, partsID, true, ref twoNodes) == false)
                                    {
                                        break;
                                    }
                                    else if (twoNodes) gasketNodes.Add(parentSideNode);
                                }
                                parentSideNode = parentSideNode.Parent;
                                if (parentSideNode == null)
                                {
                                    break;
                                }

                                // Reaching a node already in the chain ends the walk, so a closed
                                // loop of nodes cannot make it run forever.
                                if (jointMoveNodes.Contains(parentSideNode))
                                {
                                    parentSideNode = null;
                                }
                            }
                            while (parentSideNode != null);
                        }
                        //子側ラインをカット長の対象とする
                        ContainerNode branchSideNode = node.get_Branch(0);
                        // Same walk toward the children, but it follows only branch 0. Nodes are
                        // appended so the chain keeps its parent-to-branch order.
                        if (branchSideNode != null)
                        {
                            do
                            {
                                branchSideNode.FlagOr = ContainerNode.WorkFlag.Remake;
                                if (branchSideNode.Movement.CanTrim())
                                {
                                    var ids = targetNodes.IndexOf(branchSideNode);
                                    if (ids < 0)
                                    {
                                        break;
                                    }

                                    jointMoveNodes.Add(branchSideNode);//ジョイント移動リストに追加する(子側)
                                    routeNodes.Add(branchSideNode);//ルートセグメント移動ターゲットリストに追加する(子側)
                                    wedgeNodes.AddRange(GetWedgeList(branchSideNode, false));
                                    targetNodes.RemoveAt(ids);
                                }
                                else
                                {
                                    jointMoveNodes.Add(branchSideNode);
                                    bool twoNodes = false;
                                    if (IsMoveJointCutLength(branchSideNode, partsID, true, ref twoNodes) == false)
                                    {
                                        break;
                                    }
                                    else if (twoNodes) gasketNodes.Add(branchSideNode);
                                }

                                branchSideNode = branchSideNode.get_Branch(0);
                                if (branchSideNode == null)
                                {
                                    break;
                                }

                                if (jointMoveNodes.Contains(branchSideNode))
                                {
                                    branchSideNode = null;
                                }
                            }
                            while (branchSideNode != null);
                        }

                        #region FC
                        // Looks at the joints flagged twoNodes that cannot follow or are main
                        // nodes, and may merge the routes on either side of them.
                        if (gasketNodes.Count > 0)
                        {
                            foreach (var gasketNode in gasketNodes)
                            {
                                if (gasketNode.Movement.CanFollow() == false || gasketNode.IsMainNode())
                                {
                                    // When the joint has no route on its parent side, the
                                    // branch-side route takes the pNode role. A joint with routes
                                    // on neither side is skipped.
                                    ContainerNode pNode = gasketNode.GetRouteNodeOfParentSide();
                                    ContainerNode bNode = gasketNode.GetRouteNodeOfBranchSide(0);
                                    if (pNode == null)
                                    {
                                        if (bNode != null)
                                        {
                                            pNode = bNode;
                                            bNode = node.get_Branch(1);
                                        }
                                        else
                                            continue;
                                    }
                                    // Merges only when both neighbouring routes belong to this
                                    // chain and share a PartsSubSetID. The joint and its notch
                                    // nodes then leave jointMoveNodes, ConnectNode joins them to
                                    // the two routes, and bNode is dropped from both lists, so the
                                    // two sides are moved as one route.
                                    if (bNode != null
                                        && routeNodes.Contains(pNode)
                                        && routeNodes.Contains(bNode)
                                        && pNode.PartsSubSetID == bNode.PartsSubSetID)
                                    {
                                        foreach (ContainerNode jointAroundNode in gasketNode.GetAroundNotchNodes())
                                        {
                                            jointMoveNodes.Remove(jointAroundNode);
                                        }
                                        jointMoveNodes.Remove(gasketNode);
                                        ConnectNode(gasketNode, bNode, pNode);
                                        jointMoveNodes.Remove(bNode);
                                        routeNodes.Remove(bNode);
                                    }
                                }
                            }
                        }
                        #endregion

                        #region ●バレルの長さ取得/
                        // Barrel length is computed only for a Pipe seed with neighbours on both
                        // sides whose bend lies on the side chosen by rev. That is the parent side
                        // when rev is false and the branch 0 side when rev is true.
                        var pipe = entities.Find(node.ID) as Pipe;
                        if (pipe != null)
                        {
                            if (node.Parent != null && node.get_Branch(0) != null)
                            {
                                if ((rev && node.get_Branch(0).IsBendNode()) || (rev == false && node.Parent.IsBendNode()))
                                {
                                    bool isNewEntities = false;
                                    // CreateParts_Route runs before any length is read, so the
                                    // lengths summed below are those present after this call.
                                    CreateParts_Route(0, null, true, true,
                                                      ref isNewEntities,
                                                      null, null);


                                    ContainerNode aroundNode;
                                    // aroundNode is the neighbour on the side opposite the one
                                    // tested for a bend at 273. It is the argument from which the
                                    // list of bend-side nodes is gathered.
                                    if (rev == false)
                                        aroundNode = node.get_Branch(0);
                                    else
                                        aroundNode = node.Parent;

                                    #region ●周りベンド加算最後に集計/
                                    var list = node.GetNodes_BendNodeOfOtherNodeSide(aroundNode);
                                    bool isCenterLengthBendByRealLength = pipe.IsCenterLengthBendByRealLength();
                                    // Index 0 is skipped, and unselected members add nothing. For
                                    // example, outside centre length mode, a pipe of 1200, a bend
                                    // of 300 and a pipe of 800 give a joint shift of 2300.
                                    for (int i = 1; i < list.Count; i++)
                                    {
                                        if (notTargetEntities.Contains(list[i].ID) == false)
                                        {
                                            FacilityEntity findEntity = FindFacilityEntity(list[i].ID);
                                            if (findEntity != null)
                                            {
                                                var _pipe = findEntity as Pipe;
                                                if (_pipe != null)
                                                {
                                                    // In centre length mode a pipe adds its centre-line
                                                    // length minus the chained item 1 length of each
                                                    // unselected PipeBend next to it. For example, a
                                                    // centre length of 1500 with one such bend of item
                                                    // length 100 adds 1400.
                                                    if (centerLengthMode)
                                                    {
                                                        if (packingBaseCenter)
                                                            jointMoveLength += _pipe.LengthCenterLines_NoFake;
                                                        else
                                                            jointMoveLength += _pipe.LengthCenterLines_NoFakeWithoutPacking;

                                                        if (list[i].Parent != null && notTargetEntities.Contains(list[i].Parent.ID))
                                                        {
                                                            var pipeBend = FindEntity(list[i].Parent.ID) as PipeBend;
                                                            if (pipeBend != null && pipeBend.get_ChainedItem(1) != null)
                                                            {
                                                                jointMoveLength -= pipeBend.get_ChainedItem(1).Length;
                                                            }
                                                        }

                                                        if (list[i].get_Branch(0) != null && notTargetEntities.Contains(list[i].get_Branch(0).ID))
                                                        {
                                                            var pipeBend = FindEntity(list[i].get_Branch(0).ID) as PipeBend;
                                                            if (pipeBend != null && pipeBend.get_ChainedItem(1) != null)
                                                            {
                                                                jointMoveLength -= pipeBend.get_ChainedItem(1).Length;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        jointMoveLength += _pipe.Length;
                                                    }
                                                }
                                                else
                                                {
                                                    // For a non-pipe entity in centre length mode, only
                                                    // the difference between real and centre length is
                                                    // added, and only when real-length bends are
                                                    // requested. For example, 350 − 300 adds 50. Outside
                                                    // centre length mode the whole bend length is added.
                                                    if (centerLengthMode)
                                                    {
                                                        if (isCenterLengthBendByRealLength)
                                                        {
                                                            var pipeBend = findEntity as PipeBend;
                                                            if (pipeBend != null)
                                                            {
                                                                jointMoveLength += (pipeBend.Length - pipeBend.CenterLength);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        var pipeBend = findEntity as PipeBend;
                                                        if (pipeBend != null)
                                                        {
                                                            jointMoveLength += pipeBend.Length;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (centerLengthMode)
                                    {
                                        #region ●センター寸法を考慮して移動分を再計算/
                                        // Applies the same subtraction for the seed's own
                                        // unselected PipeBend neighbours. This happens once per
                                        // chain and only in centre length mode.
                                        if (node.Parent != null && notTargetEntities.Contains(node.Parent.ID))
                                        {
                                            var pipeBend = FindEntity(node.Parent.ID) as PipeBend;
                                            if (pipeBend != null && pipeBend.get_ChainedItem(1) != null)
                                            {
                                                jointMoveLength -= pipeBend.get_ChainedItem(1).Length;
                                            }
                                        }

                                        if (node.get_Branch(0) != null && notTargetEntities.Contains(node.get_Branch(0).ID))
                                        {
                                            var pipeBend = FindEntity(node.get_Branch(0).ID) as PipeBend;
                                            if (pipeBend != null && pipeBend.get_ChainedItem(1) != null)
                                            {
                                                jointMoveLength -= pipeBend.get_ChainedItem(1).Length;
                                            }
                                        }
                                        #endregion
                                    }
                                    #endregion
                                }
                            }
                        }
                        #endregion


                        // A chain with no route node is skipped. The subset and target entity are
                        // taken from its first route.
                        if (jointMoveNodes.Count > 0 && routeNodes.Count > 0)
                        {
                            var subSet = FindEntity(routeNodes[0].PartsSubSetID) as PartsSubSet;
                            // The joint list passed to MoveNodeM is the one returned by
                            // ReplaceCutLengthNodeList, not the list built above.
                            jointMoveNodes = ReplaceCutLengthNodeList(jointMoveNodes, subSet);

                            FacilityEntity targetEntity = FindFacilityEntity(routeNodes[0]);
                            if (targetEntity != null && subSet != null)
                            {
                                //キャストしたエンティティによって判断
                                //パーツの場合にはカット長判断
                                //ダクトの場合には指定距離で分割判断
                                double maximumLength = 0.0;
                                // The division length is chosen in priority order. Cut-length
                                // pipes use GetDuctCutLength, first with zero and then refined by
                                // the size of chained item 1. Bus ducts, racks, electrical ducts
                                // and raceways use their drawing settings. Anything else uses
                                // GetMaximumLength, which also fills maximumLength. A subset with
                                // no pipes leaves zero.
                                double maxDivisionLength = 0.0;
                                if (subSet.Pipes.Count > 0)
                                {
                                    if (subSet.Pipes[0].IsGetCutLength())
                                    {
                                        maxDivisionLength = subSet.GetDuctCutLength(0.0, 0.0);
                                        if (targetEntity.get_ChainedItem(1) != null)
                                        {
                                            // The earlier result is passed back in as the second
                                            // argument when the size-based length is asked for.
                                            maxDivisionLength = subSet.GetDuctCutLength(targetEntity.get_ChainedItem(1).Size, maxDivisionLength);
                                        }
                                    }
                                    else if (subSet.IsElBusduct())
                                    {
                                        // Fixed-size bus ducts read an outdoor or indoor setting
                                        // that defaults to 3000. The other bus duct kinds default
                                        // to zero, which leaves such a chain uncut unless
                                        // divLength is given.
                                        if (subSet.Pipes[0].IsElFixSizeBusduct())
                                        {
                                            if (subSet.IsElOutdoorBusduct())//屋外
                                            {
                                                string key = "StaticSettings.Facility.NormalKyodokytecOutdoors";
                                                maxDivisionLength = base.DrawingSettings.GetDouble(key, 3000.0);
                                            }

                                            else//屋内
                                            {
                                                string key = "StaticSettings.Facility.NormalKyodokytec";
                                                maxDivisionLength = base.DrawingSettings.GetDouble(key, 3000.0);
                                            }
                                        }
                                        else if (subSet.Pipes[0].IsElSchneiderBusduct())
                                        {
                                            string key = "StaticSettings.Facility.NormalSchneider";
                                            maxDivisionLength = base.DrawingSettings.GetDouble(key, 0.0);
                                        }
                                        else
                                        {
                                            string key = "StaticSettings.Facility.NormalOthers";
                                            maxDivisionLength = base.DrawingSettings.GetDouble(key, 0.0);
                                        }
                                    }
                                    else if (subSet.IsElRack())
                                    {
                                        string key = "StaticSettings.Facility.NormalElRack";
                                        maxDivisionLength = base.DrawingSettings.GetDouble(key, 3000.0);
                                    }
                                    else if (subSet.IsElDuct())
                                    {
                                        string key = "StaticSettings.Facility.NormalElDuct";
                                        maxDivisionLength = base.DrawingSettings.GetDouble(key, 4000.0);
                                    }
                                    else if (subSet.IsElLaceway())
                                    {
                                        string key = "StaticSettings.Facility.NormalElRaceway";
                                        maxDivisionLength = base.DrawingSettings.GetDouble(key, 4000.0);
                                    }
                                    else
                                    {
                                        maxDivisionLength = GetMaximumLength(targetEntity, ref maximumLength);
                                    }
                                }

                                // A positive caller length overrides whatever was derived above.
                                // It applies even when the subset has no pipes.
                                if (divLength > 0.0)
                                {
                                    maxDivisionLength = divLength;
                                }

                                // A near-zero division length means this chain is not cut. Its
                                // nodes were already taken off the queue, so they are not
                                // revisited.
                                if (Math.Calc.IsNearZero(maxDivisionLength) == false)
                                {
                                    double flartLengthUp      = 0.0;
                                    double flartLengthDown    = 0.0;
                                    double flartLengthFlat    = 0.0;
                                    bool   automaticFlange    = true;
                                    // Flange lengths are filled only for duct-like targets. Other
                                    // targets pass zero for all three lengths, with
                                    // automaticFlange left true.
                                    if(targetEntity.IsDuct() || targetEntity.IsElBusduct() || targetEntity.IsElRack() || targetEntity.IsElDuct() || targetEntity.IsElLaceway())
                                    {
                                        IsAutomaticDivision(jointMoveNodes[0], subSet, 
                                                            ref flartLengthUp,
                                                            ref flartLengthDown,
                                                            ref flartLengthFlat);
                                        // For rectangular metal duct with automatic flange editing
                                        // off, only the up flange length is cleared and
                                        // automaticFlange becomes false. The down and flat lengths
                                        // are kept.
                                        if (targetEntity.IsRectMetalDuct())
                                        {
                                            string key = "StaticSettings.Facility.AutomaticEditFlange";
                                            if (base.DrawingSettings.GetBoolean(key, false) == false)
                                            {
                                                flartLengthUp = 0.0;
                                                automaticFlange = false;
                                            }
                                        }
                                    }

                                    #region 接合部分の移動寸法を考慮
                                    // Keeps only the remainder after whole division lengths. For
                                    // example, 7500 with a length of 3000 gives (int)2.5 = 2, so
                                    // 7500 − 6000 = 1500. A shift exactly equal to the length is
                                    // left unchanged because the test is strict.
                                    if (jointMoveLength > maxDivisionLength)
                                    {
                                        jointMoveLength -= (int)(jointMoveLength / maxDivisionLength) * maxDivisionLength;
                                    }
                                    #endregion
                                    // With once set, a successful MoveNodeM ends the whole loop. A
                                    // failure, or once being false, moves on to the next queued
                                    // seed.
                                    if (MoveNodeM(null, partsID, 0, null, 
                                                  partsOpeLength_parentWedgeNode, 
                                                  jointMoveNodes, 
                                                  routeNodes, 
                                                  wedgeNodes,
                                                  maxDivisionLength,
                                                  flartLengthUp,
                                                  flartLengthDown,
                                                  flartLengthFlat,
                                                  rev, 
                                                  maximumLength, 
                                                  jointMoveLength,
                                                  usePurposePacking, 
                                                  usePacking, 
                                                  packingForceWidth, 
                                                  centerLengthMode, 
                                                  once, 
                                                  automaticFlange) && once)
                                    {
                                        //見つかったルート移動が完了したので終了する
                                        break;
                                    }
                                }
                            }
                        }
                    }
                } while (targetNodes.Count > 0);
            }

            // Parts are rebuilt a single time, after every chain has been processed or after the
            // early break for once.
            CreateParts(0, null);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// カット長
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="drawingSurface"></param>
        /// <param name="vector"></param>
        /// <param name="baseVector"></param>
        /// <param name="isBusDuct"></param>
        /// <param name="isRack"></param>
        /// <returns></returns>
        public bool CutlengthContainerM(DbEntities entities,
                                        IDrawingSurface drawingSurface,
                                        ValleLia.Math.Point vector,
                                        ValleLia.Math.Point baseVector,
                                        bool isBusDuct,
                                        bool isRack)
        {
            List<ContainerNode> smoveNodeSet;
            ContainerNode node, otherNode, searchNode;
            // The subset and the division and flange lengths live outside the loop. They are
            // recomputed only when a chain's subset ID differs from the previous one, so seeds in
            // subsets A, A, B cause two lookups.
            PartsSubSet partsSubSet = null;
            int index, inversionIndex;
            List<ContainerNode> targetNodes = new List<ContainerNode>();
            List<ContainerNode> targetMaxtNodes;
            double flartLengthUp = 0.0;
            double flartLengthDown = 0.0;
            double flartLengthFlat = 0.0;
            double maxDivisionLength = 0.0;
            long direction;
            uint passCount;
            ChainedItem item;
            ContainerNode previousNode, reverseOtherNode;


            if (isBusDuct)
            {
                string key = "StaticSettings.Facility.AutomaticEditBusDuctFlange";
                var flg = base.DrawingSettings.GetBoolean(key, true);
            }
            else if (isRack)
            {
                string key = "StaticSettings.Facility.AutomaticEditElRackFlange";
                var flg = base.DrawingSettings.GetBoolean(key, true);
            }
            else
            {
                // Automatic flange editing defaults to off but is forced on in plan mode. That
                // result becomes the default for the plan-mode key read next.
                string key = "StaticSettings.Facility.AutomaticEditFlange";
                var flg = base.DrawingSettings.GetBoolean(key, false);
                if (flg == false && ValleLia.Application.PlanMode)
                {
                    flg = true;
                }

                string AutomaticEditFlangePlanMode = "StaticSettings.Facility.AutomaticEditFlangePlanMode";
                bool AutomaticEditFlangePlanModeEnable = base.DrawingSettings.GetBoolean(AutomaticEditFlangePlanMode, flg);
                // When the plan-mode key resolves to true, it is stored as false for the rest of
                // this call. The key is removed again at 752.
                if (AutomaticEditFlangePlanModeEnable)
                {
                    base.DrawingSettings.set_Boolean(AutomaticEditFlangePlanMode, false);
                }
            }

            // Every selected entity whose node is a route is queued, in selection order.
            foreach (var entity in entities.Values)
            {
                ContainerNode entityNode = GetNode(entity.ID);
                if ((entityNode != null) && entityNode.Movement.IsRoute())
                {
                    targetNodes.Add(entityNode);
                }
            }
            if (targetNodes != null)
            {
                while (targetNodes.Count > 0)
                {
                    // Each pass seeds a new set with the first queued node and removes it from the
                    // queue.
                    smoveNodeSet = new List<ContainerNode>();
                    smoveNodeSet.Add(targetNodes[0]);
                    targetNodes.RemoveAt(0);
                    if ((partsSubSet == null) || (partsSubSet.ID != smoveNodeSet[0].PartsSubSetID))
                    {
                        partsSubSet = FindPartsSubSet(smoveNodeSet[0].PartsSubSetID);
                        // The length is reset to zero for a new subset, so a subset whose first
                        // pipe is not a cut-length pipe leaves zero, and its chains are skipped at
                        // 699.
                        maxDivisionLength = 0.0;
                        IsAutomaticDivision(smoveNodeSet[0], partsSubSet, ref flartLengthUp, ref flartLengthDown, ref flartLengthFlat);
                        if (((partsSubSet != null) && (partsSubSet.Pipes != null)) && ((partsSubSet.Pipes.Count > 0) && partsSubSet.Pipes[0].IsGetCutLength()))
                        {
                            maxDivisionLength = partsSubSet.GetDuctCutLength(0.0, maxDivisionLength);
                            item = null;
                            FacilityEntity targetEntity = FindFacilityEntity(smoveNodeSet[0]);
                            if (targetEntity != null)
                            {
                                item = targetEntity.get_ChainedItem(1);
                            }
                            if (item != null)
                            {
                                Size size = item.Size;
                                if (size != null)
                                {
                                    // The subset cut length is refined by the size of the target's
                                    // chained item 1 when both exist, passing the size-independent
                                    // value as the second argument.
                                    maxDivisionLength = partsSubSet.GetDuctCutLength(size, maxDivisionLength);
                                }
                            }
                        }
                    }
                    node = smoveNodeSet[0];
                    // The search starts from the parent unless the seed's movement vector has a
                    // negative component along baseVector, in which case it starts from branch 0.
                    // The second pass makes the opposite choice, so the two passes walk away from
                    // the seed in opposite directions.
                    otherNode = node.Parent;
                    ValleLia.Math.Point point = node.Movement.Vector;
                    if (baseVector.ComponentsOfVector(point) < 0.0)
                    {
                        otherNode = node.get_Branch(0);
                    }
                    searchNode = node.GetNodeToBranchingNodeOfOtherNodeSide(otherNode);
                    direction = 0L;
                    // Two passes are made. The first pass appends and the second prepends, so the
                    // set ends up ordered from the far end of pass two, through the seed, to the
                    // far end of pass one.
                    passCount = 2;
                    do
                    {
                        if (searchNode != null)
                        {
                            do
                            {
                                // A route node extends the set only while it is still queued. A
                                // non-route node is always added, but the walk goes past it only
                                // when it is a cut-length node or a separate node.
                                if (searchNode.Movement.IsRoute())
                                {
                                    if (targetNodes.Contains(searchNode))
                                    {
                                        if (direction == 0L)
                                        {
                                            smoveNodeSet.Add(searchNode);
                                        }
                                        else
                                        {
                                            smoveNodeSet.Insert(0, searchNode);
                                        }
                                        targetNodes.Remove(searchNode);
                                    }
                                    else
                                    {
                                        searchNode = null;
                                    }
                                }
                                else
                                {
                                    if (direction == 0L)
                                    {
                                        smoveNodeSet.Add(searchNode);
                                    }
                                    else
                                    {
                                        smoveNodeSet.Insert(0, searchNode);
                                    }
                                    if (!IsCutLengthNode(base.Database, searchNode, false) && !searchNode.IsSeparate())
                                    {
                                        searchNode = null;
                                    }
                                }
                                if (searchNode == null)
                                {
                                    break;
                                }
                                previousNode = node;
                                node = searchNode;
                                searchNode = searchNode.GetNodeToBranchingNodeOfOtherNodeSide(previousNode);
                                // Stepping onto a node already in the set stops the walk, which
                                // guards against cycles.
                                if (smoveNodeSet.Contains(searchNode))
                                {
                                    searchNode = null;
                                }
                            }
                            while (searchNode != null);
                        }
                        // Pass one only appends, so index 0 is still the seed when the second pass
                        // starts from it.
                        node = smoveNodeSet[0];
                        reverseOtherNode = node.get_Branch(0);
                        ValleLia.Math.Point point2 = node.Movement.Vector;
                        if (baseVector.ComponentsOfVector(point2) < 0.0)
                        {
                            reverseOtherNode = node.Parent;
                        }
                        searchNode = node.GetNodeToBranchingNodeOfOtherNodeSide(reverseOtherNode);
                        direction += 1L;
                        passCount--;
                    }
                    while (passCount > 0);

                    // The exact zero test skips division for this set. Its nodes have already been
                    // consumed from the queue.
                    if ((maxDivisionLength == 0.0) || (smoveNodeSet == null) || (smoveNodeSet.Count <= 0))
                    {
                        continue;
                    }

                    //切断
                    base.Backup();
                    // Backup is taken per set, just before division. The route nodes and their
                    // wedges are collected from the set in order.
                    targetMaxtNodes = new List<ContainerNode>();
                    List<ContainerNode> smoveRouteNodeSet = new List<ContainerNode>();
                    index = 0;
                    if (0 < smoveNodeSet.Count)
                    {
                        do
                        {
                            if (smoveNodeSet[index].Movement.IsRoute())
                            {
                                smoveRouteNodeSet.Add(smoveNodeSet[index]);
                                targetMaxtNodes.AddRange(GetWedgeList(smoveNodeSet[index], false));
                            }
                            else if (smoveNodeSet[index].IsSeparate() && (index != 0) && (index != (smoveNodeSet.Count - 1)))
                            {
                                ReplaceMovement(smoveNodeSet[index], "Node");
                            }
                            index += 1;
                        }
                        while (index < smoveNodeSet.Count);
                    }
                    // sameDirection is true only when the first route's vector has a positive
                    // component along vector. A zero or negative component leaves it false.
                    bool sameDirection = false;
                    if (smoveRouteNodeSet.Count > 0)
                    {
                        point = smoveRouteNodeSet[0].Movement.Vector;
                        if (vector.ComponentsOfVector(point) > 0.0)
                        {
                            sameDirection = true;
                        }
                    }
                    DivisionToConstantLength(partsSubSet, 0, null, smoveNodeSet, smoveRouteNodeSet, targetMaxtNodes, maxDivisionLength, flartLengthUp, flartLengthDown, flartLengthFlat, 0.0, sameDirection, true);
                    // After division, the first route node with inverted movement is deleted. The
                    // scan stops at the first match, so at most one node per set is deleted.
                    inversionIndex = 0;
                    while (inversionIndex < smoveNodeSet.Count
                           && !(smoveNodeSet[inversionIndex].Movement.IsRoute() && smoveNodeSet[inversionIndex].Movement.IsInversion()))
                    {
                        inversionIndex += 1;
                    }
                    if (inversionIndex < smoveNodeSet.Count)
                    {
                        // The next node is passed as the delete anchor; an inverted route that
                        // is the last node in the set has none, so null is passed.
                        DeleteNode(smoveNodeSet[inversionIndex], null, 0, null, inversionIndex + 1 < smoveNodeSet.Count ? smoveNodeSet[inversionIndex + 1] : null, false);
                    }
                }
            }
            // Parts are rebuilt once, the plan-mode key set at 579 is removed, and the method
            // returns true on every path.
            CreateParts(0, null);
            string _flangePlanModeKeyName = "StaticSettings.Facility.AutomaticEditFlangePlanMode";
            base.DrawingSettings.Remove(_flangePlanModeKeyName);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ガスケットの削除・追加・長さ変更
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="gasketDelete"></param>
        /// <param name="gasketLength"></param>
        /// <returns></returns>
        public bool GasketDeleteOrAdd(DbEntities entities, bool gasketDelete, double gasketLength)
        {
            if (entities != null)
            {
                // Nothing happens, with no Backup or rebuild, unless a delete is requested or a
                // nonzero length is given. A null selection also just returns true.
                if (gasketDelete || gasketLength != 0.0)
                {
                    #region 削除、変更の対象
                    List<ContainerNode> containerList = new List<ContainerNode>();

                    #region ●ターゲット抽出/
                    //ターゲットエレメントの抽出
                    foreach (var query in entities.Values)
                    {
                        var node = GetNode(query.ID);
                        // Only movable route nodes of non-zero-length facility entities become
                        // targets, each node once.
                        if (node != null && node.Movement.IsRoute() && containerList.Contains(node) == false)
                        {
                            FacilityEntity entity = query as FacilityEntity;
                            if (entity != null && entity.IsRouteZeroLength() == false)
                            {
                                containerList.Add(node);
                            }
                        }
                    }
                    // No target means no change; the method returns true before Backup.
                    if (containerList.Count == 0)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                    #endregion
                    #region ●ガスケット削除/
                    Backup();

                    List<ContainerNode> routeNodes;

                    foreach (ContainerNode container in containerList)
                    {
                        // Each target is examined twice: pass 0 takes the nodes up to the main
                        // node on the parent side, and pass 1 does the same on the branch side.
                        // The last entry is the node treated as the joint. Lists with fewer than
                        // two nodes are ignored.
                        for (int i = 0; i < 2; i++)
                        {
                            if (i == 0)
                            {
                                routeNodes = container.GetNodesToMainNodeOfParentSide();
                            }
                            else
                            {
                                routeNodes = container.GetNodesToMainNodeOfBranchSide();
                            }

                            if (routeNodes != null && routeNodes.Count >= 2)
                            {
                                // This three-argument check decides whether the end node is a
                                // joint whose gasket is handled in place.
                                if (IsMoveJointCutLength(routeNodes[routeNodes.Count - 1], new PartsID(), false))
                                {
                                    bool isTarget = true;

                                    // isTarget stays true only if every route neighbour of the
                                    // joint is selected. A joint with one parent and one branch
                                    // needs both routes in containerList; otherwise the joint is
                                    // left alone.
                                    for (int j = 0; j < routeNodes[routeNodes.Count - 1].ParentNodeCount + routeNodes[routeNodes.Count - 1].BranchNodeCount; j++)
                                    {
                                        isTarget = isTarget && containerList.Contains(routeNodes[routeNodes.Count - 1].GetRouteNode(j));
                                    }

                                    if (isTarget == false)
                                        continue;

                                    int jointNumber = routeNodes.Count - 1;
                                    var findFacilityEntity_Gasket = FindFacilityEntity(routeNodes[jointNumber]) as Gasket;
                                    // An existing gasket is deleted or given the new Length
                                    // parameter, and the target is flagged for an unconditional
                                    // rebuild in CreateParts.
                                    if (findFacilityEntity_Gasket != null)
                                    {
                                        if (gasketDelete)
                                        {
                                            DeleteEntity(routeNodes[routeNodes.Count - 1], true);
                                            container.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                        }
                                        else
                                        {
                                            findFacilityEntity_Gasket.SetParameter("Length", gasketLength.ToString());
                                            container.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                        }
                                    }
                                    else
                                    {
                                        // When the joint holds no gasket and one is being added,
                                        // the node is given the duct gasket work path and a Length
                                        // work parameter. Both nodes are flagged so CreateParts
                                        // builds the part.
                                        if (gasketDelete == false)
                                        {
                                            int number = routeNodes.Count - 1;
                                            routeNodes[number].SetWorkPath(PartsID.GetDuctGasketPartsID(GetChipPartsLanguage(container, null, null)).FolderFullID);
                                            SettingsProvider ductParameter = new SettingsProvider();
                                            ductParameter.set_String("Length", gasketLength.ToString());
                                            routeNodes[routeNodes.Count - 1].WorkDuctParameter = ductParameter;
                                            routeNodes[routeNodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                            container.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                        }
                                    }
                                }
                                else
                                {
                                    #region ●ガスケット生成/
                                    // Because lists shorter than two were excluded, this branch
                                    // handles exactly two nodes. The gasket settings are
                                    // overridden only for AddNotchNode.
                                    if (gasketDelete == false && routeNodes.Count < 3)
                                    {
                                        PartsSubSet partsSubSet = FindPartsSubSet(routeNodes[routeNodes.Count - 1].PartsSubSetID);
                                        if (partsSubSet != null)
                                        {
                                            #region 記憶
                                            string keyName = "StaticSettings.Facility.Gasket";
                                            bool flg = base.DrawingSettings.GetBoolean(keyName, false);

                                            string keyName1 = "StaticSettings.Facility.GasketLength";
                                            double st = base.DrawingSettings.GetDouble(keyName1, 5.0);
                                            #endregion

                                            //ガスケットの生成
                                            string keyName2 = "StaticSettings.Facility.Gasket";
                                            base.DrawingSettings.set_Boolean(keyName2, true);

                                            string keyName3 = "StaticSettings.Facility.GasketLength";
                                            base.DrawingSettings.set_Double(keyName3, gasketLength);

                                            routeNodes[routeNodes.Count - 1].FlagOr = ContainerNode.WorkFlag.NewEntity;
                                            AddNotchNode(container, partsSubSet, 0, null, routeNodes[routeNodes.Count - 1], null, null, false);

                                            #region 復元
                                            // The previously read values are written back. These
                                            // are the defaults false and 5.0 when the keys were
                                            // absent before.
                                            string keyName4 = "StaticSettings.Facility.Gasket";
                                            base.DrawingSettings.set_Boolean(keyName4, flg);

                                            string keyName5 = "StaticSettings.Facility.GasketLength";
                                            base.DrawingSettings.set_Double(keyName5, st);
                                            // The end node's work flags are cleared once the notch
                                            // node has been added.
                                            routeNodes[routeNodes.Count - 1].FlagXor = ContainerNode.WorkFlag.NewEntity;
                                            routeNodes[routeNodes.Count - 1].Flag = ContainerNode.WorkFlag.None;
                                            #endregion
                                        }
                                    }
                                    #endregion
                                    else
                                    {
                                        #region ●ガスケット変更/
                                        // Otherwise the interior entries, from index 1 to Count −
                                        // 2, are scanned; for four nodes that is indices 1 and 2.
                                        // The first gasket found is removed together with its
                                        // preceding link, or resized, and the scan stops there.
                                        int routeNode = 1;
                                        if(1 < routeNodes.Count - 1)
                                        {
                                            do
                                            {
                                                var findFacilityEntity_Gasket = FindFacilityEntity(routeNodes[routeNode]) as Gasket;

                                                if(findFacilityEntity_Gasket != null)
                                                {
                                                    if (gasketDelete)
                                                    {
                                                        RemoveNode(routeNodes[routeNode - 1], routeNodes[routeNode]);
                                                    }
                                                    else
                                                    {
                                                        findFacilityEntity_Gasket.SetParameter("Length", gasketLength.ToString());
                                                    }
                                                    container.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                                                    routeNodes[routeNodes.Count - 1].Flag = ContainerNode.WorkFlag.None;
                                                    break;
                                                }

                                                routeNode++;
                                            } while(routeNode < routeNodes.Count - 1);
                                        }

                                        #endregion
                                    }
                                }
                            }
                        }
                    }

                    #endregion

                    // Parts are rebuilt once after all targets and sides have been handled.
                    CreateParts(0, null);
                    return true;
                }
                #endregion
            }

            return true;
        }

        /// <summary>
        /// 指定方向へ移動
        /// </summary>
        /// <param name="node"></param>
        /// <param name="otherNode"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public bool MoveJointNode(ContainerNode node, ContainerNode otherNode, ValleLia.Math.Point vector)
        {
            // A module route node is left unmoved, and the method reports success without a
            // Backup.
            if (IsModuleNodeAndRouteNode(node))
                return true;

            Backup();

            CommandName = "CutlengthM";

            // The selection holds the node both as selected item and as boundary, with a single
            // drop point at Point.Empty.
            SelectionNodes node1 = new SelectionNodes();
            node1.AddSelection(node);
            node1.AddBoundary(node);

            // Both nodes have an "S(S)" shape reset to "S" before the move. otherNode is
            // dereferenced here, so it must be non-null.
            if (node.Movement.ShapeType == "S(S)")
                node.Movement.Set("S");
            if (otherNode.Movement.ShapeType == "S(S)")
                otherNode.Movement.Set("S");

            ValleLia.Math.PointArray points1 = new ValleLia.Math.PointArray();
            ValleLia.Math.Point empty = ValleLia.Math.Point.Empty;
            points1.Add(empty);
            node1.AddDrop(node, points1);

            // The same vector is passed as both vector arguments, and the current plan mode is
            // passed along.
            MoveSelectionGroups(node1, vector, vector, null, true, false, false, 0.0, ValleLia.Application.PlanMode, true, true);
            GC.KeepAlive(this);
            // The return value is the result of rebuilding the parts after the move.
            return CreateParts(0, null);
        }
    }
}
