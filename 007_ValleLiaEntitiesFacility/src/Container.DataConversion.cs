/*
 * Converts stored facility data on a container into a newer form by walking a set of database
 * entities, finding each entity's ContainerNode with GetNode, and rewriting that node's movement,
 * the entity's chained items (its port connection points), or the node's work flags. Most methods
 * follow the same pattern: look up the node, take a container Backup before the first change,
 * change the node or entity, then trim the node or flag it and rebuild with CreateParts,
 * CreateParts_Route or RemakeSingleLine. The duct routine turns inline two-port canvas parts into
 * route nodes. The other routines straighten edge routes, set tee reverse flags, flip
 * design-symbol air volumes, realign pipe-bend normals, copy layer purposes, swap loose-flange
 * parts and move or re-flag joints. The private separator routine rebuilds a separator node as a T
 * or X shape.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;


namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// 設備機器配管接続口接続ダクトのコンバート
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="subsets"></param>
        /// <param name="rectDuctSubsetID">矩形ダクト系SubSetID</param>
        /// <param name="circleDuctSubsetID">円形ダクト系SubSetID</param>
        /// <param name="spiralDuctSubsetID">スパイラルダクト系SubSetID</param>
        /// <returns></returns>
        public bool DuctPartsConvertContainer(DbEntities entities, DbEntities subsets, ref uint rectDuctSubsetID, ref uint circleDuctSubsetID, ref uint spiralDuctSubsetID)
        {
            // Without a node tree there is nothing to convert, so false is returned and the three
            // ref subset IDs are left untouched.
            if (this.Nodes == null)
            {
                return false;
            }


            // converted decides both the return value and whether RemakeSingleLine runs at the
            // end; blocked is only handed by reference to CreateMvRoute.
            bool converted = false;
            bool blocked = false;


            // partsSubSet caches the last subset fetched from subsets, so consecutive parts that
            // share a PartsSubSetID skip the repeated lookup.
            PartsSubSet partsSubSet = null;
            ContainerNode dodgeNode, partsNode, prevNode, nextNode, newNode;
            ChainedItem prevChainedItem;
            ChainedItem nextChainedItem;
            int i;
            ContainerNode mainNode;
            uint subsetID;
            int routeNo;

            foreach (DbEntity value in entities.Values)
            {

                // A DodgeBeam is handled on its own: its node's movement is replaced by a flexible
                // node and the loop moves on without setting converted. Backup runs for every
                // DodgeBeam, even when no node is found.
                if (value is DodgeBeam)
                {
                    this.Backup();
                    dodgeNode = this.GetNode(value.ID);
                    if (dodgeNode != null)
                    {
                        this.ReplaceMovement(dodgeNode, "FlexibleNode");
                    }
                    continue;
                }

                // Only Canvas entities are duct-part candidates; the pattern variable ductParts is
                // later passed to GetChainedItem to read the part's ports.
                if (!(value is Canvas ductParts))
                {
                    continue;
                }
                partsNode = this.GetNode(value.ID);
                // Exactly two neighbours, counting the parent and the branches, means the part
                // sits inline on a run; tees, end pieces and entities without a node are left
                // alone.
                if (partsNode != null && partsNode.ParentNodeCount + partsNode.BranchNodeCount == 2)
                {
                    mainNode = partsNode.GetMainNode();
                    // When the part is itself the main node, there is no surrounding route for it
                    // to be merged into.
                    if (object.ReferenceEquals(partsNode, mainNode))
                    {
                        continue;
                    }

                    // converted is set before the route search, so a part that is skipped later in
                    // this iteration still makes the method return true and run RemakeSingleLine.
                    converted = true;
                    List<ContainerNode> nodesToRouteNode = null;
                    routeNo = 0;
                    // Each port route of the main node is tried in turn until one gives a node
                    // list that has more than one entry and contains partsNode. For example, with
                    // three neighbours routeNo runs 0, 1, 2 and stops at the first match. A failed
                    // candidate is reset to null so that the loop condition keeps searching.
                    while (nodesToRouteNode == null && routeNo < mainNode.ParentNodeCount + mainNode.BranchNodeCount)
                    {
                        nodesToRouteNode = mainNode.GetNodesToRouteNode(routeNo);
                        if (nodesToRouteNode != null && nodesToRouteNode.Count > 1 && nodesToRouteNode.Contains(partsNode))
                        {
                            break;
                        }
                        nodesToRouteNode = null;
                        routeNo++;
                    }
                    if (nodesToRouteNode == null)
                    {
                        continue;
                    }

                    prevNode = null;
                    nextNode = null;
                    // The last node in the route list is the node the new route node is built
                    // from, and its ID is stored as WorkID later on.
                    newNode = nodesToRouteNode[nodesToRouteNode.Count - 1];
                    // The scan skips the first and last entries so that i-1 and i+1 are always
                    // valid. For a list [A, P, B] with P the part, prevNode is A and nextNode is
                    // B. A part found only at either end leaves prev or next null, and that part
                    // is skipped.
                    for (i = 1; i < nodesToRouteNode.Count - 1; i++)
                    {
                        if (object.ReferenceEquals(nodesToRouteNode[i], partsNode))
                        {
                            prevNode = nodesToRouteNode[i - 1];
                            nextNode = nodesToRouteNode[i + 1];
                        }
                    }

                    if (prevNode == null || nextNode == null || newNode == null)
                    {
                        continue;
                    }



                    // The new route node is built from newNode. If that fails, this part is
                    // skipped, and the container has not been changed yet.
                    var newRouteNode = this.CreateRouteNode(newNode);

                    if (newRouteNode == null)
                    {
                        continue;
                    }

                    // The part's ports facing each neighbour give the two points the new route is
                    // trimmed to, so both must exist.
                    prevChainedItem = GetChainedItem(partsNode, prevNode, ductParts);
                    nextChainedItem = GetChainedItem(partsNode, nextNode, ductParts);
                    if (prevChainedItem == null || nextChainedItem == null)
                    {
                        continue;
                    }

                    // The backup is taken only after every lookup has succeeded, immediately
                    // before the node tree is modified.
                    this.Backup();
                    //要素の始端から始端までのダクトの向き
                    Point unitVector = -prevChainedItem.Vector;

                    // The part's movement becomes a spot. The new route node is then inserted on
                    // the link between the part and its previous neighbour, from whichever side
                    // holds that link.
                    SetMovement(partsNode, "Spot");
                    // When prevNode is a branch of partsNode, the link runs the other way, so the
                    // direction is negated to match the side the route is inserted on.
                    if (partsNode.IsBranch(prevNode))
                    {
                        partsNode.InsertOfNodeSide(prevNode, newRouteNode);
                        unitVector = -unitVector;
                    }
                    else
                    {
                        prevNode.InsertOfNodeSide(partsNode, newRouteNode);
                    }


                    var newItemVctor = newRouteNode.Movement.Vector;
                    // A negative component means the new route runs against the expected
                    // direction, so it is reversed first. This lets trim end 2 land on the
                    // previous item's point and trim end 1 on the next item's point.
                    if (newItemVctor.ComponentsOfVector(unitVector) < 0d)
                    {
                        newRouteNode.Movement.ReverseRoute();
                    }


                    //始端
                    newRouteNode.Movement.Trim(2, prevChainedItem.Point);
                    //終端はコンバートで旧node2は消えるので 
                    newRouteNode.Movement.Trim(1, nextChainedItem.Point);

                    TrimNode(partsNode);


                    // A subset is chosen only when the two ends have different size types. When
                    // they match, subsetID stays 0 and the route keeps the PartsSubSetID it got
                    // when it was created.
                    subsetID = 0u;
                    var sizeType = nextChainedItem.Size.Type;
                    if (prevChainedItem.Size.Type != sizeType)  //サイズが違うこともある
                    {
                        // Each category ID is looked up in subsets the first time it is needed and
                        // written back through ref, so later parts and later calls reuse it; 0
                        // means not yet resolved. The last argument is 1 only for the pipe-type
                        // lookup.
                        if (prevChainedItem.Size.IsRectDuctType())
                        {
                            if (rectDuctSubsetID == 0)
                            {
                                rectDuctSubsetID = GetSubsetToSizeCategory(subsets, null, "矩形ダクト系", 0);
                            }
                            subsetID = rectDuctSubsetID;
                        }
                        else if (prevChainedItem.Size.IsCircleDuctType())
                        {
                            if (circleDuctSubsetID == 0)
                            {
                                circleDuctSubsetID = GetSubsetToSizeCategory(subsets, null, "円形ダクト系", 0);
                            }
                            subsetID = circleDuctSubsetID;
                        }
                        else if (prevChainedItem.Size.IsPipeType())
                        {
                            if (spiralDuctSubsetID == 0)
                            {
                                spiralDuctSubsetID = GetSubsetToSizeCategory(subsets, null, "スパイラルダクト系", 1);
                            }
                            subsetID = spiralDuctSubsetID;
                        }
                    }
                    // WorkID is set whether or not a size change was found.
                    newRouteNode.WorkID = newNode.ID;
                    // With a new subset, the route takes the previous end's size and is flagged
                    // RemakeSize with FlagOr, which keeps any flags already set.
                    if (subsetID != 0)
                    {
                        newRouteNode.PartsSubSetID = subsetID;
                        newRouteNode.SetWorkSize(prevChainedItem.Size);
                        newRouteNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                    }
                    // The lookup uses the route's final PartsSubSetID, whether it was assigned
                    // above or inherited, and refreshes the cache only when that ID differs.
                    if (partsSubSet == null || partsSubSet.ID != newRouteNode.PartsSubSetID)
                    {
                        partsSubSet = subsets[newRouteNode.PartsSubSetID] as PartsSubSet;
                    }
                    CreateMvRoute(newRouteNode, partsSubSet, this.CommonAttribute, ref blocked);
                }
            }
            // The full node collection is fetched once after the loop. The single line is remade
            // only if something was converted, but work data is cleared in every case, even when
            // no entity matched.
            ContainerNodeCollection allNodes = GetAllNodes();
            if (converted)
            {
                RemakeSingleLine(allNodes);
            }
            ClearWorkData(allNodes, true, true);
            return converted;

        }


        /// <summary>
        /// エッジルートを直線化（継手の端面を移動させる
        /// イベロケーションのコンバート
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public bool EdgeRouteConvertContainer(DbEntities entities)
        {
            // As in the duct conversion, a container without a node tree reports false and changes
            // nothing.
            if (Nodes == null)
            {
                return false;
            }

            // The container backup is taken unconditionally, before any entity is checked.
            this.Backup();  

            ContainerNode parentNode;
            Point point;
            FacilityEntity container;
            ContainerNode node;

            ChainedItem endItem = null;
            ChainedItem startItem = null;


            foreach (DbEntity value in entities.Values)
            {
                container = value as FacilityEntity;
                // Entities that are not FacilityEntity, or that have no node in this container,
                // are skipped.
                node = GetNode(value.ID);
                if (node != null && container != null)
                {
                    // The parent-side main node is tried first and kept only if it has exactly one
                    // neighbour; otherwise the branch-side main node is tried. Only a main node
                    // with a single neighbour, the end of a run, is adjusted.
                    parentNode = node.GetMainNodeOfParentSide();
                    if (parentNode == null || parentNode.ParentNodeCount + parentNode.BranchNodeCount != 1)
                    {
                        parentNode = node.GetMainNodeOfBranchSide();
                    }
                    if (parentNode!=null && parentNode.ParentNodeCount + parentNode.BranchNodeCount == 1)
                    {
                        // Ports 1 and 2 are read as the start and end connection points of the
                        // part.
                        startItem = container.GetChainedItem(1);
                        endItem = container.GetChainedItem(2);
                        if (startItem != null && endItem != null)
                        {
                            // This zero point is always overwritten by one of the two branches
                            // below.
                            point = new Point(0.0, 0.0, 0.0);
                            ChainedItem updatedItem;
                            //コネクトエンドの離れる方
                            if (endItem.ConnectEnd) 
                            {
                                // When the end item is the connect end, a copy of the end item
                                // takes the start item's point; otherwise a copy of the start item
                                // takes the end item's point. Copy keeps the other fields, so only
                                // the point changes.
                                point = startItem.Point;
                                updatedItem = new ChainedItem();
                                updatedItem.Copy(endItem);
                                updatedItem.Point = point;
                            }
                            else
                            {
                                point = endItem.Point;
                                updatedItem = new ChainedItem();
                                updatedItem.Copy(startItem);
                                updatedItem.Point = point;
                            }
                            // The entity is backed up before its chained item is replaced. The
                            // main node is then moved to the same point and trimmed.
                            container.Backup();

                            container.UpdateChainedItem(updatedItem);
                            parentNode.Movement.Set(point);
                            TrimNode(parentNode);
                        }
                    }
                }
            }
            // True is returned whenever a node tree exists, whether or not any entity was changed.
            return true;
        }

        /// <summary>
        /// Tタイプの反転のコンバート
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public bool TtypeReverseFlagConvertContainer(DbEntities entities)
        {
            if (Nodes == null)
            {
                return false;
            }

            ContainerNode containerNode;
            bool reverseFlag;
            ContainerNode parentNode;
            int branchIndex;
            short firstPort;
            short secondPort;
            int secondPortNo;
            int firstPortNo;
            ContainerNode firstBranch;
            ContainerNode secondBranch;
            Size size;
            FacilityEntity container;
            foreach (DbEntity value in entities.Values)
            {

                container = value as FacilityEntity;
                containerNode = GetNode(value.ID);
                // Only nodes with exactly three neighbours, tee-shaped parts, are examined.
                if (containerNode != null && container != null && containerNode.ParentNodeCount + containerNode.BranchNodeCount == 3)
                {
                    // branchIndex marks where the two side branches start. It is 0 when the node
                    // has a Parent, and 1 when branch 0 stands in for the missing parent.
                    branchIndex = 0;
                    parentNode = containerNode.Parent;
                    if (parentNode == null)
                    {
                        parentNode = containerNode.GetBranch(0);
                        branchIndex = 1;
                        if (parentNode == null)
                        {
                            continue;
                        }
                    }

                    // Only tees whose parent-side link uses port 3 are processed. For example, a
                    // parent on port 3 with branches on ports 1 and 2 qualifies.
                    if (containerNode.GetPortNo(parentNode) != 3)
                    {
                        continue; //3方管として取扱う
                    }

                    firstBranch = containerNode.GetBranch(branchIndex);
                    secondBranch = containerNode.GetBranch(branchIndex + 1);
                    if (firstBranch != null && secondBranch != null)
                    {
                        firstPortNo = containerNode.GetPortNo(firstBranch);
                        secondPortNo = containerNode.GetPortNo(secondBranch);
                        // The tee is reversed when its branches are stored with the higher port
                        // first. For example, a first branch on port 2 and a second on port 1
                        // gives true.
                        reverseFlag = firstPortNo > secondPortNo;

                        // For joints, the reversal is cancelled when the two branch ports differ
                        // in size according to the document size table. Equal sizes, or a missing
                        // chained item, keep the flag.
                        if (reverseFlag)
                        {
                            Joint joint = value as Joint;
                            if (joint != null)
                            {
                                firstPort = (short)firstPortNo;
                                if (joint.GetChainedItem(firstPort) != null)
                                {
                                    secondPort = (short)secondPortNo;
                                    if (joint.GetChainedItem(secondPort) != null)
                                    {
                                        size = joint.GetChainedItem(secondPort).Size;
                                        if (!joint.GetChainedItem(firstPort).Size.IsEquals(size, Size.GetSizeTable(this.DocumentSettings)))
                                        {
                                            reverseFlag = false;
                                        }
                                    }
                                }
                            }
                        }

                        // The backup and the update happen only when the computed flag differs
                        // from the stored one, so nodes that are already correct are left
                        // untouched.
                        if (reverseFlag != containerNode.Movement.ReverseFlag)
                        {
                            this.Backup();
                            containerNode.Movement.Set(reverseFlag);
                        }
                    }
                }
            }
            // KeepAlive only keeps this container reachable up to this point; it has no other
            // effect on the data.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 意匠記号設置機器反転のコンバート
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public bool AirVolumeDesignSymbolConvertContainer(DbEntities entities)
        {
            // The backup is taken unconditionally, and this method does not check for a missing
            // node tree.
            this.Backup();
            ContainerNode containerNode;
            AirVolume airVolume;
            foreach (DbEntity value in entities.Values)
            {
                airVolume = value as AirVolume;
                // Only air volumes that belong to this container, are design symbols, and whose
                // purpose reverses flow are flipped.
                if (airVolume != null && airVolume.ContainerID == this.ID && airVolume.IsDesignSymbol())
                {
                    Purpose purpose = airVolume.GetPurpose();
                    if (purpose != null && purpose.IsFlowReverse())
                    {
                        containerNode = this.GetNode(value.ID);
                        if (containerNode != null)
                        {
                            value.Backup(true);
                            // The stored flag is toggled rather than set to a fixed value, so
                            // running this twice on the same data restores the original
                            // orientation.
                            bool reverseFlag = !containerNode.Movement.ReverseFlag;
                            containerNode.Movement.Set(reverseFlag);
                            // Flag is assigned directly, replacing earlier flags, unlike FlagOr.
                            // The joint is then recreated around the node, and the
                            // jointExistence_Change result is ignored.
                            containerNode.Flag = ContainerNode.WorkFlag.RemakePoint;
                            bool jointExistence_Change = false;
                            this.CreateJoint(containerNode, null, null, ref jointExistence_Change);
                        }
                    }
                }
            }
            return true;
        }


        /// <summary>
        ///  フレキシブルと押し曲げのコンバート
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public bool PipeBendConvertContainer(DbEntities entities)
        {
            PipeBend pipeBend;
            ContainerNode node;

            ChainedItem endItem, startItem;
            Point unitVectorNormal;
            PartsAlignmentInfo partsAlignmentInfo;
            // back makes sure the container backup happens at most once, and only when a bend
            // actually changes.
            bool back = false;

            foreach (DbEntity value in entities.Values)
            {

                pipeBend = value as PipeBend;
                if (pipeBend != null)
                {
                    startItem = pipeBend.GetChainedItem(1);
                    endItem = pipeBend.GetChainedItem(2);
                    node = GetNode(pipeBend.ID);
                    if (node != null && startItem != null && endItem != null)
                    {
                        //法線ベクトル
                        partsAlignmentInfo = node.Movement.PartsAlignmentInfo;
                        // The bend plane's normal is the cross product of the node direction and
                        // the end port vector. When these two are parallel, their cross product
                        // would be zero, so the start port vector is used instead.
                        if (!node.Movement.Vector.IsParallel(endItem.Vector))
                        {
                            //交差する場合
                            unitVectorNormal = Point.Cross(node.Movement.Vector, endItem.Vector);
                        }
                        else
                        {
                            //平行の時
                            unitVectorNormal = Point.Cross(node.Movement.Vector, startItem.Vector);
                        }
                        // The normal is reduced to unit length, so the comparison below is about
                        // direction only.
                        unitVectorNormal = unitVectorNormal.UnitVector();



                        // Only a normal that points a different way is written, to both the node
                        // movement and the entity. The entity is backed up first, and both port
                        // items are then written back to the entity unchanged.
                        if (!partsAlignmentInfo.Normal.IsSameDirection(unitVectorNormal))
                        {
                            partsAlignmentInfo.Normal = unitVectorNormal;
                            if (!back)
                            {
                                this.Backup();
                                back = true;
                            }
                            node.Movement.Set(partsAlignmentInfo);
                            value.Backup(true);
                            pipeBend.PartsAlignmentInfo = partsAlignmentInfo;
                            pipeBend.UpdateChainedItem(startItem);
                            pipeBend.UpdateChainedItem(endItem);
                        }
                    }
                }

            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 図面レイヤの屯所IDから用途を設定
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public bool SetPurposeIDfromLayerContainer(DbEntities entities)
        {
            FacilityEntity facilityEntity;
            Layer layer;
            ContainerNode containerNode;
            bool backedUp = false;
            foreach (DbEntity value in entities.Values)
            {
                facilityEntity = value as FacilityEntity;
                // Only entities whose purpose property is enabled take a purpose from their layer.
                if (facilityEntity != null && facilityEntity.EnablePropertyPurpose)
                {
                    containerNode = this.GetNode(value.ID);
                    if (containerNode != null)
                    {
                        layer = this.FindLayer(facilityEntity.LayerID);
                        // A layer PurposeID of 0 is treated as no purpose and skipped, as is an ID
                        // already on the node. Otherwise the node and the entity are both updated
                        // so that they stay the same.
                        if (layer != null && layer.PurposeID != 0 && layer.PurposeID != containerNode.PurposeID)
                        {
                            if (!backedUp)
                            {
                                this.Backup();
                                backedUp = true;
                            }
                            containerNode.PurposeID = layer.PurposeID;
                            value.Backup(true);
                            facilityEntity.PurposeID = layer.PurposeID;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 電設位置決め点表示のコンバート処理
        /// </summary>
        /// <param name="entities"></param>
        public void ElectricQuestionToPointDispContainer(DbEntities entities)
        {
            FacilityEntity container;
            ContainerNode node;

            PartsSubSet partsSubSet = null;

            // The subset comes from the root node's PartsSubSetID. Without a node tree or a
            // matching PartsSubSet, the method returns without touching any entity.
            if (this.Nodes != null)
            {
                partsSubSet = FindEntity(this.Nodes.PartsSubSetID) as PartsSubSet;
            }

            if (partsSubSet == null)
            {
                GC.KeepAlive(this);
                return;
            }


            foreach (DbEntity value in entities.Values)
            {
                container = value as FacilityEntity;
                if (container != null)
                {
                    node = this.GetNode(container.ID);
                    if (node != null)
                    {
                        // partsSubSet is passed by reference, so if the callee replaces it, later
                        // entities in this loop use the replacement.
                        this.CreateJoint_ElectricQuestionToPointDisp(container, node, ref partsSubSet);
                    }
                }
            }
        }

        /// <summary>
        /// 地伏せフランジのコンバ-ト
        /// </summary>
        /// <param name="info"></param>
        public void LooseFlangeDownConvertContainer(PathConvertInfos info)
        {
            bool backedUp = false;
            // Every node in the container is walked, not the input entities. Route nodes and nodes
            // with ID 0 are skipped because only part nodes map to entities here.
            foreach (ContainerNode node in this.GetAllNodes())
            {
                if (node == null || node.IsRoute() || node.ID == 0)
                {
                    continue;
                }

                Joint joint = this.FindEntity(node.ID) as Joint;
                if (!(joint != null) || !joint.IsLooseFlange())
                {
                    continue;
                }

                // The backup is taken at the first loose flange, even if nothing ends up moving.
                // backedUp also decides whether the routes are rebuilt after the loop.
                if (!backedUp)
                {
                    backedUp = true;
                    this.Backup();
                }
                // A flange is changed only when its port-1 neighbour is a route and it has a
                // port-2 item.
                ContainerNode nodeOfPortNoSide = node.GetNodeOfPortNoSide(1);
                if (nodeOfPortNoSide != null && nodeOfPortNoSide.IsRoute() && joint.GetChainedItem(2) != null)
                {
                    // Port 2's position is captured before the parts change. afterPoint starts
                    // equal to it, so the node does not move if port 2 vanishes afterwards.
                    Point beforePoint = joint.GetChainedItem(2).Point;
                    Point afterPoint = joint.GetChainedItem(2).Point;
                    // The new parts ID is taken from info, keyed by the old folder's full ID,
                    // while the old item ID is kept. The sheet gains the new folder if it lacks
                    // it.
                    PartsID partsID = new PartsID( info[joint.PartsID.FolderFullID]);
                    if (partsID != null && !partsID.IsEmpty())
                    {
                        partsID.ItemID = joint.PartsID.ItemID;
                        string sheetID = partsID.SheetID;
                        PartsSheet partsSheet = base.Database.CachePartsSheets.GetPartsSheet(sheetID);
                        if (partsSheet != null && !partsSheet.ContainsFolder(partsID.FolderID))
                        {
                            partsSheet.Add(partsID.FolderID, null);
                        }
                        joint.PartsID = partsID;
                        // The connect end is recomputed after the parts ID changes, so port 2
                        // reflects the geometry of the new part.
                        this.SetConnectEndNode(node, joint);
                        if (joint.GetChainedItem(2) != null)
                        {
                            afterPoint = joint.GetChainedItem(2).Point;
                        }
                        // If port 2 shifted, the node is moved back by the difference. For
                        // example, with before (10,0,0) and after (12,0,0) the movement is
                        // (-2,0,0). The route on the port-1 side is then flagged for an
                        // unconditional remake.
                        if (!beforePoint.IsNear(afterPoint))
                        {
                            Point movement = beforePoint - afterPoint;
                            this.MoveNode(node, movement);
                            if (node.IsMainNode())
                            {
                                this.TrimNode(node);
                            }
                            nodeOfPortNoSide.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                        }
                    }
                }
            }
            if (!backedUp)
            {
                GC.KeepAlive(this);
                return;
            }

            // The routes are rebuilt once, after all flanges are processed, and only if at least
            // one loose flange was found.
            bool blocked = false;
            this.CreateParts_Route(0u, null, true, true, ref blocked, null, null);

        }

        /// <summary>
        /// 角度調整補木製変換のコンバート
        /// </summary>
        /// <param name="jointEntities"></param>
        public void JointChangeByRouteReMakeConvertContainer(DbEntities jointEntities)
        {
            bool back = false;
            ContainerNode node;
            Point movement;


            foreach (DbEntity value in jointEntities.Values)
            {
                Joint joint = value as Joint;
                // Only joints for which Convert06000008 returns true are adjusted.
                if (joint != null && joint.Convert06000008())
                {
                    ChainedItem chainedItem = joint.GetChainedItem(1);
                    if (chainedItem != null)
                    {
                        node = this.GetNode(joint.ID);
                        if (node != null)
                        {
                            if (!back)
                            {
                                back = true;
                                this.Backup();
                            }
                            // The node is moved by five times the port-1 vector. For example, a
                            // vector of (1,0,0) moves it by (5,0,0). It is then trimmed.
                            movement = chainedItem.Vector * 5.0;
                            this.MoveNode(node, movement);
                            this.TrimNode(node);
                        }
                    }
                }
            }
            // Parts are rebuilt only if at least one joint moved.
            if (back)
            {
                this.CreateParts(0u, null);
            }
        }
        /// <summary>
        /// 直管部無変換のコンバート
        /// </summary>
        public void JointChangeByRouteReMakeConvert0600010BContainer(DbEntities jointEntities)
        {
            bool back = false;
            ContainerNode node;
            foreach (DbEntity value in jointEntities.Values)
            {
                Joint joint = value as Joint;
                // Only joints for which Convert0600010B returns true are re-flagged; these joints
                // are not moved.
                if (joint != null && joint.Convert0600010B())
                {
                    node = GetNode(joint.ID);
                    if (node != null)
                    {
                        if (!back)
                        {
                            back = true;
                            this.Backup();
                        }
                        // Flag is assigned directly, so earlier flags are replaced by
                        // RemakeUnconditional, which the final CreateParts acts on.
                        node.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
                    }
                }
            }
            if (back)
            {
                this.CreateParts(0u, null);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// エビ曲げ配管反対側要素をすりつけて作り直すのコンバート。
        /// </summary>
        /// <param name="jointEntities"></param>
        public void JointChangeByRouteReMakeConvert0600010DContainer(DbEntities jointEntities)
        {

            bool back = false;
            ContainerNode node;

            foreach (DbEntity value in jointEntities.Values)
            {
                Joint joint = value as Joint;
                bool needsRebuild = false;
                // A joint is flagged only when the conversion succeeds and also reports through
                // needsRebuild that the joint needs a rebuild.
                if (joint != null && joint.Convert0600010D(ref needsRebuild) && needsRebuild)
                {
                    node = this.GetNode(joint.ID);
                    if (node != null)
                    {
                        if (!back)
                        {
                            back = true;
                            this.Backup();
                        }
                        // These joints are flagged Remake, not RemakeUnconditional as in the
                        // previous conversion, before the shared rebuild.
                        node.Flag = ContainerNode.WorkFlag.Remake;
                    }
                }
            }
            if (back)
            {
                this.CreateParts(0u, null);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }



        /// <summary>
        /// セパレータ
        /// テンプレートの接続点を継手の口からスパイラルダクム的にする
        /// </summary>
        /// <param name="separator"></param>
        private void SeparatorToSeparator2Node(Separator separator)
        {
            // Without chained items or a node, there is nothing to rebuild.
            if (separator == null || separator.ChainedItems == null || separator.ChainedItems.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            ContainerNode node = this.GetNode(separator.ID);
            if (node == null)
            {
                GC.KeepAlive(this);
                return;
            }
            // The template ports are edited on a copy. The separator's own chained items only
            // change at the end, when ports are removed from them.
            ChainedItems chainedItems = new ChainedItems();
            chainedItems.Copy(separator.ChainedItems);
            PointArray passPoints;
            // point starts at the node origin and becomes the chosen crossing of a side route with
            // the separator axis.
            Point point = node.Movement.OrignPoint;
            Point direction;
            ContainerNode sideNode;
            Point orignPoint = node.Movement.OrignPoint;
            Point endPoint = node.Movement.OrignPoint + node.Movement.Vector;
            // The axis line runs from the node origin along its movement vector.
            Line axisLine = new Line(orignPoint, endPoint);
            Line crossLine;
            bool crossed;
            Point currentOffset;
            Point crossOffset;

            // Ports 3 and 4 are the side outlets, and each one's flexible route is cut back to the
            // segment that crosses the axis.
            for (int portNo = 3; portNo < 5; portNo++)
            {
                sideNode = node.GetNodeOfPortNoSide((short)portNo);
                if (sideNode == null)
                {
                    continue;
                }
                passPoints = sideNode.Movement.GetPassPoint();
                if (passPoints == null || passPoints.Count <= 1)
                {
                    continue;
                }
                crossLine = default(Line);
                crossed = false;
                // When sideNode reports node as a branch, segments are tested from the end of the
                // pass points; otherwise they are tested from the start. Each segment that misses
                // the axis has its outer point removed until a crossing is found or a single point
                // remains.
                if (sideNode.IsBranch(node))
                {
                    while (passPoints.Count > 1)
                    {
                        crossLine = default(Line);
                        if (axisLine.GetCrossPoint(passPoints[passPoints.Count - 1], passPoints[passPoints.Count - 2], ref crossLine))
                        {
                            crossed = true;
                            break;
                        }
                        passPoints.RemoveAt(passPoints.Count - 1);
                    }
                }
                else
                {
                    while (passPoints.Count > 1)
                    {
                        crossLine = default(Line);
                        if (axisLine.GetCrossPoint(passPoints[0], passPoints[1], ref crossLine))
                        {
                            crossed = true;
                            break;
                        }
                        passPoints.RemoveAt(0);
                    }
                }
                // The first crossing is taken as found. A later one replaces it only if it lies
                // closer to the origin. For example, a port-3 crossing 4 units away is replaced by
                // a port-4 crossing 2 units away.
                if (crossed)
                {
                    Point nodeOrign = node.Movement.OrignPoint;
                    if (nodeOrign.IsNear(point))
                    {
                        point = crossLine.S;
                    }
                    else
                    {
                        currentOffset = nodeOrign - point;
                        crossOffset = crossLine.S - nodeOrign;
                        if (currentOffset.Length() > crossOffset.Length())
                        {
                            point = crossLine.S;
                        }
                    }
                }
                ((MvFlexibleRoute)sideNode.Movement).PassPoints = passPoints;
            }
            // The node's Y vector is the fallback direction for the side ports.
            direction = node.Movement.YVector;
            // The template ports are shifted so that the separator's base point lands on the
            // chosen point, and each port is then snapped to its own center point.
            Point offset = point - separator.BasePoint;
            chainedItems.Move(offset);

            for (int j = 1; j < 5; j++)
            {
                ChainedItem chainedItem = chainedItems[(short)j];
                if (chainedItem != null)
                {
                    chainedItem.Point = chainedItem.CenterPoint;
                }
            }
            // When port 2 exists, the direction becomes the unit vector from port 2 to port 3. It
            // uses port 4 instead when only the port-4 side is connected, and it keeps the
            // fallback if that vector is near zero.
            if (chainedItems[2] != null)
            {
                Point portVector = chainedItems[3].Point - chainedItems[2].Point;
                if (chainedItems[4] != null && node.GetNodeOfPortNoSide(4) != null && node.GetNodeOfPortNoSide(3) == null)
                {
                    portVector = chainedItems[4].Point - chainedItems[2].Point;
                }
                if (!portVector.IsNear())
                {
                    direction = portVector.UnitVector();
                }
            }
            // Ports 3 and 4 are given opposite directions.
            if (chainedItems[3] != null)
            {
                chainedItems[3].Vector = direction;
            }
            if (chainedItems[4] != null)
            {
                chainedItems[4].Vector = -direction;
            }
            // The node origin moves to the crossing point, and its alignment is rebuilt from the
            // origin, the axis and the direction.
            node.Movement.Set(point);
            PartsAlignmentInfo partsAlignmentInfo = Movement.GetPartsAlignmentInfo(node.Movement.OrignPoint, node.Movement.Vector, direction);
            node.Movement.Set(partsAlignmentInfo);

            // In this second pass, the end pass point next to the separator is duplicated. The
            // direction of that end segment, pointing from the end point into the route, is passed
            // to TrimNode along with the new point.
            for (int portNo = 3; portNo < 5; portNo++)
            {
                sideNode = node.GetNodeOfPortNoSide((short)portNo);
                if (sideNode == null)
                {
                    continue;
                }
                passPoints = sideNode.Movement.GetPassPoint();
                if (passPoints == null || passPoints.Count <= 1)
                {
                    continue;
                }
                if (sideNode.IsBranch(node))
                {
                    Point lastPoint = passPoints[passPoints.Count - 1];
                    Point lastVector = passPoints[passPoints.Count - 2] - lastPoint;
                    direction = lastVector.UnitVector();
                    passPoints.Insert(passPoints.Count - 1, lastPoint);
                    ((MvFlexibleRoute)sideNode.Movement).PassPoints = passPoints;
                    TrimNode(sideNode, node, point, direction);
                }
                else
                {
                    Point firstPoint = passPoints[0];
                    Point firstVector = passPoints[1] - firstPoint;
                    direction = firstVector.UnitVector();
                    passPoints.Insert(0, firstPoint);
                    ((MvFlexibleRoute)sideNode.Movement).PassPoints = passPoints;
                    TrimNode(sideNode, node, point, direction);
                }
                // The port-3 route direction orients the separator. Port 4 is used only when
                // nothing is connected on port 3.
                if (portNo == 3)
                {
                    if (chainedItems[3] != null)
                    {
                        chainedItems[3].Vector = direction;
                        partsAlignmentInfo = Movement.GetPartsAlignmentInfo(node.Movement.OrignPoint, node.Movement.Vector, direction);
                        node.Movement.Set(partsAlignmentInfo);
                    }
                }
                else if (portNo == 4 && node.GetNodeOfPortNoSide(3) == null && chainedItems[4] != null)
                {
                    chainedItems[4].Vector = direction;
                    partsAlignmentInfo = Movement.GetPartsAlignmentInfo(node.Movement.OrignPoint, node.Movement.Vector, direction);
                    node.Movement.Set(partsAlignmentInfo);
                }
            }

            // The main-line neighbours on ports 1 and 2 are trimmed to the new point without a
            // direction.
            for (int portNo = 1; portNo < 3; portNo++)
            {
                sideNode = node.GetNodeOfPortNoSide((short)portNo);
                if (sideNode != null)
                {
                    TrimNode(sideNode, node, point);
                }
            }
            // The separator is backed up before ports 3 and 4 are removed from its own items. The
            // node becomes a T, or an X when all four ports are connected. When neither port 1 nor
            // port 2 is connected, those two items are removed as well.
            separator.Backup();
            separator.ChainedItems.Remove(3);
            separator.ChainedItems.Remove(4);
            node.Movement.Set("T");
            node.SetWorkShapeType("T");
            if (node.GetNodeOfPortNoSide(1) != null)
            {
                if (node.GetNodeOfPortNoSide(2) != null && node.GetNodeOfPortNoSide(3) != null && node.GetNodeOfPortNoSide(4) != null)
                {
                    node.Movement.Set("X");
                    node.SetWorkShapeType("X");
                }
            }
            else if (node.GetNodeOfPortNoSide(2) == null)
            {
                separator.ChainedItems.Remove(1);
                separator.ChainedItems.Remove(2);
            }
            // After the movement is reset to Node, a RemakeShape request is set around the node so
            // the surrounding parts are rebuilt.
            SetMovement(node, "Node");
            node.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeShape);
            GC.KeepAlive(this);
        }




    }
}
