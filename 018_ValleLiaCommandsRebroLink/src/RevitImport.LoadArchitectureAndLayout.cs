/*
 * Turns the Revit elements held in each ContentsItem into ValleLia database entities and then
 * builds what depends on those entities. Architecture elements are dispatched by their runtime
 * type to a type-specific creator, then meshed, and suitable results are gathered for
 * auto-enveloping. Shared data is copied from each Revit element onto its entity: layer, color,
 * base floor, GUID, IFC classes and part parameters. A relation pass uses ImportedEntities, keyed
 * by Revit element ID, to attach openings to boards and fixtures to host walls. A last pass
 * creates floor layouts and aligns their viewports, with the loading and relation passes stepping
 * the shared progress bar and setting cancel when PerformStep returns true.
 */
namespace ValleLia.Commands.RebroLink{using System;using System.Collections;using System.Collections.Generic;using System.Diagnostics;using ValleLia.Databases;using ValleLia.Entities;using ValleLia.Entities.Architecture;using ValleLia.Entities.Facility;using ValleLia.Math;using ValleLia.Tools;using RebroLinkForRevit.Documents;using RebroLinkForRevit.Elements;using Calc=ValleLia.Math.Calc;using Point=ValleLia.Math.Point;

public partial class RevitImport:FacilityCommand{


/// <summary>
/// Only elements that already have an entry in ImportedEntities are built, and their entities are
/// added to that existing collection. The dispatch compares exact types, so a subclass of RevitWall
/// would match no branch, while RevitSpatial and RevitPartsInstance also accept subclasses. The
/// flag returned by a creator tells CreatePolygonMesh whether to cut openings, and it stays false
/// for unmatched types. The debug flags and GUID setting make the debugger stop on one chosen
/// element. Rooms from RoomCompatibles are built afterwards, and only if the element loop was not
/// cancelled.
/// </summary>
private void LoadEntities_ArchitectureElements(ref bool cancel,ContentsItem contentsItem,DbEntities envelopeEntities){foreach(RevitElement e in contentsItem.ArchitectureElements){if(ValleLia.Application.ProgressBar.PerformStep()){cancel=true;break;}if(importSettingsDialog.CreateRoomNote &&(e is RevitRoom))CreateRoomNote(contentsItem,(RevitRoom)e);DbEntities tDbEntities=null;int id_=e.ID;if(contentsItem.ImportedEntities.TryGetValue(id_,out tDbEntities)){if(importSettingsDialog.get_DebugFlag("EntityBreak") &&importSettingsDialog.get_DebugFlag("EntityBreakArchitecture")){string guid_=importSettingsDialog["EntityBreakGUID"];if(string.IsNullOrEmpty(guid_)==false){string tGuidStr=null;if(RevitImportUtility.UniqueidToGuid(e.UniqueID,ref tGuidStr)==true){if(guid_==tGuidStr)Debugger.Break();}}}bool tIsCreateOpenings=false;if(e.GetType()==typeof(RevitColumn))tIsCreateOpenings=CreateColumn((RevitColumn)e,tDbEntities);else if(e.GetType()==typeof(RevitBeam))tIsCreateOpenings=CreateBeam((RevitBeam)e,tDbEntities);else if(e.GetType()==typeof(RevitFooting))tIsCreateOpenings=CreateFooting((RevitFooting)e,tDbEntities);else if(e.GetType()==typeof(RevitWall))tIsCreateOpenings=CreateWall((RevitWall)e,tDbEntities);else if(e.GetType()==typeof(RevitFloor))tIsCreateOpenings=CreateFloor((RevitFloor)e,tDbEntities);else if(e.GetType()==typeof(RevitCeiling))tIsCreateOpenings=CreateCeiling((RevitCeiling)e,tDbEntities);else if(e.GetType()==typeof(RevitRoof))tIsCreateOpenings=CreateRoof((RevitRoof)e,tDbEntities);else if((e.GetType()==typeof(RevitDoor))||(e.GetType()==typeof(RevitWindow)))tIsCreateOpenings=CreateFixture((RevitFixture)e,tDbEntities);else if(e.GetType()==typeof(RevitSleeve))tIsCreateOpenings=CreateSleeve((RevitSleeve)e,tDbEntities);else if(typeof(RevitSpatial).IsInstanceOfType(e))tIsCreateOpenings=CreateSpatial(contentsItem,(RevitSpatial)e,tDbEntities);else if(e.GetType()==typeof(RevitZone))tIsCreateOpenings=CreateZone((RevitZone)e,tDbEntities);if(typeof(RevitPartsInstance).IsInstanceOfType(e))CreateGeneralUserParts(contentsItem.ImportedPartsItems, 
              contentsItem,(RevitPartsInstance)e,tDbEntities,contentsItem.EntityOfTransparents);else CreatePolygonMesh(e,tDbEntities,tIsCreateOpenings,
              contentsItem.EntityOfTransparents);foreach(DbEntity tDbEntity in tDbEntities){ArchitectureEntity tArchitectureEntity=tDbEntity as ArchitectureEntity;if(tArchitectureEntity!=null){ if(tArchitectureEntity.CanAutoEnvelope)envelopeEntities.Add(tArchitectureEntity);}}}}if(cancel==false){if(importSettingsDialog.IsLoadRooms){foreach(RevitRoomCompatible e in contentsItem.Contents.RoomCompatibles.Values){if(ValleLia.Application.ProgressBar.PerformStep()){cancel=true;break;}if(importSettingsDialog.IsLoadRooms)CreateRoom(contentsItem,e);}}}}private void LoadEntities_SetCommonData(ContentsItem contentsItem,Entity entity,RevitElement revitElement,System.Boolean isMEPEntity,ValleLia.Tools.FloorHeightSetting floorHeightSetting){if(entity!=null)
{if (isMEPEntity == false)
{var tLayerID = GetRevitLayerID(contentsItem, revitElement.CategoryID, entity, revitElement);
// A layer ID of 0 means none was found, so the entity keeps its layer. A color is assigned only
// when the layer exists and the entity has no color yet (0).
if (tLayerID != 0) {entity.LayerID = tLayerID; if ((Layers.FindLayer(entity.LayerID) != null) && (entity.CGColor == 0)) {var tColor = revitElement.MaterialColor;
// A material color of 0 is treated as unset, so the entity falls back to a mid grey.
if (tColor != 0)entity.CGColor = tColor;
else {var tColor2 = System.Drawing.Color.FromArgb(127, 127, 127);
// FromArgb(127,127,127) has alpha 255, so ToArgb gives 0xFF7F7F7F as a negative int, and the
// unchecked cast keeps the same bits as a uint.
entity.CGColor = unchecked((uint)(tColor2).ToArgb());
}
}
}
}
entity.Paint = GetPaintFlag(revitElement); //塗りつぶし 
var tBaseFloor_ = (string)null; //ベースフロア
var tLevelID_ = revitElement.LevelID;
// The level's floor name is preferred; a level ID of 0 skips this lookup.
if (tLevelID_ != 0)GetBaseFloorName(contentsItem,tLevelID_,ref tBaseFloor_);
// With no level floor, the floor is derived from the rounded Z of the entity's base point through
// the floor height table, and the returned offset is not used.
if (tBaseFloor_ == null) {double tRivisedOffset = 0;
var tBasePoint = entity.BasePoint;
floorHeightSetting.GetReviceHeight(true, Calc.Round(tBasePoint.Z), ref tBaseFloor_, ref tRivisedOffset);
} entity.BaseFloor = tBaseFloor_;var tElementGuid_ = revitElement.RebroGuid;
// RebroGuid wins; otherwise the Revit UniqueID is converted, and the GUID is left unchanged if the
// conversion fails.
if (string.IsNullOrEmpty(tElementGuid_) == false)entity.GUID = tElementGuid_;
else { var tUniqueId_ = revitElement.UniqueID; 
if (string.IsNullOrEmpty(tUniqueId_) == false){string tGuidStr = null;
if (RevitImportUtility.UniqueidToGuid(tUniqueId_,ref tGuidStr) == true)entity.GUID = tGuidStr;
}
}
// Existing IFC data is reused so values set earlier survive, and Revit names are added only when
// they are non-empty.
var tIfc = entity.GetIfcInformation(); 
if (tIfc == null) {tIfc = new IfcInformation();
}
var tFamilyName_ = revitElement.FamilyName; 
if (string.IsNullOrEmpty(tFamilyName_) == false)tIfc.RevitFamilyName = tFamilyName_;
var tTypeName_ = revitElement.TypeName; if (string.IsNullOrEmpty(tTypeName_) == false)
tIfc.RevitTypeName = tTypeName_;
var tRevitUniqueID_ = revitElement.UniqueID; if (string.IsNullOrEmpty(tRevitUniqueID_) == false)
tIfc.RevitUniqueID = tRevitUniqueID_;
// Machine foundations skip all IFC assignment and part-parameter copying below, keeping whatever
// IFC data they already have.
var tEntityType = "Facility.MachineFoundation"; 
if (entity.EntityType != tEntityType) {
var tIfcEntityClass_ = GetIfcEntityClass(contentsItem,revitElement, entity);
if (string.IsNullOrEmpty(tIfcEntityClass_) == false)
{var tIfcEntityInfo_ =  ValleLia.Application.IfcEntityInfosDic[IfcSchemaVersionInfo.Versions.IFC2x3].GetIfcEntityInfo(tIfcEntityClass_);
// For a plain entity class, the first child class of kind Type becomes the default type, or an
// empty string if there is none.
if ((tIfcEntityInfo_ != null) && (tIfcEntityInfo_.EntityType==IfcEntityInfo.EntityTypes.Entity)){var tDefaultTypeName = "";
foreach (var tChildIfcEntityInfo in tIfcEntityInfo_.ChildClassList.Values){if (tChildIfcEntityInfo.EntityType==IfcEntityInfo.EntityTypes.Type) {tDefaultTypeName = tChildIfcEntityInfo.Id;break;} } 
tIfc.SetIfcEntityClassIDAndTypeClassID(tIfcEntityClass_, tDefaultTypeName, IfcSchemaVersionInfo.Versions.IFC2x3);
} else {var tIfcTypeEntityClass_ = "";var tClassVerifySuffix = ")";
tIfc.SetIfcEntityClassAndTypeClass("(" + tIfcEntityClass_ + tClassVerifySuffix, tIfcTypeEntityClass_, IfcSchemaVersionInfo.Versions.IFC2x3);
}
// Marks the class as chosen, so it is not picked automatically later.
tIfc.IsAutoSelect = false;
} else tIfc.SetIfcEntityClassAndTypeClass("IfcDistributionElement", "", IfcSchemaVersionInfo.Versions.IFC2x3);
entity.SetIfcInformation(tIfc);
var tRevitPartsInstance = revitElement as RevitPartsInstance;
if (tRevitPartsInstance != null){var tPartsEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
if (tPartsEntity != null){var tPartsDatas = new PartsDatas();
// Each parameter becomes a text property keyed by name and group, for example Width in group
// Dimensions becomes "Width(Dimensions)".
foreach (RevitParameter tRevitParameter in tRevitPartsInstance.Parameters){tPartsEntity.SetPropertyValue(tRevitParameter.Name + "(" + tRevitParameter.Group + ")", tRevitParameter.Value, "", PartsDataTypes.Text); 
}
}
} 
} 
// Keeps this command object reachable by the garbage collector until this point.
GC.KeepAlive(this); 
} 
} 
/// <summary>
/// The progress range is the total number of imported element IDs across all contents items, one
/// step per ID. Returns false if the user cancelled.
/// </summary>
private bool LoadEntities_Relations(Dictionary<int,ContentsItem>contentsItems,ref bool cancel){int tRelationCount=0;
foreach(var tImportResult in contentsItems.Values){tRelationCount+=tImportResult.ImportedEntities.Count;
}
ValleLia.Application.ProgressBar.Start(true,"リレーションの構築",0,tRelationCount,1,100);
foreach(var tImportResult in contentsItems.Values){var tEntities=tImportResult.ImportedEntities;
var tContents=tImportResult.Contents;
foreach(var id in tEntities.Keys){if(ValleLia.Application.ProgressBar.PerformStep()){cancel=true;break;}
var tDbEntities=tEntities[id];
var tRevitElement=tContents.Elements[id];
// For walls, an opening is skipped when it is a fixture hosted by this same wall and was imported,
// because that fixture is attached as a Fixture in the branch below instead.
if(typeof(RevitBoard).IsInstanceOfType(tRevitElement)){var tBoard=(RevitBoard)tRevitElement;if(typeof(RevitWall).IsInstanceOfType(tBoard)){ var tWall=(RevitWall)tBoard;foreach(var openingid in tWall.Openings.Keys){
var tPoints=tWall.Openings[openingid];
// Openings with fewer than three points cannot form an area and are ignored. After each addition,
// OptimizationOpenings runs if the wall reports an opening error.
if(tPoints.Count>2){foreach(DbEntity tDbEntity in tDbEntities){AWall tEntity=tDbEntity as AWall;if(tEntity==null)continue; if ((tContents.Elements[openingid] is RevitFixture tFixture) &&(tFixture.HostID == tWall.ID) &&(tEntities.ContainsKey(openingid) == true)) {}else {tEntity.AddOpening(tPoints);if(tEntity.IsOpeningError())tEntity.OptimizationOpenings();}}}}} 
else {foreach(var points in tBoard.Openings.Values){foreach(DbEntity tDbEntity in tDbEntities){ArchitectureEntity tEntity=tDbEntity as ArchitectureEntity;if(tEntity==null)continue;tEntity.AddOpening(points); if(tEntity.IsOpeningError())tEntity.OptimizationOpenings();}}} 

}else if(typeof(RevitFixture).IsInstanceOfType(tRevitElement)){var tFixture=(RevitFixture)tRevitElement;var tHostID=tFixture.HostID; 
// The first Fixture entity built for the door or window is offered to the host's AWall entities in
// turn, stopping at the first one whose AddFixture accepts it.
if(tHostID!=0){ if(tEntities.ContainsKey(tHostID)){Fixture tHostFixture=null;foreach(DbEntity tEntity1 in tDbEntities){if(typeof(Fixture).IsInstanceOfType(tEntity1)){tHostFixture=(Fixture)tEntity1;break;} } foreach(DbEntity tEntity2 in tEntities[tFixture.HostID]){AWall tWall=tEntity2 as AWall;if(tWall==null)continue;if(tWall.AddFixture(tHostFixture)==false)continue;break;} }} } } }ValleLia.Application.ProgressBar.End();GC.KeepAlive(this);
return !cancel; 
} 
/// <summary>
/// Counts one progress step for the overall layout, plus one for each floor whose name appears in
/// any contents item's level names.
/// </summary>
private void LoadEntities_CreateLayout(Dictionary<int,ContentsItem>contentsItems,Dictionary<string,System.Collections.Generic.Dictionary<string,int>>entitiesInLevel){var tStepValue=0;
if(importSettingsDialog.CreateNewLayout==true)tStepValue=1;
else tStepValue=0; 
if(importSettingsDialog.CreateFloorLayout){foreach(ValleLia.Tools.FloorHeightSetting.FloorData tFloorData in FloorHeightSetting){var create=false;
foreach(ContentsItem tContentsItem in contentsItems.Values){var tLevelName=tFloorData.Name;
if(tContentsItem.LevelNames.ContainsValue(tLevelName)){create=true;
break;}}
if(!create)continue;
tStepValue=tStepValue+1;}}
ValleLia.Application.ProgressBar.Start(false,"レイアウトの作成中",0,tStepValue,1,100);
// Removes level names that have no entities in entitiesInLevel, so no layout is made for an empty
// floor.
foreach(var tContentsItem in contentsItems.Values){var tNumberList=new System.Collections.Generic.List<int>();
foreach(var tLeveId in tContentsItem.LevelNames.Keys){var tLevelName=tContentsItem.LevelNames[tLeveId];
if(entitiesInLevel.ContainsKey(tLevelName)==false){tNumberList.Add(tLeveId);}}
foreach(var integer_ in tNumberList){tContentsItem.LevelNames.Remove(integer_);}}
var tGroupName=importSettingsDialog.LayoutGroupName;
// The layout group name is used only when layout-group loading is enabled; otherwise it is blank.
if(importSettingsDialog.UsedLoadLayoutGroup==false)tGroupName="";
if(importSettingsDialog.CreateFloorLayout){var tLayerIDs=Layers.GetLayerIDs();
var tIsFirstLayout=true;
bool tIsCenter1st=false,tIsCenter2nd=false;
double tScale1st=1.0,tScale2nd=1.0;
var tPoint1st=new Point();
var tPoint2nd=new Point();
// The overall layout is named after the layer group, and after it exists, later floor layouts are
// no longer treated as the first.
if(importSettingsDialog.CreateNewLayout){ValleLia.Application.ProgressBar.PerformStep();
var tLayoutName=layerGrpName;
CreateImportLayout(tGroupName,tLayoutName,"平面",true,true,tLayoutName,null); 
tIsFirstLayout=false;}
foreach(ValleLia.Tools.FloorHeightSetting.FloorData tFloorData in FloorHeightSetting){var create=false;
foreach(ContentsItem tContentsItem in contentsItems.Values){var tLevelName=tFloorData.Name;
if(tContentsItem.LevelNames.ContainsValue(tLevelName)){create=true;
break;}}
if(!create)continue;
ValleLia.Application.ProgressBar.PerformStep();
// Only floor layouts created before a first viewport has been captured let their viewport scale be
// updated.
var tIsFirstViewportUpdateScale = !tIsCenter1st;
var tLayout=tFloorData.Name;

var tlayoutND=CreateImportLayout(tGroupName,tLayout,(tFloorData.Name+"-平面"),tIsFirstLayout,tIsFirstViewportUpdateScale,layerGrpName,null);
var tTempViewports=Layouts[tlayoutND].ViewportList.List; 
var tNum=0; while(tNum<tTempViewports.Count){var tTemp=tTempViewports[tNum];
var tViewport=FindEntity(tTemp.ID) as ValleLia.Entities.Drawing.Viewport;
if(tViewport!=null){tViewport.EnabledPlanBasePoint = true;
// The first and second viewports of the first floor layout record their scale and center. The
// matching viewports on later floors copy these values so every floor plan lines up. Viewports
// past the second keep their own values.
if(tNum==0){ if(tIsCenter1st==false){tIsCenter1st=true;tIsFirstLayout=false;tScale1st=tViewport.Scale;tPoint1st=tViewport.Center;} else {tViewport.Scale=tScale1st;tViewport.Center=tPoint1st;}} else if(tNum==1){ if(tIsCenter2nd==false){tIsCenter2nd=true;tScale2nd=tViewport.Scale;tPoint2nd=tViewport.Center;} else {tViewport.Scale=tScale2nd;tViewport.Center=tPoint2nd;}}var tDrawingFloorMask=tViewport.FloorMask;
foreach(ValleLia.Tools.FloorHeightSetting.FloorData tFloorData2 in FloorHeightSetting){var tstrLayerToDisplay=tFloorData2.Name;
// Each viewport shows only the floor whose name matches this layout and hides all the others.
tDrawingFloorMask.SetDisplay(tLayerIDs, tstrLayerToDisplay, tFloorData2.Name == tFloorData.Name);
}
tViewport.FloorMask=tDrawingFloorMask;
}
++tNum;
} 
} 
// Room notes are made here for every room in each contents item, and only when floor layouts are
// created.
if(importSettingsDialog.CreateRoomNote){foreach(ContentsItem tContentsItem in contentsItems.Values){foreach(RevitRoomCompatible tElements in tContentsItem.Contents.RoomCompatibles.Values){CreateRoomNote(tContentsItem, tElements);
}
}}} 
else if(importSettingsDialog.CreateNewLayout) {ValleLia.Application.ProgressBar.PerformStep();
// Without floor layouts, only the single overall layout is created.
var tLayout=layerGrpName;
CreateImportLayout(tGroupName,tLayout,"平面",true,true,tLayout,null); 
}
// Closes the progress bar even when fewer steps were performed than were counted.
ValleLia.Application.ProgressBar.End(); 
GC.KeepAlive(this); 
} 
}
}
