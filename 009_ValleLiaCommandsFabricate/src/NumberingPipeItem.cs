/*
 * An abstract base for pipe numbering items that supplies neutral defaults (empty strings and
 * zeros) for descriptive and numbering properties. It also holds a factory that picks the concrete
 * item type for an entity. CreateItem tests for bend routes in the entity's container first, then
 * plain routes, then dispatches on the first letter of the part shape code.
 */
#pragma warning disable
using System.Collections.Generic;
                using System;
                using System.IO;
                using ValleLia.Databases;
                using ValleLia.Drawing;
                using ValleLia.Entities;
                using ValleLia.Entities.Facility;
                using ValleLia.Math;
                using ValleLia.Shading;
					using ValleLia.Entities.Architecture;
				using ValleLia.Entities.Drawing;
				using ValleLia.Entities.General;
				using ValleLia.Primitives;
				using static ValleLia.Application;
				using ValleLia.Tools;
namespace ValleLia.Commands.Fabricate{
public abstract class NumberingPipeItem:NumberingItem{
/// <summary>
/// Name is the abbreviation followed directly by the size, with no separator.
/// </summary>
public virtual string Name{get{
string value;
value=this.Abbreviation+this.Size;
return value;
}}
public virtual string PartName{get{
return "";
}}
public virtual string Abbreviation{get{
return "";
}}
public virtual string Size{get{
return "";
}}
public virtual string SizeWithUnit{get{
return "";
}}
public virtual double Weight{get{
return(double)0.0;
}}
public virtual string IndividualName{get{
return string.Empty;
}}
public virtual int IndividualNumber{get{
return 0;
}}
public virtual string FabricateName{get{
return string.Empty;
}}
public virtual int FabricateNumber{get{
return 0;
}}
public virtual string UnitName{get{
return string.Empty;
}}
public virtual int UnitNumber{get{
return 0;
}}
/// <summary>
/// Returns null when the key is not a facility entity, or when the shape code is empty or starts
/// with none of the checked letters.
/// </summary>
public static NumberingPipeItem CreateItem(Database database,EntityKey entityKey,NumberingClassification numberingClassification){
FacilityEntity pipeEntity=(database.FindEntity(entityKey) as FacilityEntity);
if(pipeEntity==null){
return null;
}
Container container=pipeEntity.GetContainer();
if(container!=null){
List<ContainerNode> routes=container.GetBendRouteNodes(((DbEntity)pipeEntity));
// Outside the FlexibleRoute classification, a flexible pipe, a refrigerant pipe, or an entity with
// at least two bend route nodes becomes a flex route item.
if((numberingClassification!=NumberingClassification.FlexibleRoute)&&(routes!=null)){
if(pipeEntity.IsFlexiblePipe()||pipeEntity.IsRefrigerantPipe()||(routes.Count>=2)){
return NumberingFlexPipeRouteItem.Create(database,entityKey);
}
}
}
if(pipeEntity.IsRoute()){
return NumberingPipeRouteItem.Create(database,entityKey);
}
string shapeCode=pipeEntity.PartsShapeType;
if(string.IsNullOrEmpty(shapeCode)==false){
// S and B codes are tested in this order: valve, packing, notch (by property value or container
// node movement), wedge, nipple route, with socket as the fallback.
if(shapeCode.StartsWith("S")||shapeCode.StartsWith("B")){
if(typeof(Valve).IsInstanceOfType(pipeEntity)){
return NumberingPipeValveItem.Create(database,entityKey);
}
if(typeof(Packing).IsInstanceOfType(pipeEntity)){return NumberingPipePackingItem.Create(database,entityKey);}
string movement=((PartsEntity)pipeEntity).GetPropertyValue("動作タイプ");
ContainerNode node=pipeEntity.GetContainerNode();
if((movement=="Notch")||((node!=null)&&(node.Movement.IsNotch()==true))){return NumberingPipeNotchItem.Create(database,entityKey);}
else if(movement=="Wedge"){
return NumberingPipeWedgeItem.Create(database,entityKey);
}
else if(NumberingUtility.IsNippleRouteEntity(pipeEntity,numberingClassification)){
return NumberingPipeNippleRouteItem.Create(database,entityKey);
}
return NumberingPipeSocketItem.Create(database,entityKey);
}
else if(shapeCode.StartsWith("C")){
// A C code with at least two chained items becomes a multi-joint; otherwise it becomes a cap.
if((pipeEntity.ChainedItems!=null)&&(pipeEntity.ChainedItems.Count>=2)){
return NumberingPipeMultiJointItem.Create(database,entityKey);
}
return NumberingPipeCapItem.Create(database,entityKey);
}
else if(shapeCode.StartsWith("L")){return NumberingPipeElbowItem.Create(database,entityKey);}
else if(shapeCode.StartsWith("T")){return NumberingPipeTeeItem.Create(database,entityKey);}
else if(shapeCode.StartsWith("X")){return NumberingPipeCrossItem.Create(database,entityKey);}
}
return null;
}
}}
#pragma warning restore
