/*
 * Rewrites floor names in the drawing using the external reference item's floor exchange setting,
 * then flushes the changes. OnStart fetches the setting, and UpdateEntities walks every entity
 * once, choosing by type. Viewport clip boxes and electric wire management entries have their
 * floor names exchanged in place, and route information texts are skipped. Other entities with an
 * enabled base floor have their BaseFloor exchanged. The old floor names are collected in
 * beforeFloor by entity ID and stored on the database.
 */
using System;
using System.Collections.Generic;
using ValleLia.Commands;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Drawing
{
    public class ExchangeFloor : Command
    {
        /// <summary>
        /// Maps entity ID to the floor name it had before the exchange, and is rebuilt on each run
        /// with a non-empty setting. Route texts are recorded with their unchanged floor. Viewports
        /// and wire management entities are not recorded.
        /// </summary>
        public Dictionary<uint, string> beforeFloor;

        public ExchangeFloor()
        {
            NonNotifyLink = true;
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Initialization succeeds only when IsExternalRun is true.
            return IsExternalRun;
        }

        public override void OnStart()
        {
            ExternalReferenceSetting.Item external = Database.ExternalReferenceSettingItem;

            if (external != null && external.FloorExchangeSetting != null && UpdateEntities(external.FloorExchangeSetting))
            {
                FlushUpdateEntities();
            }

            // The command ends whether or not anything was exchanged.
            CommandEnd();
        }

        bool UpdateEntities(FloorExchangeSetting floorExchangeSetting)
        {
            if(floorExchangeSetting != null && floorExchangeSetting.IsEmpty() == false)
            {
                beforeFloor = new Dictionary<uint, string>();

                // Route texts are recorded first, so the stored map covers them even though the
                // loop below never changes them.
                foreach(RouteInfomationText labelText in Database.get_Entities(typeof(RouteInfomationText)))
                {
                    beforeFloor[labelText.ID] = labelText.BaseFloor;
                }

                foreach (DbEntity entity in Database.Entities)
                {
                    // Each type match continues, so a viewport or wire management entity never
                    // reaches the generic BaseFloor branch, even if EnabledBaseFloor is set.
                    ValleLia.Entities.Drawing.Viewport viewport = entity as ValleLia.Entities.Drawing.Viewport;
                    if(viewport != null)
                    {
                        UpdateEntity(floorExchangeSetting, viewport);
                        continue;
                    }
                    
                    ValleLia.Entities.Facility.ElectricWireManagementInfos electricWireManagementInfos = entity as ValleLia.Entities.Facility.ElectricWireManagementInfos;
                    if (electricWireManagementInfos != null)
                    {
                        UpdateEntity(floorExchangeSetting, electricWireManagementInfos);
                        continue;
                    }
                    
                    ValleLia.Entities.Facility.RouteInfomationText routeInfomationText = entity as ValleLia.Entities.Facility.RouteInfomationText;
                    if (routeInfomationText != null)
                    {
                        // リルートの経路情報テキストの階は変更しない.
                        continue;
                    }

                    if (entity.EnabledBaseFloor)
                    {
                        UpdateEntity(floorExchangeSetting, entity);
                        continue;
                    }
                }
                Database.ExternalReferenceBeforeExchangeFloorName = beforeFloor;
                return true;
            }

            GC.KeepAlive(this);
            // A null or empty setting returns false, so OnStart does not flush.
            return false;
        }

        void UpdateEntity(FloorExchangeSetting floorExchangeSetting, ValleLia.Entities.Facility.ElectricWireManagementInfos electricWireManagementInfos)
        {
            // The collection is fetched, edited and written back: empty entry floors are skipped,
            // the rest pass through Exchange, and Set then stores the collection.
            ValleLia.Tools.ElectricWireManagementInfos infos = electricWireManagementInfos.Get();
            foreach(ElectricWireManagementInfo info in infos)
            {
                if(!string.IsNullOrEmpty(info.BaseFloorName))
                {
                    info.BaseFloorName = floorExchangeSetting.Exchange(info.BaseFloorName);
                }
            }
            electricWireManagementInfos.Set(infos);
            GC.KeepAlive(this);
        }

        void UpdateEntity(FloorExchangeSetting floorExchangeSetting, ValleLia.Entities.Drawing.Viewport viewport)
        {
            if (viewport.Clip == null)
            {
                GC.KeepAlive(this);
                return;
            }
            ViewportClip clip = viewport.Clip;
            List<ViewportClip.BoxItem> boxItems = clip.GetBoxItems();
            // Both floor names of each box item are exchanged independently, and empty ones stay
            // as they are.
            for (int index = 0; index < boxItems.Count; index++)
            {
                if(!string.IsNullOrEmpty(boxItems[index].BaseFloorName))
                {
                    string exchanged = floorExchangeSetting.Exchange(boxItems[index].BaseFloorName);
                    boxItems[index].BaseFloorName = exchanged;
                }
                if (!string.IsNullOrEmpty(boxItems[index].BaseFloorName2))
                {
                    string exchanged = floorExchangeSetting.Exchange(boxItems[index].BaseFloorName2);
                    boxItems[index].BaseFloorName2 = exchanged;
                }
            }
            clip.SetBoxItems(boxItems);
            viewport.Clip = clip;
            GC.KeepAlive(this);
        }

        void UpdateEntity(FloorExchangeSetting floorExchangeSetting, DbEntity entity)
        {
            // The old floor is recorded before the exchange. For example, if Exchange turns "1F"
            // into "B1F", the map gets "1F" and the entity gets "B1F". No empty check is made
            // here.
            beforeFloor[entity.ID] = entity.BaseFloor;
            entity.BaseFloor = floorExchangeSetting.Exchange(entity.BaseFloor);
            GC.KeepAlive(this);
        }
    }
}
