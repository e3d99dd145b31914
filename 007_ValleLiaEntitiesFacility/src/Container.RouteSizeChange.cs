/*
 * Rebuilds the routes of a Container after a facility part changes size.
 * AddRouteEntitiesBySizeChange walks the resized entities and grows new routes from open
 * connectors on the affected parts. It marks those new route nodes RemakeDelete and splits the
 * entities into a kept result and a removal set. ReplacePointContainerNoReviceFlow flags and trims
 * the nodes around changed entities, rebuilds parts, then passes every RemakeDelete node to
 * DeleteRouteEntitiesBySizeChange, which folds each dangling route chain back into an open port on
 * the part at its other end. CreateRouteContainer, ChangeRouteSizeContainer and
 * ChangeDiffuserSizeContainer flag or move single nodes so that a later part build redraws their
 * routes.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, Entities.IFireCompartmentRoute
    {
        #region AddRouteEntitiesBySizeChange メソッド

        /// <summary>
        /// サイズ変更により追加によるルート自動生成処理
        /// </summary>
        public DbEntities AddRouteEntitiesBySizeChange(DbEntities ents,ref DbEntities removeEntities)
        {
            // removeEntities is always replaced with a new collection, so any value the caller
            // passed in, including null from the one-argument overload, is discarded; it receives
            // the entities that must leave the result.
            removeEntities = new DbEntities();

            ContainerNode node, node2;
            FacilityEntity entity, entity2;
            DbEntities endData = new DbEntities();
            // A null input gives an empty result and an empty removal set.
            if (ents == null) return endData;

            // The result starts as every input entity. Later steps only move entries out to
            // removeEntities or add newly generated routes.
            endData.Add(ents);

            
            ChainedItem item;
            List<ContainerNode> nodesA, nodesB;


            // sub is passed back into FindPartsSubSet on each call, so the subset found for one
            // part is the starting value for the next lookup.
            PartsSubSet sub = null;
            ContainerNode node3;
            List<ContainerNode> boundaryNodes;
            ContainerNode node4;
            // lastEndFlag is passed by reference to every CreateMvRoute call in this method, so
            // any value one call sets carries over to the next generated route.
            bool lastEndFlag = false;
            // Holds IDs of route entities referenced by any SingleLine in the input. Later checks
            // treat these like members of ents when deciding whether a neighbouring route belongs
            // to the change.
            List<uint> onLineIDs = new List<uint>();


            // First pass: collect on-line route IDs without duplicates. IDs whose entity is
            // missing or is not a route are skipped.
            foreach (DbEntity entTemp in ents.Values)              
            {

                if (entTemp is SingleLine singleLine && singleLine.OnLineIDs != null )
                {
                    foreach(uint ID in singleLine.OnLineIDs)
                    {
                        if (onLineIDs.Contains(ID)==false)
                        {
                            if(FindEntity(ID) is FacilityEntity entity0 && entity0.IsRoute())
                            {
                                onLineIDs.Add(ID);
                            }
                        }
                    }
                }
            }

            // Second pass: each input entity that has a container node is handled by its node
            // kind: route nodes, changeable main nodes, or other changeable nodes.
            foreach (DbEntity ent in ents.Values)
            {
                node = GetNode(ent.ID);
                entity = ent as FacilityEntity;

                if (entity != null && node != null)
                {
                    // For a resized route, the parts at both of its ends may now have open
                    // connectors that need new routes.
                    if (node.IsRoute())
                    {
                        node2 = node.GetMainNodeOfParentSide();
                        // The loop runs exactly twice. The first pass uses the parent-side main
                        // node; the second uses the branch-side main node, which is assigned at
                        // the bottom of the first pass.
                        for (uint index = 2;  index > 0; index--)
                        {
                            // A neighbour is skipped when its ID is 0, when it is itself in the
                            // input, or when it cannot change parts.
                            if (node2 != null && node2.ID != 0 && !ents.Contains(node2.ID) && node2.Movement.CanChangeParts())
                            {
                                entity2 = FindFacilityEntity(node2);
                                // Only parts with at least one unconnected chained item qualify.
                                // Flanges, shape-B nodes, cube-cylinder canvases and cube-cylinder
                                // hoppers never get routes grown here.
                                if (entity2 != null && entity2.ChainedItems != null && entity2.ChainedItems.Count > 0  && !entity2.ChainedItems.IsAllConnect() && !entity2.IsFlange() && !node2.IsShapeB() && !entity2.IsCubeCylinderCanvas() && !entity2.IsCubeCylinderHopper())
                                {
                                    // Laceway and busduct parts on shape-X nodes are excluded from
                                    // route growth and joint rebuilding, but their work data is
                                    // still cleared below.
                                    if (!entity2.IsElLaceway() || !node2.IsShapeX())
                                    {
                                        if (!entity2.IsElBusduct() || !node2.IsShapeX())
                                        {
                                            // Chained items are numbered from 1, so i runs from 1
                                            // to Count; for Count 3, items 1, 2 and 3 are read.
                                            for (int i = 1; i < (entity2.ChainedItems.Count + 1); i++)
                                            {
                                                item = entity2.get_ChainedItem((short)i);

                                                // A route is grown from each ConnectEnd item.
                                                // DeleteRouteEntitiesBySizeChange sets this same
                                                // flag on a port after it removes that port's route.
                                                if (item != null && item.ConnectEnd)
                                                {
                                                    // Backup runs before every generated route, so each
                                                    // addition starts from a saved state.
                                                    this.Backup();
                                                    // The new route node is attached at this chained
                                                    // item, and WorkID records the part it came from.
                                                    node3 = this.AddRouteNode_ChainedItem( node2, item);
                                                    node3.WorkID = entity2.ID;

                                                    sub = FindPartsSubSet( node2, sub);
                                                    // CreateMvRoute builds the route from the new node,
                                                    // using the part subset found for node2.
                                                    this.CreateMvRoute( node3, sub, null, ref lastEndFlag);
                                                    // node4 is the main node at the far end of the new
                                                    // route. Its joint is rebuilt and its work data
                                                    // cleared, so temporary data does not carry into
                                                    // later steps.
                                                    node4 = node3.GetMainNodeOfOtherMainNodeSide( node2);
                                                    if (node4 != null)
                                                    {
                                                        this.CreateJoint( node4,null);
                                                        node4.ClearWorkData();
                                                    }

                                                    node3.ClearWorkData();
                                                    // Flagging the new route node RemakeDelete lets
                                                    // ReplacePointContainerNoReviceFlow collect it. It
                                                    // then hands the node to
                                                    // DeleteRouteEntitiesBySizeChange, which removes it
                                                    // if it ends at a dangling terminal.
                                                    node3.FlagOr = ContainerNode.WorkFlag.RemakeDelete;


                                                }
                                            }
                                            // The movement direction from before the joint rebuild
                                            // is kept so the code can tell whether CreateJoint
                                            // turned the part around.
                                            Point v1 = node2.Movement.Vector;

                                            this.CreateJoint( node2, null);

                                            Point v3 = node2.Movement.Vector;
                                            bool reverse = true;
                                            // The reverse flag is toggled and the joint built
                                            // again in two cases: the new direction is not
                                            // parallel to the old one, or it is parallel but its
                                            // component along the old one is zero or negative.
                                            // Example: old (1,0,0) and new (-1,0,0) give component
                                            // -1, so the part is reversed; new (1,0,0) gives 1 and
                                            // is kept.
                                            if (v3.IsParallel(v1))
                                            {
                                                Point v2 = node2.Movement.Vector;
                                                reverse = v2.ComponentsOfVector(v1) <= 0;
                                            }
                                            if (reverse)
                                            {
                                                node2.Movement.Set(!node2.Movement.ReverseFlag);
                                                this.CreateJoint( node2,null);
                                            }
                                        }
                                    }

                                    


                                    // Work data is cleared for each qualifying neighbour,
                                    // including laceway and busduct parts skipped above.
                                    node2.ClearWorkData();
                                }

                            }
                            node2 = node.GetMainNodeOfBranchSide();
                        }
                    }
                    else if (node.Movement.CanChangeParts())
                    {
                        // A resized non-route part: main nodes are checked against their routes,
                        // and other nodes simply drop out of the result.
                        if (node.IsMainNode())
                        {

                            
                            // Only the first adjacent route that is in the input or on a line and
                            // passes IsUseRouteSizeNode is processed; the break at the end stops
                            // the scan.
                            for (int k = 0; k < node.ParentNodeCount + node.BranchNodeCount; k++)
                            {
                                node2 = node.GetRouteNode(k);
                                
                                if (node2 != null && (ents.Contains(node2.ID) || onLineIDs.Contains(node2.ID)) && IsUseRouteSizeNode( entity, node,  node2))
                                {
                                    // The part itself moves from the result to removeEntities,
                                    // together with any notch nodes around it that are still in
                                    // the result.
                                    removeEntities.Add(endData[node.ID]);
                                    endData.Remove(node.ID);
                                    boundaryNodes = node.GetAroundNotchNodes();
                                    if (boundaryNodes != null && boundaryNodes.Count > 0)
                                    {
                                        for (int index = 0; index < boundaryNodes.Count; index++)
                                        {
                                            DbEntity outEntity=endData[boundaryNodes[index].ID];
                                            if (outEntity != null)
                                            {
                                                removeEntities.Add(outEntity);
                                                endData.Remove(outEntity.ID);
                                            }

                                        }
                                    }

                                    if (entity.ChainedItems != null && entity.ChainedItems.Count > 0)
                                    {
                                        // allConnect controls the joint rebuild after the item
                                        // loop. Parts whose items are all connected, and flanges,
                                        // keep their joint untouched.
                                        bool allConnect = entity.ChainedItems.IsAllConnect() || entity.IsFlange();
                                        for (int i = 1; i < (entity.ChainedItems.Count + 1); i++)
                                        {
                                            item = entity.get_ChainedItem((short)i);
                                            if (item != null)
                                            {
                                                if (item.ConnectEnd)
                                                {
                                                    // These are the same exclusions as for route
                                                    // neighbours, except that on a shape-B node only
                                                    // item 1 is skipped, not the whole part.
                                                    if (!entity.IsFlange() && !(node.IsShapeB() && item.No == 1) && !entity.IsCubeCylinderCanvas() && !entity.IsCubeCylinderHopper() && !(entity.IsElLaceway() && node.IsShapeX()) && !(entity.IsElBusduct() && node.IsShapeX()))
                                                    {
                                                        this.Backup();
                                                        node3 = this.AddRouteNode_ChainedItem(node, item);
                                                        node3.WorkID = entity.ID;

                                                        sub = FindPartsSubSet( node, sub);
                                                        FacilityEntity enRoute = this.CreateMvRoute(node3,  sub, null, ref lastEndFlag);
                                                        node4 = node3.GetMainNodeOfOtherMainNodeSide( node);
                                                        if (node4 != null)
                                                        {
                                                            this.CreateJoint( node4,null);
                                                            node4.ClearWorkData();
                                                        }

                                                        node3.ClearWorkData();
                                                        node3.FlagOr = ContainerNode.WorkFlag.RemakeDelete;

                                                        // The generated route is added to the result only
                                                        // when IsSameSizeChainedItemNo accepts this item.
                                                        if (enRoute != null)
                                                        {
                                                            if (IsSameSizeChainedItemNo(item.No, node, entity, false) == true)
                                                            {
                                                                endData.Add(enRoute);


                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // For a connected item with a same-size match, the
                                                    // route beyond that port joins the result when all
                                                    // of these hold: it is not already selected or on a
                                                    // line, it has no displayed primitive, and it ends
                                                    // at a terminal.
                                                    if (IsSameSizeChainedItemNo(item.No, node, entity, false) == true)
                                                    {

                                                        //選択したスプール以外に取り出しごとに同じサイズのスプールがついていた場合に不要なROUTEを削除する。

                                                        List<ContainerNode> nodes=node.GetNodesOfPortNoSide(item.No);



                                                         // The last node of the port-side chain is the one
                                                         // whose entity is tested as the route.
                                                         if(nodes!=null && nodes.Count > 0 && ents.Contains(nodes[nodes.Count-1].ID) == false && onLineIDs.Contains(nodes[nodes.Count - 1].ID)==false)
                                                        {
                                                            FacilityEntity routeEntity=this.FindFacilityEntity(nodes[nodes.Count - 1]);


                                                            if (routeEntity!=null && routeEntity.IsRoute() && routeEntity.IsDisplayPrimitive()==false)
                                                            {
                                                                
                                                                ContainerNode nodeS0=nodes[nodes.Count-1].GetMainNodeOfOtherMainNodeSide(node);
                                                                // The terminal test is a far main node with ID 0 and
                                                                // exactly one connection.
                                                                // DeleteRouteEntitiesBySizeChange uses the same test
                                                                // for the end it removes.
                                                                if(nodeS0!=null && nodeS0.ParentNodeCount + nodeS0.BranchNodeCount == 1 && nodeS0.ID==0)
                                                                {
                                                                    endData.Add(routeEntity);
                                                                }
                                                            }
                                                        }


                                                    }
                                                    else
                                                    { 
                                                    
                                                        // When sizes differ, a selected or on-line route
                                                        // from this port that ends at such a terminal moves
                                                        // from the result to removeEntities. Item 1 on a
                                                        // shape-B node is exempt.
                                                        if((node.IsShapeB() && item.No == 1)==false)
                                                        {
                                                            //選択したスプール以外に取り出しごとに同サイズのスプールがついていない場合はルートを削除


                                                            List<ContainerNode> nodes = node.GetNodesOfPortNoSide(item.No);



                                                            if (nodes != null && nodes.Count>0)
                                                            {
                                                                if (ents.Contains(nodes[nodes.Count-1].ID) || onLineIDs.Contains(nodes[nodes.Count - 1].ID))
                                                                { 
                                                                
                                                                    FacilityEntity routeEntity = this.FindFacilityEntity(nodes[nodes.Count - 1]);
                                                                    if (routeEntity != null && routeEntity.IsRoute() && routeEntity.IsDisplayPrimitive() == false)
                                                                    {
                                                                        ContainerNode nodeS0 = nodes[nodes.Count - 1].GetMainNodeOfOtherMainNodeSide(node);
                                                                        if (nodeS0 != null && nodeS0.ParentNodeCount + nodeS0.BranchNodeCount == 1 && nodeS0.ID == 0)
                                                                        {

                                                                            removeEntities.Add(routeEntity);
                                                                            endData.Remove(routeEntity.ID);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                       
                                                    }
                                                }
                                            }
                                        }

                                        // After the items, the part's joint is rebuilt with the
                                        // same direction check used for route neighbours.
                                        if (allConnect == false)
                                        {

                                            Point v0 = node.Movement.Vector;

                                            this.CreateJoint( node,null);

                                            Point v1 = node.Movement.Vector;
                                            bool reverse = true;
                                            if (v1.IsParallel(v0))
                                            {
                                                Point v2 = node.Movement.Vector;
                                                reverse = v2.ComponentsOfVector(v0) <= 0;
                                            }
                                            if (reverse)
                                            {
                                                node.Movement.Set(!node.Movement.ReverseFlag);
                                                this.CreateJoint( node,null);
                                            }
                                        }
                                    }
                                    // Clearing work data and breaking ends processing of this part
                                    // after its first matching route.
                                    node.ClearWorkData();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A changeable node that is not a main node is removed from the result
                            // outright.
                            DbEntity outEntity = endData[node.ID];
                            if (outEntity != null)
                            {
                                removeEntities.Add(outEntity);
                                endData.Remove(outEntity.ID);
                            }
                        }

                    
                    }

                    
                }

                
            }


            // GC.KeepAlive keeps this container reachable until the method returns.
            GC.KeepAlive(this);
            return endData;
        }


        public DbEntities AddRouteEntitiesBySizeChange(DbEntities ents)
        {

            // The removal set is dropped here; this overload returns only the kept entities.
            DbEntities a = null;

            return this.AddRouteEntitiesBySizeChange(ents, ref a);

        }


        #endregion


       
        #region DeleteRouteEntitiesBySizeChange メソッド

        /// <summary>
        /// サイズ変更により最短距離でルート削除後編集
        /// </summary>
        private void DeleteRouteEntitiesBySizeChange( List< ContainerNode> list)
        {
            // A null or empty list does nothing.
            if (list == null || list.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }


            ContainerNode node2;
            FacilityEntity entity;
            List<ContainerNode> nodes1, nodes2, nodes3;
            // Each route node in the list is checked for a dangling end on either side. Non-route
            // nodes are ignored.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].IsRoute())
                {

                    // The parent side is tested first. If its chain ends in a node with ID 0 and
                    // one connection, that chain becomes nodes3 (the side to remove) and the
                    // branch-side chain becomes nodes1 (the side to keep).
                    nodes1 = list[i].GetNodesToMainNodeOfParentSide();
                    if (nodes1 != null && nodes1.Count >1 && nodes1[nodes1.Count-1].ParentNodeCount + nodes1[nodes1.Count - 1].BranchNodeCount == 1 && nodes1[nodes1.Count - 1].ID==0)
                    {
                        nodes3 = nodes1;



                        nodes1 = list[i].GetNodesToMainNodeOfBranchSide();

                    }
                    else
                    {
                        // Otherwise the branch side is the candidate. It is dropped unless it has
                        // at least two nodes and ends in the same kind of terminal.
                        nodes3 = list[i].GetNodesToMainNodeOfBranchSide();

                        if (nodes3 == null || nodes3.Count < 2)
                        {
                            nodes3 = null;
                        }
                        else
                        {
                            if (nodes3[nodes3.Count - 1].ParentNodeCount + nodes3[nodes3.Count - 1].BranchNodeCount != 1 || nodes3[nodes3.Count - 1].ID != 0)
                            {
                                nodes3 = null;
                            }
                        }


                    }



                    // Both sides need at least two nodes. A route with no dangling end, or with a
                    // kept side that is too short, is left alone.
                    if (nodes3 != null && nodes3.Count > 1 && nodes1!=null && nodes1.Count >1)
                    {
                        // When the kept end is a proxy, the loop body runs once. The node beyond
                        // it, reached from the last pair in nodes1, is appended if it is a flange,
                        // so the flange becomes the kept end.
                        if (nodes1[nodes1.Count - 1].Movement.IsProxy())
                        {
                            
                            for (int m = nodes1.Count - 1, n = nodes1.Count - 2;; m--, n--) { node2 = nodes1[m].GetNodeToBranchingNodeOfOtherNodeSide(nodes1[n]);if (node2!=null && this.IsFlangeEntity(node2)) nodes1.Add(node2); break; }
                        }


                        // Reversing makes nodes1 start at the kept part. Appending nodes3 without
                        // its first element then gives one chain running from the kept part to the
                        // dangling terminal.
                        nodes1.Reverse();



                        nodes3.RemoveAt(0);
                        nodes1.AddRange(nodes3);



                        // The port number is read before removal, because the loop below deletes
                        // nodes1[1], the node that identifies the port.
                        int portNo = nodes1[0].GetPortNo(nodes1[1]);
                        if (nodes1.Count > 1)
                        {
                            // Each pass removes the neighbour of the kept node, down to and
                            // including the last node, until only the kept node remains. A chain
                            // of five nodes takes four passes.
                            do
                            {
                                this.RemoveNodeIncludeLastNode(nodes1[0] ,nodes1[1]);
                                nodes1.RemoveAt(1);
                            }
                            while (nodes1.Count > 1);
                        }
                        // The freed port is marked ConnectEnd on the kept part, its movement is
                        // reset, and the port number is removed from its PortNo collection.
                        entity = FindFacilityEntity(nodes1[0]);
                        if (entity != null)
                        {
                            entity.SetConnectEnd((short)portNo, true);
                        }
                        nodes1[0].Movement.Set(false);

                        nodes1[0].PortNo.Remove((short)portNo);


                        

                    }


                }
                

            }
            GC.KeepAlive(this);


            



        }

        #endregion

        #region ReplacePointContainerNoReviceFlow メソッド

        /// <summary>
        /// コンテナーのリビジョンフロー用の点入れ替え
        /// </summary>
        public bool ReplacePointContainerNoReviceFlow(DbEntities entities, ContainerNode.WorkFlag workFlag, bool fittingRoute)
        {

            // The backup, editing mode and default duct parameter flag frame the whole rebuild.
            // The last two are switched off again before returning.
            base.Backup();
            EditingModuleAllEntity(true);
            DuctJoint.UseDefaultDuctParameter = true;
            // ductFlag becomes true if any input is a duct, or an electric part other than a pipe
            // or cable pipe. It is passed to every FittingRoute call.
            bool ductFlag = false;
            

            ContainerNode node, node2;
            List<ContainerNode> nodes = null;
            List<ContainerNode> routeNodes = null;
            FacilityEntity entity;
            List<ContainerNode> list3;

            // Nodes flagged for a size remake are collected here and later passed to
            // AwayHopperFromWedge.
            Dictionary<ContainerNode, bool> wedgeHopperDeleteDic = new Dictionary<ContainerNode, bool>();
            // The equal-side settings are read before any node changes and written back after the
            // nodes are processed.
            Dictionary<uint, EqualSideFlag> equalSideDictionary = GetEqualSideDictionary();

            if (entities != null && entities.Count > 0)
            {
                nodes = new List<ContainerNode>();
                routeNodes = new List<ContainerNode>();
                foreach (DbEntity ent in entities.Values)
                {
                    entity = ent as FacilityEntity;
                    if (entity != null)
                    {


                        // A size remake clears UnfixedSize on every input entity.
                        if (ContainerNode.IsOnRemakeSize(workFlag))
                        {
                            entity.UnfixedSize = false;
                        }


                        if (entity.IsDuct()||(entity.IsElectric()&&!entity.IsElPipe()&&!entity.IsElCablePipe()))
                        {
                            ductFlag = true;
                        }


                        node = GetNode(ent.ID);
                        if (node != null)
                        {
                            if (node.Movement.IsRoute())
                            {
                                routeNodes.Add( node);
                            }


                            // SetRemakeFlag_AroundNode receives workFlag and fills the shared
                            // nodes list that the loop below processes.
                            node.SetRemakeFlag_AroundNode(workFlag, ref nodes);
                        }
                    }
                }

                

               // The input route nodes are passed as one group, before any trimming.
               this.JointUnfixedSizeChange(routeNodes);


                foreach (ContainerNode rmNode in nodes)
                {
                    if (rmNode.IsOnRemakeSize()) wedgeHopperDeleteDic[rmNode] = true;



                    // Route nodes in the gathered list are skipped here. A changeable part is
                    // re-origined and trimmed; an unchangeable part, when fittingRoute is set, has
                    // its routes refitted instead.
                    if (!rmNode.Movement.IsRoute())
                    {
                        if (rmNode.Movement.CanChangeParts())
                        {
                            this.SetOrignPoint( rmNode);
                            TrimNode( rmNode);
                        }
                        else if (fittingRoute)
                        {
                            for (int i = 0; i < rmNode.ParentNodeCount + rmNode.BranchNodeCount; i++)
                            {
                                // Only neighbours with a port number of zero or more are refitted.
                                if (rmNode.GetPortNo(rmNode.get_Node(i)) >= 0)
                                {

                                    
                                    List<ContainerNode> nodesS=rmNode.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(rmNode);

                                    // FittingRoute takes the first two nodes of the chain, so
                                    // chains shorter than two are skipped. The shift comes from
                                    // GetBetweenMoveVector over the whole chain.
                                    if (nodesS != null && nodesS.Count >=2)
                                    {
                                        Point Between=GetBetweenMoveVector(nodesS);


                                        FittingRoute(nodesS[0],nodesS[1],Between, ductFlag,false);
                                        
                                    }



                                }
                            }
                        }
                    }
                }


            }

            // RemakeDelete nodes, including the routes marked by AddRouteEntitiesBySizeChange, are
            // gathered before parts are rebuilt, so every cleanup step below receives the same
            // list.
            List<ContainerNode> allNodes = this.nodes.GetAllNodes();
            List<ContainerNode> remakeDeleteNodes = new List<ContainerNode>();
            if (allNodes != null && allNodes.Count > 0)
            {
                for (int i = 0; i < allNodes.Count; i++)
                {
                    if (allNodes[i].IsOnRemakeDelete())
                    {
                        remakeDeleteNodes.Add(allNodes[i]);
                    }
                }
            }


            

            if(equalSideDictionary!=null && equalSideDictionary.Count>0)
            {
                this.SetEqualSideDictionary(equalSideDictionary);
            }



            









            // Parts are built, unneeded hoppers and sockets at RemakeDelete nodes are removed, and
            // parts are built again before wedge hoppers are moved.
            this.CreateParts(0u, null, false);
            this.RemoveUnnecessityHopper(remakeDeleteNodes);
            this.RemoveUnnecessitySocket(remakeDeleteNodes);
            this.CreateParts(0u, null, false);

            AwayHopperFromWedge(wedgeHopperDeleteDic);



            
            // Dangling routes are deleted only after the part builds above, and
            // SeparateCreateParts runs afterwards.
            DeleteRouteEntitiesBySizeChange(remakeDeleteNodes);
            this.SeparateCreateParts();



            DuctJoint.UseDefaultDuctParameter = false;
            EditingModuleAllEntity(false);

            // Every path returns true.
            return true;
        }

        #endregion



        #region CreateRouteContainer メソッド

        /// <summary>
        /// 最短コネクター追加・サイズ変更時、短距離ルート表示用の作図処理
        /// </summary>
        public void CreateRouteContainer(uint entityID)
        {
            DbEntities output = new DbEntities();



            // A missing node leaves the container unchanged and takes no backup.
            ContainerNode node = GetNode(entityID);
            if (node != null)
            {
                Backup();
                // A route node is flagged itself; for a part, each adjacent route is flagged, so
                // CreateParts_Route rebuilds the routes touching it.
                if(node.IsRoute())
                {
                    node.FlagOr= ContainerNode.WorkFlag.RemakeUnconditional;
                }
                else
                {
                    for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                    {
                        ContainerNode routeNode = node.GetRouteNode(i);
                        if (routeNode != null) routeNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                    }
                }


                bool waterHammerp = false;


                
                // Builds route parts for the nodes flagged RemakeUnconditional above.
                this.CreateParts_Route(0u, null, true, true, ref waterHammerp );
                

            }

        }

        #endregion


        #region ChangeRouteSizeContainer メソッド

        /// <summary>
        /// 最短方向距離でルート作成処理後のサイズ変更
        /// </summary>
        public void ChangeRouteSizeContainer(FacilityEntity entity, string name, string value, params short[] nums)
        {
            // Nothing happens without an entity, at least one port number, and a non-empty name
            // and value.
            if (entity == null || nums == null || nums.Length==0 || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(value))
            {
                GC.KeepAlive(this); return;
            }


            // Backup runs before the node checks, so an early return below still leaves a
            // snapshot.
            Backup();
            ContainerNode node = this.GetNode(entity.ID);
            // Route nodes and the two bend types are not handled. The exact type comparison means
            // subclasses of those bends are not excluded.
            if (node == null || node.Movement.IsRoute() || entity.GetType() == typeof(ElPipeBend) || entity.GetType() == typeof(PipeBend))
            {
                GC.KeepAlive(this); return;
            }


            List<ContainerNode> nodes;
            FacilityEntity entity2;
           

            Point vector = entity.BasePoint;
            // The node's movement is reset to the entity's base point and flagged Remake before
            // its ports are visited.
            node.Movement.Set(vector);
            node.Flag = ContainerNode.WorkFlag.Remake;
            bool isSet = false;
            bool lineFlag = false;
            string s;
            Point v;
            ChainedItem item;
            string value2;

            // nums holds chained item numbers; each one selects a port whose route gets the new
            // parameter.
            for (int i = 0; i < nums.Length; i++)
            {
                s = name;
                v = new Point(0, 0, 0);
                item = entity.get_ChainedItem(nums[i]);
                if (item != null)
                {
                    // For width and height, v is the port's matching axis. Any other name leaves v
                    // empty, so the name is never swapped.
                    if ("Duct_RealW" == name)
                    {
                        v = item.YVector;
                    }
                    if ("Duct_RealH" == name)
                    {
                        v = item.Normal;
                    }
                }
                nodes = node.GetNodesOfPortNoSide(nums[i]);

                if (nodes != null && nodes.Count > 1)
                {
                    // A wedge node does not resize the route it hangs from.
                    if (node.IsWedgeNode() && ReferenceEquals(node.GetWedgeParentRouteNode(),nodes[nodes.Count-1]))
                    {
                        continue;
                    }
                    // The parameter name follows the route's own axes. If the route's YVector is
                    // parallel to v, width is set; if its normal is parallel to v, height is set.
                    // Example: Duct_RealW on a port whose YVector is parallel to the route's
                    // Normal writes Duct_RealH on that route.
                    Point yv= nodes[nodes.Count - 1].Movement.YVector;
                    if (yv.IsParallel(v) && !(v.IsEmpty()))
                    {
                        s = "Duct_RealW";
                    }
                    Point nv= nodes[nodes.Count - 1].Movement.Normal;
                    if (nv.IsParallel(v) && !(v.IsEmpty()))
                    {
                        s = "Duct_RealH";
                    }

                    // The start of the route's lower line is saved so the code can detect whether
                    // the parameter change shifts it.
                    Line line1 = nodes[nodes.Count - 1].Movement.GetLowerLine();
                    Point vector2 = line1.S;


                    entity2=this.FindFacilityEntity(nodes[nodes.Count - 1]);
                    if (entity2 != null && entity2.IsRoute()&&(entity2.IsDisplayPrimitive()==false || entity2.IsNeck()))
                    {
                        value2 = null;

                        // The parameter is written only when it differs from value; a failed read
                        // counts as different.
                        if (!entity2.GetParameter(s, ref value2) || value2 != value)
                        {


                            isSet = true;
                            entity2.SetParameter(s, value);

                            int secondLastIndex;
                            int lastIndex;
                            // The main node beyond the far end of the route is flagged RemakeSize
                            // when its movement is parallel.
                            secondLastIndex = nodes.Count - 2; lastIndex = nodes.Count - 1; { ContainerNode node1 = nodes[lastIndex].GetNodeToBranchingNodeOfOtherNodeSide(nodes[secondLastIndex]); if (node1 != null) node1 = node1.GetMainNode(); if (node1 != null && node1.Movement.IsParallel()) node1.Flag = ContainerNode.WorkFlag.RemakeSize; };

                            Line line2 = nodes[nodes.Count - 1].Movement.GetLowerLine();
                            // A nonzero distance from the saved start point to the new lower line
                            // means the route moved, so the part is re-origined and trimmed after
                            // the loop.
                            if (!Calc.IsNearZero(line2.Distance(vector2)))
                            {
                                lineFlag = true;
                            }
                        }
                    }
                }
            }
            if (lineFlag) { SetOrignPoint(node); TrimNode(node); }
            // If no route parameter changed, the node is left flagged Remake.
            if (!isSet) node.Flag = ContainerNode.WorkFlag.Remake;



            GC.KeepAlive(this);
        }

        #endregion

        #region ChangeDiffuserSizeContainer メソッド

        /// <summary>
        /// 最短方向距離でルート作成処理後のディフューザーオフセット変更
        /// </summary>
        public void ChangeDiffuserSizeContainer(FacilityEntity entity, ChainedItem item)
        {
            // A null entity or a missing node does nothing.
            if (entity != null)
            {
                ContainerNode node = GetNode(entity.ID);

                if (node == null)
                {
                    GC.KeepAlive(this); return;
                }
                // Only the first route node around the part is considered, and only if it is a
                // route.
                ContainerNode diffuserNode = node.GetRouteNode(0);



                if (diffuserNode != null && diffuserNode.IsRoute())
                {
                    if (item != null)
                    {


                        Line line1 = diffuserNode.Movement.GetLine();

                        Line line2 = diffuserNode.Movement.GetLine();

                        // The offset is the route line's start projected onto the chained item,
                        // minus that start. For a start of (0,0,5) that projects to (0,0,3), the
                        // offset is (0,0,-2).
                        Point vector2 = item.Project(line2.S) - line1.S;
                        // A near-zero offset returns without a backup or any change.
                        if (vector2.IsNear())
                        {
                            GC.KeepAlive(this);
                            return;
                        }
                        Backup();
                        // After the route moves, the main nodes on both of its sides are
                        // re-origined and trimmed, and the route is flagged RemakeSize.
                        MoveNode(diffuserNode, vector2);
                        SetOrignPoint(diffuserNode.GetMainNodeOfParentSide());
                        TrimNode(diffuserNode.GetMainNodeOfParentSide());
                        SetOrignPoint(diffuserNode.GetMainNodeOfBranchSide());
                        TrimNode(diffuserNode.GetMainNodeOfBranchSide());
                        diffuserNode.Flag = ContainerNode.WorkFlag.RemakeSize;
                        GC.KeepAlive(this);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        #endregion
    }
}
