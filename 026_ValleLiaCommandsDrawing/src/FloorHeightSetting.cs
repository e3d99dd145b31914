/*
 * Opens the floor height setting dialog and holds helpers that keep the drawing's floor names
 * consistent with that setting. OnStart looks up the floor height entity and, if there is one,
 * shows a modal dialog with its setting and the floor names in use, which GetUseFloorNames
 * gathers. The other methods each apply one kind of update: renaming floors across every
 * floor-bearing entity type, pruning viewport floor masks, shifting entities and containers
 * vertically per floor, warning about renamed exchange targets, and refreshing route information
 * texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using SpreadsheetGear.Advanced.Cells;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
    public class FloorHeightSetting : Command
    {
        SelectEntity selectEntity;

        public FloorHeightSetting()
        { }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any incoming selection is dropped; the command does not work on selected entities.
            selectEntity.Clear();
            GC.KeepAlive(this);
            return true;
        }

        public override void OnStart()
        {
            FloorHeightSettingViewerDialog formSetting;
            ValleLia.Entities.Drawing.FloorHeight floorHeight = GetFloorHeightEntity();
            // Without a floor height entity, no dialog is shown.
            if (floorHeight != null)
            {
                formSetting = new FloorHeightSettingViewerDialog();
                StringCollection useFloorNames = GetUseFloorNames();

                formSetting.SetSetting(floorHeight.GetSetting(), useFloorNames);
                ModalDialog.Show(formSetting, "Cmd.Drawing.FloorHeightSetting.FormSize");
                CommandEnd();
            }
        }

        public override void OnEnd()
        {
        }

        /// <summary>
        /// Builds a list of floor names referenced anywhere. Each name is added once, in first-seen
        /// order, by checking Contains before Add.
        /// </summary>
        StringCollection GetUseFloorNames()
        {
            StringCollection useFloorNames = new StringCollection();
            foreach(DbEntity entity in FindEntities().Values)
            {
                // Route information texts always continue, so their BaseFloor never counts. Only
                // their customized floor name is added, and only when the floor-name option is on
                // and they have a height format.
                RouteInfomationText routeInfomation = entity as RouteInfomationText;
                if (routeInfomation != null)
                {
                    // リルートテキスト内の調長はBaseFloorを使用しない.
                    if (routeInfomation.IsRouteInfoBaseFloorNameEnable() && routeInfomation.HaveHeightFormat())
                    {
                        if (!string.IsNullOrEmpty(routeInfomation.CustomizedBaseFloorName))
                        {
                            if (useFloorNames.Contains(routeInfomation.CustomizedBaseFloorName) == false)
                            {
                                useFloorNames.Add(routeInfomation.CustomizedBaseFloorName);
                            }
                        }
                    }
                    continue;
                }

                // When a floor-enabled entity's name is already in the list, the condition fails
                // and the entity falls through to the wire management check instead of continuing.
                if (entity.EnabledBaseFloor && !string.IsNullOrEmpty(entity.BaseFloor) && useFloorNames.Contains(entity.BaseFloor) == false)
                {
                    useFloorNames.Add(entity.BaseFloor);
                    continue;
                }

                ValleLia.Entities.Facility.ElectricWireManagementInfos electricWireManagementInfos = entity as ValleLia.Entities.Facility.ElectricWireManagementInfos;
                if (electricWireManagementInfos != null)
                {
                    // Every non-empty floor name in the entity's wire management entries is added.
                    foreach (ElectricWireManagementInfo info in electricWireManagementInfos.Get())
                    {
                        if (!string.IsNullOrEmpty(info.BaseFloorName) && useFloorNames.Contains(info.BaseFloorName) == false)
                        {
                            useFloorNames.Add(info.BaseFloorName);
                        }
                    }
                    continue;
                }
            }

            // Exchange targets (the dictionary values) from each external reference item count as
            // used only when the command's base FloorHeightSetting contains them. Items without a
            // floor exchange setting are skipped.
            foreach (ValleLia.Tools.ExternalReferenceSetting.Item item in ExternalReferenceSetting)
            {
                if (item.FloorExchangeSetting == null)
                {
                    continue;
                }

                foreach (KeyValuePair<string, string> floorExchange in item.FloorExchangeSetting.ToDictionary())
                {
                    if (base.FloorHeightSetting.Contains(floorExchange.Value) == false)
                    {
                        continue;
                    }

                    if (useFloorNames.Contains(floorExchange.Value) == false)
                    {
                        useFloorNames.Add(floorExchange.Value);
                    }
                }
            }

            // Smoke exhaust area floors come from the database list rather than from entities.
            foreach (ValleLia.Tools.SmokeExhaustArea area in Database.SmokeExhaustAreas)
            {
                if(string.IsNullOrEmpty(area.BaseFloorName) == false && useFloorNames.Contains(area.BaseFloorName) == false)
                {
                    useFloorNames.Add(area.BaseFloorName);
                }
            }
            GC.KeepAlive(this);
            return useFloorNames;
        }

        /// <summary>
        /// Renames floors across the drawing from an old-to-new map; an empty map changes nothing.
        /// Each name is looked up once, so {"A":"B","B":"C"} moves an "A" entity to "B", not "C".
        /// </summary>
        void EditFloorNames(Dictionary<string, string> editFloorNames)
        {
            if (editFloorNames.Count > 0)
            {
                foreach (DbEntity entity in FindEntities().Values)
                {
                    // This branch is checked first. Any non-route-text entity with an enabled,
                    // non-empty BaseFloor is renamed here and continues, so it never reaches the
                    // viewport, wire or smoke branches below. Names missing from the map stay
                    // unchanged.
                    if (!(entity is RouteInfomationText) && entity.EnabledBaseFloor && !string.IsNullOrEmpty(entity.BaseFloor))
                    {
                        string beforeFloorName = entity.BaseFloor;
                        if (editFloorNames.ContainsKey(beforeFloorName))
                        {
                            entity.BaseFloor = editFloorNames[beforeFloorName];
                        }
                        continue;
                    }

                    ValleLia.Entities.Drawing.Viewport viewport = entity as ValleLia.Entities.Drawing.Viewport;
                    if (viewport != null)
                    {
                        // Each mask is read, edited with ReplaceNames and assigned back through
                        // its property.
                        FloorMask floorMask = viewport.FloorMask;
                        floorMask.ReplaceNames(editFloorNames);
                        viewport.FloorMask = floorMask;

                        ExternalFloorMask externalFloorMask = viewport.ExternalFloorMask;
                        externalFloorMask.ReplaceNames(editFloorNames);
                        viewport.ExternalFloorMask = externalFloorMask;

                        if (viewport.Clip != null)
                        {
                            ViewportClip clip = viewport.Clip;
                            List<ViewportClip.BoxItem> boxItems = clip.GetBoxItems();
                            for (int index = 0; index < boxItems.Count; index++)
                            {
                                // The map value, which is the new name, is written to each
                                // matching box floor name. The two names are handled
                                // independently.
                                if (!string.IsNullOrEmpty(boxItems[index].BaseFloorName) && editFloorNames.ContainsKey(boxItems[index].BaseFloorName))
                                {
                                    string beforeFloorName = editFloorNames[boxItems[index].BaseFloorName];
                                    boxItems[index].BaseFloorName = beforeFloorName;
                                }
                                if (!string.IsNullOrEmpty(boxItems[index].BaseFloorName2) && editFloorNames.ContainsKey(boxItems[index].BaseFloorName2))
                                {
                                    string beforeFloorName = editFloorNames[boxItems[index].BaseFloorName2];
                                    boxItems[index].BaseFloorName2 = beforeFloorName;
                                }
                            }
                            clip.SetBoxItems(boxItems);
                            viewport.Clip = clip;
                        }
                        continue;
                    }
                    // リルートの経路情報テキストの設定で採用しているフロア.
                    RouteInfomationText routeInfomationText = entity as RouteInfomationText;
                    // Route texts are renamed only in their customized floor name. Their BaseFloor
                    // is not touched, because the first branch excludes them.
                    if (routeInfomationText != null && !string.IsNullOrEmpty(routeInfomationText.CustomizedBaseFloorName))
                    {
                        string beforeFloorName = routeInfomationText.CustomizedBaseFloorName;
                        if (editFloorNames.ContainsKey(beforeFloorName))
                        {
                            routeInfomationText.CustomizedBaseFloorName = editFloorNames[beforeFloorName];
                        }
                        continue;
                    }

                    ValleLia.Entities.Facility.ElectricWireManagementInfos electricWireManagementInfos = entity as ValleLia.Entities.Facility.ElectricWireManagementInfos;
                    if (electricWireManagementInfos != null)
                    {
                        // Each non-empty entry floor found in the map is renamed, and then the
                        // whole collection is written back with Set.
                        ValleLia.Tools.ElectricWireManagementInfos infos = electricWireManagementInfos.Get();
                        foreach (ElectricWireManagementInfo info in infos)
                        {
                            string beforeFloorName = info.BaseFloorName;
                            if (!string.IsNullOrEmpty(beforeFloorName) && editFloorNames.ContainsKey(beforeFloorName))
                            {
                                info.BaseFloorName = editFloorNames[beforeFloorName];
                            }
                        }
                        electricWireManagementInfos.Set(infos);
                        continue;
                    }
                    ValleLia.Entities.Facility.SmokeExhaustAreaSetting setting = entity as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
                    if (setting != null)
                    {
                        // Smoke exhaust areas are renamed through SetBaseFloorName, and the
                        // setting is written back with Set.
                        ValleLia.Tools.SmokeExhaustAreaSetting smokeArea = setting.Get();
                        foreach (ValleLia.Tools.SmokeExhaustArea area in smokeArea)
                        {
                            string beforeFloorName = area.BaseFloorName;
                            if (!string.IsNullOrEmpty(beforeFloorName) && editFloorNames.ContainsKey(beforeFloorName))
                            {
                                area.SetBaseFloorName(editFloorNames[beforeFloorName]);
                            }
                        }
                        setting.Set(smokeArea);
                        continue;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// For every viewport, both the floor mask and the external floor mask drop names that the
        /// given setting does not use, and are then assigned back.
        /// </summary>
        void RemoveNotUsedFloorName(ValleLia.Tools.FloorHeightSetting setting)
        {
            foreach (ValleLia.Entities.Drawing.Viewport viewport in get_Entities(typeof(ValleLia.Entities.Drawing.Viewport)))
            {
                FloorMask floorMask = viewport.FloorMask;
                floorMask.RemoveNotUsedFloorName(setting);
                viewport.FloorMask = floorMask;

                ExternalFloorMask externalFloorMask = viewport.ExternalFloorMask;
                externalFloorMask.RemoveNotUsedFloorName(setting);
                viewport.ExternalFloorMask = externalFloorMask;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shifts entities by floor. moveFloors maps a floor name to a Z offset, and only floors
        /// that also appear in the setting's move list are shifted. Nothing happens when either one
        /// is empty.
        /// </summary>
        void MoveFloorToEntities(ValleLia.Tools.FloorHeightSetting setting, Dictionary<string, double> moveFloors)
        {
            List<string> moveFloorNames = setting.GetMoveFloorToEntitiesList();
            if(moveFloors.Count > 0 && moveFloorNames.Count > 0)
            { 
                DbEntities entities = FindEntities();
                //移動対応で使用.
                Dictionary<string, DbEntities> floorToEntities = new Dictionary<string, DbEntities>();
                foreach (var entity in entities.Values)
                {
                    // Route information texts and single lines are never grouped, so they never
                    // move here.
                    if(entity is RouteInfomationText || entity is SingleLine)
                    {
                        continue;
                    }

                    string floorName = entity.BaseFloor;
                    // Entities are grouped for every floor in moveFloors, even floors that are
                    // later skipped because they are not in the move list.
                    if (entity.EnabledBaseFloor && floorName != null && floorName != "" && moveFloors.ContainsKey(floorName))
                    {
                        if (floorToEntities.ContainsKey(floorName) == false)
                        {
                            floorToEntities.Add(floorName, new DbEntities());
                        }
                        floorToEntities[floorName].Add(entity);
                    }
                }

                for (int index = 0; index < moveFloorNames.Count; index++)
                {
                    if (floorToEntities.ContainsKey(moveFloorNames[index]) == true && moveFloors.ContainsKey(moveFloorNames[index]) == true)
                    {
                        DbEntities moveEntities = floorToEntities[moveFloorNames[index]];
                        MoveArg moveArg = new MoveArg();
                        // The offset is purely vertical. For example, moveFloors {"3F": 500} with
                        // "3F" in the list moves each 3F entity by (0, 0, 500).
                        moveArg.MoveVector = new Point(0, 0, moveFloors[moveFloorNames[index]]);
                        moveArg.Entities = moveEntities;
                        foreach (var entity in moveEntities.Values)
                        {
                            // Deleted entities and entities that do not implement IMove stay in
                            // place, although they remain in moveArg.Entities.
                            if (entity.IsStatusDelete == false)
                            {
                                IMove moveEntity = entity as IMove;
                                if (moveEntity != null)
                                {
                                    moveEntity.Move(moveArg);
                                }
                            }
                        }

                        // Containers holding the moved entities are then moved by the same vector
                        // through MoveContainer, with no viewport. IDs that do not resolve to a
                        // Container are skipped.
                        Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(moveEntities);
                        foreach (uint containerID in containerEntities.Keys)
                        {
                            Container container = FindEntity(containerID) as Container;
                            if (container != null)
                            {
                                ValleLia.Drawing.Viewport viewport = null;
                                container.MoveContainer(containerEntities[containerID]
                                                       , moveArg.MoveVector
                                                       , viewport
                                                       , false
                                                       , true
                                                       , false
                                                       , false
                                                       , 180
                                                       , false
                                                       , true
                                                       , false
                                                       , true);
                            }
                        }
                        continue;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shows one information message when any renamed floor (a key of editFloorNames) is the
        /// target value of an external reference item's floor exchange. The message says the
        /// external reference setting must be changed, or those elements keep showing on their
        /// original floor. The break only leaves the inner loop, but isExchange stays true.
        /// </summary>
        void ShowWarningMessage(Dictionary<string, string> editFloorNames)
        {
            bool isExchange = false;
            if (editFloorNames.Count >= 1)
            {
                foreach (ValleLia.Tools.ExternalReferenceSetting.Item item in ExternalReferenceSetting)
                {
                    if (item.FloorExchangeSetting == null)
                    {
                        continue;
                    }
                    foreach (KeyValuePair<string, string> floorExchange in item.FloorExchangeSetting.ToDictionary())
                    {
                        if (editFloorNames.ContainsKey(floorExchange.Value))
                        {
                            isExchange = true;
                            break;
                        }
                    }
                }
                if (isExchange)
                {
                    MessageBox.ShowInformation("外部参照の設定で使用しているフロアの名称が変更したため、外部参照の設定を変更する必要があります。\n変更を行わなかった場合、外部参照要素のフロアは元のフロアで表示されます。", Name);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// For each route information text, a customized floor name is cleared when the floor-name
        /// option is on, the text has no height format and the setting no longer contains the name.
        /// Every route text then rebuilds its string format, whether it changed or not.
        /// </summary>
        void UpdateRouteInfomationText(ValleLia.Tools.FloorHeightSetting setting)
        {
            foreach (DbEntity entity in FindEntities().Values)
            {
                RouteInfomationText routeInfomationText = entity as RouteInfomationText;
                if (routeInfomationText != null)
                {
                    if (routeInfomationText.IsRouteInfoBaseFloorNameEnable() == true 
                        && routeInfomationText.HaveHeightFormat() == false
                        && string.IsNullOrEmpty(routeInfomationText.CustomizedBaseFloorName) == false 
                        && setting.Contains(routeInfomationText.CustomizedBaseFloorName) == false)
                    {
                        routeInfomationText.CustomizedBaseFloorName = "";
                    }
                    routeInfomationText.CreateStringFormat();
                }
            }
            GC.KeepAlive(this);
        }
    }
}
