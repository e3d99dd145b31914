/*
 * Re-sets the origin of each branch after a route node and trims it when a downstream route
 * changes size; nothing happens unless the node is a route with at least two branches.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Entities.FacilityItems;
namespace ValleLia.Entities.Facility{
public partial class Container : SystemEntity,IFireCompartmentRoute,IMove{

        ///----------------------------------------------------
        /// ELRack部品の後続Routeのサイズ変更する場合のContianer
        ///----------------------------------------------------
        public  void ElRackPartsNextRouteSizeChangeContainer(ContainerNode routeNode)
        {
		
			if(routeNode != null && routeNode.IsRoute() && routeNode.BranchNodeCount >= 2)   {
			
		       Backup();   
				int		i	=	0;
				
				// Index 0 is skipped, so three branches give indices 1 and 2 only.
				for(i=1;i < routeNode.BranchNodeCount;i++) {
				   
					ContainerNode		br	 =	routeNode.get_Branch(i);
							 
					if(br != null) {

						// 原点再設定
						SetOrignPoint(br);
						TrimNode(br);
					}

				}

            }else GC.KeepAlive(this);

        }
    }
}
