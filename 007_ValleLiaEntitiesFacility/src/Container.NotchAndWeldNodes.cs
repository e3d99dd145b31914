/*
 * Edits a container's node graph around route and joint nodes. ClosingFlangeMove closes the gap
 * between two facing flange items by removing notches and moving one end onto the other, and the
 * two CanNotchParts overloads test how a target item's size compares with the items on its two
 * ports. AddNotchWeldNode walks from a joint's neighbours to the route node, inserting a weld
 * notch node with a new joint or removing an existing weld packing, and keeps a running length in
 * step with each change. DeleteNotchWeldNode strips non-module weld packings next to the route,
 * and AddModuleIDToNewNotchForAroundModuleID copies the route entity's module ID onto nearby nodes
 * that have none. ContainsSizeBySubset and GetRoutePartsIDBySubset look up a pipe part for a size
 * in a parts subset.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;


using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{

	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute 
    {
        #region  配管生成のオーバーロードメソッド 
        /// <param name="targetNode">対象ノード</param>
        /// <param name="subset">ルートパーツ异</param>
        /// <param name="layerID">レイヤID</param>
        /// <param name="size">寸法</param>
        /// <param name="questionPartsIDs">提示パーツID</param>
        /// <param name="notFindSizeIDs">見つからないサイズあるIDノード</param>
        private void AddNotchNode(ContainerNode targetNode, 
                                  PartsSubSet subset, 
                                  uint layerID, 
                                  Size size,
                                  List<uint> questionPartsIDs,
                                  List<uint> notFindSizeIDs)
        {
            // Forwards to the fuller overload, passing null in the fifth slot and false as the
            // final flag, so callers of this form never supply those two arguments.
            AddNotchNode(targetNode, 
                         subset, 
                         layerID, 
                         size, 
                         null, 
                         questionPartsIDs,
                         notFindSizeIDs,
                         false);
        }

        /// <summary>
        /// フランジクロージング動作
        /// </summary>
        private bool ClosingFlangeMove(ContainerNode targetNode)
        {
            // Collects the chain toward a main node on two sides of targetNode: slot 0 starts from
            // branch 0 and slot 1 from the parent. Every later index counts back from the end of
            // these lists, so the last element is the far end of each side.
            List<ContainerNode>[] nodes = new List<ContainerNode>[2];
            nodes[0] = targetNode.GetNodesToMainNodeOfOtherNodeSide(
                targetNode.get_Branch(0));
            nodes[1] = targetNode.GetNodesToMainNodeOfOtherNodeSide(targetNode.Parent);

            // Each side needs at least two nodes so that a chained item can be read between its
            // last and second-to-last node. With fewer on either side the method returns false and
            // changes nothing.
            if(nodes[0].Count >= 2 &&
               nodes[1].Count >= 2)
            {
                int lastNodeCnt = nodes[0].Count - 1;
                // The far end of at least one side must be on a remake packing. Side 0 is tested
                // first, and side 1 only when side 0 fails.
                if(!nodes[0][lastNodeCnt].IsOnRemakePacking())
                {
                    lastNodeCnt = nodes[1].Count - 1;
                    if(!nodes[1][lastNodeCnt].IsOnRemakePacking())
                    {
                        return false;
                    }
                }
                
                // items[0] and items[1] are the connection items between the last two nodes of
                // each side. They are compared, may be swapped for a deeper item, and finally give
                // the two points used to compute the move.
                ChainedItem[] items = new ChainedItem[2];
                int p;
                int locConnectNmbr = nodes[0].Count - 2;
                int itrem = nodes[1].Count - 2;
                int remNodeCount = nodes[1].Count - 1;
                int locNode = nodes[0].Count - 1;
                items[0] = 
                    GetChainedItem(nodes[0][locNode],
                                   nodes[0][locConnectNmbr]);
                p = nodes[1].Count - 2;
                items[1] =
                    GetChainedItem(nodes[1][remNodeCount], nodes[1][p]);

                // Both end items must exist, both must be flange connection types, they must be
                // able to connect, and their sizes must match under the document size table. Any
                // failed check returns false before the graph is changed.
                if(items[0] != null && 
                   items[1] != null)
                {
                    ChainedItem currItem = items[0];
                    if(currItem.IsFlangeConnectType() && 
                       items[1].IsFlangeConnectType())
                    {
                        if (!items[0].canConnect(items[1]))
                        {
                            return false;
                        }

                        ChainedItem standardChainedItem = items[1];
                        // Side 1's item is the reference here: IsEqualsSize is called on items[0]
                        // with items[1] as the argument.
                        if (!items[0].IsEqualsSize(
                                standardChainedItem, 
                                Size.GetSizeTable(DocumentSettings)))
                        {
                            return false;
                        }

                        int moveMode = 0;
                        int mainMode = 0;
                        int ln1Cnt = nodes[0].Count - 1;
                        ContainerNode f2 = nodes[0][ln1Cnt];
                        // An end counts as a free C-shaped joint when it has exactly one neighbour
                        // (parent plus branch count of 1), is a joint, and is shape C. Which sides
                        // qualify decides which side stays fixed and which is moved.
                        bool lastModObjIn1 = 
                            f2.ParentNodeCount + f2.BranchNodeCount == 1 &&
                            f2.IsJoint() &&
                            f2.IsShapeC();
                        int ln2Cnt = nodes[1].Count - 1;
                        ContainerNode f = nodes[1][ln2Cnt];
                        bool lastModObjIn2 =
                            f.ParentNodeCount + f.BranchNodeCount == 1 &&
                            f.IsJoint() && 
                            f.IsShapeC();

                        // mainMode indexes the side that stays fixed and moveMode the side that
                        // moves. If side 0's end qualifies (alone or together with side 1), side 1
                        // is fixed and side 0 moves. If only side 1 qualifies, side 0 is fixed and
                        // side 1 moves. If neither qualifies, nothing is done. The two modes
                        // therefore always differ.
                        if ((lastModObjIn1 && lastModObjIn2))
                        {
                            mainMode = 1;
                        }
                        else if (lastModObjIn1)
                        {
                            mainMode = 1;
                        }
                        else if (lastModObjIn2)
                        {
                            moveMode = 1;
                        }
                        else
                        {
                            return false;
                        }
                                                                          
                        // When the second-to-last node on a side is a chip, the item one step
                        // deeper (between the second and third nodes from the end) replaces that
                        // side's end item. Side 0 is checked first, so at most one side is
                        // swapped. The extra Count > 2 check guards the index Count - 3.
                        int changeNodeIndex = -1;
                        if (nodes[0][locConnectNmbr].Movement.IsChip() && 
                            nodes[0].Count > 2)
                        {
                            ChainedItem tempChainedItem =
                                GetChainedItem(nodes[0][locConnectNmbr],
                                               nodes[0][nodes[0].Count - 3]);
                            if (tempChainedItem == null)
                            {
                                return false;
                            }

                            items[0] = tempChainedItem;
                            changeNodeIndex = 0;
                        }
                        else if (nodes[1][itrem].Movement.IsChip() && 
                                 nodes[1].Count > 2)
                        {
                            ChainedItem tempChainedItem =
                                GetChainedItem(nodes[1][itrem],
                                               nodes[1][nodes[1].Count - 3]);
                            if (tempChainedItem == null)
                            {
                                return false;
                            }

                            items[1] = tempChainedItem;
                            changeNodeIndex = 1;
                        }

                        // On each side the notch is removed between the pair that supplied that
                        // side's item: the deeper pair on a swapped side, otherwise the last pair.
                        // Both sides are always processed.
                        if (changeNodeIndex == 0)
                        {
                            RemoveNotch(nodes[0][nodes[0].Count - 2],
                                        nodes[0][nodes[0].Count - 3]);
                        }
                        else
                        {
                            RemoveNotch(nodes[0][nodes[0].Count - 1],
                                        nodes[0][nodes[0].Count - 2]);
                        }

                        // Same choice for side 1, keyed on changeNodeIndex == 1.
                        if (changeNodeIndex == 1)
                        {
                            RemoveNotch(nodes[1][nodes[1].Count - 2],
                                        nodes[1][nodes[1].Count - 3]);
                        }
                        else
                        {
                            RemoveNotch(nodes[1][nodes[1].Count - 1],
                                        nodes[1][nodes[1].Count - 2]);
                        }

                        // The offset is the fixed item's point minus the moving item's point. For
                        // example, with mainMode 1, moveMode 0, items[1].Point (10,0) and
                        // items[0].Point (8,0), movePoint is (2,0), and side 0's end node is moved
                        // by (2,0).
                        Point movePoint =
                            items[mainMode].Point - items[moveMode].Point;
                        if (!movePoint.IsNear())
                        {
                            MoveNode(nodes[moveMode][nodes[moveMode].Count - 1], movePoint);
                            // When the moving side is also the swapped side, its chip node (second
                            // from the end) is moved by the same offset, so the pair moves
                            // together.
                            if (moveMode == changeNodeIndex)
                            {
                                MoveNode(nodes[moveMode][nodes[moveMode].Count - 2], movePoint);
                            }
                            
                            // The moved end node is trimmed only when a move actually happened.
                            // When the offset is near zero, notches are still removed and the
                            // method still returns true.
                            TrimNode(nodes[moveMode][nodes[moveMode].Count - 1]);
                        }

                        return true;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// 指定されたサイズのパーツがノードに挿入できるかどうかの判定を行ないます。
        /// </summary>
        /// <param name="targetItem">配管を挿入するノード(竹の子ノードを除く)</param>
        /// <param name="chainedItem0">targetItemにつながっているノードアイテム(ポート1)</param>
        /// <param name="chainedItem1">targetItemにつながっているノードアイテム(ポート2)</param>
        /// <returns>
        /// true:指定されたサイズのパーツがノードに挿入できる場合
        /// false:指定されたサイズのパーツがノードに挿入できない場合
        /// </returns>
        private bool CanNotchParts(ChainedItem targetItem,
                                   ChainedItem chainedItem0,
                                   ChainedItem chainedItem1,
                                   ref bool rev)
        {
            // isFlg is the return value and starts false. rev is reset here, so any value the
            // caller passes in is ignored. If either chained item is null, the method returns
            // false and rev stays false.
            bool isFlg = false;
            rev = false;
            if (chainedItem0 != null && chainedItem1 != null)
            {
                // First case: the target cannot connect to chainedItem0 but can connect to
                // chainedItem1, and its size matches chainedItem1 under either the normal or the
                // reversed size table. rev is set and the result stays false.
                if (!targetItem.canConnect(chainedItem0) && targetItem.canConnect(chainedItem1) &&
                    (targetItem.IsEqualsSize(chainedItem1, Size.GetSizeTable(DocumentSettings)) ||
                     targetItem.IsEqualsSize(chainedItem1, Size.GetRevSizeTable(DocumentSettings))))
                {
                    rev = true;
                }
                else if (targetItem.canConnect(chainedItem1) || !targetItem.canConnect(chainedItem0) ||
                         (!targetItem.IsEqualsSize(chainedItem0, Size.GetSizeTable(DocumentSettings)) &&
                          !targetItem.IsEqualsSize(chainedItem0, Size.GetRevSizeTable(DocumentSettings))))
                {
                    // This branch runs when the first case fails and the target can connect to
                    // chainedItem1, cannot connect to chainedItem0, or differs in size from
                    // chainedItem0 under both tables. The two neighbour sizes are first compared
                    // in both directions under the normal table.
                    if (!chainedItem0.Size.IsEquals(chainedItem1.Size, Size.GetSizeTable(DocumentSettings)) &&
                        !chainedItem1.Size.IsEquals(chainedItem0.Size, Size.GetSizeTable(DocumentSettings)))
                    {
                        // The neighbour sizes differ under the normal table. If they also differ
                        // under the reversed table, the result is true.
                        if(!chainedItem0.Size.IsEquals(chainedItem1.Size, Size.GetRevSizeTable(DocumentSettings)) &&
                            !chainedItem1.Size.IsEquals(chainedItem0.Size, Size.GetRevSizeTable(DocumentSettings)))
                        {
                            isFlg = true;
                        }
                        else if(!targetItem.IsEqualsSize(
                                    chainedItem0,
                                    Size.GetRevSizeTable(DocumentSettings)) &&
                            targetItem.IsEqualsSize(
                                    chainedItem1, 
                                    Size.GetRevSizeTable(DocumentSettings)))
                        {
                            // The neighbours match only under the reversed table. rev is set when
                            // the target matches chainedItem1 but not chainedItem0 under that
                            // table. If the target matches chainedItem0 under it, the result stays
                            // false; any other combination gives true.
                            rev = true;
                        }
                        else if(targetItem.IsEqualsSize(chainedItem0, Size.GetRevSizeTable(DocumentSettings)))
                        {
                        }
                        else
                        {
                            isFlg = true;
                        }
                    }
                    else if (!targetItem.IsEqualsSize(chainedItem0, Size.GetSizeTable(DocumentSettings)) && 
                             targetItem.IsEqualsSize(chainedItem1, Size.GetSizeTable(DocumentSettings)))
                    {
                        // The neighbour sizes match under the normal table. If the target matches
                        // chainedItem1 but not chainedItem0 there, rev is set and the result is
                        // false.
                        rev = true;
                    }
                    else
                    {
                        // Otherwise the result is true exactly when the target's size differs from
                        // chainedItem0 under the normal table. When the target can connect to
                        // chainedItem0, cannot connect to chainedItem1, and matches chainedItem0
                        // in some table, none of these branches runs and false is returned.
                        isFlg = targetItem.IsEqualsSize(chainedItem0, Size.GetSizeTable(DocumentSettings)) ? isFlg : true;
                    }
                }
            }

            return isFlg;
        }

        /// <summary>
        /// 指定されたサイズのパーツがノードに挿入できるかどうかの判定を行ないます。
        /// </summary>
        /// <param name="connectornode"> ノード(竹の子ノード) </param>
        /// <param name="targetNode">targetItemが存在するノード</param>
        /// <param name="targetItem">配管を挿入するノードアイテム</param>
        /// <param name="items"> ノードアイテムコレクション</param>
        /// <returns>
        /// true:指定されたサイズのパーツがノードに挿入できる場合
        /// false:指定されたサイズのパーツがノードに挿入できない場合
        /// </returns>
        private bool CanNotchParts(ContainerNode connectornode,
                                   ContainerNode targetNode,
                                   ChainedItem targetItem,
                                   ChainedItems items)
        {
            // chainedItem0 is the item on the port that faces targetNode, and chainedItem1 is the
            // item on the other port. Any port number other than 1 maps the other port to 1. For
            // example, portNo 1 reads items[1] and items[2], while portNo 2 reads items[2] and
            // items[1].
            int portNo = connectornode.GetPortNo(targetNode);
            int port = portNo == 1 ? 2 : 1;
            ChainedItem chainedItem0 = items[(short)portNo];
            ChainedItem chainedItem1 = items[(short)port];
            // Unlike the item overload, which returns false when an item is missing, this overload
            // returns true when either port item is missing.
            if (chainedItem0 == null || chainedItem1 == null)
            {
                return true;
            }

            bool rev = false;

            // The rev result is computed but discarded; only the boolean answer is passed back.
            return CanNotchParts(targetItem, chainedItem0, chainedItem1, ref rev);
        }
        #endregion

        #region jointNode:接合部 ノードを設置する
        /// <summary>
        /// jointNode:接合部 ノードを設置する
        /// </summary>
        /// <param name="routeNode">ルートノード</param>
        /// <param name="jointNode">jointノード</param>
        /// <param name="subset">パーツセット</param>
        /// <param name="layerID">レイヤID</param>
        /// <param name="size">サイズ</param>
        /// <param name="length">ジョイントから配管までの残りの距離</param>
        /// <param name="isShaftCopyMode">
        /// シャフト選択状態での配管コピーか
        /// </param>
        private void AddNotchWeldNode(ContainerNode routeNode, 
                                             ContainerNode jointNode, 
                                             PartsSubSet subset, 
                                             uint layerID, 
                                             Size size,
                                             ref double length,
                                             int isShaftCopyMode,
                                             ref ContainerNode addChipNode,
                                             ref ChainedItem addChipChainedItem)
        {
            // Both out references are cleared first, so the caller sees null unless a new weld
            // node was created and its item found. Nothing happens when jointNode is null or
            // length is near zero.
            addChipNode = null;
            addChipChainedItem = null;
            if (jointNode != null && !Calc.IsNearZero(length))
            {
                // A main joint node that is a chip is left untouched.
                if (jointNode.IsMainNode() && jointNode.Movement.IsChip())
                {
                    return;
                }
                // The weld adjustment length comes from settings, with 2.0 as the default. It is
                // subtracted from length for each weld node inserted and added back for each one
                // removed.
                string exelength = @"StaticSettings.Facility.WeldLength";
                double defaultAdjustmentLength =
                    Settings.GetDouble(exelength, 2.0);

                ContainerNode tmplabel = jointNode.Parent;
                int jointIndex = 0;
                // Outer loop: one pass for each neighbour of jointNode, from index 0 up to the
                // parent count plus the branch count. The bound is re-read after each pass, so
                // inserts and removals made during a pass change how many passes run.
                if (jointNode.ParentNodeCount + jointNode.BranchNodeCount > jointIndex)
                {
                    do
                    {
                        ContainerNode virginLabel = jointNode.get_Node(jointIndex);
                        ContainerNode tmplabel2 = jointNode;
                        // Inner walk: tmplabel2 starts at jointNode and virginLabel at the current
                        // neighbour. Each step moves tmplabel2 one node further away from
                        // virginLabel, and virginLabel trails one node behind, until a route node
                        // is reached or the next node is null.
                        do
                        {
                            if (tmplabel2.Movement.IsRoute())
                            {
                                // Work is done only when the first route node reached is routeNode
                                // itself. Reaching any other route node ends this walk with no
                                // change. At that point virginLabel is the node next to the route
                                // on the walked path.
                                if (tmplabel2 != null && tmplabel2.Movement.IsRoute() && object.ReferenceEquals(routeNode, tmplabel2))
                                {
                                    // A wedge node whose wedge parent is this route is skipped.
                                    if (virginLabel.IsWedgeNode() && tmplabel2.IsWedgeParentRouteNode(virginLabel))
                                    {
                                        // 突き合せ溶接継手から配管について処理しない
                                    }
                                    else
                                    {
                                        FacilityEntity seperateFacility = FindFacilityEntity(virginLabel.ID);
                                        if (seperateFacility != null)
                                        {
                                            // Non-weld-packing entity with length still left: weld
                                            // notch handling applies only if the entity's chained
                                            // item on the port toward the route is a weld
                                            // connection type.
                                            if (seperateFacility.EntityType != "Facility.Packing.Weld" && length > 0.001)
                                            {
                                                int fillerIndex = virginLabel.GetPortNo(tmplabel2);
                                                ChainedItem tmpChain = seperateFacility.get_ChainedItem((short)fillerIndex);
                                                if (tmpChain != null && tmpChain.IsWeldConnectType())
                                                {
                                                    //  添接／繋ぎ溶接のノードを配管のつなぎのところに複製して作成する。
                                                    ContainerNode tmplabel3 = CreateNotchNode(tmplabel2,
                                                                                              tmpChain.Point,
                                                                                              (PartsID.GetPipeWeldPointFolderPartsID(seperateFacility.PartsID.GetPartsLanguage()).FolderFullID));
                                                    tmplabel3.PurposeID = virginLabel.PurposeID;
                                                    tmplabel2.InsertOfNodeSide(virginLabel, tmplabel3);
                                                    //指定された距離短く
                                                    length -= defaultAdjustmentLength;
                                                    // length is a ref parameter, so the reduction is
                                                    // visible to the caller and to later passes. For
                                                    // example, length 10 with the default 2.0 becomes 8.
                                                    FacilityEntity packing2 = CreateJoint(tmplabel3, subset, layerID, size);
                                                    if (packing2 != null)
                                                    {
                                                        // A negative isShaftCopyMode leaves IsShaft as
                                                        // CreateJoint set it. 0 gives false and any positive
                                                        // value gives true.
                                                        if (isShaftCopyMode >= 0)
                                                        {
                                                            byte attrIsshaft = (byte)(isShaftCopyMode == 0 ? 0 : 1);
                                                            packing2.IsShaft = attrIsshaft != 0;
                                                        }
                                                        short packNodePortNo = (short)tmplabel3.GetPortNo(virginLabel);
                                                        ChainedItem packChainedItem = packing2.get_ChainedItem(packNodePortNo);
                                                        if (packChainedItem != null)
                                                        {
                                                            addChipNode = tmplabel3;
                                                            ChainedItem fillerChainedItem = packing2.get_ChainedItem(packNodePortNo);
                                                            addChipChainedItem = fillerChainedItem;
                                                            // The new node is moved by the neighbour item's
                                                            // point minus the new joint's item point, so the two
                                                            // connection points coincide, and is then trimmed.
                                                            // The chained item is fetched twice at the same
                                                            // port; both fetches give the value stored in the
                                                            // out reference.
                                                            Point newDuctMovePoint = tmpChain.Point - fillerChainedItem.Point;
                                                            MoveNode(tmplabel3, newDuctMovePoint);
                                                            TrimNode(tmplabel3);
                                                        }
                                                    }
                                                }
                                            }
                                            else if (seperateFacility.EntityType == "Facility.Packing.Weld")
                                            {
                                                // Existing weld packing: it is removed only when
                                                // removing it would leave less than 0.001 of length
                                                // (length plus the adjustment). Otherwise it is
                                                // removed only when the node beyond it is present,
                                                // is neither route nor main, and has a non-weld item
                                                // on its port toward the packing.
                                                bool canRemove = true;
                                                if (length + defaultAdjustmentLength >= 0.001)
                                                {
                                                    ContainerNode entranceNode = 
                                                        virginLabel.GetNodeToBranchingNodeOfOtherNodeSide(tmplabel2);

                                                    canRemove = false;
                                                    if (entranceNode != null && !entranceNode.IsRoute() && !entranceNode.IsMainNode())
                                                    {
                                                        int outPutIndex = entranceNode.GetPortNo(virginLabel);
                                                        ChainedItem tmpItem = GetChainedItem(
                                                            entranceNode.ID,
                                                            (short)outPutIndex);
                                                        canRemove = tmpItem != null && !tmpItem.IsWeldConnectType();
                                                    }
                                                }

                                                // The removal adds the adjustment back. For example,
                                                // length -5 with 2.0 gives -3, which is below 0.001,
                                                // so the packing is removed without the entrance
                                                // check and length becomes -3.
                                                if (canRemove)
                                                {
                                                    RemoveNode(tmplabel2, virginLabel);
                                                    // 溶接の不要なノードが残ってしまうので、調整したサイズで詰める
                                                    length += defaultAdjustmentLength;
                                                }
                                            }
                                        }
                                    }
                                    // Whatever happened, the walk stops once the route node has
                                    // been handled.
                                    break;
                                }
                                else
                                {
                                    //  配管のノードに到達した
                                    break;
                                }
                            }

                            ContainerNode parentNode = tmplabel2;
                            tmplabel2 = tmplabel2.GetNodeToBranchingNodeOfOtherNodeSide(virginLabel);
                            virginLabel = parentNode;
                        }
                        while (tmplabel2 != null);
                        // jointIndex advances after each walk, so every neighbour index is visited
                        // once, subject to the re-read bound.
                        jointIndex++;
                    }
                    while (jointIndex < jointNode.ParentNodeCount + jointNode.BranchNodeCount);
                }
            }
        }

        /// <summary>
        /// 配管ノードから継手ノードまでの半溶接ノードを除去する。
        /// </summary>
        private void DeleteNotchWeldNode(ContainerNode routeNode, ContainerNode jointNode)
        {
            // Runs up to two passes. The first walks from jointNode away from its parent; the
            // second walks from jointNode away from branch 0. Each pass follows the same
            // one-node-behind pattern as AddNotchWeldNode.
            if (jointNode != null)
            {
                int fillerIndex = 0;
                ContainerNode tmplabel = jointNode.Parent;
                //  半溶接のノードを削除する。
                //  ２回ほど半溶接のノードを削除します。
                //      （折曲げ箇版の場合、２つのノードを消す必要があるためループにしました。
                ContainerNode virginLabel = jointNode;
                do
                {
                    // Non-route nodes are stepped over. The continue jumps to the loop condition,
                    // which still holds because fillerIndex has not changed, so the same pass goes
                    // on walking. A null next node ends the walk and falls through to the next
                    // pass.
                    if (!virginLabel.Movement.IsRoute())
                    {
                        ContainerNode parentNode = virginLabel;
                        virginLabel = virginLabel.GetNodeToBranchingNodeOfOtherNodeSide(tmplabel);
                        tmplabel = parentNode;
                        if (virginLabel != null)
                        {
                            continue;
                        }
                    }
                    else if (virginLabel != null && virginLabel.Movement.IsRoute() && 
                             object.ReferenceEquals(routeNode, virginLabel) && !object.ReferenceEquals(jointNode, tmplabel))
                    {
                        // On reaching routeNode, the node just before it is removed if that node
                        // is not jointNode itself and its entity is a Packing that is a weld and
                        // not a module. Reaching a different route node removes nothing and goes
                        // to the next pass.
                        Packing packing = 
                            FindFacilityEntity(tmplabel.ID) as Packing;
                        if (packing != null && packing.IsWeld() && !packing.IsModule)
                        {
                            RemoveNode(virginLabel, tmplabel);
                        }
                    }

                    // A joint with no branches gets only the first pass.
                    if (jointNode.BranchNodeCount == 0)
                    {
                        break;
                    }

                    // The second pass restarts at jointNode with branch 0 as the trailing node.
                    // fillerIndex reaching 2 ends the loop after the second pass.
                    tmplabel = jointNode.get_Branch(0);
                    virginLabel = jointNode;
                    fillerIndex++;
                } while (virginLabel != null &&
                        fillerIndex < 2);
            }
        }
        #endregion

        /// <summary>
        /// 対象ノードからモジュールIDをコピーする
        /// </summary>
        /// <param name="targetRouteNode">対象ノード</param>
        private void AddModuleIDToNewNotchForAroundModuleID(ContainerNode targetRouteNode)
        {
            // Only a module route entity with a non-zero ModuleID is propagated. Otherwise nothing
            // changes.
            FacilityEntity routeEntity = FindFacilityEntity(targetRouteNode);
            if(routeEntity == null || !routeEntity.IsModule)
            {
                return;
            }
            uint routeEntityModuleID = routeEntity.ModuleID;
            if(routeEntityModuleID == (uint)0)
            {
                return;
            }

            // Both chain lists must have at least one element, because RemoveAt(0) throws
            // ArgumentOutOfRangeException on an empty list. After the first element is dropped,
            // each list is reversed, so processing starts from the end of the list that was last
            // before reversal.
            List<ContainerNode>[] containerNodeArray = new List<ContainerNode>[2];
            containerNodeArray[0] =
                targetRouteNode.GetNodesToMainNodeOfOtherNodeSide(targetRouteNode.get_Branch(0));
            containerNodeArray[1] =
                targetRouteNode.GetNodesToMainNodeOfOtherNodeSide(targetRouteNode.Parent);
            containerNodeArray[0].RemoveAt(0);
            containerNodeArray[1].RemoveAt(0);
            containerNodeArray[0].Reverse();
            containerNodeArray[1].Reverse();
            // For each side, nodes are popped from the front, up to and including the first one
            // whose module entity has the route's ModuleID. The nodes left after it are the only
            // ones updated.
            for (int portNoIndex = 0; portNoIndex <= 1; portNoIndex++)
            {
                if (containerNodeArray[portNoIndex].Count > 0)
                {
                    do
                    {
                        FacilityEntity jointConnectFacility = FindFacilityEntity(containerNodeArray[portNoIndex][0]);
                        containerNodeArray[portNoIndex].RemoveAt(0);
                        if (jointConnectFacility != null && jointConnectFacility.IsModule)
                        {
                            uint jointModuleID = jointConnectFacility.ModuleID;
                            if (jointModuleID != (uint)0 && routeEntityModuleID == jointModuleID)
                            {
                                //  モジュールIDが一致した場合、ぬけていく。
                                break;
                            }
                        }
                    }
                    while (containerNodeArray[portNoIndex].Count > 0);
                }

                // Each remaining node whose entity has ModuleID 0 takes the route's ID; IDs that
                // are already non-zero are kept. For example, [M, A, B] with M matching leaves A
                // and B to update, while [A, B] with no match empties the list and nothing is
                // assigned.
                int nodeIndex = 0;
                if (0 < containerNodeArray[portNoIndex].Count)
                {
                    do
                    {
                        FacilityEntity entity = FindFacilityEntity(containerNodeArray[portNoIndex][nodeIndex]);
                        if (entity != null && entity.ModuleID == (uint)0)
                        {
                            //  モジュールIDが0の場合設定する。
                            entity.ModuleID = routeEntityModuleID;
                        }

                        nodeIndex += 1;
                    }
                    while (nodeIndex < containerNodeArray[portNoIndex].Count);
                }
            }
        }

        #region ノードに挿入するサイズの判定を行ないます。

        /// <summary>
        /// 指定された配管を更新する際部分集合に指定されたサイズが存在するのか、
        /// チェックします。
        /// </summary>
        /// <param name="chkSize">チェック対象のサイズのクラスインスタンス</param>
        /// <param name="targetRoute">対象となる配管ノードのクラスインスタンス</param>
        /// <param name="subset">部分集合のクラスインスタンス（nullを指定した場合、対象配管ノードから取得する）</param>
        /// <returns>true:あり
        /// false:なし</returns>
        private bool ContainsSizeBySubset(Size chkSize, 
                                          ContainerNode targetRoute,
                                          ref PartsSubSet subset)
        {
            // The subset is reloaded when it is null or belongs to another subset ID. Because it
            // is passed by ref, the caller keeps the loaded subset and later calls for the same
            // route skip the lookup. A failed lookup leaves null, which makes the result false.
            if (subset == null ||
                targetRoute.PartsSubSetID != subset.ID)
            {
                subset = FindEntity(targetRoute.PartsSubSetID) as PartsSubSet;
            }

            return GetRoutePartsIDBySubset(subset, chkSize) != null;
        }

        #endregion

        /// <summary>
        /// 指定されたサイズの配管パーツを取得します。
        /// </summary>
        private PartsID GetRoutePartsIDBySubset(PartsSubSet subset, Size chkSize)
        {
            if (subset != null && chkSize != null)
            {
                // The lookup uses a fresh Size set to the subset's size category. A size whose
                // Type differs from that category's type is rejected, and so is any call where the
                // category cannot be read.
                Size sizeClone = new Size();
                string category = null;
                if (subset.GetSizeCategory(ref category))
                {
                    sizeClone.Category = category;
                    if (sizeClone.Type == chkSize.Type)
                    {
                        sizeClone.Copy(chkSize);
                        // chkSize is copied into the clone before FindPipeSize, and the two sizes
                        // are compared again after the lookup. A part is returned only when it is
                        // non-empty and the clone still equals chkSize under the document size
                        // table.
                        PartsID partsID = subset.FindPipeSize(sizeClone);
                        if (partsID != null && !partsID.IsEmpty() &&
                            chkSize.IsEquals(sizeClone, Size.GetSizeTable(DocumentSettings)))
                        {
                            // For a rectangular duct size, the subset's outer size is updated from
                            // the matched clone before the part is returned, so a successful check
                            // can also change the subset.
                            if(sizeClone.IsRectDuctType())
                                subset.UpdateRectDuctOutsize(sizeClone);
                            return partsID;
                        }
                    }
                }
            }

            return null;
        }
    }
}
