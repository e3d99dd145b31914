/*
 * Deletes system entities grouped by their containers and repairs what depends on them: container
 * nodes, wires linked to the deleted parts, U-bolt and support links, room and board-territory
 * zone names, and containers left invalid. The main DeleteEntities overload groups the input by
 * container and has each container remove its nodes, reporting refused nodes and containers split
 * off. It then widens the delete set with supports or connected wires, depending on mode and flag,
 * and calls Delete on each entity. Wires kept alive are reshaped from their display points, and
 * unused zone names are dropped from a cloned zone setting that is written back. Shorter overloads
 * fill in defaults, and other helpers gather linked entities, route single entities, stale
 * interference exclusions and export lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Web;
using ZoneSetting = ValleLia.Tools.ZoneSetting;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands
{
    /// <summary>
    /// [説  明] コマンド処理の基底クラス
    /// [備  考] コマンド名は、全て ValleLia.Commands.Command クラスを継承
    ///          したクラスの中で実装します。
    /// </summary>
    public abstract partial class Command
    {
		#region 保護メソッド(Protected Methods)
        /// <summary>
        /// [説  明] Databaseクラスで作成したエンティティ毎に、
        ///          リンクテーブルにリンクしている指定型のエンティティを取得します
        ///          entity 引数は、リンク元のエンティティを指定してください
        ///          type 引数は、リンク先のエンティティのタイプを指定してください
        /// [備  考] なし
        /// </summary>
        protected DbEntities GetLinkedEntitiesWithExternalByType(DbEntity entity, Type type)
        {
            DbEntity result;
            List<uint> linkedList;
            DbEntities entities = new DbEntities();

            // Each linked ID is resolved with the two-argument FindEntity, pairing the source
            // entity's ExternalID with the linked ID rather than using the one-argument lookup.
            linkedList = entity.GetLinkedList();
            if (linkedList != null && linkedList.Count > 0)
            {
                uint externalID;
                uint linkedID;
                foreach (uint linkedID_ in linkedList)
                {
                    linkedID = linkedID_;
                    externalID = entity.ExternalID;

                    result = database.FindEntity(externalID, linkedID);
                    // The type test is exact: GetType() is compared with ==, so an instance of a
                    // subclass of type is not accepted. Links that do not resolve are skipped.
                    if (result != null && type == result.GetType())
                    {
                        entities.Add(result);
                    }
                }
            }
            // Returns an empty collection, not null, when the entity has no links or none match.
            return entities;
        }
        /// <summary>
        /// [説  明] 指定したエンティティの系統ノードのうちルートのノードから、単体エンティティを取得します
        ///          entities 引数は、対象のエンティティを指定してください
        /// [備  考] なし
        /// </summary>
        protected DbEntities GetSingleEntities(DbEntities entities)
        {
            DbEntity entity;
            ContainerNode containerNode;

            // Stays empty when entities is null or empty.
            DbEntities singleEntities = new DbEntities();
            if (entities != null && entities.Count > 0)
            {
                // The input is grouped by owning container ID, so each group's nodes are looked up
                // in their own container.
                Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(entities);

                foreach (uint containerId in containerEntities.Keys)
                {
                    // Container IDs that do not resolve to a Container are skipped with their
                    // whole group.
                    Container container = database.FindEntity(containerId) as Container;
                    if (container != null)
                    {
                        foreach (DbEntity valueEntities in containerEntities[containerId].Values)
                        {
                            containerNode = container.GetNode(valueEntities.ID);
                            if (containerNode != null)
                            {
                                // Only nodes whose Movement reports a route contribute their
                                // single IDs; other nodes of the same container add nothing.
                                if (containerNode.Movement.IsRoute())
                                {
                                    for (int idIndex = 0; idIndex < containerNode.SingleIDCount; idIndex++)
                                    {
                                        // An ID already collected from another route node is not
                                        // looked up again, so a single entity shared by several
                                        // nodes appears once.
                                        if (!singleEntities.Contains(containerNode.get_SingleID(idIndex)))
                                        {
                                            uint parameterID = containerNode.get_SingleID(idIndex);
                                            entity = database.FindEntity(parameterID);
                                            if (entity != null)
                                            {
                                                singleEntities.Add(entity);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return singleEntities;
        }
        /// <summary>
        /// [説  明] 系統エンティティの削除処理を実行します
        ///          引数は、DbEntities型のコレクションを入力してください
        ///          DeleteModeは、system下位、ネットワーク下位、containerノードで削除する場合に指定してください
        ///          ElectricWireは、通常は通線エンティティが参照している状態で削除処理ができないので、先に通線エンティティを削除します
        ///            trueの場合は、先に通線エンティティを削除し後に参照エンティティを削除するのはエンティティで使用
        ///          addNewContainers 引き数には、削除により新たに作成された系統管理要素が追加されます
        /// [備  考] なし
        /// </summary>
        protected void DeleteEntities(DbEntities entities, DeleteMode mode, bool deleteConnectedElectricWire, ref DbEntities addNewContainers)
        {
            DbEntities containerEntities;
            PointArray displayPoints;
            PointArray endpoints;
            ElectricWire electricWire;
            FacilityEntity linkageEntity;
            FacilityEntity toLinkageEntity;
            List<Container> containersToRemove = new List<Container>();
            Viewport viewDatabase;
            int errorCount;

            // The caller's collection is kept so new containers accumulate into it; a null one is
            // replaced so the Add calls below have a target.
            if (addNewContainers == null) { addNewContainers = new DbEntities(); }
            containerEntities = new DbEntities();
            errorCount = 0;
            // SingleLine entities are not put in the working set, so neither the containers nor
            // the final Delete loop receive them from here.
            foreach (DbEntity entity in entities.Values)
            {
                if (entity.GetType() != typeof(SingleLine))
                {
                    containerEntities.Add(entity);
                }
            }

            // Groups the working set by container ID so each container removes only its own nodes
            // in one DeletePart call.
            Dictionary<uint, DbEntities> contaeinerDictionary = Container.GetContainerEntities(containerEntities);

            foreach (uint containerId in contaeinerDictionary.Keys)
            {
                DbEntities delContainerEntities = new DbEntities();
                Container container = database.FindEntity(containerId) as Container;
                if(container != null)
                {
                    List<uint> errorNodes = null;
                    // DeletePart removes the grouped nodes under the given mode, puts the entities
                    // it produced into delContainerEntities and returns through errorNodes the IDs
                    // it could not remove.
                    container.DeletePart(contaeinerDictionary[containerId], ref delContainerEntities, mode, ref errorNodes);
                    foreach (uint errorNode in errorNodes)
                    {
                        // Refused nodes leave the working set, so they are not deleted later while
                        // their container still holds them.
                        containerEntities.Remove(errorNode);
                    }
                    // A container that DeletePart already marked deleted needs no further checks.
                    if(!container.IsStatusDelete)
                    {
                        // The check order matters: an error container is queued and counted for
                        // the debug message, a route container with nothing displayed is queued
                        // silently, and only a valid container has its volume data recalculated.
                        if (container.IsErrorContainer())
                        {
                            containersToRemove.Add(container);
                            errorCount++;
                        }
                        else if (container.DeleteNonDisplayRouteContainer())
                        {
                            containersToRemove.Add(container);
                        }
                        else
                        {
                            Calc_UpdateVolumeData(2, container);
                        }
                    }
                    // Only Container entries are examined; these are the containers split off by
                    // the deletion. Valid ones are recalculated and reported to the caller through
                    // addNewContainers, the rest are queued for removal at the end.
                    if(delContainerEntities.Count > 0)
                    {
                        foreach (DbEntity delContainerEntity in delContainerEntities.Values)
                        {
                            if(delContainerEntity is Container)
                            {
                                Container newContainer = delContainerEntity as Container;
                                if(newContainer.IsErrorContainer())
                                {
                                    containersToRemove.Add(newContainer);
                                    errorCount++;
                                }
                                else if (newContainer.DeleteNonDisplayRouteContainer())
                                {
                                    containersToRemove.Add(newContainer);
                                }
                                else
                                {
                                    Calc_UpdateVolumeData(2, newContainer);
                                    addNewContainers.Add(newContainer);
                                }
                            }
                        }
                    }
                }
            }

            // In wire-route mode only the U-bolt support links are cleared; in the default
            // in-object mode supports whose every route link is being deleted are pulled into the
            // working set. Other modes do neither.
            if (mode == DeleteMode.DeleteElectricWireRoute)
            {
                ClearUBoltLinkByDeleteRoute(containerEntities);
            }
            else if (mode == DeleteMode.DeleteInObjectAndInternetwork)
            {
                DbEntities togetherEntities = GetTogetherEntities(containerEntities);
                foreach (DbEntity entity in togetherEntities)
                {
                    // The Contains check keeps an entity that is already in the set from being
                    // added twice.
                    if (!containerEntities.Contains(entity.ID))
                    {
                        containerEntities.Add(entity);
                    }
                }
            }

            // With the flag set, wires whose start or end linkage is one of the deleted parts are
            // deleted as well; otherwise the branch below keeps those wires and detaches them from
            // the deleted parts.
            if (deleteConnectedElectricWire == true)
            {
                DbEntities deleteEntities = GetConnectedElectricEntities(containerEntities);
                foreach (DbEntity entity in deleteEntities)
                {
                    if (!containerEntities.Contains(entity.ID))
                    {
                        containerEntities.Add(entity);
                    }
                }
            }
            else
            {
                // Wires are reshaped only when a current viewport exists, because display points
                // are computed in it; without one, linked wires are left unchanged.
                viewDatabase = database.CurrentViewport;
                if (viewDatabase != null)
                {
                    // Records wires already rewritten so a wire linked to several deleted parts
                    // gets its Points assigned only once, from the first part that reaches it.
                    List<ElectricWire> updatesElectricWire = new List<ElectricWire>();
                    foreach (DbEntity item in containerEntities.Values)
                    {
                        FacilityEntity facilityEntity = item as FacilityEntity;
                        if (facilityEntity != null)
                        {
                            // The same electric-part filter as GetConnectedElectricEntities
                            // decides which facility entities can carry linked wires.
                            if (facilityEntity.IsElectricDesignSymbol() || facilityEntity.IsEndOfUse() || facilityEntity.IsElectricWireSymbol() || facilityEntity.GetType() == typeof(UserPart) || AggregateInfos.IsElectricGroupKey(facilityEntity.AggregateGroupKey) == true)
                            {
                                List<uint> linkedEntities = facilityEntity.GetLinkedList();
                                if (linkedEntities != null)
                                {
                                    foreach (uint linkedId in linkedEntities)
                                    {
                                        // Linked IDs that are not ElectricWire entities are
                                        // ignored.
                                        electricWire = database.FindEntity(linkedId) as ElectricWire;
                                        if (electricWire != null)
                                        {
                                            endpoints = electricWire.Points;
                                            displayPoints = electricWire.GetDisplayPoints(database.CurrentViewport);
                                            // The entity from GetLinkageEntity(true) is handled by
                                            // the start-side branch below and the one from
                                            // GetLinkageEntity(false) by the end-side branch.
                                            toLinkageEntity = electricWire.GetLinkageEntity(true);
                                            linkageEntity = electricWire.GetLinkageEntity(false);
                                            // Reshaping runs only for a two-point wire whose
                                            // display also has two points and where at least one
                                            // linked end exists and survives; otherwise, such as
                                            // when both ends are missing or deleted, only the gaps
                                            // at ends tied to this part are cleared.
                                            if (endpoints.Count == 2 && displayPoints.Count == 2 && !((toLinkageEntity == null || containerEntities.Contains(toLinkageEntity.ID)) && (linkageEntity == null || containerEntities.Contains(linkageEntity.ID))))
                                            {
                                                // 先頭部の参照元が削除対象部品の場合
                                                if (toLinkageEntity == null || toLinkageEntity.ID == facilityEntity.ID)
                                                {
                                                    // A far display point that differs from endpoints[1]
                                                    // means the wire is drawn offset. The offset is
                                                    // subtracted from both display points to get a line
                                                    // through the real end, and the start display point
                                                    // is projected onto it. Example: display
                                                    // (0,5)-(10,5) with endpoints[1] at (10,0) gives
                                                    // offset (0,5) and a shifted line from (0,0) to
                                                    // (10,0), onto which (0,5) is projected.
                                                    if (!displayPoints[1].IsNear(endpoints[1]))
                                                    {
                                                        Point perpendicularLinePoint = displayPoints[1] - endpoints[1];
                                                        Line perpendicularLine = new Line(displayPoints[0] - perpendicularLinePoint, displayPoints[1] - perpendicularLinePoint);
                                                        Point projectPoint = perpendicularLine.Project(displayPoints[0]);
                                                        displayPoints[0] = projectPoint;
                                                        // In wire-route mode the first start gap and the
                                                        // wire's indexed value at 0 are also negated.
                                                        if (mode == DeleteMode.DeleteElectricWireRoute)
                                                        {
                                                            electricWire.set_StartGap(0, -electricWire.get_StartGap(0));
                                                            electricWire[0] = -electricWire[0];
                                                        }
                                                    }
                                                }
                                                // 最後尾部の参照元が削除対象部品の場合
                                                if (linkageEntity == null || linkageEntity.ID == facilityEntity.ID)
                                                {
                                                    // Mirror of the start case, measuring the offset at
                                                    // the start point and projecting the end display
                                                    // point. At most one of the two branches runs per
                                                    // wire, since each needs its own end gone while the
                                                    // other end survives.
                                                    if (!displayPoints[0].IsNear(endpoints[0]))
                                                    {
                                                        Point perpendicularLinePoint = displayPoints[0] - endpoints[0];
                                                        Line perpendicularLine = new Line(displayPoints[0] - perpendicularLinePoint, displayPoints[1] - perpendicularLinePoint);
                                                        Point projectPoint = perpendicularLine.Project(displayPoints[1]);
                                                        displayPoints[1] = projectPoint;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (toLinkageEntity == null || toLinkageEntity.ID == facilityEntity.ID)
                                                {
                                                    electricWire.ClearStartGap();
                                                }
                                                if (linkageEntity == null || linkageEntity.ID == facilityEntity.ID)
                                                {
                                                    electricWire.ClearEndGap();
                                                }
                                            }
                                            // In both branches the wire's Points become its
                                            // display points for the current viewport, adjusted or
                                            // not, once per wire.
                                            if (!updatesElectricWire.Contains(electricWire))
                                            {
                                                electricWire.Points = displayPoints;
                                                updatesElectricWire.Add(electricWire);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Room zone names among the deleted entities are collected without duplicates before
            // any entity is deleted.
            List<string> zoneNames = new List<string>();
            foreach (DbEntity item in containerEntities.Values)
            {
                if (item is ValleLia.Entities.General.Zone)
                {
                    if ((item as ValleLia.Entities.General.Zone).IsRoom)
                    {
                        if (!zoneNames.Contains((item as ValleLia.Entities.General.Zone).ZoneName))
                        {
                            zoneNames.Add((item as ValleLia.Entities.General.Zone).ZoneName);
                        }
                    }
                }
            }

            if (zoneNames.Count >= 1)
            {
                // Without a room category in the drawing zones, no room names are removed from the
                // setting.
                ValleLia.Drawing.ZoneCategory category = this.Zones.GetRoomCategory();
                if (category != null)
                {
                    List<string> zoneNamesToRemove = new List<string>();
                    foreach (string deleteZoneName in zoneNames)
                    {
                        bool remains = false;
                        foreach (ValleLia.Drawing.Zone zone in category)
                        {
                            // A name stays in use if any zone of that name outside the delete set
                            // remains. For example, if rooms A and B share name R and only A is
                            // deleted, B keeps R, so R is not removed.
                            if (zone.ZoneName == deleteZoneName && containerEntities.Contains(zone.ID) == false)
                            {
                                remains = true;
                                break;
                            }
                        }
                        if (!remains)
                        {
                            zoneNamesToRemove.Add(deleteZoneName);
                        }
                    }
                    if (zoneNamesToRemove.Count >= 1)
                    {
                        // ゾーン設定更新
                        ZoneSetting zoneSetting = this.database.ZoneSetting;
                        // The setting is cloned, edited and handed to the zone settings entity's
                        // Set instead of being edited through database.ZoneSetting directly.
                        ZoneSetting clone = zoneSetting.Clone() as ZoneSetting;
                        ValleLia.Tools.ZoneCategory currentcategory = clone.GetRoomCategory();
                        if (currentcategory == null)
                        {
                            // When the clone has no room category, one is added before the
                            // removals run against it.
                            currentcategory = clone.AddRoomCategory();
                        }
                        foreach (string zoneName in zoneNamesToRemove)
                        {
                            currentcategory.Remove(zoneName);
                        }

                        this.GetZoneSettingsEntity().Set(clone);
                    }
                }
            }

            // Repeats the room-name pass for board-territory zones, with the same rule that a name
            // is dropped only when no surviving zone uses it.
            zoneNames = new List<string>();
            foreach (DbEntity item in containerEntities.Values)
            {
                if (item is ValleLia.Entities.General.Zone)
                {
                    if ((item as ValleLia.Entities.General.Zone).IsBoardTerritory)
                    {
                        if (!zoneNames.Contains((item as ValleLia.Entities.General.Zone).ZoneName))
                        {
                            zoneNames.Add((item as ValleLia.Entities.General.Zone).ZoneName);
                        }
                    }
                }
            }

            if (zoneNames.Count >= 1)
            {
                // Without a board-territory category in the drawing zones, nothing is removed from
                // the setting.
                ValleLia.Drawing.ZoneCategory category = this.Zones.GetBoardTerritoryCategory();
                if (category != null)
                {
                    List<string> zoneNamesToRemove = new List<string>();
                    foreach (string deleteZoneName in zoneNames)
                    {
                        bool remains = false;
                        foreach (ValleLia.Drawing.Zone zone in category)
                        {
                            // Only a zone of the same name outside the delete set keeps the name
                            // alive.
                            if (zone.ZoneName == deleteZoneName && containerEntities.Contains(zone.ID) == false)
                            {
                                remains = true;
                                break;
                            }
                        }
                        if (!remains)
                        {
                            zoneNamesToRemove.Add(deleteZoneName);
                        }
                    }
                    if (zoneNamesToRemove.Count >= 1)
                    {
                        // ゾーン設定更新
                        ZoneSetting zoneSetting = this.database.ZoneSetting;
                        // Works on a clone again, which at this point already reflects any
                        // room-category change written back above.
                        ZoneSetting clone = zoneSetting.Clone() as ZoneSetting;
                        ValleLia.Tools.ZoneCategory currentcategory = clone.GetBoardTerritoryCategory();
                        if (currentcategory == null)
                        {
                            currentcategory = clone.AddBoardTerritoryCategory();
                        }
                        foreach (string zoneName in zoneNamesToRemove)
                        {
                            currentcategory.Remove(zoneName);
                        }
                        // Writes the edited clone back through the zone settings entity, as for
                        // rooms.
                        this.GetZoneSettingsEntity().Set(clone);
                    }
                }
            }

            // Deletion comes after the zone passes, which read the zone categories while the zones
            // being deleted are still in them.
            foreach (DbEntity entity in containerEntities.Values)
            {
                entity.Delete();
            }

            // グループ管理要素が残っていたら物理削除
            CleanGroupEntity();

            // Queued containers are deleted last, after the entities and the group cleanup. Nodes
            // is cleared before Delete, and a container already marked deleted is skipped.
            if (containersToRemove.Count > 0)
            {
                for (int i = 0; i < containersToRemove.Count; i++)
                {
                    if (containersToRemove[i].IsStatusDelete == false)
                    {
                        containersToRemove[i].Nodes = null;
                        containersToRemove[i].Delete();
                    }
                }
                if (errorCount != 0)
                {
                    // Only error containers are counted, so routes removed for having nothing
                    // displayed do not appear in this message.
                    Application.Message.Debug(string.Format("不正な系統管理要素が {0} 件できた為、削除しました。", errorCount));
                }
            }
        }

        /// <summary>
        /// [説  明] 系統エンティティの削除処理を実行します
        ///          引数は、DbEntities型のコレクションを入力してください
        ///          DeleteModeは、system下位、ネットワーク下位、containerノードで削除する場合に指定してください
        ///          ElectricWireは、通常は通線エンティティが参照している状態で削除処理ができないので、先に通線エンティティを削除します
        ///            trueの場合は、先に通線エンティティを削除し後に参照エンティティを削除するのはエンティティで使用
        /// [備  考] なし
        /// </summary>
        protected void DeleteEntities(DbEntities entities, DeleteMode mode, bool deleteConnectedElectricWire)
        {
            // Supplies a fresh collection for split-off containers and discards it, so callers of
            // this overload never see them.
            DbEntities containerEntities = null;
            containerEntities = new DbEntities();
            DeleteEntities(entities, mode, deleteConnectedElectricWire, ref containerEntities);
        }

        /// <summary>
        /// [説  明] 系統エンティティの削除処理を実行します
        ///          引数は、DbEntities型のコレクションを入力してください
        ///          DeleteModeは、system下位、ネットワーク下位、containerノードで削除する場合に指定してください
        /// [備  考] なし
        /// </summary>
        protected void DeleteEntities(DbEntities entities, DeleteMode mode)
        {
            // Uses false for deleteConnectedElectricWire, so linked wires are kept and reshaped
            // rather than deleted.
            DbEntities containerEntities = null;
            containerEntities = new DbEntities();
            DeleteEntities(entities, mode, false, ref containerEntities);
        }

        /// <summary>
        /// [説  明] 系統エンティティの削除処理を実行します
        ///          引数は、DbEntities型のコレクションを入力してください
        /// [備  考] なし
        /// </summary>
        protected void DeleteEntities(DbEntities entities)
        {
            DbEntities containerEntities = null;
            containerEntities = new DbEntities();
            // Defaults to DeleteInObjectAndInternetwork, so supports fully tied to deleted routes
            // are deleted too, and linked wires are kept.
            DeleteEntities(entities, DeleteMode.DeleteInObjectAndInternetwork, false, ref containerEntities);
        }

        /// <summary>
        /// 使われていない対象除外を削除
        /// [備  考] なし
        /// </summary>
        protected void DeleteNotUsedInterferenceExclude()
        {
            ValleLia.Entities.Drawing.InterferenceExclude exclude;

            // An exclusion is removed when either target is gone. A target with external ID 0 must
            // exist in the local database; any other external ID must be listed in the reference
            // settings and, if its database is loaded, the entity must still exist there.
            Dictionary<uint, Database> externalDatabases = database.ExternalReferenceDatabases.GetDatabases();
            UInt32Collection ids = database.ExternalReferenceSetting.GetIDs();
            DbEntities deleteEntities = new DbEntities();
            Type targetType = typeof(ValleLia.Entities.Drawing.InterferenceExclude);

            foreach (ValleLia.Entities.Drawing.InterferenceExclude item in database.get_Entities(targetType))
            {
                exclude = item as ValleLia.Entities.Drawing.InterferenceExclude;
                if (exclude.Target1ExternalID == 0)
                {
                    if (database.ContainsEntity(exclude.Target1EntityID) == false)
                    {
                        deleteEntities.Add(exclude);
                        continue;
                    }
                }
                else
                {
                    // An external target whose database is not loaded is kept because it cannot be
                    // checked, while one whose ID is no longer in the reference settings is
                    // removed.
                    if (ids.Contains(exclude.Target1ExternalID) == true)
                    {
                        if (externalDatabases.ContainsKey(exclude.Target1ExternalID) == true && externalDatabases[exclude.Target1ExternalID].ContainsEntity(exclude.Target1EntityID) == false)
                        {
                            deleteEntities.Add(exclude);
                            continue;
                        }
                    }
                    else
                    {
                        deleteEntities.Add(exclude);
                        continue;
                    }
                }
                // Target 2 is checked only when target 1 passed; each continue above keeps an
                // exclusion from being added twice.
                if (exclude.Target2ExternalID == 0)
                {
                    if (database.ContainsEntity(exclude.Target2EntityID) == false)
                    {
                        deleteEntities.Add(exclude);
                        continue;
                    }
                }
                else
                {
                    if (ids.Contains(exclude.Target2ExternalID) == true)
                    {
                        if (externalDatabases.ContainsKey(exclude.Target2ExternalID) == true && externalDatabases[exclude.Target2ExternalID].ContainsEntity(exclude.Target2EntityID) == false)
                        {
                            deleteEntities.Add(exclude);
                            continue;
                        }
                    }
                    else
                    {
                        deleteEntities.Add(exclude);
                        continue;
                    }
                }
            }

            // Collecting first and deleting in a second pass keeps the Delete calls out of the
            // enumeration of database.get_Entities.
            foreach (ValleLia.Entities.Drawing.InterferenceExclude item in deleteEntities)
            {
                item.Delete();
            }
        }


        /// <summary>
        /// 通常ルートのライン情報ではなく、通線を単独で描画した関連していない空間線の電線ラインで
        /// 接続やオフセットしているエンティティを抽出する
        /// [備  考] なし
        /// </summary>
        protected DbEntities GetConnectedElectricEntities(DbEntities entities)
        {
            ElectricWire electricWire;
            DbEntities connectedEntities = new DbEntities();
            LinkageItem fromItem;
            LinkageItem toItem;
            List<uint> linkedEntities;

            // Only facility entities passing the electric-part filter are examined; other entries
            // in the set contribute nothing.
            foreach (DbEntity item in entities.Values)
            {
                FacilityEntity facilityEntity = item as FacilityEntity;
                if (facilityEntity != null)
                {
                    if (facilityEntity.IsElectricDesignSymbol() || facilityEntity.IsEndOfUse() || facilityEntity.IsElectricWireSymbol() || facilityEntity.GetType() == typeof(UserPart) || AggregateInfos.IsElectricGroupKey(facilityEntity.AggregateGroupKey) == true)
                    {
                        linkedEntities = facilityEntity.GetLinkedList();
                        if (linkedEntities != null)
                        {
                            foreach (uint linkedId in linkedEntities)
                            {
                                electricWire = database.FindEntity(linkedId) as ElectricWire;
                                if (electricWire != null)
                                {
                                    // The wire's endpoints are read from its linkage items named
                                    // WireStartPoint and WireEndPoint.
                                    fromItem = electricWire.GetLinkageItem("WireStartPoint");
                                    toItem = electricWire.GetLinkageItem("WireEndPoint");
                                    if (fromItem != null)
                                    {
                                        uint fromId = fromItem.ID;
                                        // A wire is collected when its start or end linkage names
                                        // the part; a wire that is only in the part's link list
                                        // without ending on it is not.
                                        if (facilityEntity.ID == fromId)
                                        {
                                            connectedEntities.Add(electricWire);
                                        }
                                    }
                                    if (toItem != null)
                                    {
                                        uint toId = toItem.ID;
                                        if (facilityEntity.ID == toId)
                                        {
                                            connectedEntities.Add(electricWire);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Returns an empty collection when no part has a wire ending on it.
            return connectedEntities;
        }

        /// <summary>
        /// 削除するルートにリンクしているUボルトのうち、サポートが削除対象でないもののサポートリンクを削除する
        /// [備  考] なし
        /// </summary>
        protected void ClearUBoltLinkByDeleteRoute(DbEntities entities)
        {
            UBolt uBolt;
            List<uint> linkedEntities;
            // For each U-bolt linked to a route in the set, the support link is removed unless
            // that support is also in the set, so U-bolts on deleted routes stop pointing at
            // supports that stay.
            foreach (DbEntity item in entities.Values)
            {
                FacilityEntity routeEntity = item as FacilityEntity;
                if (routeEntity != null && routeEntity.IsRoute())
                {
                    linkedEntities = routeEntity.GetLinkedList();
                    if (linkedEntities != null)
                    {
                        foreach (uint linkedId in linkedEntities)
                        {
                            uBolt = database.FindEntity(linkedId) as UBolt;
                            if (uBolt != null && !entities.Contains(uBolt.GetLinkedSupportID()))
                            {
                                uBolt.DeleteSupportLink();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 削除するルートにリンクしているサポートのうち、リンク先のルートが全て削除対象のものを取得する
        /// [備  考] なし
        /// </summary>
        protected DbEntities GetTogetherEntities(DbEntities entities)
        {
            bool hasLink;
            Support support;
            DbEntities togetherEntities = new DbEntities();
            List<uint> linkedEntities;

            // A support is returned only when every linkage item whose name starts with
            // SupportRouteEntityLink points into the set. A support with no such item also passes,
            // since hasLink starts true.
            foreach (DbEntity item in entities.Values)
            {
                FacilityEntity routeEntity = item as FacilityEntity;
                if (routeEntity != null && routeEntity.IsRoute())
                {
                    linkedEntities = routeEntity.GetLinkedList();
                    if (linkedEntities != null)
                    {
                        foreach (uint linkedId in linkedEntities)
                        {
                            // A support already collected through another route is not checked
                            // again.
                            if (!togetherEntities.Contains(linkedId))
                            {
                                support = database.FindEntity(linkedId) as Support;
                                if (support != null)
                                {
                                    hasLink = true;
                                    foreach (LinkageItem linkageItem in support.GetLinkageItems())
                                    {
                                        if (linkageItem.Name != null && linkageItem.Name.StartsWith("SupportRouteEntityLink"))
                                        {
                                            // One route link outside the set makes hasLink false
                                            // and excludes the support for good.
                                            hasLink = hasLink && entities.Contains(linkageItem.ID);
                                        }
                                    }
                                    if (!hasLink)
                                    {
                                        continue;
                                    }
                                    togetherEntities.Add(support);
                                }
                            }
                        }
                    }
                }
            }
            return togetherEntities;
        }



        /// <summary>
        /// [説  明] 指定したビューポートをもとに2D出力するエンティティのリストを取得します
        /// [備  考] なし
        /// </summary>
        protected ExportList GetEntityListForExport2D(Viewport viewport, bool paint)
        {
            // The paint flag is passed on to the database call as the second argument.
            ExportList list = this.database.GetEntityListForExport2D(viewport, paint);
            return list;
        }

        /// <summary>
        /// [説  明] 3D出力するエンティティのリストを取得します
        /// [備  考] なし
        /// </summary>
        protected List<DbEntity> GetEntityListForExport3D()
        {
            // The database's list is returned as is, with no filtering here.
            List<DbEntity> exportList = this.database.GetEntityListForExport3D();
            return exportList;
        }
        #endregion
    }
}
