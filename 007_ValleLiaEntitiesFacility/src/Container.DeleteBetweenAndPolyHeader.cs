/*
 * Deletes members from the container's node graph and keeps poly-header parts consistent with the
 * nodes they connect to. DeleteSingleLine strips single-line IDs from the nodes a line runs over.
 * Through KeepSingleLineMarkHide it saves hide data for route entities into the shared
 * keepMarkHideDic, then deletes the lines. DeleteBetweenNodes trims a node list to the stretch
 * between route ends, widens it to main nodes, detaches its ends and deletes the inner nodes,
 * moving the container's Nodes reference off any removed node. For poly headers,
 * SizeChangPolyHeader swaps the part when end sizes change, RotatePolyHeader realigns
 * PartsAlignmentInfo and then renumbers ports and trims, and SetCellChainedItemNode sets up a
 * cell's end port.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity , IMove, IFireCompartmentRoute
    {
        #region structural members

        /// <summary>
        /// SingleLineを削除
        /// </summary>
        /// <param name="delNode">ノード</param>
        /// <param name="deleteNodes">削除予定ノードコレクション</param>
        /// <param name="nodeDictionary">ノードディクショナリ</param>
        private void DeleteSingleLine(ContainerNode delNode, ContainerNodeCollection deleteNodes, ContainerNodeDictionary nodeDictionary)
        {
            ContainerNode node;
            List<ContainerNode> parents,ms;
            SingleLine singleline;
            int i, j;
            List<uint> ids;
            List<uint> pids;
            bool router;
            uint id;

            // Lines to delete come from the node's center IDs. Only a node with no center IDs
            // falls back to its single IDs, so a node holding both kinds removes just the lines
            // named by its center IDs.
            List<uint> delids = new List<uint>();
            for (int k = 0; k < delNode.CenterIDCount; k++)
            {
                delids.Add(delNode[k]);
            }
            if (delids.Count == 0)
            {
                for (int k = 0; k < delNode.SingleIDCount; k++)
                {
                    delids.Add(delNode.get_SingleID(k));
                }
            }
            foreach (uint sid in delids)
            {
                // IDs that do not resolve to a SingleLine are skipped.
                singleline = FindEntity(sid) as SingleLine;
                if (singleline != null)
                {
                    //一時リストの作成
                    pids = new List<uint>();
                    // pids gathers single IDs taken from route nodes on this line, for deletion
                    // later. parents gathers nodes that must forget this line and those IDs.
                    parents = new List<ContainerNode>();

                    // router turns true once a surviving route node gets this line's ID back, and
                    // then the line itself is not deleted further down.
                    router = false;
                    //オンラインのすべてのIDを調べる
                    foreach (uint oid in singleline.OnLineIDs)
                    {
                        //指定IDを持っているノードを調べる
                        node = null;
                        // Lookup tries the optional dictionary first and then GetNode. A node
                        // found by neither is skipped.
                        if (nodeDictionary != null)
                        {
                            node = nodeDictionary[oid];
                        }
                        if (node == null)
                        {
                            node = GetNode(oid);
                            //見つからなかったら飛ばす
                            if (node == null)
                            {
                                continue;
                            }
                        }

                        //ルート計算を行う場合は
                        if (node.Movement.IsRoute())
                        {
                            // combinate is true only when the node being deleted is not a route, a
                            // delete collection was passed, and this route node is not in it. That
                            // is, the route node survives and keeps the line.
                            bool combinate = false;
                            //削除するのがルートではないときで削除ノードコレクションがあったら
                            if (!delNode.Movement.IsRoute() && deleteNodes != null)
                            {
                                //削除対象でなければ
                                if (!deleteNodes.Contains(node))
                                {
                                    combinate = true;
                                }
                            }
                            //センタIDを削除
                            node.RemoveCenterID(sid);
                            // The route node's shape must be rebuilt because its center and single
                            // IDs change here.
                            node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

                            for (i = 0; i < node.SingleIDCount; i++)
                            {
                                // A line that reports IsSingle collects nothing. The same line is
                                // checked at every node, so pids stays empty for the whole line.
                                if (singleline.IsSingle()) break;
                                if (!pids.Contains(node.get_SingleID(i)))
                                {
                                    pids.Add(node.get_SingleID(i));
                                }
                            }
                            // All single IDs are cleared. Only a surviving route node gets this
                            // line's ID back on the next lines.
                            node.ClearSingleID();

                            //関連仕様でなければ
                            if (combinate)
                            {
                                node.AddSingleID(sid);
                                router = combinate;
                            }

                            //一度、ルートノードを求める
                            ms = node.GetNodesToMainNodeOfParentSide();

                            // Runs twice, first over the parent-side path to the main node and
                            // then over the branch-side path. The first element of each path is
                            // skipped, and duplicates are not added.
                            j = 0;
                            do
                            {
                                if(ms != null)
                                {
                                    if(ms.Count > 0)
                                    {
                                        for (i = 1; i < ms.Count; i += 1)
                                        {
                                            if (!parents.Contains(ms[i]))
                                            {
                                                parents.Add(ms[i]);
                                            }
                                        }
                                    }
                                }
                                ms = node.GetNodesToMainNodeOfBranchSide();
                                j += 1;
                            } while (j < 2);
                        }
                        else
                        {
                            //センタIDの削除
                            node.RemoveCenterID(sid);
                            // A non-route node on the line is itself a parent that must drop the
                            // line.
                            if (!parents.Contains(node))
                            {
                                parents.Add(node);
                            }
                        }
                    }
                    //親ノードの情報を削除
                    if (parents != null)
                    {
                        if (parents.Count > 0)
                        {
                            for (i = 0; i < parents.Count; i++)
                            {
                                // Every collected parent loses both this line's ID and each ID
                                // gathered in pids.
                                parents[i].RemoveSingleID(singleline.ID);
                                foreach (uint pid in pids)
                                {
                                    parents[i].RemoveSingleID(pid);
                                }
                            }
                        }
                    }
                    // The line's own ID is taken out of pids so the loop below does not delete it
                    // a second time.
                    pids.Remove(singleline.ID);
                    // The dictionary is created here because KeepSingleLineMarkHide does nothing
                    // when it is null.
                    if (!router)
                    {
                        //一時情報を保持
                        if (keepMarkHideDic == null)
                        {
                            keepMarkHideDic = new Dictionary<uint, List<uint>>();
                        }
                        KeepSingleLineMarkHide(singleline);
                        //削除
                        singleline.Delete();
                    }
                    // The other lines whose IDs were pulled off route nodes are deleted too, each
                    // with its hide data saved first.
                    foreach (uint pid in pids)
                    {
                        //SingleLineを探す
                        var one = FindEntity(pid) as SingleLine;
                        if (one != null)
                        {
                            if (keepMarkHideDic == null)
                            {
                                keepMarkHideDic = new Dictionary<uint, List<uint>>();
                            }
                            KeepSingleLineMarkHide(one);
                            one.Delete();
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// SingleLineを削除
        /// </summary>
        /// <param name="delNode">ノード</param>
        private void DeleteSingleLine(ContainerNode delNode)
        {
            // With no delete collection, combinate is always false, so router stays false and
            // every line that resolves is deleted.
            DeleteSingleLine(delNode, null, null);
        }

        /// <summary>
        /// For each route entity the line runs over, stores the line's mark-hide data under that
        /// entity's ID. An existing key is never overwritten, so the first line recorded for an
        /// entity wins.
        /// </summary>
        private void KeepSingleLineMarkHide(SingleLine singleline)
        {
            if (singleline != null)
            {
                if (singleline.OnLineIDs.Count > 0)
                {
                    // Callers must create keepMarkHideDic beforehand; when it is null nothing is
                    // recorded.
                    if (keepMarkHideDic != null)
                    {
                        foreach (var id in singleline.OnLineIDs)
                        {
                            var ent = FindFacilityEntity(id);
                            if (ent != null)
                            {
                                if (ent.IsRoute())
                                {
                                    if (!keepMarkHideDic.ContainsKey(id))
                                    {
                                        keepMarkHideDic.Add(id, singleline.GetMarkHideData());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ノード間の部材を削除
        /// </summary>
        /// <param name="deleteNodes">削除ノード</param>
        /// <param name="inputModuleIDs">残すモジュールID</param>
        /// <param name="allNodes">すべてのノードコレクション</param>
        /// <returns></returns>
        private bool DeleteBetweenNodes(List<ContainerNode> deleteNodes, List<uint> inputModuleIDs, ContainerNodeCollection allNodes)
        {
            // Returns false without deleting anything when the list is null or empty, when
            // trimming empties it, when fewer than three nodes remain, or when both ends have only
            // one connection. Otherwise it returns true after detaching the ends and deleting the
            // inner nodes.
            int i, j, n, r, x, y, c;
            ContainerNode mnode, connectnode;
            ChainedItem ci = null;
            List<ContainerNode> nodes;
            FacilityEntity fEntity = null;
            bool mainZumi;
            bool found;

            ContainerNode node, onode, cnode, nd1, nd2;

            FacilityEntity kysDelEnt = null;
            if (deleteNodes == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (deleteNodes.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            //端部の非ルート部材を除去
            i = 0;
            // Makes two passes, reversing the list after each, so the head and then the tail are
            // trimmed and the original order is restored. A scan stops at the first route node
            // that is not a module node. x is the last index of a module node whose ModuleID is
            // not in inputModuleIDs. Example: [M1(not kept), P, M2(not kept), R] gives x = 2, so
            // M1, P and M2 are removed.
            do
            {
                x = -1;
                for (n = 0; n < deleteNodes.Count; n++)
                {
                    if (deleteNodes[n].IsRoute() && !IsModuleNode(deleteNodes[n]))
                    {
                        break;										// ルートノードで脱出
                    }
                    //ModuleIDの合致チェック
                    kysDelEnt = null;
                    if (IsModuleNode(deleteNodes[n], ref kysDelEnt))
                    {
                        if (!inputModuleIDs.Contains(kysDelEnt.ModuleID))
                        {
                            x = n;
                        }
                    }
                }
                if (x >= 0)
                {
                    for (n = 0; n <= x; n++)
                    {
                        deleteNodes.RemoveAt(0);									// 非ルート部材を削除
                        if (deleteNodes.Count <= 0) break;
                    }
                }
                //末尾からもチェック
                deleteNodes.Reverse();
                i = i + 1;
            } while (i < 2);

            if (deleteNodes.Count == 0)								// 除去してなくなったら終了
            {
                GC.KeepAlive(this);
                return false;
            }
            //メインノードまでのノードを先頭に追加
            j = 0;
            // Extends both ends (two passes with reversal) toward their main nodes. Nodes already
            // in the list are never inserted again.
            do
            {
                if (deleteNodes[0].IsRoute())
                {
                    nodes = deleteNodes[0].GetNodesToMainNodeOfParentSide();
                    x = 0;
                    do
                    {
                        if ((nodes != null))
                        {
                            if (nodes.Count > 1 && nodes.Count > 0)
                            {
                                do
                                {
                                    if (!deleteNodes.Contains(nodes[0]))
                                    {
                                        deleteNodes.Insert(0, nodes[0]);
                                    }
                                    nodes.RemoveAt(0);
                                }
                                while (nodes.Count > 0);
                            }
                        }
                        nodes = deleteNodes[0].GetNodesToMainNodeOfBranchSide();
                        x = x + 1;
                    } while (x < 2);
                }
                else
                {
                    //メインノードを探す
                    mnode = deleteNodes[0].GetMainNode();

                    //メインノードが自分でなければ
                    if (!ReferenceEquals(mnode, deleteNodes[0]))
                    {
                        //メインノードとの間のノードを探す
                        found = false;
                        nodes = null;
                        // Searches every route path of the main node for one that contains the
                        // current head. The path is added only when one is found and the main node
                        // is not already listed.
                        for (x = 0; x < mnode.ParentNodeCount + mnode.BranchNodeCount; x++)
                        {
                            nodes = mnode.GetNodesToRouteNode(x);

                            if (nodes != null && nodes.Contains(deleteNodes[0]))
                            {
                                found = true;
                                break;
                            }
                        }

                        //ノードを先頭に追加
                        if (found && !deleteNodes.Contains(mnode))
                        {
                            // Reversing and then inserting each node at index 0 cancels out, so
                            // the path lands in front in its original order.
                            nodes.Reverse();				//逆転
                            for (y = 0; y < nodes.Count; y++)
                            {
                                if (!deleteNodes.Contains(nodes[y]))
                                {
                                    deleteNodes.Insert(0, nodes[y]);
                                }
                            }
                        }
                    }
                }
                deleteNodes.Reverse();
                j = j + 1;
            } while (j < 2);

            //端部ノードの種別を判定
            j = 0;
            // Walks inward from each end (two passes with reversal) up to the first route node.
            // Once a main node has been seen, starting with the head, each later non-route node is
            // either set aside as a cell module or deleted.
            do
            {
                ci = null;
                mainZumi = deleteNodes[0].IsMainNode();
                found = false;
                // n always stays one past i. Both are stepped back after a removal so that the
                // node shifted into position i is examined next.
                for (i = 1, n = 2; i < deleteNodes.Count; i++, n++)
                {
                    if (deleteNodes[i].IsRoute())
                    {
                        //ルートならループから脱出
                        found = true;
                        break;
                    }
                    if (mainZumi)
                    {
                        //引き込んだセルモジュール
                        kysDelEnt = null;
                        // A module whose ModuleID is not in inputModuleIDs is only dropped from
                        // the list. Its chained item at the port facing the next node is
                        // remembered in ci, so the route can later be split at that point.
                        if (IsModuleNode(deleteNodes[i], ref kysDelEnt) && !inputModuleIDs.Contains(kysDelEnt.ModuleID))
                        {
                            c = deleteNodes[i].GetPortNo(deleteNodes[n]);
                            ci = GetChainedItem(deleteNodes[i].ID, (short)c);
                            deleteNodes.RemoveAt(i);
                            i = i - 1;
                            n = n - 1;
                        }
                        else
                        {
                            if (allNodes != null)
                            {
                                allNodes.Remove(deleteNodes[i]);
                            }
                            // Other nodes are unlinked from their inner neighbour and deleted. If
                            // such a node is the container's Nodes, Nodes moves to that neighbour.
                            RemoveNode(deleteNodes[n], deleteNodes[i]);
                            DeleteEntity(deleteNodes[i]);
                            if (ReferenceEquals(deleteNodes[i], Nodes))
                            {
                                Nodes = deleteNodes[n];
                            }

                            deleteNodes.RemoveAt(i);
                            i = i - 1;
                            n = n - 1;
                        }
                    }
                    else
                    {
                        mainZumi = deleteNodes[i].IsMainNode();
                    }
                }
                // Runs only when the walk reached a route node, at index i.
                if (found)
                {
                    if (ci != null)
                    {
                        //セルの位置でノードを分割
                        DeleteSingleLine(deleteNodes[i]);
                        // The route node's single lines are removed before it is split at the cell
                        // point. deleteNodes[i] is replaced by the route node lying between the
                        // new connection and the next node, and the new connection becomes the end
                        // of the list.
                        connectnode = DivideNode(deleteNodes[i], ci.Point);
                        nd1 = GetBetweenRouteNode(connectnode, deleteNodes[i + 1]);
                        if (!ReferenceEquals(deleteNodes[i], nd1))
                        {
                            deleteNodes[i] = nd1;
                        }
                        deleteNodes[0] = connectnode;
                    }
                    else if (deleteNodes[0].Movement.IsProxy() && IsModuleNodeAndRouteNode(deleteNodes[0]))
                    {
                        // When the proxy end's module ID is nonzero and not in inputModuleIDs, no
                        // neighbour is added. Otherwise at most one neighbour is prepended, and
                        // the scan stops at the first route neighbour it meets.
                        bool keep = false;
                        if (deleteNodes[0].ID != 0)
                        {
                            kysDelEnt = null;
                            if (IsModuleNode(deleteNodes[0], ref kysDelEnt) && !inputModuleIDs.Contains(kysDelEnt.ModuleID))
                            {
                                keep = true;
                            }
                        }

                        if (!keep)
                        {
                            //後ろにルート部材がないか判定
                            for (r = 0; r < deleteNodes[0].ParentNodeCount + deleteNodes[0].BranchNodeCount; r++)
                            {
                                //ルートの場合はループ脱出
                                if (deleteNodes[0].get_Node(r).IsRoute())
                                {
                                    break;
                                }
                                //ノードを削除に追加
                                if (!deleteNodes.Contains(deleteNodes[0].get_Node(r)))
                                {
                                    deleteNodes.Insert(0, deleteNodes[0].get_Node(r));
                                    break;
                                }
                            }
                        }
                    }
                }
                //反対側の端部へ
                deleteNodes.Reverse();
                j = j + 1;
            } while (j < 2);
            // At least three nodes are needed so that two ends can survive with something between
            // them to delete.
            if (deleteNodes.Count < 3)
            {
                GC.KeepAlive(this);
                return false;
            }

            // node becomes the fallback target for Nodes. It is the head unless the head has a
            // single connection, in which case it is the tail. If the tail also has a single
            // connection, nothing is deleted.
            node = deleteNodes[0];
            nd2 = deleteNodes[0];

            if (nd2.ParentNodeCount + nd2.BranchNodeCount == 1)
            {
                node = deleteNodes[deleteNodes.Count - 1];

                nd1 = deleteNodes[deleteNodes.Count - 1];
                if (nd1.ParentNodeCount + nd1.BranchNodeCount == 1)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            DeleteSingleLine(deleteNodes, false);

            //枝ノードは削除
            j = 0;
            // Each route node in the list keeps only its first branch. Branch index 1 is unlinked
            // on both sides repeatedly, and the loop stops early if get_Branch(1) returns null.
            if (0 < deleteNodes.Count)
            {
                do
                {
                    if (deleteNodes[j].IsRoute())
                    {
                        if (1 < deleteNodes[j].BranchNodeCount)
                        {
                            do
                            {
                                onode = deleteNodes[j].get_Branch(1);

                                if (onode == null)
                                {
                                    break;
                                }
                                deleteNodes[j].RemoveOfNodeSide(onode);
                                onode.RemoveOfNodeSide(deleteNodes[j]);
                            } while (1 < deleteNodes[j].BranchNodeCount);
                        }
                    }
                    j = j + 1;
                } while (j < deleteNodes.Count);
            }

            j = 0;
            // Detaches each end (two passes with reversal). An end with one connection stays in
            // the list and is deleted later. An end with more connections is unlinked from its
            // neighbour and leaves the list, so it survives. Example: [E0, A, B, E1], where E0 has
            // two links and E1 has one, ends as [A, B, E1], and A, B and E1 are deleted.
            do
            {
                cnode = deleteNodes[0];
                if (cnode.ParentNodeCount + cnode.BranchNodeCount == 1)
                {
                    if (ReferenceEquals(deleteNodes[0], Nodes))
                    {
                        Nodes = deleteNodes[deleteNodes.Count - 1];
                    }
                    // A dead end whose parts cannot change is cut loose from the container: its
                    // entity's ContainerID and its node ID are both set to 0.
                    if (deleteNodes[0].Movement.CanChangeParts() == false)
                    {
                        fEntity = FindFacilityEntity(deleteNodes[0]);
                        if (fEntity != null)
                        {
                            fEntity.ContainerID = 0;
                        }
                        deleteNodes[0].ID = 0;
                    }
                }
                else
                {
                    // A surviving end that can change parts and turn is flagged to rebuild its
                    // shape. If it also follows and is a flange, it stops following.
                    if (deleteNodes[0].Movement.CanChangeParts() && deleteNodes[0].Movement.CanTurn())
                    {
                        deleteNodes[0].FlagOr = ContainerNode.WorkFlag.RemakeShape;


                        if (deleteNodes[0].Movement.CanFollow() && IsFlangeEntity(deleteNodes[0]))
                        {
                            deleteNodes[0].Movement.Set(false);
                        }

                    }

                    // The port number is cleared before the links are cut in both directions.
                    RemovePortNo(deleteNodes[0], deleteNodes[1]);
                    deleteNodes[0].RemoveOfNodeSide(deleteNodes[1]);
                    deleteNodes[1].RemoveOfNodeSide(deleteNodes[0]);

                    if (ReferenceEquals(deleteNodes[1], Nodes))
                    {
                        Nodes = node;
                    }
                    deleteNodes.RemoveAt(0);
                }
                deleteNodes.Reverse();

                j = j + 1;
            } while (j < 2);

            j = 0;
            // Removes every remaining node from allNodes, deletes its entity and clears its links.
            // Nodes is moved to the fallback node if it pointed at one of them.
            if (0 < deleteNodes.Count)
            {
                do
                {
                    if (allNodes != null)
                    {
                        allNodes.Remove(deleteNodes[j]);
                    }
                    DeleteEntity(deleteNodes[j]);
                    deleteNodes[j].LinkageClear();
                    if (ReferenceEquals(deleteNodes[j], Nodes))
                    {
                        Nodes = node;
                    }

                    j = j + 1;
                } while (j < deleteNodes.Count);
            }
            return true;
        }

        /// <summary>
        /// ポリヘッダのサイズを変更するときに継手もサイズ変更を行う
        /// </summary>
        /// <param name="node"></param>
        /// <param name="facilityEntity"></param>
        private void SizeChangPolyHeader(ContainerNode node, FacilityEntity facilityEntity)
        {
            List<ContainerNode> ms;
            uint pid;
            Dictionary<short, ChainedItem>.ValueCollection.Enumerator ce;
            short no;
            bool cend, pend;
            Size newsize;
            int i;
            bool changechain;
            ChainedItem cihead, cibranch, ci;
            PartsSubSet set;
            int s;
            PartsID rep;
            ChainedItems nowChain;
            // Works only when the entity has chained items 1 and 2 and the node's PartsSubSetID
            // resolves to a PartsSubSet.
            if (node == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (facilityEntity == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (facilityEntity.ChainedItems == null)
            {
                GC.KeepAlive(this);
                return;
            }
            cihead = facilityEntity.ChainedItems[1];
            cibranch = facilityEntity.ChainedItems[2];

            if (cihead == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (cibranch == null)
            {
                GC.KeepAlive(this);
                return;
            }
            //パーツサブセット取得
            set = FindEntity(node.PartsSubSetID) as PartsSubSet;
            if (set == null)
            {
                GC.KeepAlive(this);
                return;
            }
            changechain = false;
            // Changes are staged in nowChain, a clone. The entity is touched only if the subset
            // supplies a replacement part, so when none is found the entity stays unchanged.
            nowChain = facilityEntity.ChainedItems.Clone();
            i = 0;
            if (0 < node.ParentNodeCount + node.BranchNodeCount)
            {
                do
                {
                    //継手ノードを判別
                    ms = node.GetNodesToRouteNode(i);

                    //端の継手ノードのサイズを各部品の接続端に反映する
                    if (ms != null && ms.Count > 1)
                    {
                        // The port is the node's port number toward the first node of connection
                        // i. The new size is read from the last node of that route path. Ports
                        // numbered zero or below, and ports missing from the clone, are ignored.
                        s = node.GetPortNo(ms[1]);
                        if (s > 0)
                        {
                            no = (short)s;

                            if (nowChain[no] != null)
                            {
                                //求まった端ノードの現在のサイズを読む
                                newsize = GetSize(ms[ms.Count - 1], null, false);
                                if (newsize != null)
                                {
                                    var size = nowChain[no].Size;
                                    // Sizes are compared through the document's size table, so
                                    // only a real size change sets changechain.
                                    if (!newsize.IsEquals(size, Size.GetSizeTable(DocumentSettings)))
                                    {
                                        changechain = true;
                                        nowChain[no].Size.Copy(newsize);
                                    }
                                }
                            }
                        }
                    }
                    i = i + 1;
                } while (i < node.ParentNodeCount + node.BranchNodeCount);
                //継手の部品を置き換える
                if (changechain)
                {
                    // After swapping the PartsID, each port's ConnectEnd is copied from the clone
                    // to the entity where the two differ.
                    rep = set.FindByPolyHeader(facilityEntity.PartsID, nowChain);
                    if (rep != null)
                    {
                        facilityEntity.PartsID = rep;

                        foreach (var item in nowChain.Dictionary.Values)
                        {
                            if (facilityEntity.get_ChainedItem(item.No) != null)
                            {
                                cend = facilityEntity.get_ChainedItem(item.No).ConnectEnd;
                                pend = item.ConnectEnd;
                                if (cend != pend)
                                {
                                    facilityEntity.SetConnectEnd(item.No, pend);
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ポリヘッダの回転
        /// </summary>
        /// <param name="node"></param>
        /// <param name="facilityEntity"></param>
        private void RotatePolyHeader(ContainerNode node, FacilityEntity facilityEntity)
        {
            short portNo=default;
            bool headExists, branchExists, headSet, branchSet, fromWorkAngle, adjust;
            int i;
            List<ContainerNode> nodes;
            Point tempVector, newHandle, vehicleHeader, headVector, branchVector, upVector;
            ChainedItem cihead, cibranch, civehicle;
            PartsAlignmentInfo info;
            bool line_exists = default;
            int icount;
            // Needs chained items 1 and 2. Port 3 chooses the branch: with ports 1 and 2 not
            // parallel and no port 3, Y is turned toward a connection; otherwise the part is
            // aligned to a header vector.
            if (node == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (facilityEntity == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (facilityEntity.ChainedItems == null)
            {
                GC.KeepAlive(this);
                return;
            }
            cihead = facilityEntity.ChainedItems[1];
            cibranch = facilityEntity.ChainedItems[2];
            civehicle = facilityEntity.ChainedItems[3];


            if (cihead == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (cibranch == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (!cihead.Vector.IsParallel(cibranch.Vector) && civehicle == null)
            {
                // headExists and branchExists start from the ports' ConnectEnd flags. headVector
                // and branchVector hold the target directions once found.
                headSet = false;
                branchSet = false;
                headExists = cihead.ConnectEnd;
                branchExists = cibranch.ConnectEnd;
                headVector = default;
                branchVector = default;
                fromWorkAngle = false;
                //端部で作業角度がある場合は作業角度からベクトルを求める
                if (headExists || branchExists)
                {
                    // A dead-end node with a work angle flips both flags. The free port gets its
                    // vector from the work angle, and the connection scan below is skipped.
                    if (node.ParentNodeCount + node.BranchNodeCount == 1 && node.WorkAngle != null && node.WorkAngle.Count > 0)
                    {
                        headExists = !cihead.ConnectEnd;
                        branchExists = !cibranch.ConnectEnd;
                        if (headExists)
                        {
                            headVector = Movement.GetHandleVector(cihead.Vector, node.GetWorkAngle());
                            headSet = true;
                        }
                        else
                        {
                            branchVector = Movement.GetHandleVector(cibranch.Vector, node.GetWorkAngle());
                            branchSet = true;
                        }
                        fromWorkAngle = true;
                    }
                }
                //接続先のベクトルから求める
                if (!fromWorkAngle)
                {
                    for (i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                    {
                        // For each connection, the vector toward the far route node is compared
                        // with both ports. Near a port means that port is connected. Perpendicular
                        // to one port and not near the other gives that port's target vector, and
                        // the branch target is negated.
                        nodes = node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
                        if (nodes != null && nodes.Count > 1)
                        {
                            tempVector = node.GetVectorOfRouteNodeSide(nodes[nodes.Count - 1]);
                            if (cihead.Vector.IsNear(tempVector))
                            {
                                headExists = true;
                            }
                            if (cibranch.Vector.IsNear(tempVector))
                            {
                                branchExists = true;
                            }
                            if (cihead.Vector.IsVertical(tempVector) && !cibranch.Vector.IsNear(tempVector))
                            {
                                headVector = tempVector;
                                headSet = true;
                            }
                            if (cibranch.Vector.IsVertical(tempVector) && !cihead.Vector.IsNear(tempVector))
                            {
                                branchVector = -tempVector;
                                branchSet = true;
                            }
                        }
                    }
                }
                // Rotates only when exactly one of ports 1 and 2 is connected. With both or
                // neither connected, the alignment is left as it is.
                if (headExists != branchExists)
                {
                    info = facilityEntity.PartsAlignmentInfo;
                    if (headExists && headSet)
                    {
                        if (!info.YVector.IsNear(headVector))
                        {
                            // The new normal is headVector × Vector. If Y still differs from
                            // headVector, the normal is negated so that Y comes out on the head
                            // side.
                            tempVector = Point.Cross(headVector, info.Vector);
                            info.Normal = tempVector;
                            if (!info.YVector.IsNear(headVector))
                            {
                                newHandle = -info.Normal;
                                info.Normal = newHandle;
                            }
                            facilityEntity.PartsAlignmentInfo = info;
                            node.Movement.Set(info);
                        }
                    }
                    else if (branchExists && branchSet && !info.Vector.IsNear(branchVector))
                    {
                        // For the branch, the part's Vector becomes branchVector while the old up
                        // vector is kept. The normal is up × Vector and is negated if Y no longer
                        // matches up.
                        upVector = info.YVector;
                        info.Vector = branchVector;
                        tempVector = Point.Cross(upVector, info.Vector);
                        info.Normal = tempVector;
                        if (!info.YVector.IsNear(upVector))
                        {
                            newHandle = -info.Normal;
                            info.Normal = newHandle;
                        }
                        facilityEntity.PartsAlignmentInfo = info;
                        node.Movement.Set(info);
                    }
                }
            }
            else
            {
                //逆向きの接続口があるか調べる
                line_exists = false;
                // Scans ports from 4 upward while they exist, up to port 19. line_exists turns
                // true at the first port whose vector points against port 3's vector.
                icount = 4;
                if (facilityEntity.ChainedItems[4] != null)
                {
                    do
                    {
                        if (icount >= 20)
                        {
                            break;
                        }
                        if (civehicle.Vector.ComponentsOfVector(facilityEntity.ChainedItems[(short)icount].Vector) < 0)
                        {
                            line_exists = true;
                            break;
                        }
                        icount = icount + 1;
                    } while (facilityEntity.ChainedItems[(short)icount] != null);
                }
                adjust = true;
                vehicleHeader = default;
                // Ports 1 and 2 from GetPolyHeaderVector count as 0. Any other existing port flips
                // vehicleHeader when that port's vector is not near Y. A port that is missing or
                // negative stops the adjustment.
                if (node.GetPolyHeaderVector(ref vehicleHeader, ref portNo))
                {
                    switch (portNo)
                    {
                        case (short)1:
                        case (short)2:
                            portNo = 0;
                            break;
                    }
                    if (portNo > 0 && facilityEntity.ChainedItems[portNo] != null)
                    {
                        upVector = facilityEntity.PartsAlignmentInfo.YVector;
                        if (!facilityEntity.ChainedItems[portNo].Vector.IsNear(upVector))
                        {
                            vehicleHeader = -vehicleHeader;
                        }
                    }
                    else if (portNo != 0)
                    {
                        adjust = false;
                    }
                    else if (line_exists || facilityEntity.ChainedItems[3] == null)
                    {
                        // With port 0, alignment is skipped when an opposing port exists or port 3
                        // is absent. Otherwise vehicleHeader is flipped unless port 3 already
                        // points along Y.
                        adjust = false;
                    }
                    else
                    {
                        upVector = facilityEntity.PartsAlignmentInfo.YVector;
                        if (!facilityEntity.ChainedItems[3].Vector.IsNear(upVector))
                        {
                            vehicleHeader = -vehicleHeader;
                        }
                    }
                }
                else
                {
                    if (node.WorkAngle != null && node.WorkAngle.Count > 0)
                    {
                        // Without a header vector, the work angle is applied to the reversed
                        // movement vector. With no work angle, the part is not rotated.
                        vehicleHeader = Movement.GetHandleVector(-node.Movement.Vector, node.GetWorkAngle());
                    }
                    else
                    {
                        adjust = false;
                    }
                }
                // Uses the same cross-product and negation as above to set Y along vehicleHeader.
                // Port renumbering and trimming follow after either branch, but not after the
                // early returns.
                if (adjust)
                {
                    info = facilityEntity.PartsAlignmentInfo;
                    if (!info.YVector.IsNear(vehicleHeader))
                    {
                        tempVector = Point.Cross(vehicleHeader, info.Vector);
                        info.Normal = tempVector;
                        if (!info.YVector.IsNear(vehicleHeader))
                        {
                            newHandle = -info.Normal;
                            info.Normal = newHandle;
                        }
                        facilityEntity.PartsAlignmentInfo = info;
                        node.Movement.Set(info);
                    }
                }
            }

            //構成ポートナンバの修正
            AdjustPolyHeaderPortNo(node, facilityEntity);

            //ノードの継手除去
            TrimNode(node, facilityEntity);
        }
        /// <summary>
        /// ポリヘッダの接続ポートナンバを修正
        /// </summary>
        /// <param name="node"></param>
        /// <param name="facilityEntity"></param>
        private void AdjustPolyHeaderPortNo(ContainerNode node, FacilityEntity facilityEntity)
        {
            List<ContainerNode> msn, ms;
            ChainedItems exists;
            int i;
            short port;
            int j;
            short newport;
            int t;
            int q;
            Point v, p;
            bool parallel = default;

            // Renumbers ports against a clone. A port removed from the clone cannot be given to a
            // second connection, so each port serves at most one connection.
            if (node == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (facilityEntity == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (facilityEntity.ChainedItems == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (facilityEntity.ChainedItems.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            //ポートナンバ付きの継手情報を取得
            exists = facilityEntity.ChainedItems.Clone();

            //接続端を全部引き込む側に初期化
            facilityEntity.SetConnectEnd(true);

            //既にポート番号づけされているものをチェック
            j = 0;
            // First pass checks existing numbers. A port keeps its number only if it is still in
            // the clone and IsParallel succeeds with parallel reported false. That port is marked
            // connected and removed from the clone; any other number is reset to 0.
            if (0 < node.ParentNodeCount + node.BranchNodeCount)
            {
                do
                {
                    msn = node.GetNodesToRouteNode(j);

                    if (msn != null && msn.Count > 1)
                    {
                        t = node.GetPortNo(msn[1]);
                        if (t > 0)
                        {
                            port = (short)t;
                            if (exists[port] != null)
                            {
                                //受渡し側のベクトル計算
                                v = node.GetVectorOfRouteNodeSide(msn[msn.Count - 1]);
                                if (exists[port].Vector.IsParallel(v, ref parallel) && parallel == false)
                                {
                                    //接続側のポート接続端を変更
                                    facilityEntity.SetConnectEnd(port, false);
                                    exists.Remove(port);
                                }
                                else
                                {
                                    //ポート番号をクリア
                                    node.SetPortNo(msn[1], 0);
                                }
                            }
                            else
                            {
                                // A number with no matching port in the clone is cleared as well.
                                // Example: two connections both marked 3; the first keeps 3, the
                                // second finds it gone and is reset.
                                node.SetPortNo(msn[1], 0);
                            }
                        }
                    }
                    j = j + 1;
                } while (j < node.ParentNodeCount + node.BranchNodeCount);
            }
            //ポートナンバが付けられていないものに対して
            i = 0;
            // Second pass gives each connection left at 0 a free port, using FindVectorAndPoint
            // with the vector and point toward the first node of its path. A result of 0 or below
            // leaves it unnumbered.
            if (0 < node.ParentNodeCount + node.BranchNodeCount)
            {
                do
                {
                    ms = node.GetNodesToRouteNode(i);

                    if (ms != null && ms.Count > 1)
                    {
                        if (node.GetPortNo(ms[1]) == 0)
                        {
                            v = node.GetVectorOfRouteNodeSide(ms[1]);
                            p = GetRouteNodePoint(node, ms[1]);
                            q = exists.FindVectorAndPoint(v, p);
                            if (q > 0)
                            {
                                newport = (short)q;
                                node.SetPortNo(ms[1], newport);
                                //接続側のポート接続端を変更
                                facilityEntity.SetConnectEnd(newport, false);
                                exists.Remove(newport);
                            }
                        }
                    }
                    i = i + 1;
                } while (i < node.ParentNodeCount + node.BranchNodeCount);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ポリヘッダの為セルリマインド情報をセットする
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="fEntity"></param>
        private bool SetCellChainedItemNode(List<ContainerNode> nodes, FacilityEntity fEntity)
        {
            ChainedItem ci;
            ContainerNode tmpNode;
            List<ContainerNode> nd;
            short portNo;
            ChainedItem citem;
            int x;
            int i;
            Point sd, st;
            int idxSD, idxST;
            Line sdl;
            Line stl;
            int idxEND, idxBEGIN;

            // Returns true when there is nothing to do or the work is done. It returns false only
            // when no chained item matches the route end for a negative port. The last node must
            // be a route node, and nodes[0]'s port toward nodes[1] must exist on the entity.
            if (nodes == null)
            {
                GC.KeepAlive(this);
                return true;
            }
            if (nodes.Count == 0)
            {
                GC.KeepAlive(this);
                return true;
            }
            if (!nodes[nodes.Count - 1].Movement.IsRoute())
            {
                GC.KeepAlive(this);
                return true;
            }
            if (fEntity == null)
            {
                GC.KeepAlive(this);
                return true;
            }
            if (fEntity.ChainedItems == null)
            {
                GC.KeepAlive(this);
                return true;
            }
            if (fEntity.ChainedItems.Count == 0)
            {
                GC.KeepAlive(this);
                return true;
            }
            portNo = (short)nodes[0].GetPortNo(nodes[1]);
            if (fEntity.get_ChainedItem(portNo) == null)
            {
                GC.KeepAlive(this);
                return true;
            }

            //プラン共用モードで且つプランモードかつ、Viewport が設定されており、単線図面の場合は処理しない。
            if (fEntity.SinglePaperMode && Application.PlanMode && (CurrentViewport != null) && fEntity.IsSingle(CurrentViewport.ViewportID))
            {
                // This case is skipped but still counts as success.
                GC.KeepAlive(this);
                return true;
            }
            citem = fEntity.get_ChainedItem(portNo);
            // sd is the direction from the second-to-last node toward the last node, and citem is
            // the port's chained item on the entity.
            idxSD = nodes.Count - 1;
            idxST = nodes.Count - 2;
            idxEND = nodes.Count - 1;
            idxBEGIN = nodes.Count - 2;
            //終端側の方向
            sd = nodes[idxST].GetVectorOfRouteNodeSide(nodes[idxSD]);
            //行きと帰りの時Pointを変える
            int point = 2;
            // By default the end point is E of the last node's line, and it is moved as point 2.
            sdl = nodes[nodes.Count - 1].Movement.GetLine();
            st = sdl.E;

            //回り込み時の方向を逆にするため
            if (nodes[idxEND].IsParent(nodes[idxBEGIN]))
            {
                // When the last node is the parent of the one before it, the route runs backwards,
                // so S and point 1 are used instead.
                stl = nodes[nodes.Count - 1].Movement.GetLine();
                st = stl.S;
                point = 1;
            }

            // A sloped direction is made horizontal only when the main node reached from the
            // branching node can change parts and turn, or carries a cell entity, and the end
            // point lies at the port's height.
            if (!Calc.IsNearZero(sd.Z))
            {
                x = nodes.Count - 2;
                i = nodes.Count - 1;

                //メインノードを求める
                tmpNode = nodes[i].GetNodeToBranchingNodeOfOtherNodeSide(nodes[x]);
                tmpNode = tmpNode.GetMainNode();
                if ((tmpNode.Movement.CanChangeParts() && tmpNode.Movement.CanTurn()) || GetCellEntity(tmpNode) != null)
                {
                    if (Calc.IsNearValue(st.Z, citem.Point.Z))
                    {
                        //水平方向のベクトルにする
                        sd = sd.UnitVectorXY();
                    }
                }
            }
            // New chained items are created only for negative port numbers, and only when
            // IsPipe_PartsCell returns false.
            if (portNo < 0)
            {
                if (!fEntity.IsPipe_PartsCell())   //ダクトの場合は何もしない。
                {
                    // The item at the end point facing sd gets the port number and a copy of the
                    // port's size, and is written back. The route end is then moved onto its
                    // point.
                    ci = fEntity.GetChainedItem(st, sd);

                    if (ci == null)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    ci.No = portNo;
                    //サイズ情報をコピー
                    if (ci.Size == null)
                    {
                        ci.Size = new Size();
                    }
                    ci.Size.Copy(citem.Size);
                    fEntity.UpdateChainedItem(ci);

                    //端点を移動する
                    i = nodes.Count - 1;
                    nodes[i].Movement.EdgeMove((short)point, ci.Point);
                }
            }
            // The last route node is always flagged to rebuild once this point is reached.
            nodes[nodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;

            //L継手リマインド向きの左右反転
            if (IsCellReverseRoute(nodes))
            {
                // Applied only when IsCellReverseRoute reports that the cell's route must be
                // mirrored.
                CellReverseRoute(nodes[nodes.Count - 1]);
            }
            GC.KeepAlive(this);
            return true;
        }

        #endregion
    }
}
