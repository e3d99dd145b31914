/*
 * Swaps the entity behind an existing node for a new facility entity while keeping the node and
 * its links. ReplacementPart requires chained items, a node for oldID, a Junction operation type
 * and a node whose movement cannot change parts. It then re-IDs the node, copies alignment and
 * remaps port numbers, and adjusts the part only when the remap succeeds. ReplacementDesignSymbol
 * remaps ports from a supplied set of chained items instead.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IFireCompartmentRoute, IMove
    {
        public bool	ReplacementPart(uint oldID, DbEntity entity, Viewport viewport,bool isPaste,bool isReplacementPortNo )
		{
			// Passes false for isReplacementPortNoPointOnly.
			return ReplacementPart(oldID,entity, viewport,isPaste,isReplacementPortNo,false);
		}
      
        public bool	ReplacementPart(uint oldID, DbEntity entity, Viewport viewport, bool isPaste, bool isReplacementPortNo,bool isReplacementPortNoPointOnly)
        {
            if(entity != null && Nodes != null) {
                FacilityEntity			facility		=	(entity as FacilityEntity);
                if(facility		!= null && facility.ChainedItems != null && facility.ChainedItems.Count != 0) {
					
					ContainerNode			destNode		=	GetNode(oldID);
                    if(destNode	== null)
						return  false;
						
                    if(facility.IsEqualsPartsData("動作タイプ","Junction") && !destNode.Movement.CanChangeParts())  {
                        
                        // Backup runs only after every check passes; the node keeps its links but
                        // takes the new entity's ID, and the entity records this container's ID.
                        Backup();
						
						destNode.ID			=	facility.ID;
					    PartsAlignmentInfo		alignmentInfo	=	facility.PartsAlignmentInfo;
                        destNode.Movement.Set(alignmentInfo);
       
				        facility.ContainerID = ID;

                        
						// A Header entity always uses point-only matching; that check is used only
						// when isReplacementPortNo is also set.
						bool			isReplacementPortNoPoint		=	isReplacementPortNoPointOnly;
						if(typeof(Header).IsInstanceOfType(entity))
							isReplacementPortNoPoint	=	true;
						
						bool			isReplPartReplOK;
				        if(isReplacementPortNo && isReplacementPortNoPoint)
						       isReplPartReplOK	=	ReplacementPartSetPortNo_OnlyPointCheck(destNode,facility);
				        else isReplPartReplOK		=	ReplacementPartSetPortNo(destNode,facility,isReplacementPortNo);

                        // Vector setup and placement adjustment depend on the remap, but
                        // CreateParts and SeparateCreateParts run either way.
                        if(isReplPartReplOK) {
						   SetFreeChainedItemVector(destNode,facility);
                           ReplacementAdjustment(destNode,facility,viewport,isPaste);
						}
						CreateParts(0,null);
                        SeparateCreateParts();

					

                    } else {
						GC.KeepAlive(this);
                        return false;
                    }
				} else {
					GC.KeepAlive(this);
                    return false;
				}
            }else return false;
		
            return true;
		}
		
        public bool ReplacementDesignSymbol(uint oldID,ChainedItems exItems,DbEntity entity)
        {
            if(entity != null && Nodes != null && exItems != null && exItems.Count != 0) {
                FacilityEntity			facility		=	(entity as FacilityEntity);
				if(facility		== null)
					return  false;

				
                {  ContainerNode			destNode		=	GetNode(oldID);
                    if(destNode	== null)
						return  false;

                    if(facility.IsEqualsPartsData("動作タイプ","Junction") && !destNode.Movement.CanChangeParts())  {
                        
                        Backup();
						
						destNode.ID			=	facility.ID;
				        facility.ContainerID = ID;

                        // For each supplied item, finds the node on its old port and a chained
                        // item at the same point and vector, creating one if needed. The link then
                        // moves to the new port number, and a copy of the old item with that
                        // number is written back.
                        foreach(var w1 in exItems.Values) {
                           var			ci		=	w1;
						   var			nodei	=	destNode.GetNodeOfPortNoSide(ci.No);
						   var			newNo	=	facility.FindAndCreateChainedItem(ci.Point,ci.Vector);
						   
						   destNode.SetPortNo(nodei,newNo);
						   
						 var w2   =	  new ChainedItem();
						   w2.Copy(ci);
						   w2.No	=	newNo;
                           facility.UpdateChainedItem(w2);
						   
						}
                        


                    } else {
						GC.KeepAlive(this);
                        return false;
                    }
				}
						GC.KeepAlive(this);
                        return true;
            }else {
				GC.KeepAlive(this);
				return false;
			}
		}
    }

}
