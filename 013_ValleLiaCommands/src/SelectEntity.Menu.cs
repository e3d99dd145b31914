/*
 * Extends the current selection outward from a base item and works out which of the selection
 * commands are available. ExpandRoute records the mode and shows a tracker: a direction tracker
 * for route entities, or an arrow tracker with one arrow per chained item. The user's pick then
 * reaches one of the two ExpandRouteEvent overloads, which build an ExpandRouteArg and fetch the
 * reachable entities. RouteBetween, SameParts and SameCircuitNumber gather candidates in their own
 * ways. Candidates then pass a common filter (not already selected, expand-select infos, same base
 * floor and shaft, and the command's OnSelectingEntity veto) before SelectExpand adds them. The
 * Status methods only switch CommandStatus.Enabled, and the custom-info builders tally parameter
 * values across the selected items.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
namespace ValleLia.Commands
{
  public partial class SelectEntity:SelectItem
  {
    /// <summary>
    /// Only sets up a tracker; the actual selection happens later in ExpandRouteEvent. Both
    /// existing trackers are cleared first, so at most one of them is active. If the base item is
    /// missing, is a module, is not a FacilityEntity, lacks a layout or viewport, or yields no
    /// expand data, the method returns without showing anything and the bar stays visible.
    /// </summary>
    private void ExpandRoute(ExpandRouteMode expandRouteMode)
    {
      // Kept in a field because the event handlers read it when they build ExpandRouteArg after
      // the user picks.
      this.expandRouteMode=expandRouteMode;
      this.ClearTrackerDirection();
      this.ClearTrackerArrow();
      SelectedEntity? expandBaseItem=this.GetExpandBaseItem();
      if(expandBaseItem!=null&&!this.IsModule(expandBaseItem.Entity)&&
        expandBaseItem.Entity is FacilityEntity entity)
      {
        Layout? layout;
        Viewport? viewport;
        // When the base entity is the one in trackerParam, the layout and viewport recorded there
        // are used instead of those stored on the selected item.
        if(entity==this.trackerParam.Entity)
        {
          layout=this.trackerParam.Layout;
          viewport=this.trackerParam.Viewport;
        }
        else
        {
          layout=expandBaseItem.Layout;
          viewport=expandBaseItem.Viewport;
        }
        if(layout!=null&&viewport!=null)
        {
          if(entity.IsRoute())
          {
            // The select point is made relative to the entity by subtracting ExternalBasePoint,
            // and the returned point is shifted back by adding it. For example, a select point of
            // (120,50) with an external base point of (100,0) is passed in as (20,50).
            ExpandRouteInfo? expandRouteInfoPaper=entity.GetExpandRouteInfo(
              this.trackerParam.SelectPoint-entity.ExternalBasePoint,
              viewport);
            if(expandRouteInfoPaper==null)
            {
              return;
            }
            TrackerDirection trackerDirection;

            // The three tooltips match the indexes the direction handler reads: index 0 expands
            // upward only, 1 downward only and 2 both ways. UpperVector is converted to paper
            // space so the arrow is drawn in viewport coordinates.
            this.trackerDirection=trackerDirection=new TrackerDirection
            {
              Both=true,
              LayoutID=layout.ID,
              Viewport=viewport,
              Point=expandRouteInfoPaper.Point+
                entity.ExternalBasePoint,
              Vector=viewport.VectorToPaper(
              expandRouteInfoPaper.UpperVector),
              ToolTipText0="矢印方向",
              ToolTipText1="矢印方向",
              ToolTipText2="両方",
              FirstDrawMouseMove=true,
            };

            // The pick is routed to the TrackerDirection overload of ExpandRouteEvent.
            trackerDirection.Selected+=
              new TrackerDirectionEventHandler(this.ExpandRouteEvent);
            this.Command.Document.AddTracker(trackerDirection);
          }
          else
          {
            // With no chained items there is nothing to point at, so no tracker is added and the
            // bar is not hidden.
            ChainedItems? chainedItems=entity.
              GetExpandRouteChainedItems(viewport);
            if(chainedItems==null||chainedItems.Count==0)
            {
              return;
            }
            // The arrows are added in the order of chainedItems.Values. The arrow handler calls
            // GetExpandRouteChainedItems again and maps the picked index back by that same
            // position, so both calls must produce the items in the same order.
            ChainedItem[]array=new ChainedItem[chainedItems.Count];
            chainedItems.Values.CopyTo(array,0);
            TrackerArrow trackerArrow;

            // The tracker sits at the entity's base point in document coordinates, which is why
            // ExternalBasePoint is added here just as it is to each arrow below.
            this.trackerArrow=trackerArrow=new TrackerArrow
            {
              Both=true,
              LayoutID=layout.ID,
              Viewport=viewport,
              Point=entity.BasePoint+entity.ExternalBasePoint,
              ToolTipText="すべて",
            };

            for(int i=0;i<array.Length;i++)
            {
              ChainedItem chainedItem=array[i];
              trackerArrow.AddArrow(chainedItem.Point+entity.ExternalBasePoint,
                chainedItem.Vector,"矢印方向");
            }
            // Arrow picks go to the TrackerArrow overload of ExpandRouteEvent.
            trackerArrow.Selected+=
              new TrackerArrowEventHandler(this.ExpandRouteEvent);
            trackerArrow.FirstDrawMouseMove=true;
            this.Command.Document.AddTracker(trackerArrow);
          }
          // The redraw and hiding the bar happen only after a tracker was added. The event
          // handlers show the bar again after a successful expansion.
          this.Command.Document.SetRedrawWindow();
          this.HideBar();
        }
      }
    }

    /// <summary>
    /// Handles a pick on the arrow tracker. It acts only while trackerArrow is set, and it clears
    /// that tracker before doing anything else. The viewport is resolved with the same trackerParam
    /// rule that ExpandRoute uses. A picked index of 0 or more is turned into a port number.
    /// Expansion then runs both upward and downward from that port, and the result is filtered and
    /// selected.
    /// </summary>
    private void ExpandRouteEvent(TrackerArrow tracker,
      TrackerArrowEventArgs eTrackerArrow)
    {
      if(this.trackerArrow is not null)
      {
        this.ClearTrackerArrow();
        SelectedEntity? expandBaseItem=this.GetExpandBaseItem();
        if(expandBaseItem!=null&&!this.IsModule(expandBaseItem.Entity)&&
          expandBaseItem.Entity is FacilityEntity facilityEntity)
        {
          Viewport? viewportForEntity;
          if(facilityEntity==this.trackerParam.Entity)
          {
            viewportForEntity=this.trackerParam.Viewport;
          }
          else
          {
            viewportForEntity=expandBaseItem.Viewport;
          }
          if(viewportForEntity is not null)
          {
            short portNo=0;
            // A negative index leaves portNo at 0. A non-negative index is looked up in a fresh
            // chained-item array.
            if(eTrackerArrow!.Index>=0)
            {
              ChainedItems? chainedItems;
              int itemCount;

              ChainedItem[] array;
              if((chainedItems=facilityEntity.GetExpandRouteChainedItems(
                viewportForEntity))==null||
                chainedItems.Count==0)
              {
                return;
              }
              array=new ChainedItem[chainedItems.Count];
              chainedItems.Values.CopyTo(array,0);
              itemCount=array.Length;
              // An index past the end of the array, or a null entry, ends the pick with no
              // selection. For example, index 1 whose entry has No 3 gives PortNo 3.
              if(eTrackerArrow.Index<itemCount&&array[eTrackerArrow.Index]
                is not null)
              {
                portNo=array[eTrackerArrow.Index].No;
              }
              else
              {
                return;
              }
            }
            // Upper and Lower are both true, so the route is followed in both directions from the
            // chosen port.
            ExpandRouteArg expandRouteArg=new()
            {
              Mode=this.expandRouteMode,
              Upper=true,
              Lower=true,
              PortNo=portNo,
              Viewport=viewportForEntity,
            };

            DbEntities? expandRouteDatabaseEntities=
              facilityEntity.GetExpandRoute(expandRouteArg);
            if(expandRouteDatabaseEntities!= null)
            {
              // Null when the same-floor setting is off, in which case the floor and shaft check
              // below is skipped.
              SameBaseFloorSelectInfo?
                sameBaseFloorSelectInfo=this.GetSameBaseFloorSelectInfo(
                  expandBaseItem.Entity);
              // dbEntities gathers the members of any modules that were hit, while dbEntities2
              // holds what will be selected.
              DbEntities dbEntities=new();
              DbEntities dbEntities2=new();
              foreach(DbEntity dbEntity in 
                expandRouteDatabaseEntities.Values)
              {
                // Each candidate must be unselected, match expandSelectInfos when it is set, share
                // the base floor and shaft when required, and be accepted by the command's
                // OnSelectingEntity.
                if(!dbEntity.Selected)
                {
                  ExpandSelectInfos? expandSelectInfos=
                    this.expandSelectInfos;
                  if(expandSelectInfos==null||
                    dbEntity.IsExpandSelect(expandSelectInfos))
                  {
                    if(sameBaseFloorSelectInfo==null||
                      this.IsSameBaseFloorSelectInfo(
                        sameBaseFloorSelectInfo,dbEntity))
                    {
                      if(this.Command.OnSelectingEntity(dbEntity))
                      {
                        dbEntities2.Add(dbEntity);
                        // A module that passes the filter adds its member entities, unless its ID
                        // is already among the gathered members.
                        if(this.IsModule(dbEntity)&&
                          !dbEntities.Contains(dbEntity.ID))
                        {
                          dbEntities.Add(dbEntity.GetModuleEntities());
                        }
                      }
                    }
                  }
                }
              }
              // Module members bypass the expand-select and floor filters. They only need to be
              // absent from dbEntities2 and accepted by IsSelect in edit mode.
              foreach(DbEntity item in dbEntities)
              {
                if(!dbEntities2.Contains(item.ID))
                {
                  if(this.IsSelect(
                    item,DrawingMode.Edit,true))
                  {
                    dbEntities2.Add(item);
                  }
                }
              }
              // SelectExpand is called even when dbEntities2 is empty.
              this.SelectExpand(
                dbEntities2,expandBaseItem);
              if(this.Command is not null)
              {
                this.ShowBar();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Handles a pick on the direction tracker. The tracker is cleared first, and a negative index
    /// ends the pick with nothing selected. The picked index decides the direction flags, and
    /// PortNo keeps its default because a route entity is expanded as a whole. From there, the
    /// fetch, filter and module handling match the arrow handler.
    /// </summary>
    private void ExpandRouteEvent(TrackerDirection tracker,
      TrackerDirectionEventArgs eTrackerDirection)
    {
      if(this.trackerDirection is not null)
      {
        this.ClearTrackerDirection();
        if(eTrackerDirection!.Index>=0)
        {
          SelectedEntity? expandBaseItem=this.GetExpandBaseItem();
          if(expandBaseItem!=null&&!this.IsModule(expandBaseItem.Entity)&&
            expandBaseItem.Entity is FacilityEntity facilityEntity)
          {
            Viewport? viewport;
            if(facilityEntity==this.trackerParam.Entity)
            {
              viewport=this.trackerParam.Viewport;
            }
            else
            {
              viewport=expandBaseItem.Viewport;
            }
            if(viewport is not null)
            {
              // Index 0 gives Upper=true and Lower=false, index 1 gives Upper=false and
              // Lower=true, and index 2 sets both. Any other non-negative index leaves both false.
              ExpandRouteArg expandRouteArg=new()
              {
                Mode=this.expandRouteMode,
                Upper=(eTrackerDirection.Index==0||
                  eTrackerDirection.Index==2),
                Lower=(eTrackerDirection.Index==1||
                  eTrackerDirection.Index==2),
                Viewport=viewport,
              };

              DbEntities? result=facilityEntity.GetExpandRoute(expandRouteArg);
              if(result!= null)
              {
                SameBaseFloorSelectInfo?
                  sameBaseFloorSelectInfo=this.GetSameBaseFloorSelectInfo(
                    expandBaseItem.Entity);
                DbEntities dbEntities=new();
                DbEntities dbEntities2=new();
                foreach(DbEntity dbEntity in result.Values)
                {
                  if(!dbEntity.Selected)
                  {
                    ExpandSelectInfos? expandSelectInfos=
                      this.expandSelectInfos;
                    if(expandSelectInfos==null||
                      dbEntity.IsExpandSelect(expandSelectInfos))
                    {
                      if(sameBaseFloorSelectInfo==null||
                        this.IsSameBaseFloorSelectInfo(
                          sameBaseFloorSelectInfo,dbEntity))
                      {
                        if(this.Command.OnSelectingEntity(dbEntity))
                        {
                          dbEntities2.Add(dbEntity);
                          if(this.IsModule(dbEntity)
                            &&!dbEntities.Contains(dbEntity.ID))
                          {
                            dbEntities.Add(dbEntity.GetModuleEntities());
                          }
                        }
                      }
                    }
                  }
                }
                foreach(DbEntity item in dbEntities)
                {
                  if(!dbEntities2.Contains(item.ID))
                  {
                    if(this.IsSelect(item,DrawingMode.Edit,true))
                    {
                      dbEntities2.Add(item);
                    }
                  }
                }
                this.SelectExpand(dbEntities2,expandBaseItem);
                if(this.Command is not null)
                {
                  this.ShowBar();
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Enabled starts false and stays false in cancel mode. The Both bar type enables the command
    /// without asking the entity. Entity and Wire, with or without External, ask the base facility
    /// entity's CanExpandRoute for the resolved viewport. In SameCircuitNumber mode,
    /// SameCircuitNumberStatus is tried as a fallback; it can only turn Enabled on.
    /// </summary>
    private void ExpandRouteStatus(ExpandRouteMode expandRouteMode,CommandStatus status)
    {
      status.Enabled=false;
      if(!this.cancelMode)
      {
        SelectBarType selectBarType=this.GetSelectBarType();
        switch(selectBarType)
        {
          case SelectBarType.Both:
          case SelectBarType.Both|SelectBarType.External:
            status.Enabled=true;
            break;
          case SelectBarType.Entity:
          case SelectBarType.Wire:
          case SelectBarType.Entity|SelectBarType.External:
          case SelectBarType.Wire|SelectBarType.External:
          {
            SelectedEntity? expandBaseItem=this.GetExpandBaseItem();
            if(expandBaseItem!=null&&!this.IsModule(expandBaseItem.Entity)&&
              expandBaseItem.Entity is FacilityEntity entity)
            {
              Viewport? viewport;
              if(entity==this.trackerParam.Entity)
              {
                viewport=this.trackerParam.Viewport;
              }
              else
              {
                viewport=expandBaseItem.Viewport;
              }
              if(viewport!=null)
              {
                if(entity.IsExternal)
                {
                  // For an external entity, the query runs between BeginExternalViewport and
                  // EndExternalViewport, the same pairing RouteBetween uses.
                  entity.BeginExternalViewport(viewport);
                  status.Enabled=entity.CanExpandRoute(viewport);
                  entity.EndExternalViewport(viewport);
                }
                else
                {
                  status.Enabled=entity.CanExpandRoute(viewport);
                }
                if(expandRouteMode==ExpandRouteMode.SameCircuitNumber&&
                  !status.Enabled)
                {
                  this.SameCircuitNumberStatus(status);
                }
              }
            }
            break;
          }
          // With no entity bar, only the SameCircuitNumber mode can become enabled, and only
          // through the base item's parent board info.
          case SelectBarType.None:
          case SelectBarType.External:
            if(expandRouteMode==ExpandRouteMode.SameCircuitNumber)
            {
              this.SameCircuitNumberStatus(status);
            }
            break;
        }
      }
    }
    /// <summary>
    /// Selects the route between the last selected item and the item selected just before it in the
    /// same list. Both must be facility entities with the same ExternalID. If either check fails,
    /// both lists stay empty and nothing happens. Route items go through the common filter except
    /// the same-floor check, and module members are added as in route expansion. The last selected
    /// item becomes the SelectExpand base.
    /// </summary>
    private void RouteBetween()
    {
      SelectedEntity?[]? routeBetweenBaseEntity=
        this.GetRouteBetweenBaseEntity();
      if(routeBetweenBaseEntity!=null)
      {
        DbEntities dbEntities=new();
        DbEntities dbEntities2=new();
        if(routeBetweenBaseEntity[0]?.Entity
          is FacilityEntity facilityEntity
            && routeBetweenBaseEntity[1]?.Entity is
            FacilityEntity facilityEntity2
            &&facilityEntity.ExternalID==facilityEntity2.ExternalID)
        {
          DbEntities routeBetween;
          // External entities bracket GetRouteBetween with BeginExternalViewport and
          // EndExternalViewport on the first item's viewport.
          if(facilityEntity.IsExternal)
          {
            facilityEntity.BeginExternalViewport(routeBetweenBaseEntity[0]!.Viewport);
            routeBetween=facilityEntity.GetRouteBetween(facilityEntity2,
              routeBetweenBaseEntity[0]!.Viewport);
            facilityEntity.EndExternalViewport(routeBetweenBaseEntity[0]!.Viewport);
          }
          else
          {
            routeBetween=facilityEntity.GetRouteBetween(facilityEntity2,
              routeBetweenBaseEntity[0]!.Viewport);
          }
          foreach(DbEntity item in routeBetween.Values)
          {
            if(!item.Selected)
            {
              ExpandSelectInfos? expandSelectInfos=this.expandSelectInfos;
              if(expandSelectInfos==null||
                item.IsExpandSelect(expandSelectInfos))
                {
                  if(this.Command.OnSelectingEntity(item))
                    {
                    dbEntities2.Add(item);
                    if(this.IsModule(item)&&
                      !dbEntities.Contains(item.ID))
                    {
                      dbEntities.Add(item.GetModuleEntities());
                    }
                  }
                }
            }
          }
        }
        foreach(DbEntity item in dbEntities)
        {
          if(!dbEntities2.Contains(item.ID))
          {
            if(this.IsSelect(item,DrawingMode.Edit,true))
            {
              dbEntities2.Add(item);
            }
          }
        }
        // Unlike the expansion handlers, SelectExpand and ShowBar are skipped when nothing
        // qualified.
        if(dbEntities2.Count>0)
        {
          this.SelectExpand(dbEntities2,routeBetweenBaseEntity[0]);
          if(this.Command is not null)
          {
            this.ShowBar();
          }
        }
      }
    }

    /// <summary>
    /// Enables the command only outside cancel mode and only for a pair of facility entities that
    /// share both ExternalID and ContainerID. RouteBetween itself checks only ExternalID.
    /// </summary>
    private void RouteBetweenStatus(CommandStatus status)
    {
      status.Enabled=false;
      if(!this.cancelMode)
      {
        SelectedEntity?[]? routeBetweenBaseEntity=
          this.GetRouteBetweenBaseEntity();
        FacilityEntity? facilityEntity;
        if(routeBetweenBaseEntity!=null
            && routeBetweenBaseEntity[0]?.Entity
          is FacilityEntity facilityEntity2&&
          (facilityEntity=routeBetweenBaseEntity[1]?.Entity as
          FacilityEntity)!=null&&
          (facilityEntity2.ExternalID==facilityEntity.ExternalID)
          &&facilityEntity2.ContainerID == facilityEntity.ContainerID)
        {
          status.Enabled=true;
        }
      }
    }

    /// <summary>
    /// Returns the last selected entity followed by the second-to-last entry of externalItems when
    /// that entity is external, or of items otherwise. For example, with items A, B, C the result
    /// is [last selected, B]. Null when the list has fewer than two entries or either entity is a
    /// module.
    /// </summary>
    private SelectedEntity?[]? GetRouteBetweenBaseEntity()
    {
      SelectedEntity? lastSelectedEntity=
        this.GetLastSelectedEntity();
      if(lastSelectedEntity!=null&&!this.IsModule(lastSelectedEntity.Entity))
      {
        SelectedEntity? selectedEntity=null;
        if(lastSelectedEntity.Entity.IsExternal)
        {
          if(this.externalItems.Count>=2)
          {
            int index=this.externalItems.Count-2;
            selectedEntity=this.externalItems[index];
          }
        }
        else if (this.items.Count>=2)
        {
          int index=this.items.Count-2;
          selectedEntity=this.items[index];
        }
        if(selectedEntity!=null&&
          !this.IsModule(selectedEntity.Entity))
        {
          SelectedEntity[]array=new SelectedEntity[2];
          array[0]=lastSelectedEntity;
          array[1]=selectedEntity;
          return array;
        }
      }
      return null;
    }

    /// <summary>
    /// Collects entities matching the base item. The selected items searched come from the same
    /// list as the base, and each must share its SelectNo and ExternalID and be a FacilityEntity.
    /// With sameKind the whole expand group is gathered, otherwise the expand item set, and
    /// sameContainer is passed through. Modules are dropped entirely here instead of being expanded
    /// into members.
    /// </summary>
    private void SameParts(bool sameKind,bool sameContainer)
    {
      SelectedEntity? expandBaseItem=this.GetExpandBaseItem();
      if(expandBaseItem!=null&&!this.IsModule(expandBaseItem.Entity))
      {
        DbEntities dbEntities=new();
        foreach(SelectedEntity item in(expandBaseItem.Entity.IsExternal?
          this.externalItems:this.items))
        {
          // The Contains check skips an item whose ID was already gathered from an earlier group,
          // so groups are not fetched twice.
          if(item.SelectNo==expandBaseItem.SelectNo&&
            item.Entity.ExternalID==expandBaseItem.Entity.ExternalID&&
            item.Entity is FacilityEntity facilityEntity&&
            !dbEntities.Contains(facilityEntity.ID))
          {
            DbEntities expandEntitiesGroup=
              sameKind?facilityEntity.GetExpandEntitiesGroup(sameContainer):
              facilityEntity.GetExpandEntitiesItem(sameContainer);
            if(expandEntitiesGroup!=null)
            {
              dbEntities.Add(expandEntitiesGroup);
            }
          }
        }
        SameBaseFloorSelectInfo?
          sameBaseFloorSelectInfo=this.GetSameBaseFloorSelectInfo(
            expandBaseItem.Entity);
        DbEntities dbEntities2=new();
        foreach(DbEntity value in dbEntities.Values)
        {
          if(!this.IsModule(value)&&!value.Selected)
          {
            ExpandSelectInfos? expandSelectInfos=
              this.expandSelectInfos;
            if(expandSelectInfos==null||
              value.IsExpandSelect(expandSelectInfos))
            {
              if(sameBaseFloorSelectInfo==null||
                this.IsSameBaseFloorSelectInfo(
                  sameBaseFloorSelectInfo,value))
              {
                if(this.Command.OnSelectingEntity(value))
                {
                  dbEntities2.Add(value);
                }
              }
            }
          }
        }
        // Called even when nothing qualified, and unlike the route commands the bar is not shown
        // again afterwards.
        this.SelectExpand(dbEntities2,expandBaseItem);
      }
    }

    /// <summary>
    /// Enabled only for Entity or Wire bar types, optionally with External, and never in cancel
    /// mode; the base item itself is not checked.
    /// </summary>
    private void SamePartsStatus(CommandStatus status)
    {
      SelectBarType selectBarType=this.GetSelectBarType();
      switch(selectBarType)
      {
        case SelectBarType.Entity:
        case SelectBarType.Wire:
        case SelectBarType.Entity|SelectBarType.External:
        case SelectBarType.Wire|SelectBarType.External:
          status.Enabled=!this.cancelMode;
          break;
        default:
          status.Enabled=false;
          break;
      }
    }

    /// <summary>
    /// Selects every entity in the base entity's database whose parent board info equals the
    /// base's, provided the base's CircuitNumberName is non-empty. Without withEquipment, only
    /// electric wires, wire height symbols and wire symbols qualify. Candidates must also be
    /// searchable, not excluded from search, valid for the current drawing mode, not modules and
    /// not selected, and they then pass the common filter.
    /// </summary>
    private void SameCircuitNumber(bool withEquipment)
    {
      SelectedEntity? expandBaseItem=this.GetExpandBaseItem();
      if(expandBaseItem!=null&&!this.IsModule(expandBaseItem.Entity))
      {
        if(expandBaseItem.Entity is Entity entity)
        {
          ElectricCircuitNumberInfoEx elParentBoardInfo=entity.GetElParentBoardInfo();
          if(elParentBoardInfo !=null&&
            !string.IsNullOrEmpty(elParentBoardInfo .CircuitNumberName))
          {
            SameBaseFloorSelectInfo?
              sameBaseFloorSelectInfo=this.GetSameBaseFloorSelectInfo(
                expandBaseItem.Entity);
            // The drawing mode comes from this.Database, while the entities scanned come from the
            // base entity's own database.
            DrawingMode drawingMode=this.Database.DrawingMode;
            DbEntities dbEntities=new();
            foreach(DbEntity value in expandBaseItem.Entity.Database.Entities)
            {
              if(!dbEntities.Contains(value.ID)&&!value.Selected&&
                value.IsStatusSearch&&!value.NotSearch&&
                value.IsSelectDrawingMode(drawingMode)&&!this.IsModule(value))
              {
                if(value is Entity entity2)
                {
                  if(withEquipment||entity2.IsExpSelElectricWire()||
                    entity2.IsExpSelElectricWireHeightSymbol()||
                    entity2.IsExpSelElectricWireSymbol())
                  {
                    ElectricCircuitNumberInfoEx? elParentBoardInfo2=
                      entity2.GetElParentBoardInfo();
                    // Matching relies on ElectricCircuitNumberInfoEx.Equals, so which board fields
                    // count as the same circuit is decided there.
                    if(elParentBoardInfo2 is not null&&
                      elParentBoardInfo.Equals(elParentBoardInfo2))
                    {
                      ExpandSelectInfos? expandSelectInfos=
                        this.expandSelectInfos;
                      if(expandSelectInfos==null||
                        value.IsExpandSelect(expandSelectInfos))
                      {
                        if(sameBaseFloorSelectInfo==null||
                          this.IsSameBaseFloorSelectInfo(
                            sameBaseFloorSelectInfo,value))
                        {
                          if(this.Command.OnSelectingEntity(value))
                          {
                            dbEntities.Add(value);
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
            this.SelectExpand(dbEntities,expandBaseItem);
          }
        }
      }
    }

    /// <summary>
    /// Only ever sets Enabled to true, so the caller must reset it first. It checks only that
    /// parent board info exists, not the CircuitNumberName that SameCircuitNumber also requires.
    /// </summary>
    private void SameCircuitNumberStatus(CommandStatus status)
    {
      SelectedEntity? expandBaseItem=this.GetExpandBaseItem();
      if(expandBaseItem!=null&&!this.IsModule(expandBaseItem.Entity))
      {
        if(expandBaseItem.Entity is Entity entity&&
          entity.GetElParentBoardInfo()!=null)
        {
          status.Enabled=true;
        }
      }
    }
    /// <summary>
    /// Returns null when the SameBaseFloorOnly setting is off or the entity is null, and callers
    /// treat null as no floor restriction. The shaft flag is recorded only when the base is a
    /// FacilityEntity.
    /// </summary>
    private SameBaseFloorSelectInfo? GetSameBaseFloorSelectInfo(
      DbEntity e)
    {
      if(Application.SelectEntitySettings.SameBaseFloorOnly
        &&e != null)
      {
        SameBaseFloorSelectInfo sameBaseFloorSelectInfo=new()
        {
          BaseFloor=this.GetBaseFloor(e),
        };

        if(e is FacilityEntity facilityEntity
          )
        {
          sameBaseFloorSelectInfo.EnableShaft=true;
          sameBaseFloorSelectInfo.Shaft=facilityEntity.IsShaft;
        }
        return sameBaseFloorSelectInfo;
      }
      return null;
    }

    /// <summary>
    /// A candidate must be on the same base floor. When the shaft flag is recorded, a facility
    /// candidate must also match it, while non-facility candidates skip the shaft test. For
    /// example, a shaft base rejects a facility candidate whose IsShaft is false.
    /// </summary>
    private bool IsSameBaseFloorSelectInfo(
      SameBaseFloorSelectInfo sameBaseFloorSelectInfo,DbEntity e)
    {
      if(sameBaseFloorSelectInfo.BaseFloor!=this.GetBaseFloor(e))
      {
        return false;
      }
      if(sameBaseFloorSelectInfo.EnableShaft)
      {
        FacilityEntity? facilityEntity=e as FacilityEntity;
        if(facilityEntity!=null)
        {
          bool shaft=sameBaseFloorSelectInfo.Shaft;
          if(shaft!=facilityEntity.IsShaft)
          {
            return false;
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Tallies values for each parameter across every list in TotalItems, skipping module children,
    /// and sorts each tally. Parameters starting with the custom property prefix count a value only
    /// when the entity type defines that property; otherwise they count null. Other parameters
    /// count the GetParameter result, or null when it fails. For example, three items where two
    /// give "A" and one fails give "A" twice and null once.
    /// </summary>
    private CustomInfos GetCustomInfos()
    {
      string? text=null;
      string? propertyValue=null;
      CustomInfos customInfos=new();
      customInfos.Add(this.GetCustomPropertyNameList());
      customInfos.Add(this.Database.Document.
        GetLoadedExternalCustomPropertyNames());
      foreach (CustomInfo customInfo in customInfos)
      {
        if(customInfo.Parameter.StartsWith("CustomProperty_"))
        {
          List<SelectedEntity>[] totalItems=this.TotalItems;
          for(int i=0;i<totalItems.Length;i++)
          {
            foreach(SelectedEntity item in totalItems[i])
            {
              if(!this.IsModuleChild(item.Entity))
              {
                CustomPropertySettings? customPropertySettings=item.
                  Entity.CustomPropertySettings!;
                string categoryKey=
                  CustomPropertySetting.ToCategoryKey(customInfo.Parameter);
                string propertyName=
                  CustomPropertySetting.ToPropertyName(customInfo.Parameter);
                if(customPropertySettings!= null
                  &&customPropertySettings.ContainsEntityType(
                  categoryKey,propertyName,item.Entity.EntityType))
                {
                  // Reset before each call so that the previous item's value cannot be counted
                  // again.
                  propertyValue=null;
                  if(item.Entity.GetParameter(customInfo.Parameter!,
                    ref propertyValue))
                  {
                    customInfo.Increment(propertyValue);
                  }
                  else
                  {
                    customInfo.Increment(null);
                  }
                }
                else
                {
                  customInfo.Increment(null);
                }
              }
            }
          }
        }
        else
        {
          List<SelectedEntity>[] totalItems2=this.TotalItems;
          for(int j=0;j<totalItems2.Length;j++)
          {
            foreach(SelectedEntity item2 in totalItems2[j])
            {
              if(!this.IsModuleChild(item2.Entity))
              {
                text=null;
                if(item2.Entity.GetParameter(customInfo.Parameter!,
                  ref text))
                {
                  customInfo.Increment(text);
                }
                else
                {
                  customInfo.Increment(null);
                }
              }
            }
          }
        }
        customInfo.Sort();
      }
      // With no parameters at all, a single checked null entry counts items plus externalItems.
      // That count does not skip module children.
      if(customInfos.Count==0)
      {
        CustomValue customValue=new()
        {
          Value=null,
          Count=this.items.Count+this.externalItems.Count,
          Checked=true};
        CustomInfo customInfo2=new();
        customInfo2.Add(customValue);
        customInfos.Add(customInfo2);
      }
      return customInfos;
    }

    /// <summary>
    /// Keeps the parameters usable for every selected item; baseItem only chooses the starting
    /// property name list. A parameter without the custom property prefix is dropped as soon as any
    /// entry in items or externalItems fails GetParameter or returns null. Custom property
    /// parameters are always kept.
    /// </summary>
    private CustomInfos GetCustomInfos(
      SelectedEntity baseItem)
    {
      string? text=null;
      CustomInfos customInfos=new();
      customInfos.Add(this.GetCustomPropertyNameList(baseItem));
      customInfos.Add(this.Database.Document.
        GetLoadedExternalCustomPropertyNames());
      CustomInfos customInfos2=new();
      foreach(CustomInfo customInfo in customInfos)
      {
        bool allHaveValue=true;
        if(!customInfo.Parameter.StartsWith("CustomProperty_"))
        {
          // The outer loop covers items at index 0 and externalItems at index 1, and it stops
          // early once a missing value is found.
          for(int index=0;index<2&&allHaveValue;index++)
          {
            List<SelectedEntity> list=(index==0)?this.items:this.externalItems;
            foreach(SelectedEntity item in list)
            {
              text=null;
              if(!item.Entity.GetParameter(customInfo.Parameter!,ref text)||
                text==null)
              {
                allHaveValue=false;
                break;
              }
            }
          }
          if(!allHaveValue)
          {
            continue;
          }
        }
        customInfos2.Add(customInfo);
      }
      return customInfos2;
    }
  }
}
