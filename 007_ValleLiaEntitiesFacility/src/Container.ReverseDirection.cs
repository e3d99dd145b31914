/*
 * Decides, for nodes of a duct route, whether a connected part must be laid in the opposite
 * direction, and handles related cleanups. IsReversDirection(node) sends wedge nodes to
 * IsWedgeReversDirection (0 or 3) and other nodes to IsMainReversDirection (0 or 1). The
 * three-argument overload refines that code with chained-item sizes and connection checks.
 * CanReverseParentNodes walks the Parent chain to see whether ancestors can be extended too, and
 * GetReversedRoot finds the far end of a serial run. The remaining methods drop equal-size
 * straight hoppers, pull main nodes above wedges back, and reset UnfixedSize flags, all using
 * nodes, CurrentViewport and DocumentSettings.
 */
#region Using__

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

#endregion Using__

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 空調ダクト情報
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region 伸ばし方向判定

        /// <summary>
        /// くさび形の際伸ばしの要否を判定する
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private int IsWedgeReversDirection(ContainerNode node)
        {
            // Returns 3 only when the node has a wedge parent route node, maps to a DuctJoint, and
            // that joint reports a reverse direction for the parent route's movement vector. A
            // missing link or any other entity type yields 0.
            if (node == null) return 0;
            ContainerNode ownersnode = node.GetWedgeParentRouteNode();
            if (ownersnode == null)
            {
                // GC.KeepAlive(this) only keeps this instance reachable up to this point; it has
                // no effect on the returned code.
                GC.KeepAlive(this);
                return 0;
            }
            var targetfe = FindFacilityEntity(node);
            if (targetfe is null) return 0;
            //ヘクタ管が伸ばし方向の場合は実施
            if (!(targetfe is DuctJoint targetjoint)) return 0;
            // The direction is tested against the movement vector of the route the wedge hangs
            // from, not against the wedge node's own movement.
            Point scalebefor = ownersnode.Movement.Vector;
            if (targetjoint.IsReversDirection(scalebefor))
            {
                GC.KeepAlive(this);
                return 3;
            }

            return 0;
        }

        /// <summary>
        /// 主系の際伸ばしの要否を判定する
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private int IsMainReversDirection(ContainerNode node)
        {
            // Only main nodes qualify. The port number seen from the node toward its parent
            // decides the result, or the port toward its first branch when there is no parent.
            if (node == null || !node.IsMainNode())
            {
                GC.KeepAlive(this);
                return 0;
            }

            // Of the codes listed, this method itself only sets 0 or 1; code 2 is produced by the
            // size checks in the three-argument IsReversDirection.
            int result = 0; //0:不要 1:繋ぎ部分ハンド強制修正 2:繋ぎ部分急拡大縮小強制修正
            if (node.Parent != null)
            {
                // Example: a parent attached on port 2 gives 1 at once. On port 3 it gives 1 only
                // if none of this node's own port numbers is 2, and otherwise it stays 0. Any
                // other port gives 0.
                int portno = node.GetPortNo(node.Parent);
                if (portno == 2)
                {
                    result = 1;
                }
                else if (portno == 3) //親がポートNo:3で自身の枝側にも3の部品がない場合に成立
                {
                    if (!node.PortNo.Contains(2))
                    {
                        result = 1;
                    }
                }
            }
            else if (node.Branch(0) != null)
            {
                // Same rule as the parent case, applied to branch 0; a node with neither a parent
                // nor branch 0 returns 0.
                int portno = node.GetPortNo(node.Branch(0));
                if (portno == 2)
                {
                    result = 1;
                }
                else if (portno == 3)
                {
                    result = node.PortNo.Contains(2) ? result : 1;
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 伸ばしの要否を判定する
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private int IsReversDirection(ContainerNode node, FacilityEntity facilityEntity, bool constructionMethod)
        {
            // Returns 0, 2 or 3 from the direction and size checks, or 1 only from the
            // construction-method connection test below. A base code of 1 that reaches the end
            // without that test is turned into 0 by the final reversFlag > 1 check. When
            // facilityEntity is null, the entity is looked up from the node.
            if (node == null) return 0;
            int reversFlag = this.IsReversDirection(node);
            int checkdirection;

            // A base code in the range 1..2 can only be 1 from IsMainReversDirection here. Base
            // codes 0 and 3 go to the flexible-route branch below instead.
            if (reversFlag >= 1 && reversFlag < 3)
            {
                FacilityEntity targetfe = facilityEntity ?? this.FindFacilityEntity(node);
                if (targetfe != null)
                {
                    // When the entity's direction chained item for the current viewport is end 1,
                    // the code is raised to 3 without any size check.
                    if (targetfe.GetDirectionChainedItemNo(CurrentViewport) == 1)
                    {
                        reversFlag = 3;
                    }
                    else
                    {
                        //分絞り部品を無視判定
                        if (!targetfe.UnfixedSize)
                        {
                            // Ends 1 and 2 are compared only after rectangular sizes are turned
                            // into the round-duct category through the size table, so both sides
                            // are compared in the same category. An empty size is treated like a
                            // missing end, and the comparison is skipped.
                            Size addingsize = null, existingsize = null;
                            if (targetfe.ChainedItems[1] != null)
                            {
                                addingsize = targetfe.ChainedItems[1].Size;
                                if (addingsize != null && !addingsize.IsEmpty())
                                {
                                    if (addingsize.IsRectDuctCategory())
                                    {
                                        string categoryname = "円形ダクト系";
                                        addingsize = addingsize.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), categoryname);
                                        addingsize.Category = "円形ダクト系";
                                    }
                                }
                                else
                                {
                                    addingsize = null;
                                }

                            }

                            if (targetfe.ChainedItems[2] != null)
                            {
                                existingsize = targetfe.ChainedItems[2].Size;
                                if (existingsize != null && !existingsize.IsEmpty())
                                {
                                    if (existingsize.IsRectDuctCategory())
                                    {
                                        string categoryname = "円形ダクト系";
                                        existingsize = existingsize.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), categoryname);
                                        existingsize.Category = "円形ダクト系";
                                    }
                                }
                                else
                                {
                                    existingsize = null;
                                }

                            }

                            // Example: unequal sizes on ends 1 and 2 turn code 1 into 2. Equal
                            // sizes leave 1, which is later discarded unless the construction test
                            // returns 1.
                            if (addingsize != null && existingsize != null)
                            {
                                reversFlag = addingsize.IsEquals(existingsize, Size.GetSizeTable(DocumentSettings)) ? reversFlag : 2;
                            }
                        }
                    }

                    // With constructionMethod set and the code still 1, the route nodes on the
                    // port-1 and port-2 sides are examined. The loop breaks at once unless both
                    // sides are route nodes.
                    if (constructionMethod && reversFlag == 1)
                    {
                        List<ContainerNode> checkNodes = new List<ContainerNode>();
                        if (node.IsMainNode())
                        {
                            ContainerNode firstrout = node.GetNodeOfPortNoSide(1);
                            if (firstrout != null && firstrout.IsRoute())
                            {
                                checkNodes.Add(firstrout);
                            }
                            ContainerNode secondrout = node.GetNodeOfPortNoSide(2);
                            if (secondrout != null && secondrout.IsRoute())
                            {
                                checkNodes.Add(secondrout);
                            }
                        }
                        for (int count = 0; count < 2; count++)
                        {
                            //ルートを取得
                            if (checkNodes.Count != 2) break;
                            // For each side, 1 is returned when the route's connecting end accepts
                            // this part's facing end but the route's opposite end does not. Every
                            // other case moves on to the next side.
                            ChainedItem cannotconnectnode = GetConnectTypeChainedItem(checkNodes[count], node, null);
                            if (cannotconnectnode is null) continue;

                            ChainedItem checktarget = this.GetChainedItem(node, checkNodes[count], targetfe);
                            if (checktarget is null || !cannotconnectnode.canConnect(checktarget)) continue;
                            // checkdirection is the route's other end number: an end of 1 gives 2,
                            // and anything else gives 1.
                            checkdirection = cannotconnectnode.No == 1 ? 2 : 1;
                            ChainedItem ChainedItemtmp = GetChainedItem(checkNodes[count].ID, (short)checkdirection);
                            if (ChainedItemtmp is null || ChainedItemtmp.canConnect(checktarget)) continue;
                            GC.KeepAlive(this);
                            return 1;
                        }
                    }
                }
            }
            else if (node.Movement.IsFlexible()) //ルートが新規で、かつ、フレキシブル
            {
                //フレキシブルサイズが当部品以上の際反転
                var targetfe = facilityEntity ?? this.FindFacilityEntity(node);
                // Reached for base codes 0 or 3 on a flexible movement. Sizes are normalised as
                // above, but here both ends must also share a category before they are compared.
                if (targetfe != null && !targetfe.UnfixedSize)
                {
                    Size addingSize = null, existingSize = null;
                    if (targetfe.ChainedItems[1] != null)
                    {
                        addingSize = targetfe.ChainedItems[1].Size;
                        if (addingSize != null && !addingSize.IsEmpty())
                        {
                            if (addingSize.IsRectDuctCategory())
                            {
                                string categoryname = "円形ダクト系";
                                addingSize = addingSize.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), categoryname);
                                addingSize.Category = "円形ダクト系";
                            }
                        }
                        else
                        {
                            addingSize = null;
                        }

                    }

                    if (targetfe.ChainedItems[2] != null)
                    {
                        existingSize = targetfe.ChainedItems[2].Size;
                        if (existingSize != null && !existingSize.IsEmpty())
                        {
                            if (existingSize.IsRectDuctCategory())
                            {
                                string categoryname = "円形ダクト系";
                                existingSize = existingSize.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), categoryname);
                                existingSize.Category = "円形ダクト系";
                            }
                        }
                        else
                        {
                            existingSize = null;
                        }

                    }

                    if (addingSize != null && existingSize != null && addingSize.Category == existingSize.Category)
                    {
                        // The movement's ReverseFlag flips the order that triggers a return.
                        // Without it, end 1 smaller than end 2 returns 2; with it, end 1 larger
                        // than end 2 returns 2.
                        if ((!node.Movement.ReverseFlag && Size.IsLess(addingSize, existingSize, Size.GetSizeTable(DocumentSettings))) || (node.Movement.ReverseFlag && Size.IsExceed(addingSize, existingSize, Size.GetSizeTable(DocumentSettings))))
                        {
                            GC.KeepAlive(this);
                            return 2;
                        }
                    }
                }
            }

            // Codes 2 and 3 are returned as they stand; 1 and 0 both end as 0.
            if (reversFlag > 1)
            {
                GC.KeepAlive(this);
                return reversFlag;
            }

            return 0;
        }

        private int IsReversDirection(ContainerNode node, FacilityEntity facilityEntity)
        {
            // Overload with the construction-method test turned off, so it never returns 1.
            return this.IsReversDirection(node, facilityEntity, false);
        }

        private int IsReversDirection(ContainerNode node)
        {
            // Dispatch only: wedge nodes go to the wedge test (0 or 3), and all others go to the
            // main-node test (0 or 1).
            if (node == null) return 0;
            if (node.IsWedgeNode())
            {
                GC.KeepAlive(this);
                return this.IsWedgeReversDirection(node);
            }

            return this.IsMainReversDirection(node);
        }

        private int IsReversDirectionByRoute(ContainerNode node)
        {
            // Wedges are handled as in IsReversDirection, but other nodes are judged by the route
            // nodes on their port-1 and port-2 sides rather than by port numbers toward a parent
            // or branch.
            if (node == null) return 0;
            if (node.IsWedgeNode())
            {
                GC.KeepAlive(this);
                return this.IsWedgeReversDirection(node);
            }

            ContainerNode firstnode = node.GetRouteNodeOfPortNoSide(1);
            ContainerNode secondnode = node.GetRouteNodeOfPortNoSide(2);

            // Cases: neither side has a route node gives 0; exactly one side has one gives 1. When
            // both sides have one, the result is 1 only if one is on the parent side and the other
            // on the branch side, and 0 otherwise.
            if (firstnode == null)
            {
                if (secondnode == null)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
            }
            else if (secondnode != null)
            {
                if (firstnode.IsParentSide(node) && secondnode.IsBranchSide(node))
                {
                    GC.KeepAlive(this);
                    return 1;
                }

                if (secondnode.IsParentSide(node) && firstnode.IsBranchSide(node))
                {
                    GC.KeepAlive(this);
                    return 1;
                }

                return 0;
            }

            return 1;
        }

        /// <summary>
        /// 親側のノードを延ばせるかチェックする
        /// </summary>
        /// <param name="beforNode">基準ノード</param>
        /// <param name="targetNode">目的ノード</param>
        /// <returns></returns>
        private bool CanReverseParentNodes(ContainerNode targetNode, ContainerNode beforNode, int reverselevel, ref List<ContainerNode> exist)
        {
            // Returns true when each ancestor up to a wedge, a junction, a revisited node or the
            // root can be extended. reverselevel relaxes the rules: wedge and reducer checks apply
            // only at 3 or below, and the size-direction check only at 2 or below. exist is always
            // replaced with a new list, so on return it holds the nodes visited in the walk.
            exist = new List<ContainerNode>();
            //未作成などで親がない場合、即抜け
            if (targetNode == null || targetNode.ParentNodeCount + targetNode.BranchNodeCount == 0) //親がない場合は条件に外れるので、抜け
            {
                GC.KeepAlive(this);
                return false;
            }

            // When beforNode is given, targetNode itself is the first node checked in the walk. If
            // beforNode is null and targetNode has no parent, current stays null, the loop never
            // runs, and the result is true.
            ContainerNode current = beforNode, parent = targetNode;

            if (beforNode == null && targetNode.Parent != null)
            {
                if (targetNode.Movement.IsJunction()) //分岐部分は伸ばすことはない為抜け
                {
                    GC.KeepAlive(this);
                    return false;
                }
                //くさびの場合

                if (targetNode.IsWedgeNode())
                {
                    ContainerNode ownersnode = targetNode.GetWedgeParentRouteNode();

                    // A wedge whose owning route is its direct parent cannot be extended.
                    if (ownersnode != null && ReferenceEquals(ownersnode, targetNode.Parent))
                    {
                        GC.KeepAlive(this);
                        return false; //くさび同士は伸ばしできない
                    }
                }

                exist.Add(targetNode); //基準ノードは最初処理終了済みノードに入れておく
                current = targetNode;
                parent = targetNode.Parent;
                // If the parent is not a serial main-road neighbour, extension continues only when
                // targetNode has exactly one neighbour, or when the branching origin toward the
                // parent is a junction.
                if (targetNode.GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(parent) == null) //親ノードが直列でなければ
                {
                    int valTblParentBranchNodeCount = targetNode.ParentNodeCount;
                    //並列ノードを集計

                    if (targetNode.BranchNodeCount + valTblParentBranchNodeCount != 1)
                    {
                        ContainerNode parentsbranchoriginnode = targetNode.GetNodeToBranchingNodeOfOtherNodeSide(parent);
                        if (parentsbranchoriginnode is null || !parentsbranchoriginnode.Movement.IsJunction())
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }

            if (parent != null)
            {
                // The walk stops at a wedge, a junction or a node already in exist; the exist
                // check also keeps it from visiting any node twice.
                while (current != null && !parent.IsWedgeNode() && !parent.Movement.IsJunction() && !exist.Contains(parent))
                {
                    exist.Add(parent); //親ノードを登場済みノード扱いで追加
                    if (parent.Movement.IsRoute())
                    {
                        // For a route ancestor, a wedge fails when its direction item is end 1 and
                        // the wedge test gives 0. The wedges are added to exist either way, so the
                        // walk will not treat them as new ancestors.
                        var wedgelist = GetWedgeList(parent);
                        if (wedgelist != null && wedgelist.Count > 0)
                        {
                            if (reverselevel <= 3)
                            {
                                foreach (ContainerNode wedgenode in wedgelist)
                                {
                                    var wedgenodefe = this.FindFacilityEntity(wedgenode);
                                    if (wedgenodefe != null && wedgenodefe.GetDirectionChainedItemNo(CurrentViewport) == 1 && IsWedgeReversDirection(wedgenode) == 0)
                                    {
                                        return false; //くさび部品も伸ばせられないと結果false。
                                    }
                                }
                            }

                            exist.AddRange(wedgelist);
                        }
                    }
                    else if (parent.IsMainNode() && reverselevel <= 3)
                    {
                        // For a main ancestor, end 1 facing the view direction with a main reverse
                        // code of 0 fails at once. A size step that goes the wrong way for its
                        // reverse code also fails.
                        var parentfe = this.FindFacilityEntity(parent);
                        if (parentfe != null)
                        {
                            if (parentfe.GetDirectionChainedItemNo(CurrentViewport) == 1 && IsMainReversDirection(parent) == 0)
                            {
                                return false; //レデューサで伸ばせられないと結果false。
                            }

                            Size addingSize = null, existingSize = null;
                            if (parentfe.ChainedItems[1] != null)
                            {
                                addingSize = parentfe.ChainedItems[1].Size;
                                if (addingSize != null && !addingSize.IsEmpty())
                                {
                                    if (addingSize.IsRectDuctCategory())
                                    {
                                        string categoryname = "円形ダクト系";
                                        addingSize = addingSize.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings),
                                            categoryname);
                                        addingSize.Category = "円形ダクト系";
                                    }
                                }
                                else
                                {
                                    addingSize = null;
                                }

                            }

                            if (parentfe.ChainedItems[2] != null)
                            {
                                existingSize = parentfe.ChainedItems[2].Size;
                                if (existingSize != null && !existingSize.IsEmpty())
                                {
                                    if (existingSize.IsRectDuctCategory())
                                    {
                                        string categoryname = "円形ダクト系";
                                        existingSize = existingSize.ExchangeSizeCategory(
                                            Size.GetSizeTable(DocumentSettings), categoryname);
                                        existingSize.Category = "円形ダクト系";
                                    }
                                }
                                else
                                {
                                    existingSize = null;
                                }

                            }

                            // Precedence groups this as (reverse code 0 and end 1 exceeds end 2)
                            // or (reverse code nonzero and end 1 is less than end 2). Example: end
                            // 1 larger than end 2 with code 0 returns false at reverselevel 2 or
                            // lower, and is ignored at level 3.
                            if (addingSize != null && existingSize != null &&
                                !addingSize.IsEquals(existingSize, Size.GetSizeTable(DocumentSettings)) &&
                                (IsMainReversDirection(parent) == 0 &&
                                 Size.IsExceed(addingSize, existingSize, Size.GetSizeTable(DocumentSettings)) ||
                                 IsMainReversDirection(parent) != 0 &&
                                 Size.IsLess(addingSize, existingSize, Size.GetSizeTable(DocumentSettings))) &&
                                reverselevel <= 2)
                            {
                                return false; //レデューサで伸ばせられないと結果false。
                            }
                        }
                    }

                    // Step one level up; a null parent ends the walk with true.
                    current = parent;
                    parent = parent.Parent;
                    if (parent == null) //親ノードがない場合（＝くさびの場合がある）
                    {
                        break;
                    }

                    // If the new parent's serial neighbour toward its own parent is not the node
                    // just left, the chain branches here. The result is then true only when
                    // reverselevel is above 3.
                    if (parent.Parent != null) //親がいる
                    {
                        if (parent.GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(parent.Parent) !=
                            current) //直列ノードが親でなければ。
                        {
                            return (reverselevel > 3);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Overload for callers that do not need the visited-node list.
        /// </summary>
        private bool CanReverseParentNodes(ContainerNode targetNode, ContainerNode beforNode, int reverselevel)
        {
            List<ContainerNode> exist = null;

            return this.CanReverseParentNodes(targetNode, beforNode, reverselevel, ref exist);
        }

        private bool IsRevisionReversFlag(ContainerNode node, FacilityEntity facilityEntity)
        {
            // Applies only to main nodes that are not yet reversed and do not have exactly one
            // neighbour. Flexible movements give false, and the rest defer to
            // GetReversFlagforEntity.
            if (node != null && !node.Movement.ReverseFlag && node.ParentNodeCount + node.BranchNodeCount != 1 &&
                node.IsMainNode())
            {
                if (node.Movement.IsFlexible())
                {
                    GC.KeepAlive(this);
                    return false;
                }

                return GetReversFlagforEntity(node, facilityEntity);
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 反転を行ってしまったダメ路線から大元を取得する
        /// </summary>
        /// <param name="beforNode"></param>
        /// <param name="routenode"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        private ContainerNode GetReversedRoot(ContainerNode routenode, ContainerNode beforNode, int level)
        {
            // Takes the serial run of nodes through routenode leading away from beforNode and
            // returns its last node, or null when the run cannot be reversed as one line.
            // routenode must be a route node and beforNode must be non-null, or the result is
            // null.
            if (routenode != null && routenode.Movement.IsRoute() && beforNode != null)
            {
                var routeNodes = routenode.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(beforNode);
                bool allSizesEqual = true;
                int index = 0;
                if (routeNodes != null && routeNodes.Count > 1)
                {
                    // The scan starts at position 1, so routenode's own entry is skipped. index
                    // ends as the position of the last route node found in the run.
                    for (int count = 1; count < routeNodes.Count; count++)
                    {
                        if (routeNodes[count].Movement.IsRoute())
                        {
                            index = count;
                            continue;
                        }

                        if (!routeNodes[count].IsMainNode()) continue;
                        FacilityEntity facilityEntity = this.FindFacilityEntity(routeNodes[count]);
                        if (facilityEntity is null) continue;
                        // A main part whose direction chained item is end 1 blocks the result when
                        // its port 1 faces the previous or next node in the run.
                        if (facilityEntity.GetDirectionChainedItemNo(CurrentViewport) == 1)
                        {
                            int previous = count - 1;
                            if (previous >= 0 && routeNodes[count].GetPortNo(routeNodes[previous]) == 1)
                            {
                                GC.KeepAlive(this);
                                return null;
                            }

                            if (count + 1 < routeNodes.Count && routeNodes[count].GetPortNo(routeNodes[count + 1]) == 1)
                            {
                                GC.KeepAlive(this);
                                return null;
                            }
                        }

                        // Sizes are compared here as stored, without the rectangular-to-round
                        // conversion used elsewhere. Any unequal pair on a main part with
                        // IsMainReversDirection 0 clears allSizesEqual.
                        Size addingSize = null, existingSize = null;
                        if (facilityEntity.ChainedItems[1] != null)
                        {
                            addingSize = facilityEntity.ChainedItems[1].Size;
                        }

                        if (facilityEntity.ChainedItems[2] != null)
                        {
                            existingSize = facilityEntity.ChainedItems[2].Size;
                        }

                        if (addingSize != null && existingSize != null &&
                            !addingSize.IsEquals(existingSize, Size.GetSizeTable(DocumentSettings)) &&
                            IsMainReversDirection(routeNodes[count]) == 0)
                        {
                            allSizesEqual = false;
                        }
                    }
                }

                // Only level 3 accepts a run whose sizes change along the way.
                if (level != 3 && !allSizesEqual)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                if (routeNodes.Count > 1)
                {
                    int valTmpBeforeroutenum1 = routeNodes.Count - 2;
                    int valTmpRoutenum1 = routeNodes.Count - 1;
                    // When the last node meets the one before it on a port above 2, it is returned
                    // only if some adjacent pair from index onward lists each other as branch.
                    // Example: with 4 nodes and index 2, nodes 2 and 3 must be branches of each
                    // other.
                    if (routeNodes[valTmpRoutenum1].GetPortNo(routeNodes[valTmpBeforeroutenum1]) > 2 &&
                        index < routeNodes.Count - 1)
                    {
                        for (int i = index; i < routeNodes.Count - 1; i++)
                        {
                            int j = i + 1;
                            if (routeNodes[j].IsBranch(routeNodes[i]) && routeNodes[i].IsBranch(routeNodes[j]))
                            {
                                ContainerNode returnvalue = routeNodes[routeNodes.Count - 1];
                                GC.KeepAlive(this);
                                return returnvalue;
                            }
                        }

                        GC.KeepAlive(this);
                        return null;
                    }
                }

                // Otherwise the last node of the run is the root.
                ContainerNode resultnode = routeNodes[routeNodes.Count - 1];
                GC.KeepAlive(this);
                return resultnode;
            }

            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// 不要なホッパーを解消する
        /// </summary>
        private void RemoveUnnecessityHopper(List<ContainerNode> deleteroutenodes)
        {
            // A hopper is handed to ConnectNode with its two route nodes only if all of these
            // hold: it is a DuctJoint of the hopper entity type, both ends exist with equal sizes,
            // and end 2 lies on the projection from end 1. Nodes with ID 0 are skipped.
            foreach (ContainerNode removeNode in nodes.GetAllNodes())
            {
                if (removeNode.ID == 0) continue;
                if (!(this.FindEntity(removeNode.ID) is DuctJoint removejoint)) continue;
                string checksumname = "Facility.DuctJoint.Hopper";
                if (removejoint.EntityType != checksumname) continue;
                if (removejoint.ChainedItems[1] is null) continue;
                if (removejoint.ChainedItems[2] is null) continue;
                Size existingsize = removejoint.ChainedItems[2].Size;
                if (!removejoint.ChainedItems[1].Size.IsEquals(existingsize, Size.GetSizeTable(DocumentSettings)))
                {
                    continue;
                }

                var projectedpoint = removejoint.ChainedItems[1].Project(removejoint.ChainedItems[2].Point);
                if (!projectedpoint.IsNear(removejoint.ChainedItems[2].Point)) continue; //直線でない部品だと式が変わるので、除外
                //いらないホッパを削除していく。
                ContainerNode range1node = removeNode.GetRouteNode(0);
                ContainerNode range2node = removeNode.GetRouteNode(1);
                if (!this.IsConnectRouteNode(range2node, range1node)) continue;
                // The swap puts the route node that is in deleteroutenodes first when only
                // range2node is listed. Otherwise the order from GetRouteNode(0) and
                // GetRouteNode(1) is kept.
                if (!deleteroutenodes.Contains(range1node) && deleteroutenodes.Contains(range2node))
                    (range1node, range2node) = (range2node, range1node);
                this.ConnectNode(removeNode, range1node, range2node);
            }
        }

        /// <summary>
        /// くさびの下流にあるレデューサごと伸ばして干渉しないようくさびを動かす
        /// くさびの直列に並ぶレデューサはTrimして伸ばす。
        /// </summary>
        /// <param name="remakeSizeNodes">リメイクサイズ対象ノード</param>
        private void AwayHopperFromWedge(Dictionary<ContainerNode, bool> remakeSizeNodes)
        {
            ContainerNode tmpparentnodes;

            // For each wedge, the main node above the wedge's route is pulled back along that
            // route when the facing hopper end sits within the minimum duct interval. Moved nodes,
            // and wedge parents that need a resize, are flagged, and the parts are rebuilt once at
            // the end.
            List<ContainerNode> nodelistI = nodes.GetAllNodes();
            List<ContainerNode> wedgelist = new List<ContainerNode>();
            List<ContainerNode> trimList = new List<ContainerNode>();
            for (int i = 0; i < nodelistI.Count; i++)
            {
                if (nodelistI[i].IsWedgeNode())
                {
                    ContainerNode wedgetargetnode = nodelistI[i].GetWedgeParentRouteNode();
                    if (wedgetargetnode is null) continue;
                    tmpparentnodes = wedgetargetnode.Parent;
                    if (tmpparentnodes is null) continue;
                    tmpparentnodes = tmpparentnodes.GetMainNode();
                    if (tmpparentnodes is null) continue;
                    // Main nodes already on a remake move, not S-shaped, or with a spot movement
                    // are left alone.
                    if (tmpparentnodes.IsOnRemakeMove() || !tmpparentnodes.IsShapeS() ||
                        tmpparentnodes.Movement.IsSpot()) continue;
                    // Only a placed main node (ID not 0) that is not a chip is moved. Any other
                    // main node takes the else branch, which can only queue a resize.
                    if (tmpparentnodes.ID != 0 && !tmpparentnodes.Movement.IsChip())
                    {
                       var tmptrimlist = wedgetargetnode.GetNodes_StraightNodeWithBranchingNode();
                        // A move is considered only if the straight run from the wedge's route
                        // contains a node in remakeSizeNodes.
                        if (tmptrimlist == null || tmptrimlist.Count == 0) continue;
                        //トリムリストにリメイクサイズ対象のノードが含まれない場合は、除外。
                        bool hasremakesizenode = false;
                        foreach (ContainerNode checkwnode in tmptrimlist)
                        {
                            if (remakeSizeNodes.ContainsKey(checkwnode))
                            {
                                hasremakesizenode = true;
                                break;
                            }
                        }
                        if (!hasremakesizenode) continue;

                       //ここから、くさびの上流側のホッパの正当性の確認＆補正処理の実施

                        int checkport;
                        ContainerNode tempOwnant = nodelistI[i];
                        // A wedge node with ID 0 uses its branch route node as the owner, and
                        // checkport is the owner's port facing the wedge. Otherwise checkport is
                        // the wedge node's port toward its route.
                        if (nodelistI[i].ID == 0)
                        {
                            tempOwnant = nodelistI[i].GetWedgeBranchRouteNode();
                            if (tempOwnant is null) continue;
                            checkport = tempOwnant.GetPortNo(nodelistI[i]);
                        }
                        else
                        {
                            checkport = nodelistI[i].GetPortNo(wedgetargetnode);
                        }
                        //くさびを待つ側のホッパのサイズが正当かチェックして、正当でない場合修正を行う。
                        var wedgefe = this.FindEntity(wedgetargetnode.ID) as FacilityEntity;
                        var tempownantfe = this.FindEntity(tempOwnant.ID) as FacilityEntity;
                        if (wedgefe is null || tempownantfe is null ||
                            wedgefe.ChainedItems[1] is null || wedgefe.ChainedItems[2] is null ||
                            !tempownantfe.IsDuct()) continue;

                        var tmpchainitem = tempownantfe.ChainedItems[(short)checkport];
                        if (tmpchainitem is null) continue;

                        Line routeline = new Line();
                        //シェーピングノードから、直列であるレデューサまでの一直線なリストを取得
                        if (wedgetargetnode.GetPortNo(wedgetargetnode.Parent) == 1)
                        {
                            routeline.S = wedgefe.ChainedItems[1].Point;
                            routeline.E = wedgefe.ChainedItems[2].Point;
                        }
                        else
                        {
                            routeline.E = wedgefe.ChainedItems[1].Point;
                            routeline.S = wedgefe.ChainedItems[2].Point;
                        }

                        //横幅考慮のためにラインスケールベクトルの取得
                        Point projectpoint;
                        Point shapeSvector = routeline.Vector;
                        Point unitvector = shapeSvector.UnitVector();

                        projectpoint = -unitvector;
                        // idealPoint starts as the owner's end at its side facing back toward S;
                        // bump hoppers use their bump end instead.
                        Point idealPoint = tmpchainitem.GetSidePoint(projectpoint);
                        if (tempownantfe.IsBumpHopper() || tempownantfe.IsCubeCylinderBumpHopper())
                        {
                            DuctJoint addinghopper = (DuctJoint)tempownantfe;
                            projectpoint = -unitvector;
                            idealPoint = addinghopper.GetBumpChainItem().GetSidePoint(projectpoint);
                        }
                        //理想ポイントを基準にワークポイントがずれていないかチェック
                        Point scalepoint = unitvector * this.DrawingSettings.GetDouble("StaticSettings.Facility.DuctMinimumInterval", 100d);
                        idealPoint = routeline.Project(idealPoint) - scalepoint;

                        double checkinterpolate = routeline.GetProjectInterpolater(idealPoint);
                        // A non-negative interpolation leaves the node where it is. Example: a
                        // projection 30 past S minus 100 leaves a point 70 before S, so the parent
                        // main node moves 70 along -unitvector and is then trimmed.
                        if (checkinterpolate >= 0)
                        {
                            continue;
                        }
                        else
                        {
                            double lengthtarget = routeline.S.Distance(idealPoint);
                            Point moveofnode = unitvector * -lengthtarget;
                            this.MoveNode(tmpparentnodes, moveofnode);
                            this.TrimNode(tmpparentnodes);
                            trimList.Add(tmpparentnodes);
                        }
                    }
                    else
                    {
                        //くさびの方向に対し、開始直列ノードと存在するくさび繋ぎノードがリメイクする場合は、直列ノードをリメイクサイズ策定ノードへ追加
                        ContainerNode branchwedge = nodelistI[i].GetWedgeBranchRouteNode();
                        // Nothing is moved in this branch. The parent main node is queued for
                        // Remake only when the wedge or its branch route is already on
                        // remake-size.
                        if ((branchwedge != null && branchwedge.IsOnRemakeSize()) || nodelistI[i].IsOnRemakeSize())
                        {
                            wedgelist.Add(tmpparentnodes);
                        }
                    }
                }
            }

            // The Remake and RemakeMove marks are set only after the work data is cleared, so they
            // are the marks in place when CreateParts(0, null, false) rebuilds the parts.
            ClearWorkData(); //工程ノードのワークを消去
            for (int count = 0; count < wedgelist.Count; count++)
            {
                wedgelist[count].FlagOr = ContainerNode.WorkFlag.Remake; //regenerateNodes 追加リメイクリスト   
            }

            for (int count = 0; count < trimList.Count; count++)
            {
                // Trimmed nodes flag the nodes around them for RemakeMove as well as themselves.
                trimList[count].SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeMove);
                trimList[count].FlagOr = ContainerNode.WorkFlag.RemakeMove; //regenerateNodes 追加リメイクリスト   
            }

            this.CreateParts(0, null, false);//ダクト部品作成
        }

        /// <summary>
        /// 未指定サイズチェンジフラグを正規化する
        /// </summary>
        /// <param name="routelist">対象ルートノードリスト</param>
        private void JointUnfixedSizeChange(List<ContainerNode> routelist)
        {
            // Walks from each route in routelist to its main nodes and sets each main part's
            // UnfixedSize from its neighbours. It becomes false when no neighbour is unfixed, true
            // when every neighbour is unfixed or counts as open, and stays unchanged otherwise.
            if (routelist is null || routelist.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            List<ContainerNode> chkNodeList = new List<ContainerNode>();
            // chkNodeList is a copy of routelist and is used only to skip the routes themselves. A
            // main node reached from several routes is evaluated each time.
            chkNodeList.AddRange(routelist);
            foreach (ContainerNode nlist in routelist)
            {
                List<ContainerNode> rlist = nlist.GetNodes_ToMainNode();
                // Lists of two nodes or fewer are skipped.
                if (rlist is null || rlist.Count <= 2) continue;
                foreach (ContainerNode tar_node in rlist)
                {
                    if (chkNodeList.Contains(tar_node) || !tar_node.IsMainNode()) continue;
                    int unfixedNatureRoudNodeCount = 0;
                    int adjacentRoudUnfixedNodeCount = 0;
                    for (int tar_no = 0;
                         tar_no < tar_node.ParentNodeCount + tar_node.BranchNodeCount;
                         tar_no++)
                    {
                        ContainerNode routnode = tar_node.GetRouteNode(tar_no);
                        if (routnode is null) continue;
                        FacilityEntity routnodeFE = FindFacilityEntity(routnode);
                        if (routnodeFE is null) continue;
                        // A neighbour route being deleted counts as open; it is tallied apart from
                        // the unfixed count.
                        if (routnode.IsOnRemakeDelete())
                        {
                            adjacentRoudUnfixedNodeCount++;
                            continue;
                        }
                        // A route that is not a display primitive and ends at an unplaced terminal
                        // main node (ID 0, exactly one neighbour) also counts as open.
                        if (!routnodeFE.IsDisplayPrimitive())
                        {
                            ContainerNode routnodeOppositenode = routnode.GetMainNodeOfOtherMainNodeSide(tar_node);
                            if (routnodeOppositenode != null && routnodeOppositenode.ParentNodeCount + routnodeOppositenode.BranchNodeCount == 1 &&
                                routnodeOppositenode.ID == 0)
                            {
                                adjacentRoudUnfixedNodeCount++;
                                continue;
                            }
                        }
                        if (!routnodeFE.UnfixedSize) continue;
                        unfixedNatureRoudNodeCount++;
                    }

                    // With no unfixed neighbour the flag is cleared, even if some neighbours were
                    // deleted or open.
                    if (unfixedNatureRoudNodeCount == 0)
                    {
                        FacilityEntity tar_nodeFE = FindFacilityEntity(tar_node);
                        if (tar_nodeFE is null) continue;
                        tar_nodeFE.UnfixedSize = false;
                        continue;
                    }

                    // Example: three neighbours, one deleted and two unfixed, give 1 + 2 = 3, so
                    // the flag is set to true. If one of the two were fixed, 2 ≠ 3 and the flag
                    // stays as it is. Neighbours with no route node or no entity are not counted,
                    // so they also leave the flag unchanged.
                    if (tar_node.ParentNodeCount + tar_node.BranchNodeCount !=
                        adjacentRoudUnfixedNodeCount + unfixedNatureRoudNodeCount) continue;
                    FacilityEntity tar_nodeFE2 = FindFacilityEntity(tar_node);
                    if (tar_nodeFE2 is null) continue;
                    tar_nodeFE2.UnfixedSize = true;
                }
            }
            GC.KeepAlive(this);
        }

        #endregion 伸ばし方向判定
    }
}
