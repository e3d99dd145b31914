/*
 * Helpers of Container that rebuild a facility fitting's shape around its connected routes. Port
 * items for port numbers 1 to 4 sit in slots item0 to item3; they are read from the entity,
 * shifted onto the node's origin, and can be turned about a point. Route items come from a node's
 * parent and from each branch. Their sizes are brought in line with the node's port size or with a
 * base size. Each route is then matched to a slot by direction or by the node's recorded port
 * number, and the node and its port items are rotated when only the port number matches. The
 * matcher returns true when a route stays unmatched or unaligned.
 */
using System;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
		#region メソッド

        /// <summary>
        /// 設備の位置とサイズに追従したシェイプ再編集を行います
        /// </summary>
        private void ReplaceShapeRevise(Point point, Matrix mat, params ChainedItem[] items)
        {
            // Each non-null item is turned about point rather than about the origin. It is moved
            // by -point so that point lands on the origin, rotated by mat, then moved back by
            // point. If mat turns 90° about Z around the origin, point (10,0,0) takes an item at
            // (11,0,0) to (1,0,0), then (0,1,0), then (10,1,0). Null entries are skipped, so
            // callers may pass empty slots.
            for (int i = 0; i < items.Length; ++i)
            {
                if (items[i] != null)
                {
                    // 回転軸を中心移動用に戻す
                    Point oppPoint = -point;
                    items[i].Move(oppPoint);
                    // 回転
                    items[i].Rotate(mat);
                    // 回転軸を戻す
                    items[i].Move(point);
                }
            }
            // GC.KeepAlive holds this container reachable up to this point, as at the end of
            // several helpers in this file.
            System.GC.KeepAlive(this);
        } 

        /// <summary>
        /// Fills the port slots from fentity. Slots item0 to item3 take port numbers 1 to 4, but
        /// only when node accepts that port number for its shape type. Any other slot keeps
        /// whatever the caller passed in. Every filled slot gets the same offset.
        /// </summary>
        private void ReplaceShape_GetJointChainedItem(ContainerNode node, FacilityEntity fentity,
                                    	ref ChainedItem item0, ref ChainedItem item1, ref ChainedItem item2, ref ChainedItem item3)
        {
            Point offset = Point.Empty;
            // Rectangular duct parts take no offset, so their port items stay at their own centre
            // points. For other entities the offset is the node's movement origin minus the
            // entity's base point: base point (100,0,0) and origin (150,20,0) give (50,20,0).
            if (fentity.IsRectDuctParts() == false)
            {
                var basePoint = fentity.BasePoint;
                offset = node.Movement.OrignPoint - basePoint;
            }

            // 0
            if (node.IsMatchPortNoForShapeType(1) == true)
            {
                item0 = ReplaceShape_GetChainedItemAndAlter(fentity, 1, offset);
            }
            // 1
            if (node.IsMatchPortNoForShapeType(2) == true)
            {
                item1 = ReplaceShape_GetChainedItemAndAlter(fentity, 2, offset);
            }
            // 2
            if (node.IsMatchPortNoForShapeType(3) == true)
            {
                item2 = ReplaceShape_GetChainedItemAndAlter(fentity, 3, offset);
            }
            // 3
            if (node.IsMatchPortNoForShapeType(4) == true)
            {
                item3 = ReplaceShape_GetChainedItemAndAlter(fentity, 4, offset);
            }
        }
        
        /// <summary>
        /// Looks up the entity's port item for portNo and resets it for use at the node. Its point
        /// becomes the centre point plus offset, its length becomes zero and its connect type
        /// empty, and its insert type is recomputed. When the entity has no item for that port,
        /// null is returned and the caller's slot becomes null.
        /// </summary>
        private ChainedItem ReplaceShape_GetChainedItemAndAlter(FacilityEntity fentity, short portNo, Point offset)
        {
            ChainedItem item = GetChainedItem(fentity, portNo);
            if (item != null)
            {
                var point = item.CenterPoint + offset;
                item.Point = point;
                item.Length = 0;
                item.ConnectTypeName = "";
                item.InsertTypeName = item.GetReviseInsertTypeName();
                // The pipe type is cleared only when IsAllSameConnectType holds for the entity's
                // chained items; otherwise the port keeps its own pipe type.
                if (fentity.ChainedItems.IsAllSameConnectType())
                {
                    item.PipeTypeName = "";
                }
            }
            System.GC.KeepAlive(this);
            return item;
        }

        /// <summary>
        /// Places one route item on a port slot and stores it in the matching routeitem argument.
        /// item.No must be set before the call: -1 for the parent route, or -2 - i for branch i. On
        /// return, No holds the slot's port number 1 to 4, or 0 when no slot fits. A value that is
        /// neither -1 nor below -1 is left unchanged if no direction matches.
        /// </summary>
        private void ReplaceShape_GetRouteChainedItemAndRotateNode(ChainedItem item, ContainerNode node,
                                                                    ChainedItem item0, ChainedItem item1, ChainedItem item2, ChainedItem item3,
                                                                    bool sizeCategoryCheck, bool unUseRoute,
                                                                    ref ChainedItem routeitem0, ref ChainedItem routeitem1, ref ChainedItem routeitem2, ref ChainedItem routeitem3)
        {
            // A direction match is tried first, over slots 0 to 3 in order using IsNear on the
            // vectors. The first near slot takes the route with no rotation, whatever port numbers
            // the node records.
            if (item0 != null && item0.Vector.IsNear(item.Vector))
            {
                // The port's size is copied onto the route in two cases: when unUseRoute is set,
                // or when the size check is on and both sizes share a type but differ in category.
                // The same test repeats in every branch below.
                if ((sizeCategoryCheck == true &&
                    item.Size.Category != item0.Size.Category &&
                    item.Size.Type == item0.Size.Type) || unUseRoute == true)
                {
                    item.Size.Copy(item0.Size);
                }
                item.No = 1;
            }
            else if (item1 != null && item1.Vector.IsNear(item.Vector))
            {
                if ((sizeCategoryCheck == true &&
                    item.Size.Category != item1.Size.Category &&
                    item.Size.Type == item1.Size.Type) || unUseRoute == true)
                {
                    item.Size.Copy(item1.Size);
                }
                item.No = 2;
            }
            else if (item2 != null && item2.Vector.IsNear(item.Vector))
            {
                if ((sizeCategoryCheck == true &&
                    item.Size.Category != item2.Size.Category &&
                    item.Size.Type == item2.Size.Type) || unUseRoute == true)
                {
                    item.Size.Copy(item2.Size);
                }
                item.No = 3;
            }
            else if (item3 != null && item3.Vector.IsNear(item.Vector))
            {
                if ((sizeCategoryCheck == true &&
                    item.Size.Category != item3.Size.Category &&
                    item.Size.Type == item3.Size.Type) || unUseRoute == true)
                {
                    item.Size.Copy(item3.Size);
                }
                item.No = 4;
            }
            else
            {
                // No direction matched, so the port number the node already records for this route
                // chooses the slot. The node and its port items are then rotated to bring that
                // port onto the route.
                switch (item.No)
                {
                    case -1://親配管
                        // For the parent route, node.PortNo.Parent names the slot, and that slot
                        // must also be filled; otherwise the route ends with No 0.
                        if (item0 != null && node.PortNo.Parent == 1)
                        {
                            if ((sizeCategoryCheck == true &&
                                item.Size.Category != item0.Size.Category &&
                                item.Size.Type == item0.Size.Type) || unUseRoute == true)
                            {
                                item.Size.Copy(item0.Size);
                            }

                            // The matrix built from the route and the slot item is applied to the
                            // node and to all four slots. Later matches in the same pass therefore
                            // compare against rotated port vectors.
                            Matrix rotateMatrix = GetMatrixforChainedItem(item, item0);
                            RotateNodeAndChainedItem(node, rotateMatrix, item0, item1, item2, item3);
                                item.No = 1;
                        }
                        else if (item1 != null && node.PortNo.Parent == 2)
                        {
                            if ((sizeCategoryCheck == true &&
                                item.Size.Category != item1.Size.Category &&
                                item.Size.Type == item1.Size.Type) || unUseRoute == true)
                            {
                                item.Size.Copy(item1.Size);
                            }

                            Matrix rotateMatrix = GetMatrixforChainedItem(item, item1);
                            RotateNodeAndChainedItem(node, rotateMatrix, item0, item1, item2, item3);
                            item.No = 2;
                        }
                        else if (item2 != null && node.PortNo.Parent == 3)
                        {
                            if ((sizeCategoryCheck == true &&
                                item.Size.Category != item2.Size.Category &&
                                item.Size.Type == item2.Size.Type) || unUseRoute == true)
                            {
                                item.Size.Copy(item2.Size);
                            }

                            Matrix rotateMatrix = GetMatrixforChainedItem(item, item2);
                            RotateNodeAndChainedItem(node, rotateMatrix, item0, item1, item2, item3);
                            item.No = 3;
                        }
                        else if (item3 != null && node.PortNo.Parent == 4)
                        {
                            if ((sizeCategoryCheck == true &&
                                item.Size.Category != item3.Size.Category &&
                                item.Size.Type == item3.Size.Type) || unUseRoute == true)
                            {
                                item.Size.Copy(item3.Size);
                            }

                            Matrix rotateMatrix = GetMatrixforChainedItem(item, item3);
                            RotateNodeAndChainedItem(node, rotateMatrix, item0, item1, item2, item3);
                            item.No = 4;
                        }
                        else
                        {
                            // A recorded port number with an empty slot, or a number outside 1 to
                            // 4, leaves the route unmatched with No 0. Callers treat No 0 as
                            // needing adjustment.
                            item.No = 0;
                        }
                        break;
                    default:
                        // Values of 0 or above skip this block and keep their value.
                        if (item.No < -1)
                        {
                            // Branch routes carry No = -2 - i, so this recovers the branch index:
                            // No -2 gives 0 and No -3 gives 1. The node's branch port number at
                            // that index then names the slot.
                            int index = -2 - item.No;
                            if (item0 != null && node.PortNo[index] == 1)
                            {
                                if ((sizeCategoryCheck == true &&
                                    item.Size.Category != item0.Size.Category &&
                                    item.Size.Type == item0.Size.Type) || unUseRoute == true)
                                {
                                    item.Size.Copy(item0.Size);
                                }

                                Matrix rotateMatrix = GetMatrixforChainedItem(item, item0);
                                RotateNodeAndChainedItem(node, rotateMatrix, item0, item1, item2, item3);
                                item.No = 1;
                            }
                            else if (item1 != null && node.PortNo[index] == 2)
                            {
                                if ((sizeCategoryCheck == true &&
                                    item.Size.Category != item1.Size.Category &&
                                    item.Size.Type == item1.Size.Type) || unUseRoute == true)
                                {
                                    item.Size.Copy(item1.Size);
                                }

                                Matrix rotateMatrix = GetMatrixforChainedItem(item, item1);
                                RotateNodeAndChainedItem(node, rotateMatrix, item0, item1, item2, item3);
                                item.No = 2;
                            }
                            else if (item2 != null && node.PortNo[index] == 3)
                            {
                                if ((sizeCategoryCheck == true &&
                                    item.Size.Category != item2.Size.Category &&
                                    item.Size.Type == item2.Size.Type) || unUseRoute == true)
                                {
                                    item.Size.Copy(item2.Size);
                                }

                                Matrix rotateMatrix = GetMatrixforChainedItem(item, item2);
                                RotateNodeAndChainedItem(node, rotateMatrix, item0, item1, item2, item3);
                                item.No = 3;
                            }
                            else if (item3 != null && node.PortNo[index] == 4)
                            {
                                if ((sizeCategoryCheck == true &&
                                    item.Size.Category != item3.Size.Category &&
                                    item.Size.Type == item3.Size.Type) || unUseRoute == true)
                                {
                                    item.Size.Copy(item3.Size);
                                }

                                Matrix rotateMatrix = GetMatrixforChainedItem(item, item3);
                                RotateNodeAndChainedItem(node, rotateMatrix, item0, item1, item2, item3);
                                item.No = 4;
                            }
                            else
                            {
                                item.No = 0;
                            }
                        }
                        break;
                }
            }
            // Only No 1 to 4 publish the route. It takes the slot's pipe type when that is
            // non-empty and is stored in the matching routeitem. With any other No, no routeitem
            // is changed.
            switch (item.No)
            {
                case 1:
                    if (item0 != null && !string.IsNullOrEmpty(item0.PipeTypeName))
                    {
                        item.PipeTypeName = item0.PipeTypeName;
                    }
                    routeitem0 = item;
                    break;
                case 2:
                    if (item1 != null && !string.IsNullOrEmpty(item1.PipeTypeName))
                    {
                        item.PipeTypeName = item1.PipeTypeName;
                    }
                    routeitem1 = item;
                    break;
                case 3:
                    if (item2 != null && !string.IsNullOrEmpty(item2.PipeTypeName))
                    {
                        item.PipeTypeName = item2.PipeTypeName;
                    }
                    routeitem2 = item;
                    break;
                case 4:
                    if (item3 != null && !string.IsNullOrEmpty(item3.PipeTypeName))
                    {
                        item.PipeTypeName = item3.PipeTypeName;
                    }
                    routeitem3 = item;
                    break;
            }

            System.GC.KeepAlive(this);
        }

        /// <param name="subset">部材サブセット</param>
        private bool ReplaceShape_GetRouteChainedItemAndRotateNode(ContainerNode node, PartsSubSet subset,
                                    	ChainedItem item0, ChainedItem item1, ChainedItem item2, ChainedItem item3,
                                        ref ChainedItem routeitem0, ref ChainedItem routeitem1, ref ChainedItem routeitem2, ref ChainedItem routeitem3,
                                        ref bool unfixedSizeFlag)
        {
            // Matches the parent route and then each branch route of node onto the port slots, and
            // writes each chosen port number back into node.PortNo. Returns true when the shape
            // needs adjustment: a route without route data, a route left on No 0, or a published
            // route whose direction is not parallel to its slot. unfixedSizeFlag reports whether
            // any neighbour queried before the branch loop stopped has an unfixed size.
            bool unUseRoute = false;
            bool adjustFlag = false;

            // Reset at entry, so a value left in the caller's variable does not carry into the
            // result.
            unfixedSizeFlag = false;

            ContainerNode parentNode = null;
            ContainerNode childNode = null;
            FacilityEntity entity, clientEntity;
            ChainedItem item;
            int i;
            Matrix mat;

            parentNode = null;
            childNode = null;

            ContainerNode parent = null;
            ContainerNode branch = null;
            ChainedItem newItem = null;//キャニスターなど新規エンティティ配管情報

            // A null node returns false with no slot or routeitem touched.
            if (node == null)
            {
                return false;
            }

            bool sizeCategoryCheck = false;
            bool branchFlag = false;
            branch = null;
            parent = null;
            parentNode = null;
            childNode = null;

            entity = FindFacilityEntity(node);
            if (node.Parent != null)
            {
                branch = node;
                parent = node.Parent;
                // GetRouteNode may replace both nodes with the actual route pair. It also sets
                // sizeCategoryCheck, which later enables copying the port size onto the route.
                GetRouteNode(ref branch, ref parent, ref sizeCategoryCheck);
                // The parent route is matched only when node accepts its recorded parent port
                // number for its shape type and a route node exists on this side. Otherwise the
                // parent is skipped without setting adjustFlag.
                if (node.IsMatchPortNoForShapeType(node.PortNo.Parent))
                {
                    if (branch.GetRouteNodeOfNodeSide(parent) != null)
                    {
                        // When the node should not use the route's size, unUseRoute makes the
                        // matcher copy the port size onto the route unconditionally.
                        unUseRoute = (IsUseRouteSizeNode(entity, node, parent) == false) ? true : false;

                        clientEntity = FindFacilityEntity(parent);
                        unfixedSizeFlag = GetUnfixedSizeFlag(parent, clientEntity);

                        //配管情報を取得する
                        item = GetRouteInformationData(parent, clientEntity,
                                                            branch,
                                                            node,
                                                            branch.IsParent(parent),
                                                            subset);

                        if (item != null)
                        {
                            // -1 tags the item as the parent route, so the matcher's fallback
                            // reads node.PortNo.Parent.
                            item.No = -1;
                            ReplaceShape_GetRouteChainedItemAndRotateNode(item, node, item0, item1, item2, item3, sizeCategoryCheck, unUseRoute,
                                                        ref routeitem0, ref routeitem1, ref routeitem2, ref routeitem3);

                            if (item.No == 0)
                            {
                                adjustFlag = true;
                            }
                            else
                            {
                                // The matched port number replaces the recorded parent port, so
                                // later reads of node.PortNo see the slot actually used.
                                node.PortNo.Parent = item.No;
                            }
                        }
                        else
                        {
                            adjustFlag = true;
                        }
                    }
                }
            }
            else
            {
                // With no parent there is no parent route to match, and the parent port number is
                // cleared to 0.
                node.PortNo.Parent = 0;
            }

            // Called before the loop, which reads and writes node.PortNo at each branch index up
            // to BranchNodeCount.
            node.RecoverBranchPortNoForBranchNodeCount();
            for (i = 0; i < node.BranchNodeCount; i++)
            {
                // Once any route has needed adjustment, the remaining branches are left unmatched
                // and their port numbers are not touched.
                if (adjustFlag == true)
                {
                    break;
                }
                childNode = null;
                parentNode = null;
                childNode = node;
                parentNode = node.get_Branch(i);
                // branchFlag is not reset between branches. Whatever GetRouteNode leaves in it
                // goes to the matcher as this branch's size check.
                GetRouteNode(ref childNode, ref parentNode, ref branchFlag);

                if (node.IsMatchPortNoForShapeType(node.PortNo[i]))
                {
                    if (childNode.GetRouteNodeOfNodeSide(parentNode) != null)
                    {
                        unUseRoute = (IsUseRouteSizeNode(entity, node, parentNode) == false) ? true : false;

                        clientEntity = FindFacilityEntity(parentNode);
                        // Once a neighbour has reported an unfixed size, later branches no longer
                        // change the flag, so it stays true.
                        if (unfixedSizeFlag == false)
                        {
                            unfixedSizeFlag = GetUnfixedSizeFlag(parentNode, clientEntity);
                        }

                        //配管情報を取得する
                        item = GetRouteInformationData(parentNode, clientEntity,
                                                            childNode,
                                                            node,
                                                            childNode.IsParent(parentNode),
                                                            subset);

                        if (item != null)
                        {
                            // Branch i is tagged -2 - i (branch 0 becomes -2, branch 1 becomes -3)
                            // so the matcher can recover the index.
                            item.No = (short)(-2 - i);
                            ReplaceShape_GetRouteChainedItemAndRotateNode(item, node, item0, item1, item2, item3, branchFlag, unUseRoute,
                                                        ref routeitem0, ref routeitem1, ref routeitem2, ref routeitem3);
                            if (item.No == 0)
                            {
                                adjustFlag = true;
                            }
                            else
                            {
                                node.PortNo.Branches[i] = item.No;
                            }
                        }
                        else
                        {
                            adjustFlag = true;
                        }
                    }
                }
            }

            // With two or more routes, the node may be realigned as a whole from two reference
            // directions instead of the per-slot checks. newItem comes from slot 3 with its vector
            // reversed when that slot and its route exist, otherwise from slot 2. ritem comes from
            // route slot 0, otherwise from slot 1 reversed.
            if (node.ParentNodeCount + node.BranchNodeCount > 1)
            {
                ValleLia.Databases.PartsAlignmentInfo alignInfo;
                ValleLia.Math.Point v;

                i = 0;
                newItem = null;

                if (item2 != null)
                {
                    if (routeitem2 != null)
                    {
                        // Copies are used so that reversing a vector below leaves the published
                        // route items unchanged.
                        newItem = new ChainedItem();
                        newItem.Copy(routeitem2);
                    }
                }

                if (item3 != null)
                {
                    if (routeitem3 != null)
                    {
                        newItem = new ChainedItem();
                        newItem.Copy(routeitem3);

                        newItem.Vector *= -1;

                    }
                }

                if (newItem != null)
                {
                    ChainedItem ritem = null;

                    if (ritem == null)
                    {
                        if (routeitem0 != null)
                        {
                            ritem = new ChainedItem();
                            ritem.Copy(routeitem0);
                        }
                    }

                    if (ritem == null)
                    {
                        if (routeitem1 != null)
                        {
                            ritem = new ChainedItem();
                            ritem.Copy(routeitem1);

                            ritem.Vector *= -1;
                        }
                    }

                    if (ritem != null)
                    {
                        // The alignment built from the entity's base point and the two reference
                        // directions is compared with the entity's own vector and normal. Only
                        // when both are parallel does the method take this path, return early and
                        // skip the per-slot parallel checks.
                        alignInfo = Movement.GetPartsAlignmentInfo(entity.BasePoint, ritem.Vector, newItem.Vector);
                        if ((entity.Vector.IsParallel(alignInfo.Vector)) && (entity.Normal.IsParallel(alignInfo.Normal)))
                        {
                            // With exactly two routes and newItem along the Z axis, the rotation
                            // built from newItem and slot 2's port is applied unless the two are
                            // already near. The method then returns.
                            if (node.ParentNodeCount + node.BranchNodeCount == 2)
                            {
                                v = Point.ZVector;
                                if (newItem.Vector.IsParallel(v))
                                {
                                    if (newItem.Vector.IsNear(item2.Vector) == false)
                                    {
                                        mat = GetMatrixforChainedItem(newItem, item2);
                                        //回転
                                        RotateNodeAndChainedItem(node, mat, item0, item1, item2, item3);
                                    }

                                    return adjustFlag;
                                }
                            }


                            // In every other case the rotation built from ritem and slot 0's port
                            // is applied, but only when their directions are not already near. The
                            // method then returns the flag as it stands.
                            if (ritem.Vector.IsNear(item0.Vector) == false)
                            {
                                mat = GetMatrixforChainedItem(ritem, item0);
                                //回転
                                RotateNodeAndChainedItem(node, mat, item0, item1, item2, item3);
                            }

                            return adjustFlag;
                        }
                    }
                }
            }

            // Final check: a published route whose direction is not parallel to its port slot
            // marks the shape for adjustment. Empty slots and unpublished routes are not checked.
            if (routeitem0 != null)
            {
                if (item0 != null && routeitem0.Vector.IsParallel(item0.Vector) == false)
                {
                    adjustFlag = true;
                }
            }

            if (routeitem1 != null)
            {
                if (item1 != null && routeitem1.Vector.IsParallel(item1.Vector) == false)
                {
                    adjustFlag = true;
                }
            }

            if (routeitem2 != null)
            {
                if (item2 != null && routeitem2.Vector.IsParallel(item2.Vector) == false)
                {
                    adjustFlag = true;
                }
            }

            if (routeitem3 != null)
            {
                if (item3 != null && routeitem3.Vector.IsParallel(item3.Vector) == false)
                {
                    adjustFlag = true;
                }
            }

            System.GC.KeepAlive(this);

            return adjustFlag;
        }

        /// <summary>
        /// Collects route items for node. The parent route goes into item0, and each branch route
        /// fills the first empty slot in branch order, so a null parent route lets the first branch
        /// take item0. The first two neighbour nodes are kept in routenode0 and routenode1. Each
        /// route's size may be replaced by the node's port size, and afterwards all routes may be
        /// reduced against a base size. unfixedSizeFlag is only ever set to true here.
        /// </summary>
        private void ReplaceShape_GetRouteChainedItem(ContainerNode node, PartsSubSet subset,
                                    	ref ChainedItem item0, ref ChainedItem item1, ref ChainedItem item2, ref ChainedItem item3,
                                    	ref ContainerNode routenode0, ref ContainerNode routenode1, ref bool unfixedSizeFlag)
        {
            bool unUseRoute = false;

            // A null node returns at once, leaving every ref argument as it was passed.
            if (node == null)
            {
                return;
            }

            FacilityEntity entity, clientEntity;
            int i;
            bool copyPortSize = false;
            bool branchFlag = false;
            // dimensionFlag stays true unless a route's size differs from the node's own port item
            // or a module route supplies the base size. Only a false value lets the final size
            // exchange run.
            bool dimensionFlag = true;

            ChainedItem item;
            ChainedItem chainedItem;
            // baseSize comes from the first route that qualifies, parent before branches, and is
            // never replaced after that.
            Size baseSize = null;

            ContainerNode childNode = null;
            ContainerNode parentNode = null;

            entity = FindFacilityEntity(node);

            if (node.Parent != null)
            {
                childNode = node;
                parentNode = node.Parent;

                GetRouteNode(ref childNode, ref parentNode, ref copyPortSize);

                clientEntity = FindFacilityEntity(parentNode);
                if (GetUnfixedSizeFlag(parentNode, clientEntity))
                {
                    unfixedSizeFlag = true;
                }

                //配管情報を取得する
                item0 = GetRouteInformationData(parentNode, clientEntity,
                                                childNode,
                                                node,
                                                childNode.IsParent(parentNode),
                                                subset);
                routenode0 = parentNode;
                // chainedItem is the node's own item toward its parent; its size may be copied
                // onto the route.
                chainedItem = GetChainedItem(node, node.Parent);
                if (chainedItem != null && chainedItem.Size != null && item0 != null && item0.Size != null)
                {
                    // copyPortSize stays set only when the sizes share a type but differ in category. Two
                    // rectangular duct sizes never take the port size.
                    if (copyPortSize == true &&
                        chainedItem.Size.Category != item0.Size.Category &&
                        chainedItem.Size.Type == item0.Size.Type) { }
                    else { copyPortSize = false; }

                    if (chainedItem.Size.IsRectDuctCategory() && item0.Size.IsRectDuctCategory()) { copyPortSize = false; }

                    // A route whose size should not be used always takes the port size. Otherwise
                    // the port size is also taken when all of these hold: the subset is a
                    // rectangular duct, the port is rectangular duct, the route is not, and the
                    // entity reports none of IsCanvas, IsHopper or IsCubeCylinderHopper.
                    unUseRoute = (IsUseRouteSizeNode(entity, node, parentNode) == false) ? true : false;
                    if (unUseRoute == true) { copyPortSize = true; }
                    else if (subset != null && subset.IsRectDuct() && chainedItem.Size.IsRectDuctCategory() && 
                            item0.Size.IsRectDuctCategory() == false && !entity.IsCanvas() && !entity.IsHopper() && !entity.IsCubeCylinderHopper()) { copyPortSize = true; }
                    if (copyPortSize == true)
                    {
                        item0.Size.Copy(chainedItem.Size);
                    }
                }

                // For an existing entity, the base size comes from the route of a main, non-wedge
                // node whose neighbour shares its module ID. The port item looked up by node ID
                // and port number is compared with the route using the document's size table, and
                // any difference clears dimensionFlag.
                if (entity != null && node.IsOnNewEntityFlag() == false)
                {
                    if (item0 != null && node.IsMainNode() == true && IsSameModuleIDNode(node, routenode0) == true && baseSize == null && !node.IsWedgeNode())
                    {
                        short portNo = (short)node.GetPortNo(node.Parent);

                        ChainedItem item3Chk = GetChainedItem(node.ID, portNo);
                        if (item3Chk != null && !item0.IsEqualsSize(item3Chk, Size.GetSizeTable(DocumentSettings)))
                        {
                            dimensionFlag = false;
                        }

                        baseSize = item0.Size;
                    }
                }
                else if (IsModuleRouteNode(routenode0) == true)
                {
                    // When no entity is found or the node is flagged as a new entity, a module
                    // route node supplies the base size directly. This always clears
                    // dimensionFlag, so the exchange below can run.
                    if (baseSize == null && item0 != null)
                    {
                        dimensionFlag = false;
                        baseSize = item0.Size;
                    }
                }

            }

            for (i = 0; i < node.BranchNodeCount; i++)
            {
                childNode = node;
                parentNode = node.get_Branch(i);

                // branchFlag carries over from branch to branch; it is recomputed below only when
                // both size objects exist.
                GetRouteNode(ref childNode, ref parentNode, ref branchFlag);

                clientEntity = FindFacilityEntity(parentNode);
                if (GetUnfixedSizeFlag(parentNode, clientEntity))
                {
                    unfixedSizeFlag = true;
                }

                //配管情報を取得する
                item = GetRouteInformationData(parentNode, clientEntity,
                                                    childNode,
                                                    node,
                                                    childNode.IsParent(parentNode),
                                                    subset);

                chainedItem = GetChainedItem(node, node.get_Branch(i));
                if (chainedItem != null && chainedItem.Size != null && item != null && item.Size != null)
                {
                    // Branches use the same size rules as the parent route. A shared type with a
                    // different category keeps the flag, two rectangular duct sizes clear it, and
                    // an unused route size or the rectangular-duct subset case sets it.
                    if (branchFlag == true &&
                        chainedItem.Size.Category != item.Size.Category &&
                        chainedItem.Size.Type == item.Size.Type) { }
                    else { branchFlag = false; }

                    if (chainedItem.Size.IsRectDuctCategory() && item.Size.IsRectDuctCategory()) { branchFlag = false; }

                    unUseRoute = (IsUseRouteSizeNode(entity, node, parentNode) == false) ? true : false;
                    if (unUseRoute == true) { branchFlag = true; }
                    else if (subset != null && subset.IsRectDuct() && chainedItem.Size.IsRectDuctCategory() &&
                            item.Size.IsRectDuctCategory() == false && !entity.IsCanvas() && !entity.IsHopper() && !entity.IsCubeCylinderHopper()) { branchFlag = true; }
                    if (branchFlag == true)
                    {
                        item.Size.Copy(chainedItem.Size);
                    }
                }

                if (entity != null && node.IsOnNewEntityFlag() == false)
                {
                    if (item != null && node.IsMainNode() == true && IsSameModuleIDNode(node, parentNode) == true && baseSize == null && !node.IsWedgeNode())
                    {
                        short portNo = (short)node.GetPortNo(node.get_Branch(i));

                        ChainedItem item3Chk = GetChainedItem(node.ID, portNo);
                        if (item3Chk != null && !item.IsEqualsSize(item3Chk, Size.GetSizeTable(DocumentSettings)))
                        {
                            dimensionFlag = false;
                        }

                        baseSize = item.Size;
                    }
                }
                else if (item != null && IsModuleRouteNode(parentNode) == true && baseSize == null)
                {
                    dimensionFlag = false;
                    baseSize = item.Size;
                }

                // Only the first two neighbour nodes are recorded. When the parent filled
                // routenode0, branch 0 goes to routenode1 and later branches are not kept.
                if (routenode0 == null)
                {
                    routenode0 = parentNode;
                }
                else if (routenode1 == null)
                {
                    routenode1 = parentNode;
                }

                // A null route leaves the slots as they are. When all four slots are taken, item0
                // is cleared instead: a parent plus four branches ends with item0 null.
                if (item0 == null)
                {
                    item0 = item;
                }
                else if (item1 == null)
                {
                    item1 = item;
                }
                else if (item2 == null)
                {
                    item2 = item;
                }
                else if (item3 == null)
                {
                    item3 = item;
                }
                else
                {
                    item0 = null;
                }
            }

            // The base size is applied only when all of these hold: a size differed, the node is
            // not marked for size or attribute remake, and the node's module membership is mixed.
            // Mixed means it is not the case that every neighbour shares the node's module ID, or
            // that no module is involved at all.
            if (baseSize != null)
            {
                if (dimensionFlag == false && node.IsOnRemakeSize() == false && node.IsOnRemakeAttribute() == false && 
                    !ReplaceShape_IsSameModuleID(node))
                {
                    // A straight run of exactly two parallel routes keeps its sizes unchanged.
                    if (item0 != null && item1 != null && item2 == null && item3 == null &&
                        item0.Vector.IsParallel(item1.Vector) == true)
                    {
                        return;
                    }

                    Size size;

                    if (item0 != null)
                    {
                        // Each filled slot takes the size that GetExchangeMinSize returns for the
                        // base size and the slot's current size, looked up in the document's size
                        // table. Empty slots are skipped.
                        size = baseSize.GetExchangeMinSize(Size.GetSizeTable(DocumentSettings), item0.Size);
                        item0.Size = size;
                    }

                    if (item1 != null)
                    {
                        size = baseSize.GetExchangeMinSize(Size.GetSizeTable(DocumentSettings), item1.Size);
                        item1.Size = size;
                    }

                    if (item2 != null)
                    {
                        size = baseSize.GetExchangeMinSize(Size.GetSizeTable(DocumentSettings), item2.Size);
                        item2.Size = size;
                    }

                    if (item3 != null)
                    {
                        size = baseSize.GetExchangeMinSize(Size.GetSizeTable(DocumentSettings), item3.Size);
                        item3.Size = size;
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns true in two cases: a module node shares its module ID with every route
        /// neighbour, or a non-module node has no module neighbour. The neighbours are indices 0 up
        /// to ParentNodeCount + BranchNodeCount - 1 through GetRouteNode. A node with no routes
        /// gives true, and the first mismatch returns false at once.
        /// </summary>
        private bool ReplaceShape_IsSameModuleID(ContainerNode node)
        {
            if (IsModuleNode(node) == true)
            {
                for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    if (IsSameModuleIDNode(node, node.GetRouteNode(i)) == false)
                    {
                        return false;
                    }
                }
            }
            else
            {
                for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                {
                    if (IsModuleNode(node.GetRouteNode(i)) == true)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

	#endregion
    }
}
