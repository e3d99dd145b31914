/*
 * An interactive command that lets the user select facility entities of one numbering kind that
 * have neither a fabricate numbering nor a unit numbering. Each such entity gets a rubber text
 * preview showing its unit name and number. OnInitialize reads the kind from the fourth command
 * token. OnSelectingEntity and OnSelectChangedEntity both filter through IsEnabledConvertEntity,
 * and each selection change rebuilds every preview from scratch. OnEnter finishes by flushing
 * pending entity updates, while OnBack cancels them.
 */
#pragma warning disable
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
using Point = ValleLia.Math.Point;
namespace ValleLia.Commands.Fabricate{public class NumberingConvert:Command{
private SelectEntity cmdSelectEntity;
private NumberingKind convertFilterKind;
private bool isShowedRubberItemsForObjectStart = false;
/// <summary>
/// Status starts disabled, so a token that parses to Invalid always leaves the command off.
/// Otherwise it is enabled when nothing is selected yet, or when at least one selected entity
/// passes the conversion filter.
/// </summary>
public static void OnCommandStatus(SelectEntity selectEntity,string cmd3,CommandStatus status){
status.Enabled=false;
NumberingKind kind=(NumberingKind)(StringConvert.ToEnum<NumberingKind>(cmd3));
if(kind!=NumberingKind.Invalid){
var entities=selectEntity.GetEntities();
if(entities.Count==0){
status.Enabled=true;
}
else foreach(DbEntity entity in entities){
if(IsEnabledConvertEntity(entity,kind)==false){
continue;
}
if((entity is FacilityEntity)==false){
continue;
}
{status.Enabled=true;
break;
}
}
}
}
public override bool OnInitialize(string[] cmd,string[] args,SelectEntity selectEntity){
// The kind is taken from cmd[3], so fewer than four tokens reject initialization.
if(cmd.Length<=3){return false;}
this.cmdSelectEntity=selectEntity;
this.convertFilterKind=(NumberingKind)(StringConvert.ToEnum<NumberingKind>(cmd[3]));
// A non-empty preselection marks the command as starting with objects already chosen, which
// changes how the first Enter behaves.
this.ObjectStart=(this.cmdSelectEntity.Count!=0);
return true;
}
public override void OnStart(){
this.SelectItem=((SelectItem)this.cmdSelectEntity);
this.OperationMessage="系統名、系統番号を取得し、加工名、加工番号、ユニット名、ユニット番号に入れる要素を要素を選択します。";
}
public override void OnEnd(){
}
public override void OnBack(){
this.CancelUpdateEntities();
this.CommandEnd();
}
public override void OnBackStatus(CommandStatus status){
status.Enabled=true;
}
public override void OnEnter(){
// With a preselection, the first Enter only sets the flag. The next Enter, or the first one
// without a preselection, clears previews, flushes pending updates and ends the command.
if((this.isShowedRubberItemsForObjectStart==false)&&this.ObjectStart){
this.isShowedRubberItemsForObjectStart=true;
}
else {
this.ClearRubberItem();
this.FlushUpdateEntities();
this.CommandEnd();
}
}
public override void OnEnterStatus(CommandStatus status){
status.Enabled=true;
}
public override bool OnSelectingEntity(DbEntity entity){
bool b=IsEnabledConvertEntity(entity,this.convertFilterKind);
return b;
}
public override void OnSelectChangedEntity(){
this.ClearRubberItem();
// Pending updates are cancelled before the previews are rebuilt, so each selection change starts
// over for the current selection.
this.CancelUpdateEntities();
foreach(DbEntity entity in this.cmdSelectEntity.GetEntities()){
if(IsEnabledConvertEntity(entity,this.convertFilterKind)==false){
continue;
}
if((entity is FacilityEntity)==false){
continue;
}
RubberOfRouteText rubber=this.CreateRubberItem(entity);
if(rubber!=null){this.AddRubberItem(((IRubberItem)rubber));}
}
}
/// <summary>
/// Accepts only facility entities whose numbering kind equals the filter, that implement
/// IFabricateNumbering, and that have neither a fabricate numbering nor a unit numbering yet. Any
/// failed check returns false.
/// </summary>
private static bool IsEnabledConvertEntity(DbEntity entity,NumberingKind filterKind){
FacilityEntity facilityEntity=(entity as FacilityEntity);
if(facilityEntity==null){
return false;
}
if(NumberingUtility.GetNumberingKind(facilityEntity)!=filterKind){
return false;
}
IFabricateNumbering fn=(facilityEntity as IFabricateNumbering);
if(fn==null){
return false;
}
FabricateNumberingInfo fni=fn.FabricateNumbering;
if(fni.ExistFabricateNumbering()==false&&fni.ExistUnitNumbering()==false){
return true;
}
return false;
}
/// <summary>
/// Returns null for non-facility entities, for entities without IFabricateNumbering, for routes
/// whose ends nearly coincide, and for entities with no unit numbering key.
/// </summary>
private RubberOfRouteText CreateRubberItem(DbEntity entity){
FacilityEntity facilityEntity=(entity as FacilityEntity);
if(facilityEntity==null){
return null;
}
if((facilityEntity is IFabricateNumbering)==false){return null;}
Point basePoint=new Point();
Point startPoint=((PartsEntity)facilityEntity).BasePoint;
Point endPoint=((PartsEntity)facilityEntity).BasePoint;
if(typeof(IRoute).IsInstanceOfType(facilityEntity)){
IRoute route=((IRoute)facilityEntity);
basePoint=(startPoint-endPoint).UnitVector();
startPoint=route.StartPoint;
endPoint=route.EndPoint;
if(startPoint.IsNear(endPoint)){
return null;
}
}
else {
if(facilityEntity.get_ChainedItem(1)!=null){
// The direction is the reverse of the first chained item's vector. It falls back to the
// viewport-adjusted X axis for chambers, for duct boxes, or when a second chained item is not
// parallel to it.
if(!facilityEntity.IsChamber()&&!facilityEntity.IsDuctBox()){
basePoint=-facilityEntity.get_ChainedItem(1).Vector;
if((facilityEntity.get_ChainedItem(2)!=null)&&(facilityEntity.get_ChainedItem(2).Vector.IsParallel(basePoint)==false)){
basePoint=Point.XVector;
if(this.CurrentViewport!=null)basePoint.op_MultiplicationAssignment(this.CurrentViewport.TransformReverseMatrix);
}
}
else {
basePoint=Point.XVector;
if(this.CurrentViewport!=null)basePoint.op_MultiplicationAssignment(this.CurrentViewport.TransformReverseMatrix);
}
}
Point basePointRoute=facilityEntity.GetRouteInfomationBasePoint(true);
// With unit direction d and base point P, the segment runs from P-10d to P+10d, 20 units long.
startPoint=basePointRoute-basePoint*10;
endPoint=basePointRoute+basePoint*10;
}
// Example for the part case: the length is 20, so distance is 10. P-10d then moves to P and P+10d
// moves to P.
double distance=startPoint.Distance(endPoint)*0.5;
startPoint=startPoint+basePoint*distance;
endPoint=endPoint-basePoint*distance;
EntityKey entityKey=entity.EntityKey;
// The preview text is the unit numbering key's name and number.
NumberingKey numberingKey=NumberingUtility.GetNumberingKey(this.Database,entityKey,NumberingClassification.Unit);
if(numberingKey==null){
return null;
}
string disp=numberingKey.NameAndNumber;
RubberOfRouteText rubber=new RubberOfRouteText(startPoint,endPoint,disp);
if(rubber!=null){
rubber.DuctMode=true;
rubber.TargetID=entity.ID;
rubber.DrawingTargetIDOnly=true;
rubber.DispTriangle=true;
}
return rubber;
}
}}
#pragma warning restore
