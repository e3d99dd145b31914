/*
 * Finds groups of drawing entities that duplicate one another and deletes the ones the user picks
 * in a dialog. OnInitialize wires the start and setting panels, and the start button or Enter runs
 * OnButtonStartClick, which calls GetOverlapEntities. That method gathers candidates from every
 * entity (CtrType 0), the current viewport (1) or the selection (2), optionally adds
 * external-reference databases, then narrows them in three passes: bucketing by type and rounded
 * base points, pairwise shape comparison, and module-level matching. Each pass drives the shared
 * progress bar and returns null on cancel, which ends the command without deleting anything.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;


namespace ValleLia.Commands.Drawing
{
public partial class DeleteOfOverlapEntity : Command
{
/// <summary>
/// Selection object handed in by the framework; OnStart assigns it to SelectItem so the user's
/// picks land here and feed mode 2.
/// </summary>
private SelectEntity selectEntities;
private DeleteOfOverlapEntityPanel startPanel;
private DeleteOfOverlapEntitySettingPanel settingPanel;
public DeleteOfOverlapEntity() : base()
{
}
/// <summary>
/// Clears any earlier selection so mode 2 starts empty, creates both panels and subscribes to their
/// events; always reports success.
/// </summary>
public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
{
bool fResult;
selectEntities = selectEntity;
selectEntity.Clear();
startPanel = new DeleteOfOverlapEntityPanel();
AddPanel(startPanel, 10);
startPanel.ButtonStartClick += OnButtonStartClick;
startPanel.CtrTypeType_CheckedChanged += CtrTypeTypeCheckedChanged;
settingPanel = new DeleteOfOverlapEntitySettingPanel(this);
settingPanel.External_CheckedChanged += IsExternalCheckedChanged;
AddPanel(settingPanel, 10);
fResult = true;
return fResult;
}
public override void OnStart()
{
SelectItem = selectEntities;
// Start button enablement is recomputed from IsEnableEnter at every point where the mode or the
// selection can change.
startPanel.SetButtonStartEnable(IsEnableEnter());
SetOperationMessage();
}
public override void OnEnd()
{
selectEntities.Clear();
GC.KeepAlive(this);
}
public override void OnEnter()
{
// Enter behaves like the start button, but only when a run is currently allowed.
if(IsEnableEnter())
OnButtonStartClick(null, null);
}
public override void OnEnterStatus(CommandStatus status)
{
status.Enabled = IsEnableEnter();
GC.KeepAlive(this);
}
public override void OnBack()
{
CommandEnd();
}
public override void OnBackStatus(CommandStatus status)
{
status.Enabled = true;
GC.KeepAlive(this);
}
public override void OnSelectChangedEntity()
{
// Picking anything while in mode 0 or 1 switches the panel to mode 2, so the picked entities
// become the search scope.
if(startPanel.CtrType == 0 || startPanel.CtrType == 1)
{
if(selectEntities.TotalCount > 0)
startPanel.CtrType = 2;
}
startPanel.SetButtonStartEnable(IsEnableEnter());
GC.KeepAlive(this);
}
private void OnButtonStartClick(object sender, EventArgs e)
{
List<List<Entity>> overlapEntities = GetOverlapEntities();
// A null result means the progress bar was cancelled during a pass, so the command ends with no
// dialog.
if(overlapEntities == null)
CommandEnd();
else
{
if(overlapEntities.Count == 0)
ValleLia.Application.MessageBox.ShowInformation("重複要素が見つかりませんでした。", "重複要素の削除");
else
{
// The dialog lists the overlap groups; OK deletes what it returns, and any other result discards
// pending entity updates.
DeleteOfOverlapEntityDialog dialog = new DeleteOfOverlapEntityDialog(this);
dialog.SetOverLapEntities(overlapEntities);
if(ModalDialog.Show(dialog, "DeleteOfOverlapEntity.DeleteOfOverlapEntityDialog.FormSize")==System.Windows.Forms.DialogResult.OK)
{
WaitCursor.Start();
DbEntities deleteEntities = dialog.GetDeleteEntities();
DbEntities charts = new DbEntities();
DbEntities modules = new DbEntities();
// Charts that own a workbook are collected for the group handling below, and module base entities
// pull in all their module members so the whole module is deleted together.
foreach(DbEntity deleteEntity in deleteEntities.Values)
{
if(deleteEntity.GetType() == typeof(Chart))
{
Chart chart = (Chart)deleteEntity;
if(chart.HaveWorkBook())
charts.Add(chart);
}
if(deleteEntity.IsModule && deleteEntity.IsModuleBase)
modules.Add(deleteEntity.GetModuleEntities());
}
deleteEntities.Add(modules);
// Group entities of the collected charts have FrontDraw cleared before the charts are deleted.
foreach(DbEntity chart in charts.Values)
{
DbEntities groups = chart.GetGroupEntities();
if(groups != null)
{
foreach(DbEntity groupDbEntity in groups.Values)
{
Entity groupEntity = groupDbEntity as Entity;
if(groupEntity != null)
groupEntity.FrontDraw = false;
}
}
}
DeleteEntities(deleteEntities, DeleteMode.Error, false);
WaitCursor.End();
// Pending updates are flushed only after deletion finishes, then lifting height and static
// pressure are recalculated.
FlushUpdateEntities();
Calc_UpdateLiftingHeight();
Calc_UpdateStaticPressure();
}
else
CancelUpdateEntities();
}
// Reached on every non-null path, including when no duplicates were found, so one run always ends
// the command.
CommandEnd();
}
}
private void CtrTypeTypeCheckedChanged(object sender, EventArgs e)
{
startPanel.SetButtonStartEnable(IsEnableEnter());
SetOperationMessage();
}
/// <summary>
/// Mirrors the external-layer checkbox into the selection and drops already selected external items
/// when it is turned off.
/// </summary>
private void IsExternalCheckedChanged(object sender, EventArgs e)
{
if(selectEntities != null)
{
selectEntities.EnabledSelectExternal = settingPanel.IsContainsExternalLayer;
if(!selectEntities.EnabledSelectExternal)
selectEntities.ClearExternal();
}
GC.KeepAlive(this);
}
/// <summary>
/// Modes 0 and 1 can always run; mode 2 needs at least one selected item; any other mode value
/// disables the run.
/// </summary>
private bool IsEnableEnter()
{
bool fEnabled;
if(startPanel.CtrType == 0 || startPanel.CtrType == 1)
{
GC.KeepAlive(this);
fEnabled = true;
}
else if(startPanel.CtrType == 2 && selectEntities.TotalCount > 0)
{
GC.KeepAlive(this);
fEnabled = true;
}
else
fEnabled = false;
return fEnabled;
}
private void SetOperationMessage()
{
if(startPanel.CtrType == 2)
OperationMessage = "要素を選択して､[開始する]ボタンを押します";
else
OperationMessage = "[開始する]ボタンを押します";
}
/// <summary>
/// Builds the candidate set, adds module members for module bases, then chains the three filtering
/// passes; progress ranges 0–10, 10–20, 20–25, 25–30 and 30–50 split one overall bar across them.
/// </summary>
private List<List<Entity>> GetOverlapEntities()
{
DbEntities entities = null;
if(startPanel.CtrType == 0)
entities = FindEntities();
else if(startPanel.CtrType == 1)
{
DbEntities viewportEntities = FindViewportEntities(CurrentViewport);
entities = new DbEntities();
// Without a current viewport, mode 1 leaves the candidate set empty.
if(CurrentViewport != null)
{
uint viewportID = CurrentViewport.ID;
foreach(DbEntity viewportEntity in viewportEntities)
entities.Add(GetEntities(viewportEntity, viewportID));
}
}
else
{
entities = new DbEntities();
for(int i = 0;i < selectEntities.Items.Count;i++)
{
// Selected items tied to a viewport are expanded through GetEntities; items without one are used
// as they are.
if(selectEntities.Items[i].Viewport != null)
{
uint viewportID = selectEntities.Items[i].Viewport.ID;
entities.Add(GetEntities(selectEntities.Items[i].Entity, viewportID));
}
else
entities.Add(selectEntities.Items[i].Entity);
}
}
// External candidates are kept per ExternalID so each reference database is scanned separately.
DbEntitiesDictionary externalEntities = new DbEntitiesDictionary();
if(settingPanel.IsContainsExternalLayer)
{
if(startPanel.CtrType == 2)
{
// In mode 2 only selected external items that carry a viewport are considered.
for(int i = 0;i < selectEntities.ExternalCount;i++)
{
if(selectEntities.ExternalItems[i].Viewport != null)
{
uint externalID = selectEntities.ExternalItems[i].Entity.ExternalID;
uint viewportID = selectEntities.ExternalItems[i].Viewport.ID;
externalEntities.Add(externalID, GetEntities(selectEntities.ExternalItems[i].Entity, viewportID));
}
}
}
else
{
// In modes 0 and 1 every external database is scanned the same way the host drawing is.
foreach(ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
{
DbEntities itemEntities = null;
if(startPanel.CtrType == 0)
itemEntities = item.Database.FindEntities();
else if(startPanel.CtrType == 1)
{
DbEntities viewportEntities = FindViewportEntities(item.Database, CurrentViewport);
itemEntities = new DbEntities();
if(CurrentViewport != null)
{
uint viewportID = CurrentViewport.ID;
foreach(DbEntity viewportEntity in viewportEntities)
itemEntities.Add(GetEntities(viewportEntity, viewportID));
}
}
if(itemEntities != null)
externalEntities.Add(item.Database.ExternalID, itemEntities);
}
}
}
// For each overlapping module base, records how many non-SingleLine members it contributed;
// ModuleOverlapEntities compares these counts against matched member pairs.
Dictionary<EntityKey, int> moduleEntityCount=new Dictionary<EntityKey, int>();
string progressCaption = "準備中";
ProgressBar.Start(true, progressCaption, 0, 10, 0, entities.Count, 1, 1000);
// These dictionaries are passed to IsOverLapEntity on every call of the loop; host and external
// entities get separate sets (see the second set below).
Dictionary<string, bool> calcDataDic = new Dictionary<string, bool>();
Dictionary<string, bool> colorDic = new Dictionary<string, bool>();
Dictionary<string, bool> strokeOpacityDic = new Dictionary<string, bool>();
List<Entity> overlapEntities = new List<Entity>();
foreach(DbEntity dbEntity in entities)
{
Entity entity = dbEntity as Entity;
if(entity != null && IsOverLapEntity(entity, calcDataDic, colorDic, strokeOpacityDic))
{
overlapEntities.Add(entity);
// A module base also adds its members as candidates, except SingleLine members, so member-level
// overlaps can be counted later.
if(entity.IsModule && entity.IsModuleBase)
{
int moduleEntityCnt = 0;
foreach(DbEntity moduleEntity in entity.GetModuleEntities())
{
Entity moduleItemEntity = moduleEntity as Entity;
if(moduleItemEntity != null && moduleItemEntity.GetType() != typeof(SingleLine))
{
overlapEntities.Add(moduleItemEntity);
moduleEntityCnt = moduleEntityCnt + 1;
}
}
EntityKey moduleKey = entity.EntityKey;
moduleEntityCount.Add(moduleKey, moduleEntityCnt);
}
}
if(ProgressBar.PerformStep() || ProgressBar.IsCancel())
{
GC.KeepAlive(this);
return null;
}
}
ProgressBar.End();
progressCaption = "準備中";
ProgressBar.Start(true, progressCaption, 10, 20, 0, externalEntities.EntitiesCount, 1, 1000);
Dictionary<string, bool> calcDataDic1 = new Dictionary<string, bool>();
Dictionary<string, bool> colorDic1 = new Dictionary<string, bool>();
Dictionary<string, bool> strokeOpacityDic1 = new Dictionary<string, bool>();
foreach(uint externalID in externalEntities.Keys)
{
foreach(DbEntity dbEntity in externalEntities[externalID])
{
Entity entity = dbEntity as Entity;
if(entity != null && IsOverLapEntity(entity, calcDataDic1, colorDic1, strokeOpacityDic1))
{
overlapEntities.Add(entity);
if(entity.IsModule && entity.IsModuleBase)
{
int moduleEntityCnt = 0;
foreach(DbEntity moduleEntity in entity.GetModuleEntities())
{
Entity moduleItemEntity = moduleEntity as Entity;
if(moduleItemEntity != null && moduleItemEntity.GetType() != typeof(SingleLine))
{
overlapEntities.Add(moduleItemEntity);
moduleEntityCnt = moduleEntityCnt + 1;
}
}
EntityKey moduleKey = entity.EntityKey;
moduleEntityCount.Add(moduleKey, moduleEntityCnt);
}
}
if(ProgressBar.PerformStep())
{
GC.KeepAlive(this);
return null;
}
}
}
ProgressBar.End();
// Any pass returning null stops the chain and the null propagates to OnButtonStartClick.
List<List<Entity>> list = GetSameBasePointEntities(overlapEntities);
if(list != null)
{
list = DiscriminateOverlapEntities(list);
if(list != null)
list = ModuleOverlapEntities(list, moduleEntityCount);
}
return list;
}
/// <summary>
/// First buckets entities by TargetEntityType, with EntityType appended for module entities, then
/// within each bucket groups them by a key of their base points rounded to two decimals and joined
/// by "_". Only groups with two or more entities are returned.
/// </summary>
private List<List<Entity>> GetSameBasePointEntities(List<Entity> entities)
{
Dictionary<string, List<Entity>> sameModuleTypeEntity = new Dictionary<string, List<Entity>>();
string progressCaption = "準備中";
ProgressBar.Start(true, progressCaption, 20, 25, 0, entities.Count, 1, 1000);
for(int i = 0;i < entities.Count;i++)
{
Entity entity = entities[i];
if(entity != null)
{
string entityType = entity.TargetEntityType;
if(entity.IsModule)
entityType = entityType + " - " + entity.EntityType;
if(!sameModuleTypeEntity.ContainsKey(entityType))
sameModuleTypeEntity[entityType] = new List<Entity>();
sameModuleTypeEntity[entityType].Add(entity);
if(ProgressBar.PerformStep() || ProgressBar.IsCancel())
{
GC.KeepAlive(this);
return null;
}
}
}
int tCount = 0;
foreach (List<Entity> targetList in sameModuleTypeEntity.Values)
{
tCount = tCount + targetList.Count;
}
ProgressBar.End();
progressCaption = "準備中";
ProgressBar.Start(true, progressCaption, 25, 30, 0, tCount, 1, 1000);
Dictionary<string, List<Entity>> sameModuleBasePointEntityDic;
List<Entity> entityList;
List<List<Entity>> retList = new List<List<Entity>>();
foreach (List<Entity> entitys in sameModuleTypeEntity.Values)
{
sameModuleBasePointEntityDic = new Dictionary<string, List<Entity>>();
for(int i = 0;i < entitys.Count;i++)
{
// An entity with no base points gets an empty key, so all such entities in one bucket fall into a
// single group.
String basePointStr = "";
PointArray basePoints = entitys[i].GetBasePointForOverlapEntity();
for(int j = 0;j < basePoints.Count;j++)
{
if(j != 0)
basePointStr = basePointStr + "_";
Point p = basePoints[j];
basePointStr = basePointStr + p.ToRoundString(2);
}
if(sameModuleBasePointEntityDic.ContainsKey(basePointStr))
sameModuleBasePointEntityDic[basePointStr].Add(entitys[i]);
else
{
// The reversed key is tried too, so points P1,P2 match an entity whose points run P2,P1. A new
// group is stored under the reversed key; later entities still find it because they try both
// orders.
if (basePoints.Count > 0)
{
basePointStr = "";
for (int j = basePoints.Count - 1; j >= 0; j--)
{
if(j != basePoints.Count - 1)
basePointStr = basePointStr + "_";
Point p = basePoints[j];
basePointStr = basePointStr + p.ToRoundString(2);
}
if (sameModuleBasePointEntityDic.ContainsKey(basePointStr))
{
sameModuleBasePointEntityDic[basePointStr].Add(entitys[i]);
continue;
}
}
entityList = new List<Entity>();
entityList.Add(entitys[i]);
sameModuleBasePointEntityDic[basePointStr] = entityList;
}
}
foreach (List<Entity> list in sameModuleBasePointEntityDic.Values)
{
if(list.Count != 1)
retList.Add(list);
}
if(ProgressBar.PerformStep())
{
GC.KeepAlive(this);
return null;
}
if(ProgressBar.IsCancel())
{
GC.KeepAlive(this);
return null;
}
}
ProgressBar.End();
GC.KeepAlive(this);
return retList;
}
/// <summary>
/// Within each base-point group, entity i is compared with every later unclaimed entity j; matches
/// join i's cluster and are marked in isChecks so they cannot start or join another cluster.
/// Matching is only against the cluster's first entity, and entities with no match are dropped.
/// </summary>
private List<List<Entity>> DiscriminateOverlapEntities(List<List<Entity>> list)
{
List<List<Entity>> deleteEntityList = new List<List<Entity>>();
IDrawingSurface surface = CurrentViewport;
int count = 0;
foreach(List<Entity> entities in list)
{
count = count + entities.Count;
}
string progressCaption = "準備中";
ProgressBar.Start(true, progressCaption, 30, 50, 0, count, 1, 1000);
foreach(List<Entity> entities in list)
{
Int32Collection isChecks = new Int32Collection();
for(int i = 0;i < entities.Count;i++)
{
if(!isChecks.Contains(i))
{
List<Entity> overlapEntityList=new List<Entity>();
Entity entity1 = entities[i];
for (int j = i + 1; j < entities.Count; j++)
{
if(!isChecks.Contains(j))
{
Entity entity2 = entities[j];
// Outside viewport mode, two common entities must both be model or both be paper, and paper
// entities must share a layout.
if(startPanel.CtrType != 1)
{
CommonEntity ce1 = entity1 as CommonEntity;
CommonEntity ce2 = entity2 as CommonEntity;
if(ce1 != null && ce2 != null)
{
if(ce1.IsModel != ce2.IsModel)
continue;
if(!ce1.IsModel && ce1.LayoutID != ce2.LayoutID)
continue;
}
}
if(entity1.IsModule != entity2.IsModule)
continue;
// Module entities must have near module data, and within the same database must belong to
// different modules, so members of one module are never paired with each other.
if(entity1.IsModule)
{
if(!entity1.IsNearModuleData(entity2))
continue;
if(entity1.ExternalID == entity2.ExternalID)
{
if(entity1.ModuleID == entity2.ModuleID)
continue;
}
}
// Unless deleting across layers is allowed, the pair must also pass IsNearDesign.
if(!settingPanel.IsDeleteOfDifferentLayer && !entity1.IsNearDesign(entity2))
continue;
bool isNear;
FacilityEntity facilityEntity = entity1 as FacilityEntity;
// The shape test depends on entity1's type. Electrical symbols, scale parts and machines use the
// surface-aware overlap test when a viewport exists. Joint, RectJoint and duct parts other than
// Damper, Canvas and ShortPipe use IsNearShape. Everything else uses IsNearShapeForOverlapEntity.
if(surface != null && facilityEntity != null && (facilityEntity.IsElectricDesignSymbol() || facilityEntity.IsElectricScaleParts() || facilityEntity.IsMachine()))
{
isNear = entity1.IsNearShapeForOverlapEntity(entity2, surface);
}
else if(typeof(Joint).IsInstanceOfType(entity1))
{
isNear = entity1.IsNearShape(entity2);
}
else if(typeof(DuctParts).IsInstanceOfType(entity1))
{
if(typeof(Damper).IsInstanceOfType(entity1) ||
typeof(Canvas).IsInstanceOfType(entity1) ||
typeof(ShortPipe).IsInstanceOfType(entity1))
isNear = entity1.IsNearShapeForOverlapEntity(entity2);
else
isNear = entity1.IsNearShape(entity2);
}
else if(typeof(RectJoint).IsInstanceOfType(entity1))
{
isNear = entity1.IsNearShape(entity2);
}
else
isNear = entity1.IsNearShapeForOverlapEntity(entity2);
if(isNear)
{
if(overlapEntityList.Count == 0)
{
overlapEntityList.Add(entity1);
isChecks.Add(i);
}
overlapEntityList.Add(entity2);
isChecks.Add(j);
}
}
}
if(overlapEntityList.Count > 0)
deleteEntityList.Add(overlapEntityList);
}
}
if(ProgressBar.PerformStep())
{
GC.KeepAlive(this);
return null;
}
if(ProgressBar.IsCancel())
{
GC.KeepAlive(this);
return null;
}
}
ProgressBar.End();
GC.KeepAlive(this);
return deleteEntityList;
}
/// <summary>
/// Non-module groups pass through unchanged. Groups of module members are not returned; instead
/// each member pair counts toward the pair of modules it joins. Groups of module bases are then
/// clustered, and two bases count as duplicates only when their matched member pairs equal both
/// bases' member counts. For example, two modules with three members each and three matched pairs
/// match; with two matched pairs they do not.
/// </summary>
private List<List<Entity>> ModuleOverlapEntities(List<List<Entity>> list,Dictionary<EntityKey,int> moduleEntityCount)
{
List<List<Entity>> removeList = new List<List<Entity>>();
List<List<Entity>> retList = new List<List<Entity>>();
Dictionary<EntityKeyPair,int> moduleItemEntityCount=new Dictionary<EntityKeyPair, int>();
foreach (List<Entity> entities in list)
{
if(entities[0].IsModule)
{
if(entities[0].IsModuleBase)
removeList.Add(entities);
else
{
for (int i = 0; i < entities.Count;i++ )
{
Entity entity1 = entities[i];
for (int j = i + 1; j < entities.Count;j++ )
{
Entity entity2 = entities[j];
int itemCount = 0;
// The module pair key is tried forward and then reversed, and the count is written back under the
// existing key, so A-B and B-A accumulate in one entry.
EntityKeyPair moduleItem = new EntityKeyPair(entity1.ExternalID, entity1.ModuleID, entity2.ExternalID, entity2.ModuleID);
if(moduleItemEntityCount.ContainsKey(moduleItem))
itemCount = moduleItemEntityCount[moduleItem];
else
{
EntityKeyPair moduleItemReverse = new EntityKeyPair(entity2.ExternalID, entity2.ModuleID, entity1.ExternalID, entity1.ModuleID);
if(moduleItemEntityCount.ContainsKey(moduleItemReverse))
{
itemCount = moduleItemEntityCount[moduleItemReverse];
moduleItem = moduleItemReverse;
}
}
moduleItemEntityCount[moduleItem] = itemCount + 1;
}
}
}
}
else
retList.Add(entities);
}
foreach (List<Entity> entities in removeList)
{
Int32Collection isChecks = new Int32Collection();
for(int i = 0;i < entities.Count;i++)
{
if(!isChecks.Contains(i))
{
List<Entity> overlapEntityList=new List<Entity>();
Entity entity1 = entities[i];
int entity1Cnt = 0;
EntityKey key1 = entity1.EntityKey;
// A base missing from moduleEntityCount counts as zero members.
if(moduleEntityCount.ContainsKey(key1))
{
EntityKey ekey1 = entity1.EntityKey;
entity1Cnt = moduleEntityCount[ekey1];
}
for (int j = i + 1; j < entities.Count; j++)
{
if(!isChecks.Contains(j))
{
Entity entity2 = entities[j];
int entity2Cnt = 0;
EntityKey key2 = entity2.EntityKey;
if(moduleEntityCount.ContainsKey(key2))
{
EntityKey ekey2 = entity2.EntityKey;
entity2Cnt = moduleEntityCount[ekey2];
}
int itemCount = 0;
EntityKeyPair moduleItem = new EntityKeyPair(entity1.ExternalID, entity1.ModuleID, entity2.ExternalID, entity2.ModuleID);
if(moduleItemEntityCount.ContainsKey(moduleItem))
itemCount = moduleItemEntityCount[moduleItem];
else
{
EntityKeyPair moduleItemReverse = new EntityKeyPair(entity2.ExternalID, entity2.ModuleID, entity1.ExternalID, entity1.ModuleID);
if(moduleItemEntityCount.ContainsKey(moduleItemReverse))
itemCount = moduleItemEntityCount[moduleItemReverse];
}
// Both counts must equal the pair count, so a module whose members only partly overlap another is
// kept.
if(itemCount == entity1Cnt && itemCount == entity2Cnt)
{
if(overlapEntityList.Count == 0)
{
overlapEntityList.Add(entity1);
isChecks.Add(i);
}
overlapEntityList.Add(entity2);
isChecks.Add(j);
}
}
}
if(overlapEntityList.Count > 0)
retList.Add(overlapEntityList);
}
}
}
GC.KeepAlive(this);
return retList;
}
/// <summary>
/// Expands a viewport-bound pick into the entities to check. A SingleLine becomes the lines whose
/// IDs it reports for the viewport, looked up in its own database. Any other entity is returned
/// alone. A zero viewport ID or null entity yields an empty collection.
/// </summary>
private DbEntities GetEntities(DbEntity selectEntity, uint selectViewPortID)
{
DbEntities entities = new DbEntities();
if(selectViewPortID != 0 && selectEntity != null)
{
List<uint> checkEntityIDs = new List<uint>();
if(selectEntity.GetType() == typeof(SingleLine))
{
SingleLine singleLine = (SingleLine)selectEntity;
List<uint> ids = singleLine.GetSingleLineIDs(selectViewPortID);
if(ids != null)
{
foreach(uint id in ids)
{
if(!entities.Contains(id))
{
DbEntity dbEntity = FindEntity(singleLine.ExternalID, id);
if(dbEntity != null)
{
checkEntityIDs.Add(id);
entities.Add(dbEntity);
}
}
}
}
}
else
{
if(!entities.Contains(selectEntity.ID))
entities.Add(selectEntity);
}
// Only IDs gathered from a SingleLine expansion are eligible here; containers holding those lines
// report notch IDs, and any of them found among the expanded lines are removed.
if(checkEntityIDs != null && checkEntityIDs.Count > 0)
{
Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(entities);
List<uint> removeNotchIDs = new List<uint>();
foreach(uint containerID in containerEntities.Keys)
{
Container container = FindEntity(selectEntity.ExternalID, containerID) as Container;
if(container != null)
removeNotchIDs.AddRange(container.GetRemoveNotchIDs(containerEntities[containerID]));
}
foreach(uint removeID in removeNotchIDs)
{
if(checkEntityIDs.Contains(removeID))
entities.Remove(removeID);
}
}
GC.KeepAlive(this);
return entities;
}
else
{
return entities;
}
}
}
}
