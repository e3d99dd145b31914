namespace ValleLia.Commands
{
    using System.Collections.Generic;
    using ValleLia.Databases;
    using ValleLia.Entities.Facility;
    using Layer = ValleLia.Entities.Drawing.Layer;
    using Point = ValleLia.Math.Point;
    using Viewport = ValleLia.Drawing.Viewport;
    using ZoneCategory = ValleLia.Drawing.ZoneCategory;

    /// <summary>
    /// Members of Command that the common edit commands (move, copy, paste) call.
    /// </summary>
    public partial class Command
    {
        /// <summary>
        /// Joins moved or pasted routes into the route at the pick: each container of the entities
        /// is tried through the full PopInContainer with the pick's viewport (which finds the edge
        /// node at the base point). Returns false when none of them could be joined.
        /// </summary>
        protected bool PopInContainer(DbEntities popInEntities, SelectedPoint item, Point basePoint, bool isMatchSize)
        {
            bool popIn = false;
            if (popInEntities == null || item == null)
            {
                return false;
            }
            var containerList = Container.GetContainerEntities(popInEntities);
            foreach (var containerID in containerList.Keys)
            {
                var container = FindEntity(containerID) as Container;
                if (container == null)
                {
                    continue;
                }
                List<ContainerNode> edgeNodes = container.GetPopInContainerEgdeNodes(containerList[containerID], 1);
                if (edgeNodes != null && edgeNodes.Count > 0)
                {
                    PopInContainer(popInEntities, containerList[containerID], ref container, ref edgeNodes,
                        item.Viewport, item, basePoint, false, isMatchSize, ref popIn);
                }
                // Mode 2 clears the edge marks that mode 1 set.
                container.GetPopInContainerEgdeNodes(containerList[containerID], 2);
            }
            return popIn;
        }

        /// <summary>
        /// True when a copy or move hands its interference exclusions on to the new entities.
        /// </summary>
        protected virtual bool IsReplacedInformationToInterference()
        {
            return false;
        }

        /// <summary>
        /// The layer, purpose and parts subset that a connection to the entity's port takes: the
        /// entity's own. False when any of them is missing.
        /// </summary>
        protected bool GetLayerPurposeSubset(FacilityEntity entity, short chainedItemNo, ref Layer layer, ref Purpose purpose, ref PartsSubSet subset)
        {
            if (entity == null || (chainedItemNo > 0 && entity.get_ChainedItem(chainedItemNo) == null))
            {
                return false;
            }
            layer = FindEntity(entity.LayerID) as Layer;
            purpose = FindEntity(entity.PurposeID) as Purpose;
            subset = entity.GetPartsSubSet();
            return layer != null && purpose != null && subset != null;
        }

        /// <summary>
        /// The room category of the zone setting, external references' rooms included.
        /// </summary>
        protected ZoneCategory GetRoomCategoryWithExternal(Viewport viewport = null)
        {
            // The room category's zones of this drawing and of its external references, in one list.
            var own = this.Zones.GetRoomCategory();
            var name = own != null ? own.CategoryName : "___ROOM___";
            var rooms = new ZoneCategory(name);
            rooms.AddRange(this.database.GetZoneList(name, true));
            return rooms.Count > 0 ? rooms : null;
        }

        /// <summary>
        /// Finds the room under the point (the smallest one holding it in plan) and puts the point
        /// at the room's floor plus the offset, or at its ceiling less the offset. floorName stays
        /// as it was when no room holds the point.
        /// </summary>
        protected void FindRooms(ZoneCategory rooms, bool isCeiling, double roomOffsetHeight, ref string floorName, ref string toolTipRoomName, ref Point point)
        {
            if (rooms == null)
            {
                return;
            }
            ValleLia.Drawing.Zone found = null;
            foreach (ValleLia.Drawing.Zone zone in rooms)
            {
                if (zone.SimpleRange.ContainsXY(point) && (found == null || zone.AreaSize < found.AreaSize))
                {
                    found = zone;
                }
            }
            if (found == null)
            {
                return;
            }
            floorName = found.BaseFloorName;
            toolTipRoomName = found.ZoneName;
            point.Z = isCeiling ? found.SimpleRange.Max.Z - roomOffsetHeight : found.SimpleRange.Min.Z + roomOffsetHeight;
        }

        /// <summary>
        /// FindRooms over the rooms of the viewport's drawing, external references' rooms included.
        /// </summary>
        protected void FindRooms(Viewport viewport, bool isCeiling, double roomOffsetHeight, ref string floorName, ref string toolTipRoomName, ref Point point)
        {
            FindRooms(GetRoomCategoryWithExternal(viewport), isCeiling, roomOffsetHeight, ref floorName, ref toolTipRoomName, ref point);
        }
            /// <summary>
        /// Moves the entities that a composite drawing brought in by the vector the user gave.
        /// </summary>
        protected void MoveEntitiesForCompositeDrawing(DbEntities entities, Point vector)
        {
            if (entities == null)
            {
                return;
            }
            foreach (DbEntity entity in entities.Values)
            {
                var move = entity as ValleLia.Entities.IMove;
                if (move != null)
                {
                    var arg = new ValleLia.Entities.MoveArg();
                    arg.MoveVector = vector;
                    arg.Entities = entities;
                    move.Move(arg);
                }
            }
        }

        /// <summary>
        /// Brings the entities of a composite drawing written by an older version up to date: the
        /// conversions of each period run in order, as ConvertForLibraryPaste runs them, each one
        /// only for the versions before it. The progress bar goes from startPercent to endPercent.
        /// </summary>
        protected void ConvertForCompositeDrawing(uint version, DbEntities newEntities, string dstFilename, bool layoutMode, string language,
            CompositeDrawingDlgParam dlgParam, Database loadDatabase, int startPercent, int endPercent,
            ref string convertMessage, ref string convertMessage2, ref string convertMessage3, ref string convertMessage4)
        {
            int step = (endPercent - startPercent) / 11;
            ConvertDrawingBefore2011ForCompositeDrawing(version, dlgParam, layoutMode, newEntities, loadDatabase, ref convertMessage, ref convertMessage2, ref convertMessage3, dstFilename);
            ValleLia.Application.ProgressBar.Set(startPercent + step);
            ConvertDrawingBefore2013ForCompositeDrawing(version, newEntities, loadDatabase, ref convertMessage);
            ValleLia.Application.ProgressBar.Set(startPercent + step * 2);
            ConvertDrawingBefore2015ForCompositeDrawing(version, newEntities);
            ValleLia.Application.ProgressBar.Set(startPercent + step * 3);
            ConvertDrawingBefore2016ForCompositeDrawing(version, newEntities, ref convertMessage);
            ValleLia.Application.ProgressBar.Set(startPercent + step * 4);
            ConvertDrawingBefore2017ForCompositeDrawing(version, newEntities, ref convertMessage4, language);
            ValleLia.Application.ProgressBar.Set(startPercent + step * 5);
            ConvertDrawingBefore2018ForCompositeDrawing(version, newEntities, ref convertMessage3);
            ValleLia.Application.ProgressBar.Set(startPercent + step * 6);
            ConvertDrawingBefore2020ForCompositeDrawing(version, newEntities);
            ValleLia.Application.ProgressBar.Set(startPercent + step * 7);
            ConvertDrawingBefore2021ForCompositeDrawing(version, newEntities);
            ValleLia.Application.ProgressBar.Set(startPercent + step * 8);
            ConvertDrawingBefore2022ForCompositeDrawing(version, newEntities, loadDatabase);
            ValleLia.Application.ProgressBar.Set(startPercent + step * 9);
            ConvertDrawingBefore2023ForCompositeDrawing(version, newEntities, loadDatabase);
            ValleLia.Application.ProgressBar.Set(startPercent + step * 10);
            ConvertDrawingBefore2024ForCompositeDrawing(version, newEntities, loadDatabase);
            ValleLia.Application.ProgressBar.Set(endPercent);
        }

        /// <summary>
        /// Brings the annotations that link to entities of external references in line with the
        /// references as they now stand (links and hiding): each linking entity's own
        /// UpdateMeInLinkExternal, which the entity classes declare each for themselves. True when
        /// one of them reports a change (so the caller flushes the updates).
        /// </summary>
        protected bool UpdateAnnotationEntitiesLinkedExternalEntity()
        {
            bool updated = false;
            foreach (DbEntity entity in this.database.FindEntities(typeof(ValleLia.Entities.ILinkExternalEntity)).Values)
            {
                var link = (ValleLia.Entities.ILinkExternalEntity)entity;
                if (!link.IsLinkingExternalEntity())
                {
                    continue;
                }
                var method = entity.GetType().GetMethod("UpdateMeInLinkExternal", System.Type.EmptyTypes);
                if (method != null && method.Invoke(entity, null) is bool changed && changed)
                {
                    updated = true;
                }
            }
            return updated;
        }

        /// <summary>
        /// Drops the zone properties of the entities that the drawing's zone setting no longer
        /// holds (pasted elements brought from another drawing, for one).
        /// </summary>
        protected void ClearInvalidZoneProperty(DbEntities entities)
        {
            ValleLia.Tools.ZoneSetting zoneSetting = this.Database.ZoneSetting;
            foreach (DbEntity dbEntity in entities.Values)
            {
                var entity = dbEntity as ValleLia.Entities.Entity;
                if (entity == null || !entity.EnableZoneProperty)
                {
                    continue;
                }
                var zoneProperties = entity.GetZoneProperties();
                if (zoneProperties == null)
                {
                    continue;
                }
                foreach (KeyValuePair<string, string> pair in zoneProperties)
                {
                    if (zoneSetting == null || !zoneSetting.Contains(pair.Key, pair.Value))
                    {
                        entity.RemoveZoneProperties(pair.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Every parameter of the entity that can be copied: each registered property (its ID is
        /// "key0.key1") that the entity has with a value, as the three-argument form makes one.
        /// </summary>
        protected List<ReferenceParameter> CreateReferenceParameter(DbEntity entity)
        {
            var list = new List<ReferenceParameter>();
            if (entity == null)
            {
                return list;
            }
            foreach (var info in Application.PropertyInfos.Values)
            {
                int dot = info.ID == null ? -1 : info.ID.IndexOf('.');
                if (dot <= 0)
                {
                    continue;
                }
                var parameter = CreateReferenceParameter(entity, info.ID.Substring(0, dot), info.ID.Substring(dot + 1));
                if (parameter != null)
                {
                    list.Add(parameter);
                }
            }
            return list;
        }
    }
}
