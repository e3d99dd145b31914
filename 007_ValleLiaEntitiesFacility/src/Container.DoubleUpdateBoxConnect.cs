/*
 * For each Chamber or Cell entity that has a node in this container, takes a backup and re-runs
 * origin placement on that node along the Z vector with angle 180 in the current plan mode, then
 * rebuilds parts once at the end.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Entities.FacilityItems;
namespace ValleLia.Entities.Facility{
public partial class Container : SystemEntity,IFireCompartmentRoute,IMove{
///----------------------------------------------------
/// 二重部ボックスコネクトの変更
///----------------------------------------------------
        public  void ChangeDoubleUpdateBoxConnect(DbEntities  entities)
        {
		
			ContainerNode					node			=	null;
			DbEntity						entity			=	null;
            foreach(var w1 in entities.Values) 
            {
				  entity		=	w1;
				  node			=	null;
                  if(entity is Chamber) {
                        node		=	GetNode(entity.ID);
                  } 
                  else if(entity is Cell) {
                        node		=	GetNode(entity.ID);
                  }
                  // Other entity types and entities with no node here are skipped; Backup runs
                  // once per matched node, not once per call.
                  if(node		!= null) {
				        Backup();
				        var w2	=	Point.ZVector;
                        ReplaceOrignPoint_List(node,SetDrop(node),w2,null,true,false,true,180,false,Application.PlanMode);
                  }
			}
		  
           CreateParts(0,null);
           SeparateCreateParts();
        }
    }
}
