/*
 * Joins two route entities at their ends inside this container's node tree, and answers related
 * questions about notches, composite-drawing connection and zero-length routes.
 * UnitRouteToRouteOrPartsContainer takes one of three paths. It can splice the other route's node
 * onto this route's edge neighbour, collapse the other route into this route's node, or insert a
 * new or foreign node as a neighbour. Each mutating path calls Backup before changing the tree and
 * CreateParts after it. A root stored in Nodes that is about to leave the tree is moved to a
 * surviving node first. The predicates only read the tree, apart from the NonDisplayPipeDelete
 * calls in the zero-route methods.
 */
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Chained item number 1 means the node's Parent side and any other number means its first
        /// branch, for both entities. When a required node or neighbour is missing, the method
        /// returns before Backup, so nothing is changed.
        /// </summary>
        public void UnitRouteToRouteOrPartsContainer(FacilityEntity routEntity, short edgeChainedItemNo, FacilityEntity deleteRouteEntity, short deleteEdgeChainedItemNo, bool isConnect)
        {
            ContainerNode deleteNode;
            ContainerNode routeNode;
            ContainerNode deleteContainerNode = null;
            ContainerNode parentNode;
            ContainerNode childNode;
            ContainerNode edgeNode2;
            ContainerNode edgeNode1;
            Container deleteContainer;
            ContainerNode insertNode;
            ContainerNode parentNode2;

            // A module on either side always takes the splice path, never the collapse path.
            if (routEntity.IsModule || deleteRouteEntity.IsModule)
            {
                isConnect = false;
            }

            routeNode = GetNode(routEntity.ID);
            if (routeNode == null)
            {
                // Keeps this container reachable up to the return; it has no effect on the result.
                GC.KeepAlive(this);
                return;
            }

            // For example, edgeChainedItemNo 2 selects GetBranch(0) as the node at the joining
            // end.
            if (edgeChainedItemNo == 1)
            {
                edgeNode1 = routeNode.Parent;
            }
            else
            {
                edgeNode1 = routeNode.GetBranch(0);
            }
            if (edgeNode1 == null)
            {
                GC.KeepAlive(this);
                return;
            }

            deleteContainer = null;
            deleteNode = null;
            // The other route may live in another container, so its node is looked up there.
            // deleteContainer stays null unless that happens, and a non-null value is later
            // removed with DeleteContainer.
            if (ID != deleteRouteEntity.ContainerID)
            {
                deleteContainer = deleteRouteEntity.GetContainer();
                if (deleteContainer != null)
                {
                    deleteNode = deleteContainer.GetNode(deleteRouteEntity.ID);
                }
            }
            else
            {
                // 削除する配管のノードを取得する                
                deleteNode = GetNode(deleteRouteEntity.ID);
            }

            // A found node of a route takes the splice or collapse path. A missing node or a
            // non-route entity takes the insert path below.
            if (deleteNode != null && deleteRouteEntity.IsRoute())
            {
                if (!isConnect)
                {
                    if (deleteEdgeChainedItemNo == 1)
                    {
                        edgeNode2 = deleteNode.Parent;
                    }
                    else
                    {
                        edgeNode2 = deleteNode.GetBranch(0);
                    }
                    if (edgeNode2 == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    // Backup runs before DeleteContainer, so the removal of the foreign container
                    // is part of the same backup.
                    Backup();

                    if (deleteContainer != null)
                    {
                        DeleteContainer(deleteContainer);
                    }


                    // 挿入先のPartsSubSetを取得する
                    var edgePSS = FindPartsSubSet( edgeNode1.PartsSubSetID );
                    // When the edge node's parts subset is not of the route-to-route duct type,
                    // its movement is replaced with "Proxy". When the subset is not found, the
                    // movement is left as it is.
                    if( edgePSS != null )
                    {
                        if( !edgePSS.IsRouteToRouteTypeDuct() )
                        {
                            ReplaceMovement(edgeNode1, "Proxy");
                        }
                    }

                    // edgeNode2 is deleted below, so a root pointing at it is handed to deleteNode
                    // first.
                    if (ReferenceEquals(edgeNode2, Nodes))
                    {
                        this.Nodes = deleteNode;
                    }

                    // ノードを接続する
                    deleteNode.ReplaceOfNodeSide(edgeNode2, edgeNode1);
                    // After the side swap, edgeNode1 adopts deleteNode as a branch, so the other
                    // route hangs directly off this route's edge neighbour.
                    edgeNode1.AddBranch(deleteNode, false);

                    // ノードを削除する
                    DeleteEntity(edgeNode2);

                    // 不要なリンケージを削除する
                    edgeNode2.LinkageClear();

                    // ノードをトリミングする
                    TrimNode(edgeNode1);
                    
                    // For a module route, the removed edge node's origin is compared with both
                    // ends of deleteNode's line. Only when it is near neither end is deleteNode
                    // divided at that point.
                    if (IsModuleRouteNode(deleteNode))
                    {
                        Line line = deleteNode.Movement.GetLine();
                        Point point = edgeNode2.Movement.OrignPoint;
                        if (! line.S.IsNear(point))
                        {
                            Point point2 = edgeNode2.Movement.OrignPoint;
                            Line line2 = deleteNode.Movement.GetLine();
                            if (! line2.E.IsNear(point2))
                            {
                                uint iD = deleteNode.ID;
                                deleteContainerNode = null;
                                Point point3 = edgeNode2.Movement.OrignPoint;
                                // DivideNode returns one piece and reports the other through
                                // deleteContainerNode.
                                ContainerNode node = DivideNode(deleteNode, point3, true, ref deleteContainerNode);
                                ContainerNode betweenRouteNode = GetBetweenRouteNode(node, edgeNode1);
                                // When the piece between the divided node and edgeNode1 is still
                                // deleteNode itself, the two IDs are swapped. The original ID then
                                // moves to deleteContainerNode.
                                if (ReferenceEquals(betweenRouteNode, deleteNode))
                                {
                                    betweenRouteNode.ID = deleteContainerNode.ID;
                                    deleteContainerNode.ID = iD;
                                }
                            }
                        }
                    }


                    CreateParts();
                }
                else
                {
                    // ノードが挿入されている分を削除する
                    if (deleteEdgeChainedItemNo == 2)
                    {
                        // parentNode is the far neighbour of the other route and childNode the
                        // neighbour at its joining end. End 2 maps Parent to parentNode, and end 1
                        // reverses this.
                        parentNode = deleteNode.Parent;
                        childNode = deleteNode.GetBranch(0);
                    }
                    else
                    {
                        parentNode = deleteNode.GetBranch(0);
                        childNode = deleteNode.Parent;
                    }

                    if (parentNode == null || childNode == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    Backup();

                    if (deleteContainer != null)
                    {
                        // The foreign container's node dictionary is read here, before
                        // DeleteContainer removes that container below.
                        var hideMap = deleteContainer.GetAllNodesDictionary();
                        DeleteSingleLine(deleteNode, null, hideMap);
                    }
                    else
                    {
                        DeleteSingleLine(deleteNode);
                    }


                    if (deleteContainer != null)
                    {
                        DeleteContainer(deleteContainer);
                    }



                    // The wedges are gathered into a separate list first, then each is moved from
                    // deleteNode onto routeNode.
                    var wedgeList = new List<ContainerNode>();
                    wedgeList.AddRange(GetWedgeList(deleteNode, false));
                    foreach (ContainerNode current in wedgeList)
                    {
                        WedgeTransfer(current, deleteNode, routeNode);
                    }

                    // edgeNode1, childNode and deleteNode all leave the tree, so whichever of them
                    // is the root is replaced by routeNode.
                    if (ReferenceEquals(edgeNode1, Nodes))
                    {
                        Nodes = routeNode;
                    }
                    if (ReferenceEquals(childNode, Nodes))
                    {
                        Nodes = routeNode;
                    }
                    if (ReferenceEquals(deleteNode, Nodes))
                    {
                        Nodes = routeNode;
                    }
                    // routeNode now links straight to the far neighbour in place of edgeNode1, and
                    // that neighbour links back in place of deleteNode. This bypasses the removed
                    // route and both joining-end nodes.
                    routeNode.ReplaceOfNodeSide(edgeNode1, parentNode);
                    parentNode.ReplaceOfNodeSide(deleteNode, routeNode);

                    DeleteEntity(edgeNode1);
                    edgeNode1.LinkageClear();
                    deleteNode.LinkageClear();

                    Point point5 = parentNode.GetMainNode().Movement.OrignPoint;
                    TrimNode(routeNode, parentNode.GetMainNode(), point5);
                    // Measurement linkages and hide areas at the two joined ends are removed. The
                    // remaining hide areas of both entities are then merged onto routEntity.
                    DeleteLinkageItemforMeasure(deleteRouteEntity, deleteEdgeChainedItemNo);
                    DeleteLinkageItemforMeasure(routEntity, edgeChainedItemNo);
                    deleteRouteEntity.DeleteHideArea(deleteEdgeChainedItemNo);
                    routEntity.DeleteHideArea(edgeChainedItemNo);
                    routEntity.AddHideArea(routEntity.GetHideAreas());
                    routEntity.HideViewportIDClear();
                    routEntity.AddHideArea(deleteRouteEntity.GetHideAreas());
                    deleteRouteEntity.HideViewportIDClear();
                    routEntity.AddHideArea(deleteRouteEntity.HideAreas);
                    // The merged hide areas are held aside and cleared so CreateParts runs without
                    // them, then they are added back.
                    Dictionary<uint, HideAreaList> hideAreas = routEntity.HideAreas;
                    routEntity.ClearHideArea();
                    CreateParts();
                    routEntity.AddHideArea(hideAreas);
                    // Linkage items pointing at the removed entity are redirected to the kept one
                    // before its node is deleted.
                    ReplaceLinkageItem(deleteRouteEntity, routEntity);
                    DeleteEntity(deleteNode);
                }


            }
            else
            {
                // The existing node is reused when there is one. Otherwise a node is created with
                // edgeNode1's purpose and parts subset, and it gets the entity's ID. Here the
                // entity's ContainerID is set to this container before Backup runs.
                insertNode = deleteNode;
                if (deleteNode == null)
                {
                    deleteRouteEntity.ContainerID = ID;
                    insertNode = CreateNode(edgeNode1.PurposeID, edgeNode1.PartsSubSetID, deleteRouteEntity);
                    insertNode.ID = deleteRouteEntity.ID;
                }

                Backup();

                if (deleteContainer != null)
                {
                    DeleteContainer(deleteContainer);
                }

                if (ReferenceEquals(edgeNode1, Nodes))
                {
                    Nodes = routeNode;
                }
                // routeNode drops its link to edgeNode1. Then insertNode becomes routeNode's
                // parent if routeNode has none, or else its branch.
                routeNode.ReplaceOfNodeSide(edgeNode1, null);

                if (routeNode.Parent == null)
                {
                    insertNode.AddBranch(routeNode, true);
                }
                else
                {
                    routeNode.AddBranch(insertNode, true);
                }

                // The joining end number is stored as insertNode's parent port when routeNode is
                // its parent, or otherwise appended to its branch ports.
                if (ReferenceEquals(insertNode.Parent, routeNode))
                {
                    insertNode.PortNo.Parent = deleteEdgeChainedItemNo;
                }
                else
                {
                    insertNode.PortNo.Branches.Add(deleteEdgeChainedItemNo);
                }

                routEntity.SetConnectEnd(edgeChainedItemNo, false);
                deleteRouteEntity.SetConnectEnd(deleteEdgeChainedItemNo, false);

                TrimNode(insertNode);

                // The check applies only when every chained item of the entity is in use. For
                // example, 2 chained items against 1 parent plus 1 branch passes. Chained item 1's
                // vector is compared with the direction to the parent, or to the first branch, and
                // a mismatch calls Movement.Set(true).
                var connectionCount = insertNode.ParentNodeCount + insertNode.BranchNodeCount;
                if (deleteRouteEntity.ChainedItems.Count == connectionCount && insertNode.Movement.CanChangeParts())
                {
                    ChainedItem chainedItem = deleteRouteEntity.GetChainedItem(1);
                    parentNode2 = insertNode.Parent;
                    if (parentNode2 == null)
                    {
                        parentNode2 = insertNode.GetBranch(0);
                    }
                    if (parentNode2 != null && chainedItem != null && !chainedItem.Vector.IsSameDirection(insertNode.GetVectorOfNodeSide(parentNode2)))
                    {
                        insertNode.Movement.Set(true);
                    }
                }
                CreateParts();
            }
        }


        /// <summary>
        /// Negative end numbers, or two flanges both at end 2, give false. A route node is notched
        /// when the other entity is a flange at end 2 or when GetNotchJoints finds a joint. An "S"
        /// joint with one connection is checked against its first route node, and other shapes give
        /// false.
        /// </summary>
        public bool IsOccursNotchContainer(FacilityEntity edgeEntity1, short edgeChainedItemNo1, FacilityEntity edgeEntity2, short edgeChainedItemNo2)
        {
            if ( edgeChainedItemNo1 < 0 || edgeChainedItemNo2 < 0 )
            {
                return false;
            }

            if (edgeEntity1.IsFlange() && edgeChainedItemNo1 == 2 &&
                edgeEntity2.IsFlange() && edgeChainedItemNo2 == 2)
            {
                GC.KeepAlive(this);
                return false;
            }

            ContainerNode node1 = GetNode(edgeEntity1.ID);
            if( node1 == null )
            {
                GC.KeepAlive(this);
                return false;
            }

            if ( node1.IsRoute() )
            {
                if (edgeEntity2.IsFlange() && edgeChainedItemNo2 == 2)
                {
                    GC.KeepAlive(this);
                    return true;
                }

                // edge1 is the route's opposite end. When it coincides with both joining points,
                // the route has zero length, and a neighbour there that cannot follow prevents the
                // notch.
                ChainedItem edge1 = edgeEntity1.GetChainedItem( (short)( ( edgeChainedItemNo1 == 1) ? 2 : 1 ) );
                ChainedItem spot1 = edgeEntity1.GetChainedItem(edgeChainedItemNo1);
                ChainedItem spot2 = edgeEntity2.GetChainedItem(edgeChainedItemNo2);

                if (edge1 != null && spot1 != null && spot2 != null &&
                    edge1.Point.IsNear(spot1.Point) && edge1.Point.IsNear(spot2.Point))
                {
                    ContainerNode node2 = node1.Parent;
                    // End 1 sits on the Parent side, so the opposite end's neighbour is the first
                    // branch; for end 2 it stays Parent.
                    if (edgeChainedItemNo1 == 1)
                    {
                        node2 = node1.GetBranch(0);
                    }
                    if (node2 != null && ! node2.Movement.CanFollow() )
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                return (GetNotchJoints(node1, edgeEntity2, edgeChainedItemNo2) != null);
            }
            else if (node1.ShapeType == "S")
            {
                int parentCount = node1.ParentNodeCount;
                if (node1.BranchNodeCount + parentCount == 1 && node1.IsJoint())
                {
                    var node2 = edgeEntity2.GetContainerNode();
                    // Only a partner with no node, or one that is neither a route nor a joint, is
                    // considered. Ends that CanConnectSubset can join directly need no notch.
                    if( node2 == null || ( ! node2.IsRoute() && ! node2.IsJoint() ) )
                    {
                        ChainedItem chainedItem = edgeEntity1.GetChainedItem(edgeChainedItemNo1);
                        ChainedItem chainedItem2 = edgeEntity2.GetChainedItem(edgeChainedItemNo2);
                        if (chainedItem != null && chainedItem2 != null && chainedItem.CanConnectSubset(chainedItem2.ConnectTypeName, chainedItem2.InsertTypeName, ""))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        System.Array notchType = GetNotchJoints(node1.GetRouteNode(0), edgeEntity1, edgeChainedItemNo1);
                        System.Array notchType2 = GetNotchJoints(node1.GetRouteNode(0), edgeEntity2, edgeChainedItemNo2);
                        GC.KeepAlive(this);
                        return (notchType != null || notchType2 != null);
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// The parts subset's conversion joint is looked up for the entity's chained item at that
        /// end and its size. The whole Joints array is returned as soon as any non-empty entry
        /// starts with "GUID", otherwise null. For example, with an empty first entry and a second
        /// entry starting with "GUID", both entries are returned.
        /// </summary>
        public string[] GetNotchJoints(ContainerNode node, FacilityEntity partsEntity, short partsEdgechainedItemNo)
        {
            PartsSubSet pss = FindPartsSubSet(node);
            if (pss == null)
            {
                return null;
            }
            ChainedItem chainedItem = partsEntity.GetChainedItem(partsEdgechainedItemNo);
            if (chainedItem == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            PartsSubSetPipeJoiningMethod pspjm = pss.GetConversionJoint(chainedItem, chainedItem.Size);
            if (pspjm != null)
            {
                for (int i = 0; i < pspjm.Joints.Length; i++)
                {
                    if (!string.IsNullOrEmpty(pspjm.Joints[i]))
                    {
                        string str = "GUID";
                        if (pspjm.Joints[i].StartsWith(str))
                        {
                            string[] result = pspjm.Joints;
                            GC.KeepAlive(this);
                            return result;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return null;
        }


        /// <summary>
        /// True only if both nodes exist, the second possibly in another container, and they are
        /// straight and pass the attribute check. They must also share a parts subset that is
        /// neither a duct (except shape "S(F)"), nor an electrical bus duct, nor a rack. The
        /// entity-level composite-drawing check has the final say.
        /// </summary>
        public bool IsConnectRouteNodeByCompositeDrawing(FacilityEntity routeEntity1, FacilityEntity routeEntity2)
        {
            ContainerNode node = GetNode(routeEntity1.ID);
            if (node == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            
            ContainerNode autoCompletePasteNode2 = null;
            if (ID != routeEntity2.ContainerID)
            {
                Container container = routeEntity2.GetContainer();
                if (container != null)
                {
                    autoCompletePasteNode2 = container.GetNode(routeEntity2.ID);
                }
            }
            else
            {
                autoCompletePasteNode2 = GetNode(routeEntity2.ID);
            }

            if (autoCompletePasteNode2 == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!IsStraight(node, autoCompletePasteNode2))
            {
                return false;
            }
            if (!IsConnectRouteNodeByAttribute(node, autoCompletePasteNode2, false, true, true, false, false, false))
            {
                return false;
            }
            if (node.PartsSubSetID != autoCompletePasteNode2.PartsSubSetID)
            {
                GC.KeepAlive(this);
                return false;
            }

            PartsSubSet partsSubSet = FindEntity(node.PartsSubSetID) as PartsSubSet;
            if ((IsDuctNode(node, partsSubSet) && (node.Movement.ShapeType != "S(F)")) ||
                 IsElBusDuctNode(node, partsSubSet) ||
                 IsElRackNode(node, partsSubSet))
            {
                return false;
            }
            bool result = routeEntity1.IsConnectedRouteAttributeByCompositeDrawing(routeEntity2);
            GC.KeepAlive(this);
            return result;
        }


        /// <summary>
        /// ゼロ配管を削除できるかを判定する
        /// </summary>
        public bool CanDeleteZeroRoute(FacilityEntity routefentity, short chainedItemNo, ref FacilityEntity inoutEntity, ref short inoutNo)
        {
            // The outputs are reset first, so every false return leaves them null and 0.
            inoutEntity = null;
            inoutNo = 0;


            ContainerNode node;
            ContainerNode node2 = GetNode(routefentity.ID);
            if (node2 == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // End 2 looks on the branch side and any other number on the parent side, matching
            // ZeroRouteDelete.
            if (chainedItemNo == 2)
            {
                node = node2.GetMainNodeOfBranchSide();
            }
            else
            {
                node = node2.GetMainNodeOfParentSide();
            }


            // Only an end node with exactly one connection and ID 0 qualifies. Here
            // NonDisplayPipeDelete is called with its fourth argument true, whereas
            // ZeroRouteDelete passes false. It returns true only when that call reports an entity
            // and a positive end number.
            if (node != null && node.ParentNodeCount + node.BranchNodeCount == 1 && node.ID == 0)
            {
                Point point = node2.Movement.Vector;
                NonDisplayPipeDelete(node, point, false, true, ref inoutEntity, ref inoutNo);

                if (inoutEntity != null && inoutNo > 0)
                {
                    // 何かのルート配管を接続していた
                    GC.KeepAlive(this);
                    return true;
                }

                GC.KeepAlive(this);
                return false;
            }

            GC.KeepAlive(this);
            return false;
        }

        public void ZeroRouteDelete(FacilityEntity routefentity, short chainedItemNo)
        {
            FacilityEntity outValue1 = null;
            //バックアップは取らずに、他の処理で取ったバックアップに含んでいるものとする

            // 削除対象ノードを取得する
            ContainerNode routeNode = GetNode(routefentity.ID);
            if (routeNode == null)
            {
                GC.KeepAlive(this);
                return;
            }

            ContainerNode node;
            if (chainedItemNo == 2)
            {
                node = routeNode.GetMainNodeOfBranchSide();
            }
            else
            {
                node = routeNode.GetMainNodeOfParentSide();
            }

            // Uses the same end-node rule as CanDeleteZeroRoute, and the reported entity and
            // number are discarded.
            if (node != null && node.ParentNodeCount + node.BranchNodeCount == 1 && node.ID == 0)
            {
                short outValue2 = 0; // あんまり意味なし
                Point point = routeNode.Movement.Vector;
                NonDisplayPipeDelete(node, point, false, false, ref outValue1, ref outValue2);

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
                return;
            }
        }

        /// <summary>
        /// Forwards to the full overload with a local addNotchToEdge that starts false, and its
        /// result is not returned to the caller.
        /// </summary>
        public FacilityEntity AddSpotParts(uint id, FacilityEntity addEntity, ValleLia.Drawing.IDrawingSurface drawingSurface, Point point, bool sizeFix, bool spot3Points,
                                       ref ContainerNode outnode, ref Point backMove, ref bool addRoute)
        {
            
            bool addNotchToEdge = false;
            return AddSpotParts(id, addEntity, drawingSurface, point, sizeFix, spot3Points, 
                                ref outnode, ref backMove, ref addRoute, ref addNotchToEdge);
        }
        public FacilityEntity AddSpotParts(uint id, FacilityEntity addEntity, ValleLia.Drawing.IDrawingSurface drawingSurface, Point point, bool sizeFix, bool spot3Points,
                                       ref ContainerNode outnode, ref Point backMove, ref bool addRoute, ref bool addNotchToEdge)
        {
            // backMove is always reset to Point.Empty here and is not passed on to AddSpot.
            backMove = Point.Empty;


            Point aplyPoint = point;

            // A "J" shaped part that is not a poly header is placed at its own base point instead
            // of the given point. A pipe parts cell instead uses the base point its cell reports
            // for the drawing surface. Every other shape uses the given point.
            if ((addEntity.PartsShapeType == "J") && (!addEntity.IsPolyHeader()))
            {
                aplyPoint = addEntity.BasePoint;
                if( addEntity.IsPipe_PartsCell() )
                {
                    var pc = addEntity as Cell;
                    if (pc != null)
                    {
                        aplyPoint = pc.GetPartsCellBasePoint(drawingSurface);
                    }
                }

            }


            GC.KeepAlive(this);
            return AddSpot(id, addEntity, drawingSurface, aplyPoint, sizeFix, spot3Points,
                           ref outnode, ref addRoute, ref addNotchToEdge);
        }
    }
}
