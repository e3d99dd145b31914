/*
 * Helpers on Container that prepare route nodes and the chained port items around them for fitting
 * parts: choosing a handle vector, filling in empty sizes, building per-port route information,
 * settling a weld connect type, trimming wedge routes, realigning rectangular and bus-duct
 * sections, reversing port order and rotating items when a shape is replaced. Most methods read or
 * change the node's Movement (points, vectors, normal, alignment info, shape type) together with
 * ChainedItems keyed by port numbers 1 to 4. Size comparisons use the size table from
 * DocumentSettings, and joint lookups use the database parts-sheet cache. The reversing methods
 * change the Movement geometry, node.PortNo and the items together, so port numbers, geometry and
 * item data stay matched.
 */
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Picks the handle direction for a node: the result is node.Movement.YVector in every case
        /// but one. Movement.Vector is returned only when all three inputs are non-null, the node
        /// has no WorkAngle, WorkShapeType, WorkPath or WorkFullPath entries, both items' vectors
        /// are parallel to each other and to YVector, the entity's PartsShapeType is exactly
        /// "X-90", it is an El laceway or El busduct, and the cross product of -item0.Vector with
        /// Movement.Vector is parallel to Movement.Normal. Node itself is not null-checked, so
        /// callers must pass one.
        /// </summary>
        private Point GetHandleVector_Elx90ShapType(ContainerNode node, FacilityEntity fentity, ChainedItem item0, ChainedItem item1)
        {
            if (fentity != null &&
                item0 != null &&
                item1 != null)
            {
                // Any pending entry in one of the node's four work collections makes the method
                // return YVector straight away; the geometric test further down runs only when all
                // four are null or empty.
                if (node.WorkAngle != null && node.WorkAngle.Count > 0)
                {     
                    return node.Movement.YVector;
                }               
                else if (
                    node.WorkShapeType != null && node.WorkShapeType.Count > 0)
                {
                    return node.Movement.YVector;
                }
                else if (
                    node.WorkPath != null && node.WorkPath.Count > 0)
                {
                    return node.Movement.YVector;
                }
                else if (
                    node.WorkFullPath != null && node.WorkFullPath.Count > 0)
                {
                    return node.Movement.YVector;
                }
                else
                {               
                    // The remaining tests need the two port vectors to lie on one line and the
                    // first of them to run along YVector; if either check fails, control falls
                    // through to the YVector return at the end.
                    if (item0.Vector.IsParallel(item1.Vector))
                    {
                        Point vector;
                        Point normal;
                        Point yVector;
                        Point crossVector;

                        yVector = node.Movement.YVector;
                        if (item0.Vector.IsParallel(yVector))
                        {
                            // PartsShapeType is compared as an ordinal string, so any other
                            // spelling or case of "X-90" takes the YVector return.
                            if (fentity.PartsShapeType != "X-90")
                                return node.Movement.YVector;
                            else if (!fentity.IsElLaceway() 
                                && !fentity.IsElBusduct())
                                return node.Movement.YVector;
                            else {
                                normal = node.Movement.Normal;
                                vector = node.Movement.Vector;
                                // The cross product of the reversed port vector with the run
                                // vector is perpendicular to both; when it lines up with the
                                // movement normal, Movement.Vector is chosen instead of YVector.
                                crossVector = Point.Cross(-item0.Vector, vector);
                                if (crossVector.IsParallel(normal))
                                    return node.Movement.Vector;
                                else
                                    return node.Movement.YVector;
                            }
                        }                
                    }
                }
            }
            // Reached when any of fentity, item0 or item1 is null, or when the items' vectors are
            // not parallel to each other or item0's vector is not parallel to YVector.
            return node.Movement.YVector;
        }

        /// <summary>
        /// Gives every empty-sized item the largest size found among the items, using two passes
        /// over the same dictionary. Nothing changes when there are fewer than two items, when no
        /// item has an empty size, or when every size is empty. Items whose Size is null are
        /// skipped in both passes. Example: sizes 100, empty and 150 give a largest size of 150,
        /// which is then copied into the empty one.
        /// </summary>
        private void ReviseSizeZero(ChainedItems items)
        {
            if (items != null)
            {
                if (items.Count > 1)
                {
                    ChainedItem maxItem;
                    ChainedItem item;
                    Size size;
                    bool found;

                    found = false;
                    maxItem = null;
                    // The first pass notes whether any empty size exists and keeps the largest
                    // non-empty one, so that the second pass runs only when there is both a gap to
                    // fill and a size to fill it with.
                    foreach (var temp in items.Dictionary.Values)
                    {
                        item = temp;
                        size = item.Size;
                        if (size != null)
                        {
                            if (size.IsEmpty())
                            {
                                found = true;
                            }
                            else
                            {
                                if (maxItem == null)
                                {
                                    maxItem = item;
                                }
                                else
                                {
                                    var s = item.Size;
                                    // The running maximum is replaced only when it is strictly
                                    // less than the current size by the document's size table, so
                                    // on ties the item met first in dictionary order is kept.
                                    if (Size.IsLess(maxItem.Size, s, Size.GetSizeTable(this.DocumentSettings)))
                                    {
                                        maxItem = item;
                                    }
                                }
                            }
                        }
                    }
                    if (maxItem != null && found)
                    {
                        foreach (var temp in items.Dictionary.Values)
                        {
                            item = temp;
                            size = item.Size;
                            if (size != null)
                            {
                                if (size.IsEmpty())
                                {
                                    // Copy writes into the empty item's existing Size object, so
                                    // the items do not end up sharing one Size instance through
                                    // this step.
                                    item.Size.Copy(maxItem.Size);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a ChainedItem that describes where a route node meets its neighbour (point,
        /// direction, normal, size and connect, insert and pipe type names). It returns null when
        /// beforenode, routenode or mainnode is null, when the route cannot be trimmed and is
        /// neither its own main node nor tied to a pipe weld point, or when GetChainedItem finds
        /// nothing. Trimmable routes take the first branch below; the others are built from a
        /// copied chained item.
        /// </summary>
        private ChainedItem GetRouteInformationData(ContainerNode routenode, FacilityEntity facilityEntity,
            ContainerNode beforenode, ContainerNode mainnode, bool parent, PartsSubSet subset)
        {
            if (beforenode != null &&
                routenode != null &&
                mainnode != null)
            {
                ChainedItem original;
                ChainedItem connectItem;
                ChainedItem item;
                PartsSubSet partsSubSet;
                ChainedItem chainedItem;

                // A trimmable route supplies the data straight from its own line: one end point
                // and the matching end vector.
                if (routenode.Movement.CanTrim())
                {
                    original = new ChainedItem();

                    if (original != null)
                    {
                        // A child route that is not a branch of the previous node is entered at
                        // its start point with LowerVector; a parent, or a branch of beforenode,
                        // uses the end point with UpperVector.
                        if (!parent && !routenode.IsBranch(beforenode))
                        {
                            original.Point = routenode.Movement.GetLine().S;
                            var lowerVector = routenode.Movement.LowerVector;
                            original.Vector = lowerVector;
                        }
                        else
                        {
                            original.Point = routenode.Movement.GetLine().E;
                            var upperVector = routenode.Movement.UpperVector;
                            original.Vector = upperVector;
                        }
                        var normal = routenode.Movement.Normal;
                        original.Normal = normal;
                        // The size comes from GetSize with its third argument false and is copied
                        // into the item's own Size object.
                        original.Size.Copy(this.GetSize(routenode, facilityEntity, false));
                        // Connect data is taken first from the connect-type item between this
                        // route and the previous node; the subset's connect info is used only when
                        // that returns null. When both are null, the three type names stay as the
                        // new item left them.
                        connectItem = this.GetConnectTypeChainedItem(routenode, beforenode, facilityEntity);
                        if (connectItem == null)
                        {
                            connectItem = this.GetConnectInfo(routenode, subset);
                        }
                        if (connectItem != null)
                        {
                            original.ConnectTypeName = connectItem.ConnectTypeName;
                            original.InsertTypeName = connectItem.InsertTypeName;
                            original.PipeTypeName = connectItem.PipeTypeName;
                        }
                    }
                    return original;
                }
                else if (object.ReferenceEquals(routenode, routenode.GetMainNode()) || this.IsPipeWeldPoint(mainnode))
                {
                    item = new ChainedItem();
                    chainedItem = GetChainedItem(routenode, beforenode, facilityEntity);
                    if (chainedItem != null)
                    {
                        item.Copy(chainedItem);
                        // The main node's origin is projected onto the copied item, so the
                        // returned point lies on the item where it is nearest to that origin.
                        Point point = mainnode.Movement.OrignPoint;
                        Point projectedPoint = item.Project(point);
                        item.Point = projectedPoint;
                        // The vector is multiplied by -1 in place, so the returned item points the
                        // opposite way from the chained item it was copied from.
                        item.Vector.op_MultiplicationAssignment(-1.0D);
                        // A pending WorkSize entry takes priority; Peek reads the next entry
                        // without removing it, so the work collection stays as it was. Junctions
                        // without a work size get their size from the parts subset instead.
                        if (routenode.WorkSize != null && routenode.WorkSize.Count > 0)
                        {
                            item.Size.Copy(routenode.WorkSize.Peek());
                        }
                        else if (routenode.Movement.IsJunction())
                        {
                            partsSubSet = subset;
                            // The supplied subset is reused only when it belongs to the previous
                            // node; otherwise the subset is looked up by beforenode.PartsSubSetID,
                            // and a lookup that is not a PartsSubSet leaves the copied size
                            // unchanged.
                            if (subset == null || beforenode.PartsSubSetID != subset.ID)
                            {
                                partsSubSet = (this.FindEntity(beforenode.PartsSubSetID) as PartsSubSet);
                            }
                            if (partsSubSet != null)
                            {
                                partsSubSet.FindJunctionSize(item.Size);
                            }
                        }
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Overload that finds the facility entity for the route node itself and then forwards to
        /// the full version with every other argument unchanged.
        /// </summary>
        private ChainedItem GetRouteInformationData(ContainerNode routenode,
            ContainerNode beforenode, ContainerNode mainnode, bool parent, PartsSubSet subset)
        {
            var facilityEntity = this.FindFacilityEntity(routenode);
            return GetRouteInformationData(
                routenode, facilityEntity, beforenode, mainnode, parent, subset);
        }

        /// <summary>
        /// Decides one connect type name for up to four joined items and, when it is a weld type,
        /// copies it to each non-null item that does not already use a packing connect type. The
        /// name is read from parts folders in the cached joint group whose key comes from the
        /// largest item's first size value. When the key is missing from the cache or the group is
        /// null, no item is changed.
        /// </summary>
        private void SetWeldConnectType(PartsSubSet subset, ChainedItem item0, ChainedItem item1,
            ChainedItem item2, ChainedItem item3)
        {
            // A working copy is used so that choosing the largest size and trying out connect type
            // names never changes item0 itself.
            var item = new ChainedItem();
            item.Copy(item0);

            string value;
            PartsFolder partsFolder;
            PartsJointGroupItem taregetItem;
            PartsJointGroup group;

            string folID;
            string sheetID;

            if (item != null)
            {
                if (item1 != null)
                {
                    var size = item.Size;
                    // Each later item replaces the working copy when its size is equal to or
                    // larger than the current one by the size table, so on equal sizes the last
                    // such item wins. Example: sizes 50, 80, 80 and 65 leave the copy holding the
                    // third item.
                    if (Size.IsEqualsAndExceed(item1.Size, size,
                        Size.GetSizeTable(this.DocumentSettings)))
                    {
                        item.Copy(item1);
                    }
                }
                if (item2 != null)
                {
                    var size = item.Size;
                    if (Size.IsEqualsAndExceed(item2.Size, size,
                        Size.GetSizeTable(this.DocumentSettings)))
                    {
                        item.Copy(item2);
                    }
                }
                if (item3 != null)
                {
                    var size = item.Size;
                    if (Size.IsEqualsAndExceed(item3.Size, size,
                        Size.GetSizeTable(this.DocumentSettings)))
                    {
                        item.Copy(item3);
                    }
                }
            }
            // The joint group key depends only on the first size value of the largest item and on
            // the subset; subset is used without a null check, so a subset must be supplied.
            var keyStr = subset.GetJointGroupID(item.Size.Value1);

            if (base.Database.CachePartsSheets.JointGroups.ContainsKey(keyStr))
            {
                group = base.Database.CachePartsSheets.JointGroups[keyStr];
                if (group != null)
                {
                    // Folders are tried in group order and the first non-empty property value
                    // stops the search. Because the name is assigned before the check, when no
                    // folder has a value the name comes from the last folder found, which may be
                    // null or empty.
                    foreach (var temp2 in group)
                    {
                        taregetItem = temp2;

                        folID = taregetItem.FolderID;
                        sheetID = taregetItem.SheetID;

                        partsFolder = base.Database.CachePartsSheets.GetPartsFolder(
                            sheetID, folID);

                        if (partsFolder != null)
                        {
                            value = partsFolder.GetPropertyValue("接合工法タイプ");
                            item.ConnectTypeName = value;
                            if (!string.IsNullOrEmpty(value))
                            {
                                break;
                            }
                        }
                    }
                    // Only a weld connect type is copied out to the items; any other result leaves
                    // their connect type names as they were.
                    if (item.IsWeldConnectType())
                    {
                        if (item0 != null)
                        {
                            if (!item0.IsPackingConnectType())
                            {
                                item0.ConnectTypeName = item.ConnectTypeName;
                            }
                        }
                        if (item1 != null)
                        {
                            if (!item1.IsPackingConnectType())
                            {
                                item1.ConnectTypeName = item.ConnectTypeName;
                            }
                        }
                        if (item2 != null)
                        {
                            if (!item2.IsPackingConnectType())
                            {
                                item2.ConnectTypeName = item.ConnectTypeName;
                            }
                        }
                        if (item3 != null)
                        {
                            if (!item3.IsPackingConnectType())
                            {
                                item3.ConnectTypeName = item.ConnectTypeName;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a route segment linked to wedge nodes, trims its ends onto the wedge's parent route
        /// line. Nothing happens unless the movement is a route. Each end is handled on its own:
        /// the start through the parent's main node and the end through the first branch's main
        /// node.
        /// </summary>
        private void SetWedgeBranchRoutePoint(ContainerNode wedgeRoute)
        {
            if (wedgeRoute.Movement.IsRoute())
            {
                ContainerNode branch;
                ContainerNode node;
                ContainerNode node2;
                ContainerNode containerNode;
                Point endPoint;
                Point startPoint;
                Line line1;
                Line line2;

                // When the parent's main node is a wedge node whose parent route is another node,
                // the segment's start point is projected onto that route's line, and end 1 is
                // trimmed to the projected point.
                if (wedgeRoute.Parent != null)
                {
                    containerNode = wedgeRoute.Parent.GetMainNode();
                    if (containerNode != null &&
                        containerNode.IsWedgeNode())
                    {
                        node = containerNode.GetWedgeParentRouteNode();
                        if (node != null &&
                            !object.ReferenceEquals(wedgeRoute, node))
                        {
                            line1 = wedgeRoute.Movement.GetLine();
                            var line3 = node.Movement.GetLine();
                            // Projecting onto the other line gives the point on that line nearest
                            // the current start, so the segment meets the parent route exactly
                            // instead of stopping short or running past it.
                            startPoint = line3.Project(line1.S);
                            wedgeRoute.Movement.Trim(1, startPoint);
                        }
                    }
                }

                // Only branch 0 is checked; its wedge parent route, when it is a different node,
                // receives the projection of this segment's end point, which end 2 is then trimmed
                // to.
                if (wedgeRoute.get_Branch(0) != null)
                {
                    node2 = wedgeRoute.get_Branch(0).GetMainNode();
                    if (node2 != null && node2.IsWedgeNode())
                    {
                        branch = node2.GetWedgeParentRouteNode();
                        if (branch != null &&
                            !object.ReferenceEquals(wedgeRoute, branch))
                        {
                            line2 = wedgeRoute.Movement.GetLine();
                            line1 = branch.Movement.GetLine();
                            endPoint = line1.Project(line2.E);
                            wedgeRoute.Movement.Trim(2, endPoint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For rectangular joints, lines up each item's width and height with the node and may turn
        /// the node's alignment normal by 90 degrees so that the bus duct size key runs along the
        /// width. Nothing happens unless IsRectJointEntity is true for the node and subset.
        /// </summary>
        private void BusDuctChainedItemSwapWHSize(PartsSubSet subset, ContainerNode node, ChainedItems items)
        {
            if (this.IsRectJointEntity(node, subset))
            {
                ChainedItem item;
                double value1 = 0.0D;
                double value2;

                // value1 tracks the smallest of all first and second size values. Example: sizes
                // (200, 100) and (150, 80) give 200, then 100, then 80. A value of 0 counts as
                // unset, so the next item's first value replaces it.
                foreach (var tempArg in items.Values)
                {
                    item = tempArg;
                    if (value1 == 0.0D || value1 > item.Size.Value1)
                    {
                        value1 = item.Size.Value1;
                    }
                    if (value1 > item.Size.Value2)
                    {
                        value1 = item.Size.Value2;
                    }
                    // Items whose normal is not parallel to the node's normal have width and
                    // height exchanged in place, so every size is read in the node's own frame.
                    if (!item.Normal.IsParallel(node.Movement.Normal))
                    {
                        item.Size.SwapWHSize();
                    }
                }
                // The subset's bus duct size key is preferred; when it is 0, the smallest side
                // found above is used instead.
                value2 = subset.GetBusducSizeKey();
                if (value2 == 0.0D)
                {
                    value2 = value1;
                }
                // The width correction applies only to shape types "S", "S(S)" and "C", and only
                // when the key is positive.
                if (node.Movement.ShapeType == "S" || node.Movement.ShapeType == "S(S)" || node.Movement.ShapeType == "C")
                {
                    if (value2 > 0.0D)
                    {
                        bool found = false;
                        // When the first item in enumeration order already has a width exactly
                        // equal to the key, the loop stops with found false and nothing is
                        // swapped. Otherwise found becomes true on that first item and every item
                        // from there on has its width and height swapped, because the break test
                        // needs found to be false.
                        foreach (var tempArg in items.Values)
                        {
                            item = tempArg;
                            if (item.Size.W == value2 && !found)
                            {
                                break;
                            }
                            found = true;
                            item.Size.SwapWHSize();
                        }

                        // After the swap, the alignment normal is rotated 90 degrees about the
                        // movement vector, so that the node's orientation keeps matching the
                        // swapped sizes.
                        if (found)
                        {
                            var matrix = Matrix.RotationV(node.Movement.Vector, 90);
                            var info = node.Movement.PartsAlignmentInfo;
                            var point = info.Normal * matrix;
                            info.Normal = point;
                            node.Movement.Set(info);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For shape types that start with "S", turns the node's alignment normal onto one of a
        /// rectangular port's own axes (its Normal or its YVector). This happens only when the
        /// current alignment normal is parallel to neither of them. The result is written back to
        /// the movement with Set.
        /// </summary>
        private void RotatePartsAlignmentInfo(ContainerNode node, ChainedItems items)
        {
            if (node != null)
            {
                if (node.ShapeType.StartsWith("S"))
                {
                    if (items != null)
                    {
                        ChainedItem item;

                        // Port 1 is preferred; port 2 is used when port 1 has no item, no size or
                        // a size that is not rectangular duct type. When port 2 is not rectangular
                        // either, nothing changes.
                        item = items[1];
                        if (item == null || item.Size == null || !item.Size.IsRectDuctType())
                        {
                            item = items[2];
                        }
                        if (item != null)
                        {
                            var size = item.Size;
                            if (size != null)
                            {
                                if (size.IsRectDuctType())
                                {
                                    var alignmentInfo = node.Movement.PartsAlignmentInfo;
                                    // When the alignment normal is already parallel to the port's
                                    // Normal or to its YVector, the node is left as it is.
                                    if (!item.Normal.IsParallel(alignmentInfo.Normal))
                                    {
                                        var alignmentInfo2 = node.Movement.PartsAlignmentInfo;
                                        if (!item.YVector.IsParallel(alignmentInfo2.Normal))
                                        {
                                            var info = node.Movement.PartsAlignmentInfo;
                                            var info4 = node.Movement.PartsAlignmentInfo;
                                            // Both port axes are measured against the current
                                            // alignment normal, and the signs of the results
                                            // decide which way the new normal faces.
                                            double dTemp1 = item.Normal.ComponentsOfVector(info4.Normal);
                                            var info5 = node.Movement.PartsAlignmentInfo;
                                            var temp3 = item.YVector;
                                            double dTemp2 = temp3.ComponentsOfVector(info5.Normal);
                                            // The axis with the smaller absolute component is
                                            // chosen, and its sign is turned so that its component
                                            // is positive. Example: components 0.3 for Normal and
                                            // -0.9 for YVector pick Normal as is; components -0.2
                                            // and 0.7 pick -Normal; equal absolute values pick
                                            // YVector.
                                            if (System.Math.Abs(dTemp1) < System.Math.Abs(dTemp2))
                                            {
                                                if (dTemp1 > 0.0D)
                                                {
                                                    info.Normal = item.Normal;
                                                }
                                                else
                                                {
                                                    var vTemp = -item.Normal;
                                                    info.Normal = vTemp;
                                                }
                                            }
                                            else if (dTemp2 > 0.0D)
                                            {
                                                var vTemp = item.YVector;
                                                info.Normal = vTemp;
                                            }
                                            else
                                            {
                                                var vTemp = -item.YVector;
                                                info.Normal = vTemp;
                                            }
                                            node.Movement.Set(info);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverses a node's run so that the requested port 1 or 2 becomes the end. The movement is
        /// set again from the other port to the requested one, and the two port numbers are
        /// exchanged in node.PortNo along with the two items' data. Nothing happens unless rev is
        /// true and a case below matches; portNo values other than 1 and 2 are ignored.
        /// </summary>
        private void ReversePartsAlignmentInfo2(ContainerNode node, ChainedItems items, short portNo, bool rev)
        {
            if (rev)
            {
                short tempPortNo = 0;
                bool reversed = false;
                // Two-port case: tempPortNo is the other of ports 1 and 2, and the movement is
                // rebuilt from tempPortNo to portNo.
                if (items.Count == 2)
                {
                    if (portNo == 2 || portNo == 1)
                    {
                        if (items.ContainsKey(1) && items.ContainsKey(2))
                        {
                            tempPortNo = 2;
                            if (portNo == 2)
                            {
                                tempPortNo = 1;
                            }
                            else
                            {
                                tempPortNo = 2;
                            }
                            // YVector is read before the movement is rebuilt, so the node keeps
                            // its earlier normal.
                            Point normal = node.Movement.YVector;
                            node.Movement.Set(
                                 items[tempPortNo].Point,
                                 items[tempPortNo].Vector,
                                 items[portNo].Point,
                                 items[portNo].Vector,
                                 normal);

                            reversed = true;
                        }
                    }

                }
                
                // With more than two items, the four-port set is checked before the three-port
                // set. The shape type is read first and applied again after the geometry Set, so
                // the rebuild does not leave the node with a different shape type.
                if (!reversed && items.Count > 2)
                {
                    if (portNo == 2 || portNo == 1)
                    {
                        if (items.ContainsKey(1) && items.ContainsKey(2) &&
                            items.ContainsKey(3) && items.ContainsKey(4))
                        {
                            var shapeType = node.ShapeType;

                            tempPortNo = 2;
                            if (portNo == 2)
                            {
                                tempPortNo = 1;
                            }
                            else
                            {
                                tempPortNo = 2;
                            }
                            node.Movement.Set(
                                items[tempPortNo].Point,
                                items[tempPortNo].Vector,
                                items[portNo].Point,
                                items[portNo].Vector,
                                items[3].Point,
                                items[3].Vector);
                            node.Movement.Set(shapeType);

                        }
                        else if (items.ContainsKey(1) && items.ContainsKey(2) && items.ContainsKey(3))
                        {
                            var shapeType = node.ShapeType;
                            // In the three-port case, when port 2 is a connected end, the run is
                            // rebuilt from port 3 instead, since portNo is 1 or 2 here and
                            // tempPortNo therefore becomes 3.
                            if (items[2].ConnectEnd)
                            {
                                tempPortNo = 3;
                                if (portNo == 3)
                                {
                                    tempPortNo = 1;
                                }
                                else
                                {
                                    tempPortNo = 3;
                                }
                                // The new normal is the reverse of the run vector read before the
                                // Set. Port 2 is then aimed opposite port 3 and given port 3's
                                // normal.
                                Point normal = -node.Movement.Vector;
                                node.Movement.Set(
                                    items[tempPortNo].Point,
                                    items[tempPortNo].Vector,
                                    items[portNo].Point,
                                    items[portNo].Vector,
                                    normal);
                                // This rewrites port 2's vector and normal before the item swap at
                                // the end, so when portNo is 2 the swap carries these new values
                                // to port 3.
                                items[2].Vector = -items[3].Vector;
                                items[2].Normal = items[3].Normal;
                            }
                            else
                            {
                                tempPortNo = 2;
                                if (portNo == 2)
                                {
                                    tempPortNo = 1;
                                }
                                else
                                {
                                    tempPortNo = 2;
                                }
                                node.Movement.Set(
                                    items[tempPortNo].Point,
                                    items[tempPortNo].Vector,
                                    items[portNo].Point,
                                    items[portNo].Vector,
                                    items[3].Point,
                                    items[3].Vector);
                            }
                            node.Movement.Set(shapeType);

                        }
                        // When neither port set is present, tempPortNo is still 0, so no swap
                        // takes place.
                        reversed = tempPortNo != 0;
                    }
                }

                // The parent port number and the branch entries are exchanged one way or the
                // other, so every port reference follows the swapped items.
                if (reversed)
                {
                    if (node.PortNo.Parent == tempPortNo)
                    {
                        node.PortNo.Parent = portNo;
                    }
                    else if (node.PortNo.Parent == portNo)
                    {
                        node.PortNo.Parent = tempPortNo;
                    }
                    // FindBranchIndex gives a negative index when the port is not a branch, and
                    // that entry is skipped.
                    var index1 = (short)node.PortNo.FindBranchIndex(portNo);
                    var index2 = (short)node.PortNo.FindBranchIndex(tempPortNo);
                    if (index1 >= 0)
                    {
                        node.PortNo[index1] = tempPortNo;
                    }
                    if (index2 >= 0)
                    {
                        node.PortNo[index2] = portNo;
                    }
                    // Swapping the item data last keeps items keyed by port number in step with
                    // node.PortNo.
                    items[portNo].Swap(items[tempPortNo]);
                }
            }
        }

        /// <summary>
        /// Variant of the reversal that also handles port 3 and the node's stored reverse flag. It
        /// ends by exchanging tempPortNo and portNo2 in node.PortNo and in the items. Early returns
        /// leave ports and items unchanged, but the reverse flag is cleared before the final
        /// checks.
        /// </summary>
        private void ReversePartsAlignmentInfo(ContainerNode node, ChainedItems items, short portNo, bool rev)
        {
            if (rev)
            {
                short tempPortNo = 0;
                short portNo2 = portNo;
                // Exactly two items with ports 1 and 2 swap them. portNo2 keeps the requested
                // port, so the final swap pairs it with the other one.
                if (items.Count == 2 && (portNo == 2 || portNo == 1) &&
                    items.ContainsKey(1) && items.ContainsKey(2))
                {
                    tempPortNo = 2;
                    if (portNo == 2)
                    {
                        tempPortNo = 1;
                    }
                    else
                    {
                        tempPortNo = 2;
                    }
                    Point normal = node.Movement.YVector;
                    node.Movement.Set(items[tempPortNo].Point, items[tempPortNo].Vector, items[portNo].Point, items[portNo].Vector, normal);
                }
                else if (items.Count > 2 && (portNo == 3 || portNo == 2 || portNo == 1))
                {
                    // A request for port 3 is accepted only with exactly three items keyed 1, 2
                    // and 3. Even then, ports 1 and 2 are exchanged while port 3 stays third in
                    // the rebuilt movement.
                    if (portNo == 3)
                    {
                        if (items.Count != 3 ||
                            !items.ContainsKey(1) || !items.ContainsKey(2) ||
                            !items.ContainsKey(3))
                        {
                            return;
                        }
                        // The shape type is saved before the geometry Set and set again after it,
                        // as in the other multi-port branches.
                        var shapeType = node.ShapeType;
                        tempPortNo = 2;
                        portNo2 = 1;
                        node.Movement.Set(
                            items[2].Point, items[2].Vector,
                            items[1].Point, items[1].Vector,
                            items[3].Point, items[3].Vector);
                        node.Movement.Set(shapeType);
                    }
                    else if (items.ContainsKey(1) && items.ContainsKey(2) &&
                        items.ContainsKey(3))
                    {
                        var shapeType = node.ShapeType;
                        tempPortNo = 2;
                        if (portNo == 2)
                        {
                            tempPortNo = 1;
                        }
                        else
                        {
                            tempPortNo = 2;
                        }
                        node.Movement.Set(
                            items[tempPortNo].Point, items[tempPortNo].Vector,
                            items[portNo].Point, items[portNo].Vector,
                            items[3].Point, items[3].Vector);
                        node.Movement.Set(shapeType);
                    }
                }
                else
                {
                    // Any other request works only when the movement's reverse flag is set;
                    // without it the method returns without changes.
                    if (!node.Movement.ReverseFlag)
                    {
                        return;
                    }
                    // The flag is cleared before the item checks below, so it stays cleared even
                    // when neither case matches and the method returns.
                    node.Movement.Set(false);
                    if (items.Count == 2 && items.ContainsKey(1) && items.ContainsKey(2))
                    {
                        var shapeType = node.ShapeType;
                        tempPortNo = 2;
                        portNo2 = 1;
                        var normal = node.Movement.YVector;
                        node.Movement.Set(
                            items[2].Point, items[2].Vector, items[1].Point,
                            items[1].Vector, normal);
                        node.Movement.Set(shapeType);
                    }
                    else if (items.Count > 2 && items.ContainsKey(1) && items.ContainsKey(2) &&
                        items.ContainsKey(3))
                    {
                        var shapeType = node.ShapeType;
                        tempPortNo = 2;
                        portNo2 = 1;
                        node.Movement.Set(
                            items[2].Point, items[2].Vector,
                            items[1].Point, items[1].Vector,
                            items[3].Point, items[3].Vector);
                        node.Movement.Set(shapeType);
                    }
                    else
                    {
                        return;
                    }
                }

                // node.PortNo and the items are swapped with the same pair, so port numbers and
                // item data stay matched after the movement has been rebuilt.
                node.PortNo.Swap(tempPortNo, portNo2);
                items[portNo2].Swap(items[tempPortNo]);
            }
        }

        /// <summary>
        /// When a replacement part's direction differs from item0's, rotates the four items'
        /// vectors and normals by one matrix, shifts their points and turns the node's movement
        /// about its own origin. The offset is the node origin minus the entity's base point.
        /// Nothing changes when newItem or item0 is null or their vectors are parallel.
        /// </summary>
        private void ReplaceShapeRevise(ContainerNode node, FacilityEntity fentity, ChainedItem newItem, ref ChainedItem item0, ref ChainedItem item1, ref ChainedItem item2, ref ChainedItem item3)
        {

            // The parallel test also keeps the cross product below from being zero, which would
            // leave no axis to rotate about.
            if (newItem != null &&
                item0 != null &&
                !newItem.Vector.IsParallel(item0.Vector))
            {
                Matrix matrix;
                Point negOrigin;
                Point origin;
                Point moveVector;
                ChainedItem target3;
                ChainedItem target2;
                ChainedItem target1;
                ChainedItem target0;

                // The rotation axis is the unit cross product of the two directions, negated, and
                // the angle is the angle between them, so one matrix serves every item.
                var axis = Point.Cross(newItem.Vector, item0.Vector);
                matrix = Matrix.RotationV(-axis.UnitVector(),
                    Point.Angle(newItem.Vector, item0.Vector));
                // Every non-null item's point receives this same offset, in place.
                moveVector = node.Movement.OrignPoint - fentity.BasePoint;
                target0 = item0;
                if (target0 != null)
                {
                    // Each rotated vector and normal is assigned back through its property, so the
                    // item holds the result whether or not the getter returns its stored instance.
                    Point vector0 = target0.Vector;
                    vector0.op_MultiplicationAssignment(matrix);
                    item0.Vector = vector0;
                    Point normal0 = item0.Normal;
                    normal0.op_MultiplicationAssignment(matrix);
                    item0.Normal = normal0;
                    item0.Point.op_AdditionAssignment(moveVector);
                }
                target1 = item1;
                if (target1 != null)
                {
                    Point vector1 = target1.Vector;
                    vector1.op_MultiplicationAssignment(matrix);
                    item1.Vector = vector1;
                    Point normal1 = item1.Normal;
                    normal1.op_MultiplicationAssignment(matrix);
                    item1.Normal = normal1;
                    item1.Point.op_AdditionAssignment(moveVector);
                }
                target2 = item2;
                if (target2 != null)
                {
                    Point vector2 = target2.Vector;
                    vector2.op_MultiplicationAssignment(matrix);
                    item2.Vector = vector2;
                    Point normal2 = item2.Normal;
                    normal2.op_MultiplicationAssignment(matrix);
                    item2.Normal = normal2;
                    item2.Point.op_AdditionAssignment(moveVector);
                }
                target3 = item3;
                if (target3 != null)
                {
                    Point vector3 = target3.Vector;
                    vector3.op_MultiplicationAssignment(matrix);
                    item3.Vector = vector3;
                    Point normal3 = item3.Normal;
                    normal3.op_MultiplicationAssignment(matrix);
                    item3.Normal = normal3;
                    item3.Point.op_AdditionAssignment(moveVector);
                }
                // Moving by minus the origin, rotating, then moving back makes the node turn about
                // its own origin point instead of the coordinate origin.
                origin = node.Movement.OrignPoint;
                negOrigin = -origin;
                node.Movement.Move(negOrigin);
                node.Movement.Rotate(matrix);
                node.Movement.Move(origin);
            }

        }

        /// <summary>
        /// When both items exist and their vectors are not near each other, forwards to the
        /// point-and-vector overload using the new item's point and both vectors. Only item1 to
        /// item3 are passed on, so oldItem itself is not changed.
        /// </summary>
        private void ReplaceShapeRevise(ChainedItem newItem, ref ChainedItem oldItem, ref ChainedItem item1,
            ref ChainedItem item2, ref ChainedItem item3)
        {
            if (newItem != null && oldItem != null)
            {
                // IsNear rather than IsParallel is used here, so directions that are parallel but
                // not close are still passed on to the next overload.
                if (!newItem.Vector.IsNear(oldItem.Vector))
                {
                    ReplaceShapeRevise(
                        newItem.Point, newItem.Vector, oldItem.Vector,
                        ref item1, ref item2, ref item3);
                }
            }
        }

        /// <summary>
        /// Builds a rotation from oldV to newV about an axis through the given point and hands it,
        /// with the three items, to the matrix overload. When newV is parallel to the reference
        /// vector even after the fallbacks below, no rotation is applied.
        /// </summary>
        private void ReplaceShapeRevise(Point point, Point newV, Point oldV, ref ChainedItem item1,
            ref ChainedItem item2, ref ChainedItem item3)
        {
            // Parallel vectors give a zero cross product (for example, (1,0,0) with (-1,0,0) gives
            // (0,0,0)). So when newV is parallel to oldV, item1's vector, then item2's, is used as
            // the reference for the axis.
            Point refVector = oldV;
            if (newV.IsParallel(oldV) && item1 != null)
            {
                refVector = item1.Vector;
            }
            if (newV.IsParallel(refVector) && item2 != null)
            {
                refVector = item2.Vector;
            }
            if (!newV.IsParallel(refVector))
            {
                Matrix matrix;
                Point axis;
                ChainedItem[] items;

                axis = Point.Cross(newV, refVector);
                // Only the axis uses the substitute reference vector; the angle is always measured
                // between newV and oldV.
                matrix = Matrix.RotationV(-axis.UnitVector(),
                    Point.Angle(newV, oldV));
                items = new ChainedItem[3];
                items[0] = item1;
                items[1] = item2;
                items[2] = item3;
                // The three items go into a fixed array of three, in order, and null entries are
                // passed on as they are.
                this.ReplaceShapeRevise(point, matrix, items);
            }
        }
    }
}
