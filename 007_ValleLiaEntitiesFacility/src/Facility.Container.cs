/*
 * Private helpers of the Container class that join two route node ends. ConnectContainerToNode
 * moves and trims both ends, reads the chained item at each end, and then either merges the nodes
 * with UnionNode or links them through a side node with BetweenNodeToNode. ProxyGetChainedItem
 * finds the chained item for a two-node list that starts at a proxy or S-shaped node. The
 * BetweenNodeJunction overload fills in a default direction and the current viewport.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using static ValleLia.Math.Angle;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region Private Method

        /// <summary>
        /// Returns null if either node is null. The nodes are merged when their points lie within
        /// 0.02 of each other, when IsLapOver holds for the two items, or when FittingRoute
        /// succeeds. In every other case they are linked through sideNode.
        /// </summary>
        private ContainerNode ConnectContainerToNode(ContainerNode edgenode0,
            Point edgePoint0 ,ContainerNode edgenode1,Point edgePoint1)
        {
            if (edgenode0 != null && edgenode1 != null)
            {
                edgenode0.Movement.Set(edgePoint0);
                TrimNode(edgenode0);
                edgenode1.Movement.Set(edgePoint1);
                TrimNode(edgenode1);
                // The side node is chosen before any merge. If edgenode0 gives none, the first
                // route node of edgenode1 is used.
                var sideNode = edgenode0.GetRouteNodeOfParentSide();
                if (sideNode == null)
                {
                    sideNode = edgenode1.GetRouteNode(0);
                }
                // The chain side is 1 for a node with no parent and 2 for a node with a parent. It
                // selects which chained item GetChainedItem returns.
                var edgeside0 = (short)1;
                if (edgenode0.Parent != null)
                {
                    edgeside0 = 2;
                }
                var edgeside1 = (short)1;
                if (edgenode1.Parent != null)
                {
                    edgeside1 = 2;
                }
                var item0 = GetChainedItem(edgenode0.GetRouteNode(0), edgeside0);
                var item1 = GetChainedItem(edgenode1.GetRouteNode(0), edgeside1);
                var unionNodes = true;
                if (!edgePoint0.IsNear(edgePoint1, 0.02) && !IsLapOver(item0,item1))
                {
                   
                    bool canFitting = false;

                    var length = edgePoint0 - edgePoint1;
                    // A fitting is tried only when both items exist and the difference vector
                    // passes IsNear(1d). Otherwise the nodes stay separate.
                    if (item0 != null && item1 != null && length.IsNear(1d))
                    {
                        // Fitting is allowed when either item's size is in the duct category or
                        // passes IsElRectCategory.
                        if (item0.Size.IsDuctCategory() 
                            || item0.Size.IsElRectCategory() 
                            ||  item1.Size.IsDuctCategory() 
                            || item1.Size.IsElRectCategory())
                        {
                            canFitting = true;
                        }
                        var ellist = FittingRoute(edgenode1, edgenode1.GetRouteNode(0),length, canFitting, false);
                        // If the fitting route fails, the nodes are not merged.
                        if (!ellist)
                            unionNodes = false;
                    }
                    else
                    {
                        unionNodes = false;
                    }
                }

                if (unionNodes)
                {
                    GC.KeepAlive(this);
                    return UnionNode(edgenode0, edgenode1);
                }

                return BetweenNodeToNode(edgenode0, edgenode1, sideNode);
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the list has exactly two nodes, the first has ID 0 with exactly
        /// two parent and branch links in total, and that node is a proxy or S-shaped. If no entity
        /// is found, item is left unchanged but the method still returns true.
        /// </summary>
        private bool ProxyGetChainedItem(List<ContainerNode> list, ref ChainedItem item)
        {
            if( list != null && list.Count == 2 && list[0].ID == 0)
            {
                var firstNode = list[0];
                if (firstNode.ParentNodeCount + firstNode.BranchNodeCount == 2)
                {
                    if (list[0].Movement.IsProxy() || list[0].IsShapeS())
                    {
                        var n = list[0].GetNodeToBranchingNodeOfOtherNodeSide(list[1]);
                        var entity = FindFacilityEntity(n);
                        if (entity != null)
                        {
                            // A flange reached from a proxy always gives its side-2 item. In other
                            // cases, the port number of the first node on n picks the side.
                            if(entity.IsFlange() && list[0].Movement.IsProxy())
                            {
                                item = (entity.GetChainedItem((short)2));
                                              
                            }
                            else
                            { 
                                var i = entity.GetChainedItem((short)n.GetPortNo(list[0]));
                                item = i;
                                if (i != null)
                                {
                                    // The item's point is moved onto the projection of the proxy's
                                    // origin point.
                                    var route =list[0].Movement.OrignPoint;
                                    var proxyRoutePoint = i.Project(route);
                                    i.Point = proxyRoutePoint;
                                }
                            }
                                               
                        }
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Uses the Z vector as the route direction and passes the current viewport.
        /// </summary>
        private List<ContainerNode> BetweenNodeJunction(ContainerNode node, double addRouteAngle)
        {
            var route = Point.ZVector;
            return BetweenNodeJunction(node, route,CurrentViewport, addRouteAngle);
        }

        #endregion

    }
}
