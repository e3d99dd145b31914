/*
 * Turns composite drawing objects (route information text, blink partition text, linked machine
 * numbers) into ordinary entities by expanding their drawn primitives and copying layer, viewport
 * and scale onto the results. It also gathers beam penetration areas across the host database and
 * its external references: FindEntitiesWithExternal groups entities by external ID,
 * GetBeamPenetrationAreaCenterLineDic turns that grouping into center lines, and
 * GetRelatedBeamPenetrationArea matches those lines against a target's base box. The remaining
 * helpers stamp an import file type on newly created entities, reduce bend route chains to their
 * kept members, collect electric board names, and widen an ID set with synonymous entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Text = ValleLia.Primitives.Text;
using PaintArea = ValleLia.Primitives.PaintArea;
using LineArrowed = ValleLia.Entities.General.LineArrowed;
using BeamPenetrationArea = ValleLia.Entities.Architecture.BeamPenetrationArea;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// Each primitive the route text draws becomes one or more entities that are appended to
        /// ents in drawing order, all on the route text's layer and viewport.
        /// </summary>
        protected void ConvertRouteInfomationTextToGeneral(IDrawingSurface drawingSurface, ValleLia.Entities.Facility.RouteInfomationText routeText, DbEntities ents)
        {
            double standardScale = routeText.StandardScale;

            // The surface falls back in a fixed order: the argument, then CurrentViewport, then
            // the owner's surface, and finally a newly created alternative viewport.
            if (drawingSurface == null)
            {
                drawingSurface = CurrentViewport;

                if (drawingSurface == null)
                {
                    drawingSurface = routeText.OwnerDrawingSurface;

                    if (drawingSurface == null)
                    {
                        drawingSurface = routeText.CreateAlternativeViewport();
                    }
                }
            }

            foreach (Primitive p in routeText.GetPrimitiveList(drawingSurface))
            {
                bool isNotLine = false;

                // The check is on the exact type, so a subclass of Text or PaintArea takes neither
                // branch and is converted unchanged.
                if (p.GetType().Equals(typeof(Text)))
                {
                    Text t = (Text)p;
                    Setting setting = t.Setting;
                    setting.String = StringConvert.ConvertSlopeSymbol(setting.String);
                    t.Setting = setting;
                    // The offset is added into the point and then zeroed, so the text's position
                    // is carried by Point alone.
                    t.Point += t.Offset;
                    t.Offset = ValleLia.Math.Point.Empty;
                }
                else if (p.GetType().Equals(typeof(PaintArea)))
                {
                    // Background paint areas are dropped entirely when the route text has no
                    // background.
                    if (!routeText.Background)
                        continue;

                    ((PaintArea)p).Paint = PaintFlags.Inside;
                    isNotLine = true;
                }

                var ents2 = CreateEntitiesPrimitiveBase(p, null);

                foreach (DbEntity dbEnt in ents2)
                {
                    Entity ent = dbEnt as Entity;

                    if (ent != null)
                    {
                        ent.LayerID = routeText.LayerID;

                        // Only entities built from a paint area take this pen color, because
                        // isNotLine is set nowhere else.
                        if (isNotLine)
                            ent.PenColor = 999;
                    }

                    CommonEntity cEnt = dbEnt as CommonEntity;

                    if (cEnt != null)
                    {
                        cEnt.ViewportName = routeText.ViewportName;
                    }

                    LineArrowed arrow = dbEnt as LineArrowed;

                    if (arrow != null)
                    {
                        // Arrows take the scale read from the route text before the loop.
                        arrow.StandardScale = standardScale;
                    }
                }

                ents.Add(ents2);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Unlike the route text conversion, the surface is used as given, with no fallback and no
        /// slope symbol conversion. Each primitive's entities are built as a separate group and the
        /// groups are appended in reverse. For example, primitives A, B, C are added to ents as C's
        /// entities, then B's, then A's.
        /// </summary>
        protected void ConvertBlinkPartitionTextToGeneral(IDrawingSurface drawingSurface, ValleLia.Entities.Facility.BlinkPartitionText blinkPartitionText, DbEntities ents)
        {
            PrimitiveList pList = blinkPartitionText.GetPrimitiveList(drawingSurface);
            var dbEntitiesList = new System.Collections.Generic.List<DbEntities>();

            foreach (Primitive p in pList)
            {
                if (p.GetType().Equals(typeof(Text)))
                {
                    Text t = (Text)p;
                    t.Point += t.Offset;
                    t.Offset = ValleLia.Math.Point.Empty;
                }

                var tmpEnts = CreateEntitiesPrimitiveBase(p, null);

                foreach (DbEntity dbEnt in tmpEnts)
                {
                    Entity ent = dbEnt as Entity;

                    if (ent != null)
                    {
                        ent.LayerID = blinkPartitionText.LayerID;
                    }

                    CommonEntity cEnt = dbEnt as CommonEntity;

                    if (cEnt != null)
                    {
                        cEnt.ViewportName = blinkPartitionText.ViewportName;
                    }
                }

                dbEntitiesList.Add(tmpEnts);
            }

            dbEntitiesList.Reverse();

            for (int i = 0; i < dbEntitiesList.Count; i++)
            {
                ents.Add(dbEntitiesList[i]);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds and returns a new collection rather than filling a caller's one. Its order
        /// follows the enumeration of the dictionary that GetPrimitives returns.
        /// </summary>
        protected DbEntities ConvertMachineNumberLinkedToGeneral(IDrawingSurface drawingSurface, MachineNumberLinked machineNumberEntity)
        {
            DbEntities ents = new DbEntities();
            foreach (var item in machineNumberEntity.GetPrimitives(drawingSurface, null).Values)
            {
                var tmpEnts = CreateEntitiesPrimitiveBase(item, null);

                foreach (DbEntity dbEnt in tmpEnts)
                {
                    Entity ent = dbEnt as Entity;

                    if (ent != null)
                    {
                        ent.LayerID = machineNumberEntity.LayerID;
                    }

                    CommonEntity cEnt = dbEnt as CommonEntity;

                    if (cEnt != null)
                    {
                        cEnt.ViewportName = machineNumberEntity.ViewportName;
                    }
                }

                ents.Add(tmpEnts);
            }
            GC.KeepAlive(this);
            return ents;
        }

        /// <summary>
        /// True only when the entity implements IBeamPenetrationAreaTarget and reports itself as a
        /// target.
        /// </summary>
        protected bool CanBeamPenetrationAreaEntity(Entity entity)
        {
            IBeamPenetrationAreaTarget target = entity as IBeamPenetrationAreaTarget;

            if (target != null && target.IsBeamPenetrationAreaTarget)
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds beam penetration areas that belong to an entity: the ones linked to it directly,
        /// plus any area from lineDic whose center line lies completely inside the entity's base
        /// box. The result is grouped by external ID. On return, box holds the base box that was
        /// used.
        /// </summary>
        protected System.Collections.Generic.Dictionary<uint, DbEntities> GetRelatedBeamPenetrationArea(Entity entity, System.Collections.Generic.Dictionary<EntityKey, ValleLia.Math.Line> lineDic, System.Collections.Generic.Dictionary<uint, DbEntities> dbBamPenetrationAreaDic, ref Box box)
        {
            // The box's size is zeroed before anything else, so a null entity or a non-target
            // leaves an empty box behind.
            box.Width = 0;
            box.Height = 0;
            box.Depth = 0;

            if (entity == null)
                return null;

            IBeamPenetrationAreaTarget target = entity as IBeamPenetrationAreaTarget;

            if (target != null && target.IsBeamPenetrationAreaTarget)
            {
                Box tmpBox = target.GetBeamPenetrationAreaBaseBox();
                box = tmpBox;
            }

            // A null return means there is no usable base box. This differs from an empty
            // dictionary, which means a box exists but no area matched.
            if (box.IsEmpty())
            {
                GC.KeepAlive(this);
                return null;
            }

            var entDic = new System.Collections.Generic.Dictionary<uint, DbEntities>();

            DbEntities dbBaList = GetLinkedEntitiesWithExternalByType(entity, typeof(BeamPenetrationArea));

            if (dbBaList != null && dbBaList.Count > 0)
                entDic.Add(entity.ExternalID, dbBaList);

            if (lineDic != null)
            {
                foreach (EntityKey key in lineDic.Keys)
                {
                    // Areas already linked to this entity are skipped so they are not added a
                    // second time.
                    if (entity.ExternalID == key.ExternalID && dbBaList.Contains(key.EntityID))
                        continue;

                    ValleLia.Math.Line l2 = lineDic[key];

                    // Both endpoints must be inside the box, so a center line that only crosses
                    // the box does not count.
                    if (!box.Contains(l2.S) || !box.Contains(l2.E))
                        continue;

                    if (!entDic.ContainsKey(key.ExternalID))
                        entDic.Add(key.ExternalID, new DbEntities());

                    // The outer dictionary must contain every external ID that appears in lineDic,
                    // as it does when both come from FindEntitiesWithExternal and
                    // GetBeamPenetrationAreaCenterLineDic. A missing key throws
                    // KeyNotFoundException.
                    entDic[key.ExternalID].Add(dbBamPenetrationAreaDic[key.ExternalID][key.EntityID]);
                }
            }
            GC.KeepAlive(this);
            return entDic;
        }

        /// <summary>
        /// Returns the entities of one type keyed by where they live: key 0 for the host database,
        /// and each external reference's setting ID for that reference. With isRebroFile set, only
        /// references flagged as rebro files are searched.
        /// </summary>
        protected System.Collections.Generic.Dictionary<uint, DbEntities> FindEntitiesWithExternal(Type type, bool isRebroFile)
        {
            var entitiesDic = new System.Collections.Generic.Dictionary<uint, DbEntities>();
            var ents1 = new DbEntities();
            var ents = database.FindEntities(type); GC.KeepAlive(this);
            ents1.Add(ents);
            // Because Dictionary.Add is used, an external reference whose ID repeats or equals 0
            // throws.
            entitiesDic.Add(0, ents1);

            ExternalReferenceDatabases externalRefs = database.ExternalReferenceDatabases; GC.KeepAlive(this);

            foreach (ExternalReferenceDatabases.Item item in externalRefs)
            {
                if (isRebroFile && !item.SettingItem.IsRebroFile)
                    continue;

                var ents2 = new DbEntities();
                ents2.Add(item.Database.FindEntities(type));
                // An external reference with no matches still gets an entry, holding an empty
                // collection.
                entitiesDic.Add(item.SettingItem.ID, ents2);
            }
            GC.KeepAlive(this);
            return entitiesDic;
        }

        /// <summary>
        /// Maps each entity, keyed by its external ID and entity ID, to the center line of its
        /// bounding box. A null input yields an empty dictionary.
        /// </summary>
        protected System.Collections.Generic.Dictionary<EntityKey, ValleLia.Math.Line> GetBeamPenetrationAreaCenterLineDic(System.Collections.Generic.Dictionary<uint, DbEntities> entitiesDic)
        {
            var lineDic = new System.Collections.Generic.Dictionary<EntityKey, ValleLia.Math.Line>();

            if (entitiesDic != null)
            {
                foreach (uint externalID in entitiesDic.Keys)
                {
                    foreach (DbEntity ent in entitiesDic[externalID].Values)
                    {
                        Box box = ent.GetBoundingBox();

                        if (ent.IsExternal)
                        {
                            ValleLia.Math.Point expBasePoint = ent.ExternalBasePoint;
                            // External entities are shifted by their external base point, so every
                            // center line shares the host's coordinates and can be compared with a
                            // target's base box.
                            box += expBasePoint;
                        }

                        ValleLia.Math.Line centerLine = box.CenterLineOfVector;
                        EntityKey key = new EntityKey(ent.ExternalID, ent.ID);
                        lineDic.Add(key, centerLine);
                    }
                }
            }
            GC.KeepAlive(this);
            return lineDic;
        }

        /// <summary>
        /// Gives every entity in the create state this import file type, unless it already has one.
        /// </summary>
        protected void SetImportFileType(Entity.ImportFileTypes type)
        {
            var ents = database.Entities; GC.KeepAlive(this);

            foreach (DbEntity ent in ents)
            {
                if (ent.IsStatusCreate)
                {
                    Entity ent1 = ent as Entity;

                    // Only entities still at the enum's zero value are changed, so an entity that
                    // was already tagged keeps its type.
                    if (ent1 != null && ent1.ImportFileType == 0)
                    {
                        ent1.ImportFileType = type;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// For each bend route chain of at least three entities, keeps the first route entity in
        /// flow order plus qualifying flexible pipe bends, and removes every other chain member
        /// from dbEntities. Chains shorter than three are left untouched.
        /// </summary>
        protected void RemoveSameBendRouteEntities(uint externalID, DbEntities dbEntities)
        {
            var eIDs = new UInt32Collection();
            var aIDs = new UInt32Collection();
            var bIDs = new UInt32Collection();

            foreach (DbEntity ent in dbEntities)
            {
                // Each chain member is recorded in eIDs, so a chain reached again through a later
                // member is not processed twice.
                if (eIDs.Contains(ent.ID))
                    continue;

                var facEnt = ent as FacilityEntity;

                if (facEnt != null)
                {
                    var ents = facEnt.GetBendRouteEntities();

                    if (ents != null && ents.Count >= 3)
                    {
                        var dbEnts = new DbEntityList();

                        foreach (DbEntity ent2 in ents)
                        {
                            dbEnts.Add(ent2);
                        }

                        // Unless the flow is reversed, the chain is walked from its end. That
                        // changes which route entity counts as first.
                        if (!facEnt.IsReverseFlowDirection())
                        {
                            dbEnts.Reverse();
                        }

                        bool isAdd = false;

                        foreach (var ent2 in dbEnts)
                        {
                            eIDs.Add(ent2.ID);

                            var f = ent2 as FacilityEntity;

                            // Only the first route entity met is kept. Later route entities fall
                            // through and are removed unless they qualify as flexible bends. For
                            // example, in the order [bend, pipe1, bend, pipe2], pipe1 is kept and
                            // pipe2 is removed.
                            if (f != null && f.IsRoute() && !isAdd)
                            {
                                aIDs.Add(ent2.ID); isAdd = true;
                            }
                            else
                            {
                                var eType = "Facility.PipeBend.FlexiblePipeBend";

                                if (ent2.EntityType == eType)
                                {
                                    var pipeBend = ent2 as PipeBend;

                                    if (pipeBend != null)
                                    {
                                        var item = pipeBend.GetRouteEntity();

                                        if (item != null)
                                        {
                                            var pipe = item as Pipe;

                                            if (pipe != null)
                                            {
                                                var key = "Pipe";

                                                // A flexible bend survives only when its route
                                                // entity is a Pipe whose aggregate group key is
                                                // "Pipe"; any other bend is removed.
                                                if (pipe.AggregateGroupKey == key)
                                                {
                                                    aIDs.Add(ent2.ID);
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                }

                                bIDs.Add(ent2.ID);
                            }
                        }
                    }
                }
            }

            foreach (uint ID in bIDs)
            {
                dbEntities.Remove(ID);
            }

            // Removals run first and kept IDs are re-added afterwards, looked up in the given
            // external. A kept entity that was not in dbEntities before therefore ends up in it.
            foreach (uint ID in aIDs)
            {
                if (!dbEntities.Contains(ID))
                    dbEntities.Add(FindEntity(externalID, ID));
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Collects distinct board names in first-seen order: boards under each classification
        /// item, then boards under the root classification, then zone entries of the board
        /// territory category when that category exists.
        /// </summary>
        public static System.Collections.Generic.List<string> GetElectricBoardNames(Database database)
        {
            var names = new System.Collections.Generic.List<string>();

            foreach (uint id in database.ElectricBoardManagementInfo.BoardClassificationItems.Select(u => u.ID))
            {
                foreach (ElectricBoardManagementInfoBoardItem item in database.ElectricBoardManagementInfo.get_BoardItems(id))
                {
                    // List.Contains is a linear scan, so removing duplicates costs time
                    // proportional to the number of names already collected.
                    if (!names.Contains(item.Name))
                        names.Add(item.Name);
                }
            }
            uint id2 = database.ElectricBoardManagementInfo.RootBoardClassificationItem.ID;

            foreach (ElectricBoardManagementInfoBoardItem item in database.ElectricBoardManagementInfo.get_BoardItems(id2))
            {
                if (!names.Contains(item.Name))
                    names.Add(item.Name);
            }

            ZoneCategory c = database.ZoneSettingWithExternal["___BOARDTERRITORY___"];

            if (c != null)
            {
                foreach (ZoneData item in c)
                {
                    if (!names.Contains(item.Name))
                        names.Add(item.Name);
                }
            }
            return names;
        }

        /// <summary>
        /// Same collection, read from this command's own database.
        /// </summary>
        public System.Collections.Generic.List<string> GetElectricBoardNames()
        {
            var names = GetElectricBoardNames(database); GC.KeepAlive(this);
            return names;
        }

        /// <summary>
        /// Widens ids in place. The listed entities are looked up in the given external, expanded
        /// with their synonymous entities, and each resulting ID not already present is appended.
        /// IDs that cannot be found are skipped during lookup but remain in ids.
        /// </summary>
        public void IncludeSynonymousEntity(uint externalID, UInt32Collection ids)
        {
            var ents = new DbEntities();

            foreach (uint ID in ids)
            {
                var ent = FindEntity(externalID, ID);

                if (ent != null)
                {
                    ents.Add(ent);
                }
            }

            IncludeSynonymousEntity(ents, true, false, true);

            foreach (DbEntity ent in ents.Values)
            {
                if (!ids.Contains(ent.ID))
                {
                    ids.Add(ent.ID);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same widening as the overload above, but the IDs are looked up through FindEntity
        /// without an external ID.
        /// </summary>
        public void IncludeSynonymousEntity(UInt32Collection ids)
        {
            var ents = new DbEntities();

            foreach (uint ID in ids)
            {
                var ent = FindEntity(ID);

                if (ent != null)
                {
                    ents.Add(ent);
                }
            }

            IncludeSynonymousEntity(ents, true, false, true);

            foreach (DbEntity ent in ents.Values)
            {
                if (!ids.Contains(ent.ID))
                {
                    ids.Add(ent.ID);
                }
            }
            GC.KeepAlive(this);
        }
    }
}
