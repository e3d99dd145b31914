/*
 * Removes parts from the container's node graph and repairs the graph around them. RemovePart
 * wraps one entity in a collection for the DeletePart overload, and RemoveFlange deletes a
 * line-end flange and flags its route for rebuild. The main DeletePart first unlinks single lines.
 * For each node to delete it flags the neighbours for reshaping, then detaches or reconnects them
 * according to whether the node is a notch, a route, a cell fitting or another part, and deletes
 * its database entity. Fix-up passes then run over the touched nodes, the remaining nodes are
 * split into new containers and their joints are restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities.FacilityItems;
using ValleLia.Shading;
using ValleLia.Tools;
/// <summary>
/// 付随処理
/// </summary>
  
namespace ValleLia.Entities.Facility{
    /// <summary>
    /// コンテナ部品削除
    /// </summary>
    public partial class Container : SystemEntity,IFireCompartmentRoute,IMove{

        /// <summary>
        /// Calls the DeletePart overload with a one-entity collection; newEnts only fills the ref
        /// parameter and is not returned, so callers see just the boolean.
        /// </summary>
        public bool RemovePart(DbEntity entity)
        {
            DbEntities			delEnts			=	null;
            DbEntities			newEnts			=	null;
            delEnts			=	new DbEntities();
            newEnts			=	new DbEntities();

            delEnts.Add(entity);
            GC.KeepAlive(this);
            return  DeletePart(delEnts,ref newEnts);
        }

        /// <summary>
        /// フランジ削除
        /// </summary>
        public uint RemoveFlange(DbEntity entity)
        {
            // Returns 0 when nothing is removed: no entity, no node list, no node, a neighbour
            // count other than one, or no route found.
            uint			retID		=	0;
            if(entity!= null && Nodes != null) {
                ContainerNode			flangeNode		=	GetNode(entity.ID);
                if(flangeNode != null) {
                    // A removable flange sits at a line end, with one parent and no branch or one
                    // branch and no parent; one parent plus one branch sums to 2 and is refused.
                    if(flangeNode.ParentNodeCount + flangeNode.BranchNodeCount != 1) {
					   GC.KeepAlive(this);
                       return 0;
					}
					
                    // The route's ID is captured before DeleteEntity so it can be returned as the
                    // route the flange was attached to.
                    ContainerNode		routeNode		=	flangeNode.GetRouteNode(0);
                    if(routeNode != null) {
                        Backup();
                        retID			=	routeNode.ID;
                        DeleteEntity(flangeNode); 
                        // RemakeUnconditional makes the following CreateParts rebuild that route.
                        routeNode.FlagOr	=	ContainerNode.WorkFlag.RemakeUnconditional;
                        CreateParts(0,null);
                    }
                }
                return retID;

            }else return 0;
        }
        /// <summary>
        /// 削除
        /// </summary>
        public bool	DeletePart(DbEntities  ents,ContainerNodeCollection allNodes,ContainerNodeCollection deleteNodes,bool  routeBranchin,ref DbEntities newContainer)
        {
            // Reused by the two-neighbour rejoin steps in the cell and changeable-part cases and
            // reset before each use.
            ContainerNode				branchRoute		=	null;
            ContainerNode				parentRoute		=	null;


			
			// The dictionary of all nodes is built once, before any links are cut, and passed to
			// every DeleteSingleLine call.
			ContainerNodeDictionary		dicAllNode		=	allNodes.GetDictionary();

		    foreach(ContainerNode w1 in deleteNodes) 
			{
				var				node		=	w1;
				
				// Every node to delete goes through DeleteSingleLine before the next loop detaches
				// any neighbour.
				DeleteSingleLine(node,deleteNodes,dicAllNode);
            }
			// parentDics holds surviving neighbours detached from a removed notch and is checked
			// for empty nodes after the loop; branchDics holds nodes tilted when a cell fitting is
			// removed.
			var			parentDics			=	new ContainerNodeCollection();
			var			branchDics			=	new ContainerNodeCollection();
			
			// A copy of deleteNodes; a kept cell node is removed from it before it is passed to
			// TiltNodesChildByDelete.
			var			deleteChildren		=	new ContainerNodeCollection(deleteNodes);

			 foreach(ContainerNode w1 in deleteNodes) 
			 {
			   ContainerNode			node		=	w1;
				
				// Neighbours on both sides are flagged RemakeShape before any link is cut, because
				// after RemoveOfNodeSide they can no longer be reached from this node.
				if(node.Parent		!= null) 
					node.Parent.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeShape);

				if(node.BranchNodeCount		>	0) {
				  foreach (var w2 in node.Branches)
				   { 
					 var   brn		=	w2;					
					 brn.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeShape);
				   } 
				}

  			   bool					isDeleteOnly	=	false;
							
               // First case: a node removed on remake. If routeBranchin keeps a route branch,
               // isOnNodeThen stays set, so the node stays in allNodes and falls through to the
               // later cases.
               if(node.IsOnRemakeDelete())
			   {
						bool						isOnNodeThen		=	false;	
				
                        // i advances only when a neighbour stays linked; removing a link shrinks
                        // the list, so the same index then points at the next neighbour.
                        for(var i = 0; i < node.NodeCount; ) 
						{
								ContainerNode			nodeBr		= node.get_Node(i);
		
								// befBrMain is the main side passed to ReviseNotchNodeEdge. If the
								// neighbour is an unnamed two-node proxy next to a notch and the
								// node beyond it is also a notch, the proxy is looked through:
								// that node becomes the neighbour to repair and the proxy becomes
								// befBrMain.
								ContainerNode			befBrMain	=	node;
								
								//[分岐の器具削除になる場合  存在しないルートへ接続する。
								if(nodeBr != null && nodeBr.ID == 0 && nodeBr.Movement.IsProxy() &&
								   node.Movement.IsNotch() && nodeBr.NodeCount == 2) {
								   ContainerNode		nextBranchNode	=	nodeBr.GetNodeToBranchingNodeOfOtherNodeSide(node);
								   
                                   if(nextBranchNode	?.Movement.IsNotch()	??	false)	   
								   {
									   befBrMain	=	nodeBr;
									   nodeBr		=	nextBranchNode;
								   }
								}

							   
							    // Neighbours that are themselves being deleted stay linked here
							    // and are stepped past.
							    if(!deleteNodes.Contains(nodeBr)) 
								{
							       // With routeBranchin, a route being deleted keeps turnable,
							       // changeable neighbours that are not module-and-route nodes,
							       // and marks isOnNodeThen.
							       if(routeBranchin && node.IsRoute() &&	
									  !IsModuleNodeAndRouteNode(nodeBr) && nodeBr.Movement.CanChangeParts() && nodeBr.Movement.CanTurn()) 
								   {
								       isOnNodeThen	=	true;
								       i			=	i + 1;
							           continue;
							       }
							
									//継ぎますTパートの検出をする。
						             var							neoNodes		=	null as   System.Collections.Generic.List<ContainerNode>;	
									//ルートの部分になるなら、並列部分と共にが繋がる[分岐の器具] 
									neoNodes	=	ReviseRouteNodeEdge(nodeBr,node);
									// The revise calls are tried in the order route, bend, wedge,
									// notch; the first that returns any nodes adds them to
									// allNodes, and no later call runs.
									if(neoNodes?.Count		>	0)	
									{
								
										allNodes.Add(neoNodes);
										
									}else
									{
                                        //分岐の場合、繋がりを連結するもしく、＋（１）の[分岐の器具]を削除する。
									        neoNodes	=	ReviseBendNodeEdge(nodeBr,node);
									        // neoNodes is reassigned by the bend, wedge and
									        // notch revise calls, so each check tests that
									        // call's result.
									        if(neoNodes?.Count		>	0)	
								 		       allNodes.Add(neoNodes);
										else{
										//リダイレクトルートの部分になるなら、並列部分と共に[分岐の器具] 
										neoNodes	=	ReviseWedgeNodeEdge(nodeBr,node);
										if(neoNodes?.Count		>	0)	
										{
								
										allNodes.Add(neoNodes);
										
										}else
										{
										//分岐部分になるなら繋がが削除される[分岐の器具] 
                                           neoNodes	=	ReviseNotchNodeEdge(nodeBr, befBrMain, deleteNodes);
										   if(neoNodes?.Count		>	0)	
											 allNodes.Add(neoNodes);
										 else{
									         // When no revise applies, the port number and both
									         // directions of the link are removed, so the list
									         // shrinks and i stays.
									         RemovePortNo(nodeBr,node);
							    	         
									         nodeBr.RemoveOfNodeSide(node);
									         node.RemoveOfNodeSide(nodeBr);
									         
									         // A changeable neighbour that is not a route gets
									         // Movement.Set(false); if it has no entity ID, its
									         // route neighbours that are not being deleted are
									         // forced to rebuild.
									         if(!nodeBr.Movement.IsRoute() && nodeBr.Movement.CanChangeParts()) 
											 {
									             nodeBr.Movement.Set(false);
									             
									             if(nodeBr.ID	==	0)
												 {
									                for(int j = 0;j < nodeBr.NodeCount;j++)
													{
									                    if(nodeBr.get_Node(j).IsRoute() && !deleteNodes.Contains(nodeBr.get_Node(j)))
									                        nodeBr.get_Node(j).FlagOr	=	ContainerNode.WorkFlag.RemakeUnconditional;
									                }

									             }
									            
									         }
									         
									         // Each detached neighbour is recorded once for the
									         // empty-node check after the loop.
									         if(!parentDics.Contains(nodeBr))
									             parentDics.Add(nodeBr);
									     }
								     }
								    }
								    }
							    }else {
								    i							=	i + 1;	
								    continue;
							    }
					   }
					   
				       // With no route branch kept, the node leaves allNodes and isDeleteOnly
				       // skips the route, cell and other-part cases below.
				       if(!isOnNodeThen) {
					       allNodes.Remove(node);
					       isDeleteOnly	=	true;
				       }
				}
			    //２．ルートパートを削除する場合
				if(!isDeleteOnly && node.Movement.IsRoute() ) 
				{
                    // Second case: a route node. Each neighbour that is not being deleted is
                    // unlinked in both directions, and a changeable neighbour then tries to bridge
                    // the gap.
                    for(int i = 0;i < node.NodeCount;)
					{
                       ContainerNode		nodeBr		= node.get_Node(i);
                       if(!deleteNodes.Contains(nodeBr)) {

						    RemovePortNo(nodeBr,node);
							    	         
							node.RemoveOfNodeSide(nodeBr);
							nodeBr.RemoveOfNodeSide(node);
							
                            if(nodeBr.Movement.CanChangeParts()) 
							{
							
							//分岐器具が接続されていて起こせなくする。
							     ContainerNode		brRoute		=	null as ContainerNode;
								 ContainerNode		parrentBrRoute	=	null as ContainerNode;	
								 // Only a neighbour with exactly two nodes has a pair to join. It
								 // uses the route on branch side 0 and the parent-side route,
								 // falling back to branch side 1 when there is no parent-side
								 // route; either is cleared if it is being deleted.
								 if(nodeBr.NodeCount == 2) {
								     brRoute		=	nodeBr.GetRouteNodeOfBranchSide(0);
								     parrentBrRoute	=	nodeBr.GetRouteNodeOfParentSide();
								     if(parrentBrRoute == null)
								         parrentBrRoute = nodeBr.GetRouteNodeOfBranchSide(1);
								     if(deleteNodes.Contains(brRoute))
								         brRoute = null;
								     if(deleteNodes.Contains(parrentBrRoute))
								         parrentBrRoute = null;
								 }

								 // If the two routes can be joined and the neighbour can turn,
								 // they are joined through it, and both the neighbour and brRoute
								 // leave allNodes once ConnectNode succeeds. A turnable neighbour
								 // that cannot join is reshaped and trimmed; any other neighbour
								 // gets Movement.Set(false).
								 if(IsConnectRouteNode(brRoute,parrentBrRoute)	&&	nodeBr.Movement.CanTurn())	
								 {
								     DivideNode_MaxCutLengthDuct(nodeBr , ref brRoute , ref parrentBrRoute);
								     if(ConnectNode(nodeBr,brRoute,parrentBrRoute)) 
									 {
									    allNodes.Remove(nodeBr);
									    allNodes.Remove(brRoute);
								     }
								 }else if(nodeBr.Movement.CanTurn()) 
								 {
								     nodeBr.FlagOr			=	 ContainerNode.WorkFlag.RemakeShape;  
								     SetOrignPoint(nodeBr);
                                     TrimNode(nodeBr);
                                 }else nodeBr.Movement.Set(false);
							}
						}else {
                            i								=	i + 1;		
                            continue;
						}
                    }
					
					allNodes.Remove(node);

				}else if(!isDeleteOnly)
				{
					// Third case: the node's facility entity is a Cell that is not a design
					// symbol. GetCellAnchorRoute fills cutRoutes and chiLists in step and returns
					// the index of the base route; an index outside the list takes the else
					// branch.
					Cell		facilLogo		=	this.FindFacilityEntity(node) as Cell;
					
					if(facilLogo		!=		null	 && !facilLogo.IsDesignSymbol()) 
					{
                       //循環部になるなら繋がが削除されるか、再設定される[分岐の器具]
					   var							cutRoutes		=	new System.Collections.Generic.List<ContainerNode>();
                       var							chiLists		=	new System.Collections.Generic.List<ValleLia.Entities.FacilityItems.ChainedItem>();
					   Point						removePt		=	new Point();
					   //基準になるルート抽出
					   int							baseIndex		=	GetCellAnchorRoute(node,facilLogo,deleteNodes,cutRoutes,chiLists,ref removePt);
					   if(baseIndex >= 0 && baseIndex < cutRoutes.Count) 
					   {

						   // k advances only when a neighbour's lower line passes through removePt
						   // in plan; every other neighbour is unlinked or separated without
						   // advancing k.
						   for(int k = 0;k < node.NodeCount;)
					       {
                             ContainerNode		nodeBr		= node.get_Node(k);
						     if(deleteNodes.Contains(nodeBr)) {
							    nodeBr.RemoveOfNodeSide(node);
                                node.RemoveOfNodeSide(nodeBr);
							 } else{
							     // A neighbour moving along Z, or one whose lower line misses
							     // removePt in plan, is split off by SeparateNode.
							     var					vct0		=	Point.ZVector;
							     bool							isPara0		=	Point.IsParallel(nodeBr.Movement.Vector,vct0);
							     if(!isPara0) {
							         var					_line		=	nodeBr.Movement.GetLowerVectorLine();
							         var					reverPt		=	_line.ProjectXY(removePt);

							         if(!reverPt.IsNearXY(removePt)) {
							             // A neighbour that misses removePt is also dropped from
							             // cutRoutes and chiLists together. Removing an entry
							             // below baseIndex lowers the base by one: base 2 with a
							             // match at 0 gives base 1. A match above the base leaves
							             // it unchanged.
							             for(int j = 0;j < cutRoutes.Count;j++)
							             {
							                 if(j == baseIndex) continue;
							                 if(Object.ReferenceEquals(cutRoutes[j],nodeBr))
							                 {
							                     cutRoutes.RemoveAt(j);
							                     chiLists.RemoveAt(j);
							                     if(j >= baseIndex) break;
							                     baseIndex	=	baseIndex - 1;
							                     break;
							                 }
							             }
							             
							             
							             isPara0	=	true;
							         }
							         else {
							             k	=	k + 1;
							             continue;
							         }
							     }
							     
							     var					newNode		=	SeparateNode(node,nodeBr,true);
							     if(newNode != null   ) {
							         allNodes.Add(newNode);
							     }
							 }
							 
					     }
						   
					     
                         // The kept cell node is reset to a plain node with an empty movement
                         // string, flagged RemakeShape, trimmed, then given a new origin and
                         // trimmed again.
                         SetMovement(node,"Node");
						 String							str		=	"";
						 node.Movement.Set(str);
						 node.FlagOr				=	 ContainerNode.WorkFlag.RemakeShape;
						 TrimNode(node);
						 {
						 SetOrignPoint(node);
                         TrimNode(node);
						 }
						 
						 {

						   deleteChildren.Remove(node);
						   
						   // Each other cut route is tilted by the Z difference between the base
						   // cut point and its own cut point; a base Z of 3000 and another of 2800
						   // give 200. The tilted children are collected in branchDics.
						   if(baseIndex >= 0 && baseIndex < cutRoutes.Count)
						   {
						       Point						cutPoint	=	cutRoutes[baseIndex].GetRoutePointOfNodeSide(node);
						       for(int j = 0;j < cutRoutes.Count;j++)
						       {
						          if(j == baseIndex) continue;
						          
						          var						cutPoint2	=	cutRoutes[j].GetRoutePointOfNodeSide(node);
						          var						cutChildren	=	new System.Collections.Generic.List<ContainerNode>();
									TiltNodesChildByDelete(cutRoutes[j],node,cutPoint.Z-cutPoint2.Z,deleteChildren,cutChildren);
						          branchDics.Add(cutChildren);
						      }
						  }
          				  branchRoute		=	null as ContainerNode;
             			  parentRoute		=	null as ContainerNode;    
	              		  // With exactly two neighbours the node can be merged into a run joining
	              		  // the branch and parent routes; its ID is cleared first when ents
	              		  // contains it.
	              		  if(node.NodeCount == 2) {
					          branchRoute			=	node.GetRouteNodeOfBranchSide(0);
				              parentRoute			=	node.GetRouteNodeOfParentSide();
				              if(parentRoute == null)
				                  parentRoute = node.GetRouteNodeOfBranchSide(1);
							  }
				          if(IsConnectRouteNode(branchRoute,parentRoute)) {
							   DivideNode_MaxCutLengthDuct(node , ref branchRoute , ref parentRoute);
				               if(ents != null && ents.Contains(node.ID))
				                   node.ID = 0;

				               if(ConnectNode(node,branchRoute,parentRoute)) {
				                   allNodes.Remove(node);
				                   allNodes.Remove(branchRoute);
				               }
				           }
      					 }
					   }else {

						   // Without a usable base route, each neighbour that is not being deleted
						   // is split off and the cell node leaves allNodes.
						   for(int k = 0;k < node.NodeCount;)
					       {
                             ContainerNode		nodeBr		= node.get_Node(k);
                             if(!deleteNodes.Contains(nodeBr)) {

							     var					newNode		=	SeparateNode(node,nodeBr,true);
							     if(newNode != null    ) {
							         allNodes.Add(newNode);
							     }
							     
							 }else {
                                 k	= k + 1;
							     continue;
							 }
					       }
						   allNodes.Remove(node);
					   }
					
					
                }else
				{
					// Last case: the entity is not a cell, or it is a design symbol. A
					// non-changeable part has all neighbours that are not being deleted split off
					// and is removed.
					if(!node.Movement.CanChangeParts()) {
						for(int i = 0;i < node.NodeCount;) {
						    ContainerNode		nodeBr		= node.get_Node(i);
						  
						    if(!deleteNodes.Contains(nodeBr)) {

						      var					newNode		=	SeparateNode(node,nodeBr,true);
						      if(newNode != null    ) {
						          allNodes.Add(newNode);
						      }
						      
						  }else {
						      i     = i + 1;
						      continue;
						  }
						}
						allNodes.Remove(node);
						
					}else {
						  // A changeable part drops links to deleted neighbours and splits off
						  // neighbours on port numbers above 2, so only ports up to 2 remain for
						  // the rejoin below.
						  for(var i = 0;i < node.NodeCount;) {
						     var		nodeBr		= node.get_Node(i);
						
						     if(deleteNodes.Contains(nodeBr)) {
						         nodeBr.RemoveOfNodeSide(node);
						         node.RemoveOfNodeSide(nodeBr);
						     } else if(node.GetPortNo(nodeBr) > 2) {
						
						         var				newNode		=	SeparateNode(node,nodeBr,true);
							     if(newNode != null    ) {
							         allNodes.Add(newNode);
							     }
							     
							 } else {
							     i	= i + 1;	
							     continue;
							 }
						  }
						  branchRoute		=	null as ContainerNode;
             			  parentRoute		=	null as ContainerNode;    
	              		  if(node.NodeCount == 2) {
					          branchRoute			=	node.GetRouteNodeOfBranchSide(0);
				              parentRoute			=	node.GetRouteNodeOfParentSide();
				              if(parentRoute == null)
				                  parentRoute = node.GetRouteNodeOfBranchSide(1);
						  }
						  // If the remaining routes cannot be joined, the part is dismantled the
						  // same way as a non-changeable one.
						  if(IsConnectRouteNode(branchRoute,parentRoute)) {
						      DivideNode_MaxCutLengthDuct(node , ref branchRoute , ref parentRoute);
						      if(ents != null && ents.Contains(node.ID))
						          node.ID = 0;

						      if(ConnectNode(node,branchRoute,parentRoute)) {
						          allNodes.Remove(node);
						          allNodes.Remove(branchRoute);
						      }
						  } else {

							  for(var i = 0;i < node.NodeCount;) {
								 var		nodeBr		= node.get_Node(i);
								     
								     if(!deleteNodes.Contains(nodeBr)) {
						      		   var				newNode		=	SeparateNode(node,nodeBr,true);
							           if(newNode != null   ) {
							               allNodes.Add(newNode);
							           }
									}else{
									   i      = i + 1;
		                               continue;
		                            }
						       }
						  	   allNodes.Remove(node);

						  }
					}
					
				}
				}
				// The database entity is deleted here only if ents is null or does not contain the
				// node's ID.
				if(ents == null || !ents.Contains(node.ID)) { 
			        var		ent		=	base.FindEntity(node.ID);
			        if(ent != null) ent.Delete();
				}
				    
				// The node's ID is cleared in every case, and a node left with no links leaves
				// allNodes.
				node.ID = 0;
				
				if(node.NodeCount	==	0)
					allNodes.Remove(node);
			 
			 }
			
		   // Detached neighbours left with no links get their facility joint restored to the
		   // symbol.
		   foreach(ContainerNode w1 in parentDics) 
		   {
			   var				node		=	w1;
			   if(node.NodeCount == 0) {
			       var				facilLogo		=	FindFacilityEntity(node);
			       if(facilLogo != null) this.CreateJoint_RecoverNotchToSymbol(facilLogo,node);
			   }
		   }

		   // Each node tilted by a cell removal is handled by its type. A route that cannot tilt
		   // and has zero length is deleted from its parent-side main node. A non-changeable
		   // free-size pipe cell has its chained items rebound, with any line that cannot be bound
		   // split off, and its bottom pipe height refreshed. Other non-changeable nodes get a new
		   // origin along Z with angle 180.
		   foreach(ContainerNode w1 in branchDics) 
		   { ContainerNode				node		= w1;
			 if(node.IsRoute()) {
			    if(!CanTilt(node)) {
			        var				line		=	node.Movement.GetLine();
			        if(Calc.IsNearZero(line.Length()) && node.GetMainNodeOfParentSide() != null) 
                        DeleteNode(node.GetMainNodeOfParentSide(),node,false);
			    }
			 } else if(!node.Movement.CanChangeParts()) {
			     var			entLog		=	FindFacilityEntity(node);
			     if(entLog != null && entLog.IsPipe_FreeSizeCell()) {
					 for(var i = 0;i < node.NodeCount;i++) {
                        var			nodeLine		=	node.get_Node(i).GetNodesToRouteNodeOfOtherNodeSide(node);
							if(!SetCellChainedItemNode(nodeLine,entLog)) {
								   var			seprateNode2		=	SeparateNode(nodeLine[0],nodeLine[1],false);
							       if(seprateNode2 != null  ) allNodes.Add(seprateNode2);
							}

					 }
			
					 {var		cell			=	entLog as Facility.Cell;
                      var		cellBottomPipeheight	=	0.0;
                      if(cell != null && cell.GetBottomPipeHeight(ref cellBottomPipeheight))
			              cell.CellBottomRealPipeHeight = cellBottomPipeheight;
			         }
			     }else
				 {

					var			dz		=	Point.ZVector;
					ReplaceOrignPointAndRecoverRouteToJunction(node,dz,null,180.0);
				}
				 
				 
			   }
		   }
			
			
		   // The remaining nodes are split into new containers returned through newContainer;
		   // joints are then restored for every node left here and for each facility entity in the
		   // new containers.
		   newContainer = SeparateContainer(allNodes,null);

			foreach(ContainerNode w1 in allNodes) 
			{
                var				node		=	w1;
                var				facilLogo		=	FindFacilityEntity(node);
                if(facilLogo != null ) this.CreateJoint_RecoverNotchToSymbol(facilLogo,node);
			}
			foreach(var w1 in newContainer) 
			{
			   var					ent			=	w1 as FacilityEntity;
			   if(ent != null) {
			     var					containerNode		=	ent.GetContainerNode();
			     if(containerNode != null) this.CreateJoint_RecoverNotchToSymbol(ent,containerNode);
			   }
			}

		   //ユーザ属性異常データを検索时限定チェック
		  if(Application.Debug && Application.get_Debug("異常データ検出") ) 
		  {
			  // Runs only when debug mode and the named debug option are both on.
			  Application.Message.Stock.Clear();
			  DebugSingleLine();
		  }
		  
		  GC.KeepAlive(this);
	      // Every path that completes returns true.
	      return true;

        }
    }
}
