/*
 * Splits straight runs of duct, conduit, pipe, cable rack and busduct containers into pieces of a
 * standard length, starting from a given container node. The main overload first asks
 * IsAutomaticDivision for the standard, added and cut lengths and reads from drawing settings
 * whether flanged ends apply. It returns early for nodes whose run is still held by a fixed main
 * node or lies around a deletion, and it may move the start node to the junction of the run or
 * recurse from there. For each branch of the start node it walks the connected nodes, collects the
 * run and the nodes that share one part code, and hands both lists to DivisionToConstantLength.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using Size = ValleLia.Entities.FacilityItems.Size;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// コンテナを表すクラスです。
    /// </summary>
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region コンストラクタ

        /// <summary>
        /// 指定したノードの間を、指定された長さ単位で分割します。
        /// ダクト、電線管、パイプ、ケーブルラック用です。
        /// </summary>
        /// <param name="origNode">自動調整を開始するノード。</param>
        /// <param name="subset">パイプが属しているサブセット。</param>
        /// <param name="layerID">追加されたコンテナが属するレイヤ。</param>
        /// <param name="size">追加されたコンテナの寸法。</param>
        private void AutomaticDivisionToConstantLength(ContainerNode origNode, PartsSubSet subset, uint layerID, Size size, bool revers)
        {
            // node is the node whose branches are processed at the end; it starts as origNode but
            // is replaced by a node on the junction side when that side needs cutting. nodeW and
            // nodeOfBranchSide form a pair of neighbouring nodes that advances along the run
            // during the walks.
            ContainerNode node = origNode, nodeOfBranchSide, nodeOfJunctionSide, nodeW;
            List<ContainerNode> containerNodes;
            // d is the piece length used for the division; it is recalculated at the first node of
            // each branch's run whose part code is known and is then passed to
            // DivisionToConstantLength.
            double d = 0d;
            double cutLength;
            double addLength;
            double standardLength;
            PartsID part = null;
            string name1, name2;

            Debug.WriteLine($"Call:Container.AutomaticDivisionToConstantLength");

            // These are only starting values for the ref call below, which supplies the standard,
            // added and cut lengths; when IsAutomaticDivision returns false the method does
            // nothing.
            standardLength = 0d;
            addLength = 0d;
            cutLength = 0d;
            if (this.IsAutomaticDivision(origNode, subset, ref standardLength, ref addLength, ref cutLength))
            {
                // The first matching node kind wins, so a node recognised as a busduct is never
                // checked as a rack or duct. When no kind matches, both flags stay false. The
                // flags are passed to every later IsCutLengthNode check, and each flange setting
                // defaults to true except for rectangular and round ducts.
                bool isElOrDuct = false;
                bool isFlange = false;
                if (this.IsElBusDuctNode(origNode, subset))
                {
                    isElOrDuct = true;
                    isFlange = base.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticEditBusDuctFlange", true);
                }
                else if (this.IsElRackNode(origNode, subset))
                {
                    isElOrDuct = true;
                    isFlange = base.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticEditElRackFlange", true);
                }
                else if (this.IsElDuctNode(origNode, subset))
                {
                    isElOrDuct = true;
                    isFlange = base.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticEditElDuctFlange", true);
                }
                else if (this.IsElRacewayNode(origNode, subset))
                {
                    isElOrDuct = true;
                    isFlange = base.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticEditElRacewayFlange", true);
                }
                else if (this.IsRectDuctOrCircleDuctNode(origNode, subset))
                {
                    isElOrDuct = true;
                    // The plan-mode flange key is read with a default taken from the general
                    // flange setting or plan mode, so an unset key falls back to that combination;
                    // for example, with the general setting false and plan mode on, the default is
                    // true.
                    bool defaultFlange = base.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticEditFlange", false) || ValleLia.Application.PlanMode;
                    isFlange = base.DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticEditFlangePlanMode", defaultFlange);
                }

                // A start node that is itself a cut point and is not flagged None, remake-move or
                // remake-reallocate is left alone when the main node on its parent side is missing
                // or is neither None nor being remake-moved. If the start node has no route node
                // on its parent side, processing goes on.
                if (IsCutLengthNode(base.Database, origNode) != false &&
                    IsCutLengthNode(base.Database, origNode, isElOrDuct, isFlange) != false &&
                    origNode.IsNone() == false &&
                    origNode.IsRemakeMove() == false &&
                    origNode.IsRemakeReallocate() == false)
                {
                    nodeOfBranchSide = origNode.GetRouteNodeOfParentSide();
                    if (nodeOfBranchSide != null)
                    {
                        nodeOfBranchSide = nodeOfBranchSide.GetMainNodeOfParentSide();
                        if (nodeOfBranchSide == null ||
                            (nodeOfBranchSide.IsNone() == false && nodeOfBranchSide.IsRemakeMove() == false))
                        {
                            // Keeps this container reachable up to the early return.
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }

                // NONE移動によるコンテナの削除時の経路データ再編成ルーチン
                if ((origNode.ParentNodeCount + origNode.BranchNodeCount) == 1
                    && origNode.IsOnRemakeDelete_AroundRouteNode() != false)
                {
                    // Returns when the start node has exactly one neighbour, parent and branches
                    // counted together, and lies around a route node being deleted.
                    GC.KeepAlive(this);
                    return;
                }

                // 自動調整実施時、接続先が切れているノードは直前のノードの位置に接続する
                this.MoveContactPositionToNextNode(origNode, origNode.Parent, true);

                if (origNode.Parent != null)
                {
                    // && binds tighter than ||, so this holds either for an ordinary node (not
                    // None, not remake-move or remake-reallocate, and not the wedge parent route
                    // node of its parent) or for a node being remake-moved whose movement is a
                    // junction.
                    if (origNode.IsNone() == false &&
                        origNode.IsRemakeMove() == false &&
                        origNode.IsRemakeReallocate() == false &&
                        origNode.Parent.IsWedgeParentRouteNode(origNode) == false ||
                        (origNode.IsRemakeMove() != false &&
                        origNode.Movement.IsJunction() != false))
                    {
                        // 分岐点までのノード列を作成する
                        List<ContainerNode> nodesOfJunctionSide = origNode.Parent.GetNodesToRouteNodeOfOtherNodeSide(origNode);
                        // Only a list of at least two nodes whose last node is not the parent of
                        // the one before it is extended here; the else branch handles a list whose
                        // second-to-last node has no parent and is a branch of the last, by
                        // restarting from that node.
                        if ((nodesOfJunctionSide != null) && (nodesOfJunctionSide.Count > 1) &&
                            !nodesOfJunctionSide[nodesOfJunctionSide.Count - 1].IsParent(nodesOfJunctionSide[nodesOfJunctionSide.Count - 2]))
                        {
                            // The junction side is processed when the run is not near a chained
                            // item, or when the start node is itself a cut point not around a
                            // route node being deleted.
                            if (this.IsNearChainedItem(nodesOfJunctionSide) == false ||
                                (IsCutLengthNode(base.Database, origNode, isElOrDuct, isFlange) != false &&
                                origNode.IsOnRemakeDelete_AroundRouteNode() == false))
                            {
                                // Continues past the last node toward the main node on the far
                                // side, so the list covers the run between the two fixed points.
                                List<ContainerNode> containerNodes2 = nodesOfJunctionSide[nodesOfJunctionSide.Count - 1].GetNodesToMainNodeOfOtherNodeSide(nodesOfJunctionSide[nodesOfJunctionSide.Count - 2]);
                                if ((containerNodes2 != null) && (containerNodes2.Count > 1))
                                {
                                    // 順序を逆にするなどして、コンテナ-1から分岐部の間に
                                    // 追加処理を施し、親ではない、分岐点が無いコンテナが追加されるようにする
                                    for (int i = 1; i < containerNodes2.Count; i++)
                                    {
                                        // The first element of containerNodes2 is not appended;
                                        // the rest extend the list in walk order.
                                        nodesOfJunctionSide.Add(containerNodes2[i]);
                                    }
                                    if ((nodesOfJunctionSide[nodesOfJunctionSide.Count - 1] != null) && (nodesOfJunctionSide[nodesOfJunctionSide.Count - 1].Parent != null))
                                    {
                                        if (IsCutLengthNode(base.Database, nodesOfJunctionSide[nodesOfJunctionSide.Count - 1], isElOrDuct, isFlange) != false &&
                                            nodesOfJunctionSide[nodesOfJunctionSide.Count - 1].IsOnRemakeDelete_AroundRouteNode() == false)
                                        {
                                            // When the new end of the list is a cut point with a
                                            // parent, the nodes up to the next cut point are
                                            // fetched, reversed and used instead, but only if they
                                            // hold at least two route nodes; with one or none the
                                            // extended list is kept.
                                            containerNodes = GetNodes_ToCutLengthNode(nodesOfJunctionSide[nodesOfJunctionSide.Count - 1]);
                                            if ((containerNodes != null) && (containerNodes.Count > 1))
                                            {
                                                containerNodes.Reverse();
                                                int j = 0;
                                                for (int i = 0; i < containerNodes.Count; i++)
                                                {
                                                    if (containerNodes[i].Movement.IsRoute() != false)
                                                        j++;
                                                }
                                                if (j > 1)
                                                {
                                                    nodesOfJunctionSide = containerNodes;
                                                }
                                            }
                                        }
                                    }
                                    // If the end of the list is None or being remake-moved, the
                                    // last two nodes are marked for reallocation, and index
                                    // becomes the first position whose following node is not a
                                    // branch of it. For example, in a list of four where element 1
                                    // is a branch of element 0 but element 2 is not a branch of
                                    // element 1, index is 1; with no such pair it stays at the
                                    // last position.
                                    if ((nodesOfJunctionSide[nodesOfJunctionSide.Count - 1].IsNone() != false) ||
                                        (nodesOfJunctionSide[nodesOfJunctionSide.Count - 1].IsRemakeMove() != false))
                                    {
                                        nodesOfJunctionSide[nodesOfJunctionSide.Count - 2].FlagOr = ContainerNode.WorkFlag.RemakeReallocate;
                                        nodesOfJunctionSide[nodesOfJunctionSide.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeReallocate;

                                        bool isCut = IsCutLengthNode(base.Database, origNode, isElOrDuct, isFlange) != false &&
                                            origNode.IsOnRemakeDelete_AroundRouteNode() == false;
                                        int index = nodesOfJunctionSide.Count - 1;
                                        for (int i = 0; i < (nodesOfJunctionSide.Count - 1); i++)
                                        {
                                            if (!nodesOfJunctionSide[i + 1].IsBranch(nodesOfJunctionSide[i]))
                                            {
                                                index = i;
                                                break;
                                            }
                                        }
                                        // When the start node is a cut point, the branch loop
                                        // below runs from the found node instead of origNode;
                                        // otherwise the whole division is repeated from that node
                                        // with the reverse flag off, and the branch loop still
                                        // runs from origNode.
                                        if (isCut)
                                        {
                                            node = nodesOfJunctionSide[index];
                                        }
                                        else
                                        {
                                            this.AutomaticDivisionToConstantLength(nodesOfJunctionSide[index], subset, layerID, size);
                                        }
                                    }
                                }
                            }
                        }
                        else if ((nodesOfJunctionSide != null) && (nodesOfJunctionSide.Count > 2) &&
                            (nodesOfJunctionSide[nodesOfJunctionSide.Count - 2].Parent == null) &&
                            nodesOfJunctionSide[nodesOfJunctionSide.Count - 2].IsBranch(nodesOfJunctionSide[nodesOfJunctionSide.Count - 1]))
                        {
                            // Restarts the division from the second-to-last node, again without
                            // the reverse flag; origNode's own branches are still processed
                            // afterwards.
                            this.AutomaticDivisionToConstantLength(nodesOfJunctionSide[nodesOfJunctionSide.Count - 2], subset, layerID, size);
                        }
                    }
                }

                // 本来の分岐点から繋がっている側の直線ノードをリストに追加する
                for (int i = 0; i < node.BranchNodeCount; i++)
                {
                    // A node marked for reallocation skips branches flagged None; only branches
                    // whose movement can change parts, or whose route node is a duct, busduct or
                    // rack, are divided.
                    if ((node.IsRemakeReallocate() == false) || (node.get_Branch(i).IsNone() == false))
                    {
                        if ((node.Movement.CanChangeParts() != false) ||
                            IsDuctNode(node.GetRouteNodeOfBranchSide(i), subset) ||
                            IsElBusDuctNode(node.GetRouteNodeOfBranchSide(i), subset) ||
                            IsElRackNode(node.GetRouteNodeOfBranchSide(i), subset))
                        {
                            // nodesMT collects every node of the run in walk order, nodesM only
                            // the trimmable nodes that share the first part code and have a
                            // non-zero length, and nodesWedge the wedges of those nodes.
                            List<ContainerNode> nodesWedge = new List<ContainerNode>();
                            List<ContainerNode> nodesM = new List<ContainerNode>();
                            List<ContainerNode> nodesMT = new List<ContainerNode>();
                            nodeW = node;
                            nodeOfBranchSide = node.get_Branch(i);
                            // When the branch is not connected through, the collecting walk starts
                            // at node itself; otherwise the run is first followed away from node
                            // to find its far end.
                            if (!node.IsBranchesConnect(nodeOfBranchSide))
                            {
                                nodesMT.Add(node);
                            }
                            else if (nodeOfBranchSide != null)
                            {
                                // cut counts fixed, non-following nodes on the way: the first cut
                                // point sets it to 1 and the walk goes on, while a second fixed
                                // node, or a fixed node that is not a cut point, sets it to -1 and
                                // ends the loop after one more step. A route node that is not a
                                // branch of the current one stops the walk at a junction.
                                int cut = 0;
                                bool isJunction = false;
                                while (nodeW != null && cut >= 0)
                                {
                                    nodeOfJunctionSide = nodeOfBranchSide.GetNodeToBranchingNodeOfOtherNodeSide(nodeW);
                                    if (nodeOfJunctionSide != null)
                                    {
                                        if (!nodeOfJunctionSide.Movement.IsRoute())
                                        {
                                            if (!nodeOfJunctionSide.Movement.CanFollow())
                                            {
                                                if (IsCutLengthNode(base.Database, nodeOfJunctionSide, isElOrDuct, isFlange) != false && cut == 0 && nodeOfJunctionSide.IsOnRemakeDelete_AroundRouteNode() == false)
                                                    cut = 1;
                                                else
                                                    cut = -1;
                                            }
                                        }
                                        else if (!nodeOfJunctionSide.IsBranch(nodeOfBranchSide))
                                        {
                                            isJunction = true;
                                            break;
                                        }
                                    }

                                    // Each step moves the pair one node further: the current node
                                    // becomes the previous one and the found node becomes current.
                                    nodeW = nodeOfBranchSide;
                                    nodeOfBranchSide = nodeOfJunctionSide;
                                    if (nodeOfJunctionSide == null)
                                        break;
                                }
                                if (isJunction)
                                {
                                    // At a junction, the walk continues from the main node of the
                                    // junction node and its first branch.
                                    nodeOfBranchSide = nodeOfBranchSide.GetMainNode();
                                    nodeW = nodeOfBranchSide.get_Branch(0);
                                }
                                if (nodeOfBranchSide != null && nodeW != null)
                                {
                                    // Swapping the pair turns the direction around, so the
                                    // collecting walk below starts at the far end found above and
                                    // moves back toward node.
                                    ContainerNode swap = nodeW;
                                    nodeW = nodeOfBranchSide;
                                    nodeOfBranchSide = swap;
                                    nodesMT.Add(nodeW);
                                }
                            }

                            // max receives the maximum length from GetMaximumLength and code2
                            // holds the part code of the first trimmable node with a known code;
                            // both start fresh for each branch.
                            double max = 0d;
                            string code1, code2 = null;
                            while (nodeOfBranchSide != null && nodeW != null)
                            {
                                nodeOfJunctionSide = null;
                                // Every visited node goes into nodesMT before it is checked, so a
                                // stop on it leaves it in the run, except for a change of part
                                // code, which removes it again.
                                nodesMT.Add(nodeOfBranchSide);
                                if (nodeOfBranchSide.Movement.CanTrim() != false)
                                {
                                    if (nodeOfBranchSide.Movement.IsFlexible() == false)
                                    {
                                        part = null;
                                        code1 = null;
                                        // A node with a neck chained item ends the walk; it stays
                                        // in nodesMT but is not added to nodesM.
                                        if (GetNeckChainedItem(nodeOfBranchSide, ref part) != null)
                                            break;
                                        part = null;
                                        //型を取得する
                                        Size nodeSize = GetSize(nodeOfBranchSide, null);
                                        if (nodeSize.IsEmpty() == false)
                                        {
                                            // When the node belongs to a different subset, the
                                            // subset parameter is replaced, and the replacement is
                                            // used for the rest of this call, including later
                                            // branches and DivisionToConstantLength.
                                            if ((subset == null) || (subset.ID != nodeOfBranchSide.PartsSubSetID))
                                            {
                                                if (FindEntity(nodeOfBranchSide.PartsSubSetID) is PartsSubSet s)
                                                {
                                                    subset = s;
                                                }
                                            }
                                            // code1 stays null when the node has no size, so code2
                                            // then remains empty and the length lookup below
                                            // repeats at the next node.
                                            code1 = GetRouteFolderFullID(nodeOfBranchSide, null, subset);
                                        }
                                        if (string.IsNullOrEmpty(code2))
                                        {
                                            code2 = code1;
                                            d = 0d;
                                            max = 0d;
                                            if (subset != null && subset.Pipes != null && subset.Pipes.Count > 0)
                                            {
                                                // When the first pipe of the subset can supply a cut
                                                // length, the duct cut length is used, refined by
                                                // the node size; otherwise the part is looked up by
                                                // code and size and the length comes from the
                                                // drawing setting for the busduct, rack, duct or
                                                // raceway kind, or else from the part's maximum
                                                // length.
                                                if (subset.Pipes[0].IsGetCutLength())
                                                {
                                                    d = subset.GetDuctCutLength(0d, 0d);
                                                    if (nodeSize != null)
                                                    {
                                                        d = subset.GetDuctCutLength(nodeSize, d);
                                                    }
                                                }
                                                else
                                                {
                                                    part = subset.FindPipe(new PartsID(code1), nodeSize);

                                                    // The order of these checks decides which setting is
                                                    // read; the defaults are 3000 for fixed-size
                                                    // busducts and racks, 4000 for ducts and raceways,
                                                    // and 0 for the other two busduct kinds, so an unset
                                                    // key for those yields 0, which empties the run at
                                                    // the check below.
                                                    if (subset.IsElFixSizeBusduct())
                                                    {
                                                        //母線コード未定ルーチン
                                                        if (subset.IsElOutdoorBusduct())
                                                        {
                                                            name1 = "StaticSettings.Facility.NormalKyodokytecOutdoors";
                                                            d = base.DrawingSettings.GetDouble(name1, 3000d);
                                                        }
                                                        else
                                                        {
                                                            name1 = "StaticSettings.Facility.NormalKyodokytec";
                                                            d = base.DrawingSettings.GetDouble(name1, 3000d);
                                                        }
                                                    }
                                                    else if (subset.IsElSchneiderBusduct())
                                                    {
                                                        name1 = "StaticSettings.Facility.NormalSchneider";
                                                        d = base.DrawingSettings.GetDouble(name1, 0d);
                                                    }
                                                    else if (subset.IsElOtherBusduct())
                                                    {
                                                        name2 = "StaticSettings.Facility.NormalOthers";
                                                        d = base.DrawingSettings.GetDouble(name2, 0d);
                                                    }
                                                    else if (subset.IsElRack())
                                                    {
                                                        name2 = "StaticSettings.Facility.NormalElRack";
                                                        d = base.DrawingSettings.GetDouble(name2, 3000d);
                                                    }
                                                    else if (subset.IsElDuct())
                                                    {
                                                        name2 = "StaticSettings.Facility.NormalElDuct";
                                                        d = base.DrawingSettings.GetDouble(name2, 4000d);
                                                    }
                                                    else if (subset.IsElLaceway())
                                                    {
                                                        name2 = "StaticSettings.Facility.NormalElRaceway";
                                                        d = base.DrawingSettings.GetDouble(name2, 4000d);
                                                    }
                                                    else if (part != null && part.IsEmpty() == false)
                                                    {
                                                        d = this.GetMaximumLength(part.FullID, ref max);
                                                    }
                                                }
                                            }
                                        }
                                        // A node with the same code as the first stays in the run:
                                        // with a non-zero length it joins nodesM and adds its
                                        // wedges, while a zero length ends the walk and clears
                                        // nodesMT. A different code removes the node and ends the
                                        // walk.
                                        if (code2 == code1)
                                        {
                                            if (ValleLia.Math.Calc.IsNearZero(d) == false)
                                            {
                                                nodesM.Add(nodeOfBranchSide);
                                                nodesWedge.AddRange(this.GetWedgeList(nodeOfBranchSide, false));
                                            }
                                            else
                                            {
                                                nodeOfBranchSide = null;
                                                nodesMT.Clear();
                                            }
                                        }
                                        else
                                        {
                                            nodesMT.Remove(nodeOfBranchSide);
                                            nodeOfBranchSide = null;
                                        }
                                    }
                                    else
                                    {
                                        // A flexible node ends the walk and clears the collected
                                        // run.
                                        nodeOfBranchSide = null;
                                        nodesMT.Clear();
                                    }
                                }
                                else
                                {
                                    // A node that cannot be trimmed is passed over, except when it
                                    // is its own main node and is not a usable cut point, which
                                    // ends the walk.
                                    ContainerNode mainNode = nodeOfBranchSide.GetMainNode();
                                    if (object.ReferenceEquals(mainNode, nodeOfBranchSide))
                                    {
                                        if (IsCutLengthNode(base.Database, mainNode, isElOrDuct, isFlange) == false ||
                                            mainNode.IsOnRemakeDelete_AroundRouteNode())
                                            nodeOfBranchSide = null;
                                    }
                                }

                                if (nodeOfBranchSide != null)
                                {
                                    // The next node is looked up from the current node away from
                                    // the previous one; null ends the loop.
                                    nodeOfJunctionSide = nodeOfBranchSide.GetNodeToBranchingNodeOfOtherNodeSide(nodeW);
                                }
                                nodeW = nodeOfBranchSide;
                                nodeOfBranchSide = nodeOfJunctionSide;
                                if (nodeOfJunctionSide == null)
                                    break;
                            }
                            // The division is skipped only when the run has more than one node,
                            // its first node is not marked for reallocation, more than one node
                            // shares the part code, and the run is near a chained item; in every
                            // other case, including a cleared run, DivisionToConstantLength is
                            // called.
                            if (!(nodesMT != null
                                && nodesMT.Count > 1
                                && nodesMT[0].IsRemakeReallocate() == false
                                && nodesM.Count > 1
                                && IsNearChainedItem(nodesMT) != false))
                            {
                                DivisionToConstantLength(subset, layerID, size, nodesMT, nodesM, nodesWedge, d, standardLength, addLength, cutLength, max, revers);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overload used by the recursive calls above; it always passes the reverse flag as false.
        /// </summary>
        private void AutomaticDivisionToConstantLength(ContainerNode origNode, PartsSubSet subset, uint layerID, Size size)
        {
            this.AutomaticDivisionToConstantLength(origNode, subset, layerID, size, false);
        }

        /// <summary>
        /// Overload that passes no subset, size or layer: the subset is then taken from the nodes
        /// as they are visited, and layer 0 is passed on.
        /// </summary>
        private void AutomaticDivisionToConstantLength(ContainerNode origNode, bool revers)
        {
            Debug.WriteLine($"Call:Container.AutomaticDivisionToConstantLength");

            PartsSubSet subset = null;
            Size size = null;
            this.AutomaticDivisionToConstantLength(origNode, subset, 0U, size, revers);
        }

        #endregion
    }
}
