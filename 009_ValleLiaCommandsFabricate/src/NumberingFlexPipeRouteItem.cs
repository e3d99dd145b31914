/*
 * A numbering item for a bend or flexible pipe run, handled as one NumberingBlock of entities
 * built under the FlexibleRoute classification. Descriptive values such as part name,
 * abbreviation, size and weights come from the block's route item when it is a pipe route item.
 * Branch wedge connections are the concatenation of those on the block's sorted items, and
 * duplicate checks compare the underlying blocks. The connection setters have empty bodies;
 * connection info is read from the block instead.
 */
#pragma warning disable
using System.Collections.Generic;
                using System;
                using System.IO;
                using System.Linq;
                using System.Runtime.CompilerServices;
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
namespace ValleLia.Commands.Fabricate{public class NumberingFlexPipeRouteItem:NumberingPipeRouteBaseItem,INumberingRouteWithWedge{
private Database database;
private NumberingBlock numberingBlock;
/// <summary>
/// Returns null when the key does not resolve to a facility entity or when the block cannot be
/// built.
/// </summary>
public static NumberingFlexPipeRouteItem Create(Database database,EntityKey entityKey){
if((database.FindEntity(entityKey) as FacilityEntity)==null){
return null;
}
NumberingFlexPipeRouteItem numbering=new NumberingFlexPipeRouteItem();
NumberingBlock block=NumberingBlock.Create(database,entityKey,NumberingClassification.FlexibleRoute,false);
numbering.numberingBlock=block;
if(block==null){
return null;
}
numbering.database=database;
return numbering;
}
/// <summary>
/// The parent connection is the block's first connect info.
/// </summary>
public virtual NumberingConnectInfo ParentConnectInfo{get{
return this.numberingBlock.FirstConnectInfo;
}}
public virtual NumberingConnectInfo BranchConnectInfo{get{
// The branch connection is the first of the block's last connect infos, or null when it has none.
if(this.numberingBlock.LastConnectInfoCount==0){
return null;
}
NumberingConnectInfo value;
value=this.numberingBlock.get_LastConnectInfo(0);
return value;
}}
[IndexerName("BranchWedgeConnectInfo")]
public virtual NumberingConnectInfo this[int index]{get{
int lastCount=0;
foreach(NumberingItem numberingItem in this.numberingBlock.GetSortedNumberingItems()){
INumberingRouteWithWedge nrww=(numberingItem as INumberingRouteWithWedge);
if(nrww!=null){
int anIndex=index-lastCount;
if(anIndex<0){break;}
if(anIndex<nrww.BranchWedgeConnectCount){
NumberingConnectInfo value;
value=nrww[anIndex];
return value;
}
lastCount=lastCount+nrww.BranchWedgeConnectCount;
}
}
return null;
}}
/// <summary>
/// Sums counts over the same items the indexer walks, so valid indexes run from 0 to this value
/// minus one.
/// </summary>
public virtual int BranchWedgeConnectCount{get{
int totalCount=0;
foreach(NumberingItem numberingItem in this.numberingBlock.GetSortedNumberingItems()){
INumberingRouteWithWedge nrww=(numberingItem as INumberingRouteWithWedge);
if(nrww!=null){
totalCount=totalCount+nrww.BranchWedgeConnectCount;
}
}
return totalCount;
}}
public override EntityKey ItemKey{get{
EntityKey value;
value=this.numberingBlock.BlockKey;
return value;
}}
public override EntityKeySet EntityKeySet{get{
EntityKeySet value;
value=this.numberingBlock.EntityKeySet;
return value;
}}
/// <summary>
/// The descriptive getters delegate to the main pipe item. They fall back to an empty string or
/// zero when the block's route item is not a NumberingPipeRouteBaseItem.
/// </summary>
public override string PartName{get{
NumberingPipeRouteBaseItem mainPipeItem=(NumberingPipeRouteBaseItem)(this.GetMainPipeItem());
if(mainPipeItem!=null){
string value;
value=mainPipeItem.PartName;
return value;
}
return "";
}}
public override string Abbreviation{get{
NumberingPipeRouteBaseItem mainPipeItem=(NumberingPipeRouteBaseItem)(this.GetMainPipeItem());
if(mainPipeItem!=null){
string value;
value=mainPipeItem.Abbreviation;
return value;
}
return "";
}}
public override string Size{get{
NumberingPipeRouteBaseItem mainPipeItem=(NumberingPipeRouteBaseItem)(this.GetMainPipeItem());
if(mainPipeItem!=null){
string value;
value=mainPipeItem.Size;
return value;
}
return "";
}}
public override string SizeWithUnit{get{
NumberingPipeRouteBaseItem mainPipeItem=(NumberingPipeRouteBaseItem)(this.GetMainPipeItem());
if(mainPipeItem!=null){
string value;
value=mainPipeItem.SizeWithUnit;
return value;
}
return "";
}}
public override double Weight{get{
NumberingPipeRouteBaseItem mainPipeItem=(NumberingPipeRouteBaseItem)(this.GetMainPipeItem());
if(mainPipeItem!=null){
double value;
value=mainPipeItem.Weight;
return value;
}
return 0.0;
}}
/// <summary>
/// Unlike the other getters, this looks up the main item's entity as a Pipe and returns its bend
/// length. A missing main item or a non-pipe entity yields zero.
/// </summary>
public override double LengthRealLines{get{
Pipe pipe;
NumberingPipeRouteBaseItem mainPipeItem=(NumberingPipeRouteBaseItem)(this.GetMainPipeItem());
if(mainPipeItem!=null){
EntityKey entityKey=mainPipeItem.ItemKey;
pipe=(this.database.FindEntity(entityKey) as Pipe);
if(pipe!=null){
double value;
value=pipe.BendLengthRealLines;
return value;
}
}
return 0.0;
}}
public override double UnitWeight{get{
NumberingPipeRouteBaseItem mainPipeItem=(NumberingPipeRouteBaseItem)(this.GetMainPipeItem());
if(mainPipeItem!=null){
double value;
value=mainPipeItem.UnitWeight;
return value;
}
return 0.0;
}}
/// <summary>
/// Gathers notes from each sorted item that is a pipe route item, dropping repeats and keeping
/// first-seen order. A fixed note is then appended without the repeat check, so even an empty block
/// returns one note.
/// </summary>
public override List<string> GetNotes(Database database){
List<string> list=new List<string>();
foreach(NumberingItem numberingItem in this.numberingBlock.GetSortedNumberingItems()){
NumberingPipeRouteBaseItem noteItem=(numberingItem as NumberingPipeRouteBaseItem);
if(noteItem!=null){
foreach(string note in noteItem.GetNotes(database)){
if(list.Contains(note)==false){
list.Add(note);
}
}
}
}
list.Add("ベンド");
return list;
}
private NumberingPipeRouteBaseItem GetMainPipeItem(){
NumberingPipeRouteBaseItem mainPipeItem=(this.numberingBlock.RouteItem as NumberingPipeRouteBaseItem);
if(mainPipeItem==null){
return null;
}
return mainPipeItem;
}
public virtual void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo){
}
public virtual void SetBranchConnectInfo(NumberingConnectInfo numberingConnectInfo){
}
public virtual void AddBranchWedgeConnectInfo(NumberingConnectInfo numberingConnectInfo){
}
public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification,NumberingItem otherNumberingItem){
// Only another flexible route item can be a duplicate; any other type returns false.
NumberingFlexPipeRouteItem other=(otherNumberingItem as NumberingFlexPipeRouteItem);
if(other==null){return false;}
bool value;
value=this.numberingBlock.IsDuplicateAttributeOnly(numberingClassification,other.numberingBlock);
return value;
}
public override bool IsDuplicateFreeAdjustAngle(NumberingClassification numberingClassification,Point selfToBaseOffset,Matrix selfToPlaneMatrix,NumberingItem otherNumberingItem,Point otherToBaseOffset,Matrix otherToPlaneMatrix,List<Matrix> resultAdjustRotateMatrixList,NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos){
// The attribute check returns false for any other item type, so the cast below cannot fail.
if(this.IsDuplicateAttributeOnly(numberingClassification,otherNumberingItem)==false){return false;}
NumberingFlexPipeRouteItem other=(NumberingFlexPipeRouteItem)(otherNumberingItem);
bool value;
value=this.numberingBlock.IsDuplicateFreeAdjustAngle(numberingClassification,selfToBaseOffset,selfToPlaneMatrix,other.numberingBlock,otherToBaseOffset,otherToPlaneMatrix,resultAdjustRotateMatrixList,debugNotDuplicateDetailInfos);
return value;
}
public override bool IsDuplicateLockAdjustAngle(NumberingClassification numberingClassification,Point selfToBaseOffset,Matrix selfToPlaneMatrix,NumberingItem otherNumberingItem,Point otherToBaseOffset,Matrix otherToPlaneMatrix,Matrix adjustRotateMatrix,NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos){
if(this.IsDuplicateAttributeOnly(numberingClassification,otherNumberingItem)==false){return false;}
NumberingFlexPipeRouteItem other=(NumberingFlexPipeRouteItem)(otherNumberingItem);
bool value;
value=this.numberingBlock.IsDuplicateLockAdjustAngle(numberingClassification,selfToBaseOffset,selfToPlaneMatrix,other.numberingBlock,otherToBaseOffset,otherToPlaneMatrix,adjustRotateMatrix,debugNotDuplicateDetailInfos);
return value;
}
}}
#pragma warning restore
