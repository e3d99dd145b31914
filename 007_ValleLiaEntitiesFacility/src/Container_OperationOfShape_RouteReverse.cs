/*
 * Reworks the node links of a Container when a route is reversed around sloped (wedge) nodes.
 * RouteReverseNode calls a five-argument overload that can report up to two more nodes through ref
 * parameters, and it recurses on each node reported. The two WedgeReverseNode overloads relink
 * neighbouring nodes with ReplaceOfNodeSide, reset origin points and trims, and set work flags so
 * shapes or attributes are rebuilt later. AdjustmentModuleIDByRouteReverseNode then fills zero
 * module IDs in a list of reversed nodes from the non-zero IDs on either side.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {
        /// <summary>
        /// Every recursive call receives the same group and loopCheckNodes objects, so those
        /// collections are shared across the whole walk.
        /// </summary>
        private void RouteReverseNode(ContainerNode targetNode, SelectionNodes group, ContainerNodeCollection loopCheckNodes)
        {
            ContainerNode wedgeNode = null;
            ContainerNode xWedgeNode = null;

            // Both locals start null, and each one the overload sets starts a further reversal
            // below.
            RouteReverseNode(targetNode, group, loopCheckNodes, ref wedgeNode, ref xWedgeNode);

            if (wedgeNode != null)
            {
                RouteReverseNode(wedgeNode, group, loopCheckNodes);
            }

            if (xWedgeNode != null)
            {
                RouteReverseNode(xWedgeNode, group, loopCheckNodes);
            }
        }

        /// <summary>
        /// ダクトの方向転換されたモジュールIDを付け替え
        /// </summary>
        private void AdjustmentModuleIDByRouteReverseNode(List<ContainerNode> reverseNodes)
        {
            // moduleID holds the last non-zero ModuleID seen, and entities for which
            // FindFacilityEntity returns null are skipped. A run of zeros is filled only when the
            // next non-zero ID after it is the same. Example with IDs [5,0,0,5,0,7]: index 1 scans
            // to index 3 and finds 5, so indices 1 and 2 become 5. The zero at index 4 is followed
            // by 7, which differs, so it stays 0 and moduleID becomes 7.
            if (reverseNodes != null)
            {
                int index2;
                uint moduleID = 0;

                for (int index1 = 0; index1 < reverseNodes.Count; index1++)
                {
                    FacilityEntity fc1 = FindFacilityEntity(reverseNodes[index1]);
                    if (fc1 != null)
                    {
                        if (fc1.ModuleID == 0)
                        {
                            // Zeros that come before the first non-zero ID have nothing on their
                            // left to copy, so they are left unchanged.
                            if (moduleID != 0)
                            {
                                index2 = index1 + 1;
                                // A zero in the last slot has nothing on its right, so the walk
                                // stops.
                                if (index2 >= reverseNodes.Count)
                                {
                                    break;
                                }
                                FacilityEntity fc2;
                                // Scan right for the next entity with a non-zero ID. If the list
                                // ends first, the method returns and the trailing zeros stay as
                                // they are.
                                do
                                {
                                    fc2 = FindFacilityEntity(reverseNodes[index2]);
                                    if (fc2 != null && fc2.ModuleID != 0)
                                    {
                                        break;
                                    }
                                    index2++;
                                    if (index2 >= reverseNodes.Count)
                                    {
                                        GC.KeepAlive(this);
                                        return;
                                    }
                                }
                                while (true);

                                // The run is filled only when it has the same ID on both sides,
                                // and EditingModule marks each entity that changed.
                                if (fc2.ModuleID == moduleID)
                                {
                                    int i = index1;
                                    if (index1 < index2)
                                    {
                                        do
                                        {
                                            FacilityEntity fc = FindFacilityEntity(reverseNodes[i]);
                                            if (fc != null)
                                            {
                                                fc.ModuleID = moduleID;
                                                fc.EditingModule = true;
                                            }
                                            i++;
                                        }
                                        while (i < index2);
                                    }
                                }
                                else
                                {
                                    // When the IDs on the two sides differ, the run stays 0 and
                                    // the right-hand ID is carried forward.
                                    moduleID = fc2.ModuleID;
                                }
                                // Jump to the closing entity. The loop's increment then steps past
                                // it, and moduleID already holds its ID.
                                index1 = index2;
                            }
                        }
                        else
                        {
                            moduleID = fc1.ModuleID;
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 傾斜シェイプノードの方向切換（ルートからではない）
        /// </summary>
        private bool WedgeReverseNode(ContainerNode wedgeNode, ContainerNode reverseNode, ContainerNode routeNode)
        {
            FacilityEntity fc;

            ContainerNode parentRouteNode = wedgeNode.GetWedgeParentRouteNode();

            // The copy of the wedge node is created before the check below. Its work path comes
            // from the wedge's folder ID when that ID is not empty.
            ContainerNode copyNode = CreateNode(wedgeNode);
            if (copyNode != null)
            {
                string workPath = GetFolderFullID(wedgeNode, null);
                if (!string.IsNullOrEmpty(workPath))
                {
                    copyNode.SetWorkPath(workPath);
                }
            }
            // Relinking needs both the wedge's parent route node and the copy. Without them
            // nothing is relinked and the method returns false.
            if (parentRouteNode != null && copyNode != null)
            {
                // reverseNode2 is the node that routeNode reports on reverseNode's side, and the
                // notch between the two is removed.
                ContainerNode reverseNode2 = routeNode.GetNodeOfNodeSide(reverseNode);
                RemoveNotch(reverseNode, reverseNode2);

                if (IsReverseRouteEntity(reverseNode))
                {
                    fc = FindFacilityEntity(reverseNode);
                    if (fc != null)
                    {
                        ContainerNode.ReverseType type = (ContainerNode.ReverseType)IsReversDirection(reverseNode);
                        // If the reverse type is not ShapeDataType, the movement is reset. It is
                        // then placed at the parent origin point when reverseNode is the parent of
                        // reverseNode2, and at the branch origin point otherwise. After that it is
                        // trimmed and re-origined.
                        if (type != ContainerNode.ReverseType.ShapeDataType)
                        {
                            reverseNode.Movement.Set(false);
                            if (reverseNode.IsParent(reverseNode2))
                            {
                                if (fc.get_ChainedItem((int)FacilityEntity.OrignType.ParentOrign) != null)
                                {
                                    Point pt = fc.get_ChainedItem((int)FacilityEntity.OrignType.ParentOrign).Point;
                                    reverseNode.Movement.Set(pt);
                                }
                            }
                            else if (fc.get_ChainedItem((int)FacilityEntity.OrignType.BranchOrign) != null)
                            {
                                Point pt = fc.get_ChainedItem((int)FacilityEntity.OrignType.BranchOrign).Point;
                                reverseNode.Movement.Set(pt);
                            }
                            TrimNode(reverseNode);
                            SetOrignPoint(reverseNode);
                        }
                    }
                }
                else
                {
                    reverseNode.FlagOr = ContainerNode.WorkFlag.RemakeShape;
                }
                // The copy takes reverseNode's place next to routeNode and is added under the
                // wedge's parent route node. reverseNode then drops its link to routeNode.
                routeNode.ReplaceOfNodeSide(reverseNode, copyNode);
                parentRouteNode.AddBranch(copyNode);
                copyNode.AddBranch(routeNode, false);
                reverseNode.RemoveOfNodeSide(routeNode);

                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 傾斜シェイプノードの方向切換（ルートからのみ）
        /// </summary>
        private bool WedgeReverseNode(ContainerNode wedgeNode, ContainerNode targetNode, ContainerNode reverseNode, ContainerNode routeNode, ContainerNode xWedgeNode,
            ContainerNode branchRouteNode, ContainerNode parentRouteNode)
        {
            ContainerNode brreakNode;
            ContainerNode breakNode;

            bool isDuctNode = IsDuctNode(wedgeNode);

            // brreakNode is read before any link changes: it is branchRouteNode's neighbour on
            // xWedgeNode's side.
            brreakNode = branchRouteNode.GetNodeOfNodeSide(xWedgeNode);

            if (routeNode != null)
            {
                // The reverseNode parameter is overwritten here with targetNode's neighbour on the
                // wedge side.
                breakNode = routeNode.GetNodeOfNodeSide(reverseNode); 
                reverseNode = targetNode.GetNodeOfNodeSide(wedgeNode);

                // Each link is replaced from both ends. After these six calls, routeNode is joined
                // to the new reverseNode, breakNode is joined to branchRouteNode, and targetNode
                // is joined to brreakNode.
                routeNode.ReplaceOfNodeSide(breakNode, reverseNode);
                reverseNode.ReplaceOfNodeSide(targetNode, routeNode);

                breakNode.ReplaceOfNodeSide(routeNode, branchRouteNode);
                targetNode.ReplaceOfNodeSide(reverseNode, brreakNode);
                branchRouteNode.ReplaceOfNodeSide(brreakNode, breakNode);
                brreakNode.ReplaceOfNodeSide(branchRouteNode, targetNode);

                if (isDuctNode && wedgeNode.PartsSubSetID != routeNode.PartsSubSetID)
                {
                    wedgeNode.PartsSubSetID = routeNode.PartsSubSetID;
                    wedgeNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                }
                SetOrignPoint(wedgeNode);
                TrimNode(wedgeNode);
            }
            else
            {
                // Without a routeNode, the wedge is unlinked and removed under parentRouteNode.
                // brreakNode then sits between targetNode and branchRouteNode, and reverseNode's
                // empty side takes branchRouteNode.
                RemoveNotch(wedgeNode);
                wedgeNode.LinkageClear();
                RemoveNodeIncludeLastNode(parentRouteNode, wedgeNode);

                targetNode.ReplaceOfNodeSide(wedgeNode, brreakNode);
                branchRouteNode.ReplaceOfNodeSide(brreakNode, reverseNode);
                brreakNode.ReplaceOfNodeSide(branchRouteNode, targetNode);

                reverseNode.ReplaceOfNodeSide(null, branchRouteNode);
                reverseNode.FlagOr = ContainerNode.WorkFlag.RemakeShape;
            }
            // Both paths end here. For duct nodes, xWedgeNode takes targetNode's subset ID, and
            // then xWedgeNode and reverseNode get new origin points and trims.
            if (isDuctNode && xWedgeNode.PartsSubSetID != targetNode.PartsSubSetID)
            {
                xWedgeNode.PartsSubSetID = targetNode.PartsSubSetID;
                xWedgeNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
            }
            SetOrignPoint(xWedgeNode);
            TrimNode(xWedgeNode);

            SetOrignPoint(reverseNode);
            TrimNode(reverseNode);

            if (isDuctNode)
            {
                // PartsSubSetCheck may change reverseNode's subset ID. Comparing it with the saved
                // ID decides whether an attribute rebuild is flagged.
                uint ID = reverseNode.PartsSubSetID;

                PartsSubSetCheck(reverseNode);

                if (ID != reverseNode.PartsSubSetID)
                {
                    reverseNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                }
            }

            GC.KeepAlive(this);
            return true;
        }
    }
}
