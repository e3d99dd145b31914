/*
 * Partial members of Container that prepare pack-piping data from container nodes.
 * CheckEqualSideDictionary prunes a caller-owned dictionary in place, keeping only entries tied to
 * nodes flagged by IsOnRemakeSize. ReplaceCutLengthNodeList builds a new node list: route nodes
 * pass through, and main nodes are swapped for the straight runs leading to route nodes in the
 * list. For interior separate nodes, it calls ReplaceMovement and then
 * ClearSeparatePointConnectType, which blanks the connector type on the chained items at the far
 * end of each route.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// コンテナ
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region ◆パック配管情報生成
        /// <summary>
        /// transTangFlgがONのノードは、等径に変更した後でパック配管情報を作成する。
        /// </summary>
        /// <param name="equalSideDic"></param>
        private void CheckEqualSideDictionary(Dictionary<UInt32, EqualSideFlag> equalSideDic)
        {
            // A null or empty dictionary is left untouched.
            if (equalSideDic != null && equalSideDic.Count > 0)
            {
                ContainerNode node;
                // Keys are collected here and removed after the loop, because removing from a
                // Dictionary while enumerating its Keys throws.
                List<UInt32> removeNodeKeyList = new List<UInt32>();
                foreach (UInt32 key in equalSideDic.Keys)
                {
                    node = GetNode(key);

                    // A key stays in the dictionary if its node is not found or the node itself is
                    // flagged. Otherwise it stays only if a straight or branching neighbour is
                    // flagged.
                    if (node != null && !node.IsOnRemakeSize())
                    {
                        bool isFormerTrans = false;
                        foreach (ContainerNode straightNode in node.GetNodes_StraightNodeWithBranchingNode())
                        {
                            if (straightNode.IsOnRemakeSize())
                            {
                                //事前変径フラグオンのノード配下にノードがある場合は、パック情報作成の対象外にする。
                                isFormerTrans = true;
                                break;
                            }
                        }

                        // A node is dropped only when neither it nor any neighbour returned by
                        // GetNodes_StraightNodeWithBranchingNode is flagged.
                        if (!isFormerTrans)
                            removeNodeKeyList.Add(key);
                    }
                }

                if (removeNodeKeyList.Count > 0)
                {
                    foreach (UInt32 key in removeNodeKeyList)
                    {
                        equalSideDic.Remove(key);
                    }
                }
                // Both branches call GC.KeepAlive, so the container stays reachable until the
                // method ends.
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }
        #endregion ■パック配管情報生成

        #region ◆通過点コネクタ 切断位置決定設定フラグのクリア
        /// <summary>
        /// 5.0.15.00 
        /// ノードが消えた時などに、通過点コネクタの切断位置決定設定フラグをクリアする
        /// </summary>
        /// <param name="node"></param>
        private void ClearSeparatePointConnectType(ContainerNode node)
        {
            if (node != null)
            {
                List<ContainerNode> wNodeList;
                ChainedItem wItem;

                // Each parent and branch connection is one direction to walk from the node toward
                // a route node.
                for (Int32 index = 0; index < node.ParentNodeCount + node.BranchNodeCount; index++)
                {
                    wNodeList = node.GetNodesToRouteNode(index);
                    // A path needs at least two nodes, because the port is looked up from the last
                    // node toward the one before it.
                    if (wNodeList != null && wNodeList.Count > 1)
                    {
                        FacilityEntity wEntity = this.FindFacilityEntity( wNodeList[wNodeList.Count - 1]);

                        if (wEntity != null)
                        {
                            Int32 wLastIndex;
                            Int32 w2ndIndex;

                            wLastIndex = wNodeList.Count - 1;
                            w2ndIndex = wNodeList.Count - 2;

                            // For example, with a path [node, a, b, R], this gets R's port that
                            // faces b, and then the chained item on R at that port.
                            Int32 wPortNo = wNodeList[wLastIndex].GetPortNo(wNodeList[w2ndIndex]);

                            // The entity indexer takes an Int16 port, so the Int32 port number is
                            // cast down.
                            wItem = wEntity[(Int16)wPortNo];

                            if (wItem != null && wItem.IsSeparatePointConnectType())
                            {
                                // Only items reporting a separate-point connect type are changed.
                                // The name is set to an empty string and then written back through
                                // UpdateChainedItem.
                                wItem.ConnectTypeName = "";
                                wEntity.UpdateChainedItem(wItem);
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }
        #endregion ◆通過点コネクタ 切断位置決定設定フラグのクリア

        #region ◆ノードリストの切断部材、もしくは切断区間を検出して置換
        /// <summary>
        /// 5.0.17.25 ノードリストの切断部材、もしくは切断区間を検出して置換
        /// </summary>
        /// <param name="nodelist"></param>
        /// <returns></returns>
        private List<ContainerNode> ReplaceCutLengthNodeList(List<ContainerNode> nodelist, PartsSubSet subset)
        {
            List<ContainerNode> retlist = new List<ContainerNode>();

            // With a null list or fewer than two nodes, an empty list is returned, not the input.
            if (nodelist != null && nodelist.Count > 1)
            {
                ContainerNode node;
                List<ContainerNode> straightnodes;

                for (Int32 index = 0; index < nodelist.Count; index += 1)
                {
                    node = nodelist[index];

                    // Route nodes are copied through unchanged. Nodes that are neither route nor
                    // main nodes are left out of the result.
                    if (!node.Movement.IsRoute())
                    {
                        if (node.IsMainNode())
                        {
                            if (node.IsSeparate())
                            {
                                // A separate node inside the list has its movement replaced and
                                // its connector flag cleared, then goes on to joint creation. A
                                // separate node at either end is kept as it is.
                                if (index != 0 && index != (nodelist.Count - 1)) //5.0.7.00 パック打ち止め部材は切断する。
                                {
                                    ReplaceMovement(node, "Node");
                                    ClearSeparatePointConnectType(node);
                                }
                                else
                                {
                                    retlist.Add(node);
                                    continue;
                                }
                            }
                            else if (!(index == 0 || //先頭
                            index == (nodelist.Count - 1) || //最後尾
                            node.ParentNodeCount + node.BranchNodeCount == 2))
                            {
                                GC.KeepAlive(this);
                                return nodelist;
                            }

                            CreateJointAndNotch(node, subset, 0, null);

                            #region 直管部分をリストに追加する処理
                            //リストに分岐と最後の継手を追加する。
                            straightnodes = null;

                            for (Int32 i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i += 1)
                            {
                                List<ContainerNode> nextNodeList = node.GetNodesToRouteNode(i);

                                // Only paths that end at a node in the input list are used. The
                                // ending route node is removed from each path before it is added,
                                // since route nodes reach the result by their own turn in the
                                // loop.
                                if (nextNodeList != null && nextNodeList.Count > 1 &&
                                    nodelist.Contains(nextNodeList[nextNodeList.Count - 1]))
                                {
                                    ContainerNode wLastNode = nextNodeList[nextNodeList.Count - 1];

                                    // An empty result means this node starts the list, so its
                                    // first qualifying path is added in forward order and no other
                                    // direction is looked at.
                                    if (retlist.Count == 0)//先頭が継手ならforを抜ける。
                                    {
                                        nextNodeList.RemoveAt(nextNodeList.Count - 1);
                                        retlist.AddRange(nextNodeList);
                                        break;
                                    }
                                    else if (retlist.Contains(wLastNode))//すでにあれば逆順に追加しておわりにする。
                                    {
                                        nextNodeList.RemoveAt(nextNodeList.Count - 1);
                                        nextNodeList.Reverse();

                                        retlist.AddRange(nextNodeList);
                                        if (straightnodes != null)
                                        {
                                            retlist.AddRange(straightnodes);
                                        }
                                        else
                                        {
                                            straightnodes = nextNodeList;
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        nextNodeList.RemoveAt(nextNodeList.Count - 1);

                                        // The first path to a node not yet in the result is held
                                        // back. Later ones are appended right away.
                                        if (straightnodes == null)
                                        {
                                            straightnodes = nextNodeList;
                                        }
                                        else
                                        {
                                            retlist.AddRange(nextNodeList);
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        retlist.Add(node);
                    }
                }
            }
            GC.KeepAlive(this);
            return retlist;
        }
        #endregion ◆ノードリストの切断部材、もしくは切断区間を検出して置換

    }
}
