/*
 * A numbering item wrapping a single Pipe entity. Descriptive values are read from the pipe's
 * properties and parameters. Numbering names and numbers come from its IFabricateNumbering data
 * only when that numbering exists. Connection info is held in fields that callers fill through the
 * Set and Add methods, and GetNotes turns the recorded branch wedge connections into the part
 * names of the connected items.
 */
#pragma warning disable
using System.Collections.Generic;
                using System;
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
namespace ValleLia.Commands.Fabricate{public class NumberingPipeRouteItem:NumberingPipeRouteBaseItem,INumberingRouteWithWedge{
/// <summary>
/// branchWedgeConnectInfos is initialised at construction, so the indexer, count, GetNotes and
/// AddBranchWedgeConnectInfo can use it without further setup.
/// </summary>
private Pipe pipeEntity;
/// <summary>
/// Both connect infos stay null until their setter is called.
/// </summary>
private NumberingConnectInfo parentConnectInfo;
private NumberingConnectInfo branchConnectInfo;
private List<NumberingConnectInfo> branchWedgeConnectInfos=new List<NumberingConnectInfo>();
/// <summary>
/// Returns null when the key does not resolve to a Pipe.
/// </summary>
public static NumberingPipeRouteItem Create(Database database,EntityKey entityKey){
Pipe pipeEntity=(database.FindEntity(entityKey) as Pipe);
if(pipeEntity==null){
return null;
}
NumberingPipeRouteItem numbering=new NumberingPipeRouteItem();
numbering.pipeEntity=pipeEntity;
return numbering;
}
public virtual NumberingConnectInfo ParentConnectInfo{get{
return this.parentConnectInfo;
}}
public virtual NumberingConnectInfo BranchConnectInfo{get{
return this.branchConnectInfo;
}}
[IndexerName("BranchWedgeConnectInfo")]
public virtual NumberingConnectInfo this[int index]{get{
// Out-of-range indexes, including negative ones, return null instead of throwing.
if((index>=0)&&(index<this.branchWedgeConnectInfos.Count)){
NumberingConnectInfo value;
value=this.branchWedgeConnectInfos[index];
return value;
}
return null;
}}
public virtual int BranchWedgeConnectCount{get{
int value;
value=this.branchWedgeConnectInfos.Count;
return value;
}}
public override EntityKey ItemKey{get{
EntityKey value;
value=((DbEntity)this.pipeEntity).EntityKey;
return value;
}}
/// <summary>
/// Builds a new set on each call that holds only the pipe's key.
/// </summary>
public override EntityKeySet EntityKeySet{get{
EntityKeySet value;
value=new EntityKeySet();
EntityKey entityKey;
entityKey=((DbEntity)this.pipeEntity).EntityKey;
((HashSet<EntityKey>)value).Add(entityKey);
return value;
}}
public Point Vector{get{
Point value;
value=((PartsEntity)this.pipeEntity).Vector;
return value;
}}
public override string PartName{get{
string value;
value=((FacilityEntity)this.pipeEntity).PartsName;
return value;
}}
public override string Abbreviation{get{
string value;
value=((PartsEntity)this.pipeEntity).GetPropertyValue("略号");
return value;
}}
public override string Size{get{
string size=null;
// GetParameter reports whether the parameter was found. When it was not, an empty string is
// returned rather than null.
if(this.pipeEntity.GetParameter("PipeSize",ref size)){
return size;
}
return "";
}}
public override string SizeWithUnit{get{
string size=null;
if(this.pipeEntity.GetParameter("FormatedSize",ref size)){
return size;
}
return "";
}}
public override double Weight{get{
double value;
value=((DbEntity)this.pipeEntity).GetParameterDouble("重量[kg]");
return value;
}}
public override double LengthRealLines{get{
double value;
value=this.pipeEntity.LengthRealLines;
return value;
}}
public override double UnitWeight{get{
double value;
value=this.pipeEntity.UnitWeight;
return value;
}}
/// <summary>
/// For each wedge connection with a non-empty next key, builds that entity's numbering item and
/// records its part name once, in first-seen order. Connections whose item is not a pipe item are
/// skipped.
/// </summary>
public override List<string> GetNotes(Database database){
List<string> list=new List<string>();
NumberingPipeItem item;
foreach(NumberingConnectInfo info in this.branchWedgeConnectInfos){
if(info.NextEntityKey.IsEmpty==false){
EntityKey entityKey=info.NextEntityKey;
item=(NumberingUtility.CreateNumberingItem(database,entityKey) as NumberingPipeItem);
if(item!=null){
string partName=item.PartName;
if(list.Contains(partName)==false){
list.Add(partName);
}
}
}
}
return list;
}
/// <summary>
/// Each numbering getter checks the matching Exist method first. It returns an empty string or zero
/// when the pipe lacks that numbering or does not implement IFabricateNumbering.
/// </summary>
public override string IndividualName{get{
IFabricateNumbering fn=(this.pipeEntity as IFabricateNumbering);
if((fn!=null)&&(fn.FabricateNumbering.ExistIndividualNumbering()==true)){
string value;
value=fn.FabricateNumbering.IndividualName;
return value;
}
return string.Empty;
}}
public override int IndividualNumber{get{
IFabricateNumbering fn=(this.pipeEntity as IFabricateNumbering);
if((fn!=null)&&(fn.FabricateNumbering.ExistIndividualNumbering()==true)){
int value;
value=fn.FabricateNumbering.IndividualNumber;
return value;
}
return 0;
}}
public override string FabricateName{get{
IFabricateNumbering fn=(this.pipeEntity as IFabricateNumbering);
if((fn!=null)&&(fn.FabricateNumbering.ExistFabricateNumbering()==true)){
string value;
value=fn.FabricateNumbering.FabricateName;
return value;
}
return string.Empty;
}}
public override int FabricateNumber{get{
IFabricateNumbering fn=(this.pipeEntity as IFabricateNumbering);
if((fn!=null)&&(fn.FabricateNumbering.ExistFabricateNumbering()==true)){
int value;
value=fn.FabricateNumbering.FabricateNumber;
return value;
}
return 0;
}}
public override string UnitName{get{
IFabricateNumbering fn=(this.pipeEntity as IFabricateNumbering);
if((fn!=null)&&(fn.FabricateNumbering.ExistUnitNumbering()==true)){
string value;
value=fn.FabricateNumbering.UnitName;
return value;
}
return string.Empty;
}}
public override int UnitNumber{get{
IFabricateNumbering fn=(this.pipeEntity as IFabricateNumbering);
if((fn!=null)&&(fn.FabricateNumbering.ExistUnitNumbering()==true)){
int value;
value=fn.FabricateNumbering.UnitNumber;
return value;
}
return 0;
}}
public virtual void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo){
this.parentConnectInfo=numberingConnectInfo;
}
public virtual void SetBranchConnectInfo(NumberingConnectInfo numberingConnectInfo){
this.branchConnectInfo=numberingConnectInfo;
}
/// <summary>
/// Appends without a repeat check, so the same info added twice is counted twice by
/// BranchWedgeConnectCount.
/// </summary>
public virtual void AddBranchWedgeConnectInfo(NumberingConnectInfo numberingConnectInfo){
this.branchWedgeConnectInfos.Add(numberingConnectInfo);
}
}}
#pragma warning restore
