/*
 * Keeps a drawing command's entity selection in two lists, one for entities of the current drawing
 * (external ID 0) and one for entities from external references, and each entry carries a
 * SelectNo. Lookups choose a list by external ID, then group, count or flatten the selection, and
 * GetEntityTypeInfosAndCategory with AddEntityTypeCategory turns per-type counts into an indented
 * tree of category rows. The public removal methods pass every dropped entity to
 * Database.ResetSelected, and they reset cancel mode and the expand-select info once both lists
 * are empty. Clear copies the selection and the tracker's four fields into the last* fields before
 * emptying them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using SpreadsheetGear;
using PointF = ValleLia.Math.PointF;
using Point = System.Drawing.Point;

namespace ValleLia.Commands
{
    public partial class SelectEntity : SelectItem
    {
        /// <summary>
        /// Selected entities of the current drawing, all with ExternalID 0. Items and TotalItems
        /// hand out this same list, so a caller that changes it changes the selection.
        /// </summary>
        private List<SelectedEntity> items;

        /// <summary>
        /// Filled only by Clear, just before the selection is emptied. It holds the same
        /// SelectedEntity objects that items held at that moment.
        /// </summary>
        private List<SelectedEntity> lastItems;

        /// <summary>
        /// Selected entities from external references. Every method that takes an external ID uses
        /// this list when the ID is non-zero.
        /// </summary>
        private List<SelectedEntity> externalItems;

        private List<SelectedEntity> lastExternalItems;

        private DrawingMode searchDrawingMode;

        /// <summary>
        /// Set to null at the end of Back(bool) once a step has been undone or cleared.
        /// </summary>
        private DrawingPanel activeDrawingPanel;

        private Point activeMousePoint;

        private PointF activeMousePaperPoint;

        private SelectedEntity.SelectMethod searchMethod;

        private bool searchIsCancelMode;

        private PointF searchPoint;

        private RectangleF searchRange;

        private RectangleF searchAngleRange;

        private double searchAngleRangeAngle;

        private Layout searchLayout;

        private Viewport searchViewport;

        private SearchEntityIDs searchEntityIDs;

        private List<SearchEntityIDs> searchEntityIDsList;

        private int searchEntityIDsListPosition;

        private Point mouseDownPoint;

        private PointF mouseDownPaperPoint;

        /// <summary>
        /// Reset to false by Back(bool) after it undoes a step, together with the search state.
        /// </summary>
        private bool dragBegin;

        private TrackerParam trackerParam;

        /// <summary>
        /// Receives the DrawingPanel, Layout, Viewport and Entity of trackerParam when Clear
        /// empties the selection.
        /// </summary>
        private TrackerParam lastTrackerParam;

        private ExpandRouteMode expandRouteMode;

        /// <summary>
        /// While this is set, Back(bool) first clears it and the arrow. Without ctrl, it stops
        /// there and leaves the selection alone.
        /// </summary>
        private TrackerDirection trackerDirection;

        private TrackerArrow trackerArrow;

        /// <summary>
        /// Three states: -1 follows Application.SelectEntitySettings.AppendMode, 0 is off and 1 is
        /// on. The constructor does not set it, so a new instance starts at 0 (off) until
        /// SetAutoAppendMode is called.
        /// </summary>
        private int appendMode;

        /// <summary>
        /// Set back to false by every removal method that leaves both lists empty.
        /// </summary>
        private bool cancelMode;

        private bool showSearchEntity;

        /// <summary>
        /// Dropped to null together with cancelMode whenever the selection becomes empty.
        /// </summary>
        private ExpandSelectInfos expandSelectInfos;

        /// <summary>
        /// An empty selection: the lists of this drawing's and of the external references'
        /// entities (and of the last selection, which a restore takes back), the tracker's and the
        /// search's state.
        /// </summary>
        public SelectEntity()
        {
            this.items = new List<SelectedEntity>();
            this.lastItems = new List<SelectedEntity>();
            this.externalItems = new List<SelectedEntity>();
            this.lastExternalItems = new List<SelectedEntity>();
            this.trackerParam = new TrackerParam();
            this.lastTrackerParam = new TrackerParam();
            this.searchEntityIDs = new SearchEntityIDs();
        }

        public SelectEntity.SelectModeFlags SelectMode;

        public bool EnabledSelectRange;

        public bool EnabledSelectGroup;

        public bool EnabledMiniBar;

        public bool EnabledSelectExternal;

        public bool EnabledSelectModule;

        public string CursorName;

        /// <summary>
        /// The live list of current-drawing entries, not a copy.
        /// </summary>
        public List<SelectedEntity> Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// Counts only the current drawing's list. ExternalCount and TotalCount cover the rest.
        /// </summary>
        public int Count
        {
            get
            {
                int count = this.items.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// Reads only the current drawing's list. An index that is negative or at least Count
        /// returns null instead of throwing.
        /// </summary>
        public SelectedEntity get_Item(int index)
        {
            if (index >= 0 && index < this.items.Count)
            {
                SelectedEntity result = this.items[index];
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// The external references' selected entity at the index (as get_Item is for this drawing's),
        /// null out of range.
        /// </summary>
        public SelectedEntity GetSelectedExternalEntity(int index)
        {
            if (index >= 0 && index < this.externalItems.Count)
            {
                return this.externalItems[index];
            }
            return null;
        }

        /// <summary>
        /// The live external list, not a copy.
        /// </summary>
        public List<SelectedEntity> ExternalItems
        {
            get
            {
                return this.externalItems;
            }
        }

        public int ExternalCount
        {
            get
            {
                int count = this.externalItems.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// The indexer is renamed so it does not clash with get_Item; like get_Item it reads this
        /// drawing's list (callers loop up to Count). The external list is GetSelectedExternalEntity's.
        /// </summary>
        [IndexerName("SelectedExternalEntity")]
        public SelectedEntity this[int index]
        {
            get
            {
                if (index >= 0 && index < this.items.Count)
                {
                    SelectedEntity result = this.items[index];
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return null;
            }
        }

        public int TotalCount
        {
            get
            {
                // For example, 3 local entries and 2 external ones give 5.
                return this.Count + this.ExternalCount;
            }
        }

        /// <summary>
        /// A new two-slot array is built on each call, but its slots are the live lists: slot 0 is
        /// the current drawing's and slot 1 the external references'.
        /// </summary>
        public List<SelectedEntity>[] TotalItems
        {
            get
            {
                List<SelectedEntity>[] array = new List<SelectedEntity>[2];
                array[0] = this.items;
                array[1] = this.externalItems;
                return array;
            }
        }

        /// <summary>
        /// With appendMode -1, the value is read from the shared settings on each call. With 0 it
        /// returns false and with 1 it returns true, whatever the settings say.
        /// </summary>
        public bool AppendMode
        {
            get
            {
                int mode = this.appendMode;
                if (mode < 0)
                {
                    return Application.SelectEntitySettings.AppendMode;
                }
                int appendFlag;
                if (mode == 0)
                {
                    appendFlag = 0;
                }
                else
                {
                    appendFlag = 1;
                }
                return (byte)appendFlag != 0;
            }
            set
            {
                // An explicit set overrides the shared setting for this instance until
                // SetAutoAppendMode puts it back to -1.
                if (value)
                {
                    this.appendMode = 1;
                }
                else
                {
                    this.appendMode = 0;
                }
            }
        }

        public bool CancelMode
        {
            get
            {
                return this.cancelMode;
            }
            set
            {
                this.cancelMode = value;
            }
        }

        /// <summary>
        /// The value lives in Application.SelectEntitySettings and not in this object, so setting
        /// it here changes it for every reader of those settings.
        /// </summary>
        public bool IntersectsMode
        {
            get
            {
                return Application.SelectEntitySettings.IntersectsMode;
            }
            set
            {
                Application.SelectEntitySettings.IntersectsMode = value;
            }
        }

        public TrackerParam TrackerParam
        {
            get
            {
                return this.trackerParam;
            }
        }

        public void SetAutoAppendMode()
        {
            this.appendMode = -1;
        }

        /// <summary>
        /// Turns off range, group and mini-bar selection only. EnabledSelectExternal,
        /// EnabledSelectModule and the current items are left as they are.
        /// </summary>
        public void SetSingleSelect()
        {
            this.EnabledSelectRange = false;
            this.EnabledSelectGroup = false;
            this.EnabledMiniBar = false;
        }

        /// <summary>
        /// Does a linear search of one list, the local list for external ID 0 and the external list
        /// otherwise. Both IDs must match, so (0, 7) does not find an external entity whose ID is
        /// 7.
        /// </summary>
        public bool ContainsEntity(uint externalID, uint id)
        {
            List<SelectedEntity> list;
            if (externalID == 0u)
            {
                list = this.items;
            }
            else
            {
                list = this.externalItems;
            }
            using (List<SelectedEntity>.Enumerator enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectedEntity selectedEntity = enumerator.Current;
                    if (selectedEntity.Entity.ExternalID == externalID && selectedEntity.Entity.ID == id)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ContainsEntity(uint id)
        {
            return this.ContainsEntity(0u, id);
        }

        /// <summary>
        /// Uses the same list choice and matching as ContainsEntity but returns the entry itself,
        /// or null when nothing matches.
        /// </summary>
        public SelectedEntity Find(uint externalID, uint id)
        {
            List<SelectedEntity> list;
            if (externalID == 0u)
            {
                list = this.items;
            }
            else
            {
                list = this.externalItems;
            }
            using (List<SelectedEntity>.Enumerator enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectedEntity selectedEntity = enumerator.Current;
                    if (selectedEntity.Entity.ExternalID == externalID && selectedEntity.Entity.ID == id)
                    {
                        GC.KeepAlive(this);
                        return selectedEntity;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Collects only the current drawing's entities, in list order. External entries are not
        /// included.
        /// </summary>
        public DbEntities GetEntities()
        {
            DbEntities dbEntities = new DbEntities();
            using (List<SelectedEntity>.Enumerator enumerator = this.items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectedEntity selectedEntity = enumerator.Current;
                    dbEntities.Add(selectedEntity.Entity);
                }
            }
            GC.KeepAlive(this);
            return dbEntities;
        }

        /// <summary>
        /// Groups the external entities by ExternalID. The first entity seen for an ID creates its
        /// bucket, and each bucket keeps the list order.
        /// </summary>
        public Dictionary<uint, DbEntities> GetExternalEntities()
        {
            Dictionary<uint, DbEntities> dictionary = new Dictionary<uint, DbEntities>();
            using (List<SelectedEntity>.Enumerator enumerator = this.externalItems.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectedEntity selectedEntity = enumerator.Current;
                    if (!dictionary.ContainsKey(selectedEntity.Entity.ExternalID))
                    {
                        DbEntity entity = selectedEntity.Entity;
                        dictionary[entity.ExternalID] = new DbEntities();
                    }
                    DbEntity externalEntity = selectedEntity.Entity;
                    dictionary[externalEntity.ExternalID].Add(externalEntity);
                }
            }
            GC.KeepAlive(this);
            return dictionary;
        }

        /// <summary>
        /// Key 0 always holds the local entities, even when there are none. Each external ID that
        /// has selected entities adds one more key.
        /// </summary>
        public DbEntitiesDictionary GetTotalEntities()
        {
            DbEntitiesDictionary dbEntitiesDictionary = new DbEntitiesDictionary();
            dbEntitiesDictionary.Add(0u, this.GetEntities());
            Dictionary<uint, DbEntities> externalEntities = this.GetExternalEntities();
            foreach (uint key in externalEntities.Keys)
            {
                dbEntitiesDictionary.Add(key, externalEntities[key]);
            }
            GC.KeepAlive(this);
            return dbEntitiesDictionary;
        }

        /// <summary>
        /// Merges the EntityKeys of every local and external entity into one set, so a key that
        /// appears twice is kept once.
        /// </summary>
        public EntityKeySet GetTotalEntityKeySet()
        {
            EntityKeySet entityKeySet = new EntityKeySet();
            using (Dictionary<uint, DbEntities>.ValueCollection.Enumerator enumerator = this.GetTotalEntities().Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    foreach (DbEntity dbEntity in enumerator.Current)
                    {
                        EntityKey entityKey = dbEntity.EntityKey;
                        ((HashSet<EntityKey>)entityKeySet).Add(entityKey);
                    }
                }
            }
            GC.KeepAlive(this);
            return entityKeySet;
        }

        /// <summary>
        /// Returns only the IDs of the current drawing's entries. Without their ExternalID,
        /// external IDs would be ambiguous, and GetExternalEntityIDs supplies them.
        /// </summary>
        public UInt32Collection GetEntityIDs()
        {
            UInt32Collection uInt32Collection = new UInt32Collection();
            using (List<SelectedEntity>.Enumerator enumerator = this.items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectedEntity selectedEntity = enumerator.Current;
                    ((Collection<uint>)uInt32Collection).Add(selectedEntity.Entity.ID);
                }
            }
            GC.KeepAlive(this);
            return uInt32Collection;
        }

        /// <summary>
        /// Adds each external entry's ID under its ExternalID, in list order.
        /// </summary>
        public UInt32CollectionDictionary GetExternalEntityIDs()
        {
            UInt32CollectionDictionary uInt32CollectionDictionary = new UInt32CollectionDictionary();
            using (List<SelectedEntity>.Enumerator enumerator = this.externalItems.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectedEntity selectedEntity = enumerator.Current;
                    DbEntity entity = selectedEntity.Entity;
                    DbEntity externalEntity = selectedEntity.Entity;
                    uInt32CollectionDictionary.Add(externalEntity.ExternalID, entity.ID);
                }
            }
            GC.KeepAlive(this);
            return uInt32CollectionDictionary;
        }

        /// <summary>
        /// Wraps every entry with its source list and its index in that list, local entries first
        /// and then external ones. It sorts the wrappers with CompareSelectedEntityOrder and
        /// returns the unwrapped entries in that order.
        /// </summary>
        public List<SelectedEntity> GetTotalSelectedEntityList()
        {
            List<SelectEntity.SelectedEntityOrder> list = new List<SelectEntity.SelectedEntityOrder>();
            int count = this.Count;
            int index = 0;
            if (0 < count)
            {
                do
                {
                    SelectEntity.SelectedEntityOrder selectedEntityOrder = new SelectEntity.SelectedEntityOrder();
                    selectedEntityOrder.IsExternal = false;
                    selectedEntityOrder.Index = index;
                    selectedEntityOrder.SelectedEnt = this.get_Item(index);
                    list.Add(selectedEntityOrder);
                    index++;
                }
                while (index < count);
            }
            int externalCount = this.ExternalCount;
            int externalIndex = 0;
            if (0 < externalCount)
            {
                do
                {
                    SelectEntity.SelectedEntityOrder externalOrder = new SelectEntity.SelectedEntityOrder();
                    externalOrder.IsExternal = true;
                    externalOrder.Index = externalIndex;
                    externalOrder.SelectedEnt = this.GetSelectedExternalEntity(externalIndex);
                    list.Add(externalOrder);
                    externalIndex++;
                }
                while (externalIndex < externalCount);
            }
            // The merged order is whatever CompareSelectedEntityOrder decides. IsExternal and
            // Index tell it where each entry came from.
            list.Sort(new Comparison<SelectEntity.SelectedEntityOrder>(this.CompareSelectedEntityOrder));
            List<SelectedEntity> result = new List<SelectedEntity>();
            using (List<SelectEntity.SelectedEntityOrder>.Enumerator enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectEntity.SelectedEntityOrder order = enumerator.Current;
                    result.Add(order.SelectedEnt);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Adds one type record per local entry with external ID 0, skipping entities that
        /// IsModuleChild accepts. How repeated types are merged is up to EntityTypeInfos.Add.
        /// </summary>
        public EntityTypeInfos GetEntityTypeInfos()
        {
            EntityTypeInfos entityTypeInfos = new EntityTypeInfos();
            using (List<SelectedEntity>.Enumerator enumerator = this.items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectedEntity selectedEntity = enumerator.Current;
                    if (!this.IsModuleChild(selectedEntity.Entity))
                    {
                        entityTypeInfos.Add(this.GetEntityType(selectedEntity.Entity), 0u);
                    }
                }
            }
            GC.KeepAlive(this);
            return entityTypeInfos;
        }

        /// <summary>
        /// Builds one EntityTypeInfos per external ID, skipping module children. Each group's Name
        /// is taken from the external reference setting with that ID, and it stays unset when Find
        /// returns null.
        /// </summary>
        public List<EntityTypeInfos> GetExternalEntityTypeInfos()
        {
            Dictionary<uint, EntityTypeInfos> dictionary = new Dictionary<uint, EntityTypeInfos>();
            using (List<SelectedEntity>.Enumerator enumerator = this.externalItems.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectedEntity selectedEntity = enumerator.Current;
                    if (!this.IsModuleChild(selectedEntity.Entity))
                    {
                        EntityTypeInfos entityTypeInfos;
                        if (dictionary.ContainsKey(selectedEntity.Entity.ExternalID))
                        {
                            entityTypeInfos = dictionary[selectedEntity.Entity.ExternalID];
                        }
                        else
                        {
                            entityTypeInfos = new EntityTypeInfos();
                            DbEntity entity = selectedEntity.Entity;
                            // Only the first entity of each external ID looks up the setting,
                            // because later entities reuse the group stored in the dictionary.
                            ExternalReferenceSetting.Item item = Database.ExternalReferenceSetting.Find(entity.ExternalID);
                            if (item != null)
                            {
                                entityTypeInfos.Name = item.Name;
                            }
                            dictionary[selectedEntity.Entity.ExternalID] = entityTypeInfos;
                        }
                        DbEntity externalEntity = selectedEntity.Entity;
                        DbEntity typedEntity = selectedEntity.Entity;
                        entityTypeInfos.Add(this.GetEntityType(typedEntity), externalEntity.ExternalID);
                    }
                }
            }
            // This is an insertion sort by Name. Each group goes before the first existing group
            // whose name is greater, so equal names keep their arrival order. For example,
            // arrivals "B", "A", "B" become [B], then [A, B], then [A, B, B].
            List<EntityTypeInfos> list = new List<EntityTypeInfos>();
            using (Dictionary<uint, EntityTypeInfos>.ValueCollection.Enumerator valueEnumerator = dictionary.Values.GetEnumerator())
            {
                while (valueEnumerator.MoveNext())
                {
                    EntityTypeInfos current = valueEnumerator.Current;
                    int insertIndex = 0;
                    int index = 0;
                    if (0 < list.Count)
                    {
                        do
                        {
                            string name = list[index].Name;
                            // string.Compare orders a null name before any non-null name, so
                            // groups whose setting was not found go to the front.
                            if (string.Compare(current.Name, name) < 0)
                            {
                                break;
                            }
                            index++;
                        }
                        while (index < list.Count);
                        insertIndex = index;
                    }
                    list.Insert(insertIndex, current);
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Builds the tree rows shown for the selection's types. The tree has a root row, an
        /// optional current-drawing branch and an optional external-references branch that holds
        /// one sub-branch per external drawing.
        /// </summary>
        public EntityTypeInfos GetEntityTypeInfosAndCategory(bool notIncludeCategoryCaseOfOne)
        {
            EntityTypeInfos entityTypeInfos = this.GetEntityTypeInfos();
            List<EntityTypeInfos> externalEntityTypeInfos = this.GetExternalEntityTypeInfos();
            // With nothing selected outside module children, the empty local list is returned as
            // is and no root row is created.
            if (entityTypeInfos.Count == 0 && externalEntityTypeInfos.Count == 0)
            {
                GC.KeepAlive(this);
                return entityTypeInfos;
            }
            if (notIncludeCategoryCaseOfOne)
            {
                // With notIncludeCategoryCaseOfOne and a single local type record and no external
                // ones, the flat list is returned without category rows.
                if (entityTypeInfos.Count == 1 && externalEntityTypeInfos.Count == 0)
                {
                    GC.KeepAlive(this);
                    return entityTypeInfos;
                }
                // The same shortcut applies to a single external drawing, but only when that
                // drawing holds exactly one type record. Otherwise the code falls through and
                // builds the full tree.
                if (entityTypeInfos.Count == 0 && externalEntityTypeInfos.Count == 1)
                {
                    using (List<EntityTypeInfos>.Enumerator enumerator = externalEntityTypeInfos.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            EntityTypeInfos current = enumerator.Current;
                            if (current.Count == 1)
                            {
                                GC.KeepAlive(this);
                                return current;
                            }
                        }
                    }
                }
            }
            // The root row sits at indent 0. Its Count starts at 0 and grows by the local total
            // and by each external drawing's total as they are summed below.
            EntityTypeInfos result = new EntityTypeInfos();
            EntityTypeInfo allInfo = new EntityTypeInfo();
            allInfo.IsCategory = true;
            allInfo.DisplayCategory = string.Empty;
            allInfo.DisplayName = "すべて";
            allInfo.Category = string.Empty;
            allInfo.Name = "すべて";
            allInfo.Type = "すべて";
            allInfo.ExternalID = 0u;
            allInfo.SortNo = 0;
            allInfo.Indent = 0;
            allInfo.Count = 0;
            result.Add(allInfo);
            if (entityTypeInfos.Count > 0)
            {
                int localCount = 0;
                using (List<EntityTypeInfo>.Enumerator infoEnumerator = entityTypeInfos.GetEnumerator())
                {
                    while (infoEnumerator.MoveNext())
                    {
                        EntityTypeInfo info = infoEnumerator.Current;
                        localCount += info.Count;
                    }
                }
                // When both kinds exist, local rows sit under a current-drawing header at indent 1
                // and its categories start at indent 2. With local entries only, the categories
                // start at indent 1, straight under the root.
                if (externalEntityTypeInfos.Count > 0)
                {
                    EntityTypeInfo currentDrawingInfo = new EntityTypeInfo();
                    currentDrawingInfo.IsCategory = true;
                    currentDrawingInfo.DisplayCategory = string.Empty;
                    currentDrawingInfo.DisplayName = "現在の図面";
                    currentDrawingInfo.Category = string.Empty;
                    currentDrawingInfo.Name = "現在の図面";
                    currentDrawingInfo.Type = "現在の図面";
                    currentDrawingInfo.ExternalID = 0u;
                    currentDrawingInfo.SortNo = 0;
                    currentDrawingInfo.Indent = 1;
                    currentDrawingInfo.Count = localCount;
                    result.Add(currentDrawingInfo);
                    this.AddEntityTypeCategory(result, entityTypeInfos, 2);
                }
                else
                {
                    this.AddEntityTypeCategory(result, entityTypeInfos, 1);
                }
                allInfo.Count += localCount;
            }
            // External rows are laid out as follows: a header at indent 1, one row per external
            // drawing at indent 2 carrying that drawing's total and ID, and the drawing's
            // categories from indent 3.
            if (externalEntityTypeInfos.Count > 0)
            {
                EntityTypeInfo externalDrawingInfo = new EntityTypeInfo();
                externalDrawingInfo.IsCategory = true;
                externalDrawingInfo.DisplayCategory = string.Empty;
                externalDrawingInfo.DisplayName = "外部参照図面";
                externalDrawingInfo.Category = string.Empty;
                externalDrawingInfo.Name = "外部参照図面";
                externalDrawingInfo.Type = "外部参照図面";
                externalDrawingInfo.ExternalID = 0u;
                externalDrawingInfo.SortNo = 0;
                externalDrawingInfo.Indent = 1;
                externalDrawingInfo.Count = 0;
                result.Add(externalDrawingInfo);
                using (List<EntityTypeInfos>.Enumerator externalEnumerator = externalEntityTypeInfos.GetEnumerator())
                {
                    while (externalEnumerator.MoveNext())
                    {
                        EntityTypeInfos externalInfos = externalEnumerator.Current;
                        int externalCount = 0;
                        uint externalID = 0u;
                        using (List<EntityTypeInfo>.Enumerator typeEnumerator = externalInfos.GetEnumerator())
                        {
                            while (typeEnumerator.MoveNext())
                            {
                                EntityTypeInfo info = typeEnumerator.Current;
                                // Every record in one group was added with the same ExternalID, so
                                // keeping the last one seen gives the drawing's ID.
                                externalID = info.ExternalID;
                                externalCount += info.Count;
                            }
                        }
                        EntityTypeInfo externalInfo = new EntityTypeInfo();
                        externalInfo.IsCategory = true;
                        externalInfo.DisplayCategory = string.Empty;
                        externalInfo.DisplayName = externalInfos.Name;
                        externalInfo.Category = string.Empty;
                        externalInfo.Name = externalInfos.Name;
                        externalInfo.Type = externalInfos.Name;
                        externalInfo.ExternalID = externalID;
                        externalInfo.SortNo = 0;
                        externalInfo.Indent = 2;
                        externalInfo.Count = externalCount;
                        result.Add(externalInfo);
                        this.AddEntityTypeCategory(result, externalInfos, 3);
                        // The external header takes a real ID only when exactly one external
                        // drawing is present. With several, it stays 0.
                        if (externalEntityTypeInfos.Count == 1)
                        {
                            externalDrawingInfo.ExternalID = externalID;
                        }
                        externalDrawingInfo.Count += externalCount;
                        allInfo.Count += externalCount;
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Appends typeInfos to infos and inserts category header rows before them. Each
        /// dot-separated part of a record's Category is one level, and the stack in categories
        /// holds the headers of the current path. Consecutive records with the same Category share
        /// their headers, and every header on the path adds the record's Count. DisplayCategory
        /// must split into at least as many parts as Category.
        /// </summary>
        public void AddEntityTypeCategory(EntityTypeInfos infos, EntityTypeInfos typeInfos, int indent)
        {
            EntityTypeInfos categories = new EntityTypeInfos();
            string category = string.Empty;
            string displayCategory = string.Empty;
            using (List<EntityTypeInfo>.Enumerator enumerator = typeInfos.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    EntityTypeInfo entityTypeInfo = enumerator.Current;
                    // Headers are rebuilt only when the Category differs from the path built for
                    // the previous record.
                    if (category != entityTypeInfo.Category)
                    {
                        // A record with no category drops the whole path, so it is placed at the
                        // base indent with no headers.
                        if (string.IsNullOrEmpty(entityTypeInfo.Category))
                        {
                            categories.Clear();
                        }
                        else
                        {
                            category = string.Empty;
                            displayCategory = string.Empty;
                            char[] separator = new char[1] { '.' };
                            string[] names = entityTypeInfo.Category.Split(separator);
                            char[] displaySeparator = new char[1] { '.' };
                            string[] displayNames = entityTypeInfo.DisplayCategory.Split(displaySeparator);
                            // A shorter path first cuts the stack to its depth. For example, going
                            // from "A.B.C" to "A.D" cuts the stack to 2 levels before the
                            // comparison below.
                            if (names.Length < categories.Count)
                            {
                                int index = names.Length;
                                categories.RemoveRange(index, categories.Count - index);
                            }
                            int level = 0;
                            if (0 < names.Length)
                            {
                                do
                                {
                                    // When the header kept at this level has a different name, it
                                    // and everything deeper are removed so that new headers get
                                    // built. With indent 1, "Pipe.Steel" followed by "Pipe.Copper"
                                    // keeps Pipe, replaces Steel with Copper at indent 2, and
                                    // places the second record at indent 3.
                                    if (level < categories.Count)
                                    {
                                        string name = names[level];
                                        if (categories[level].Name != name)
                                        {
                                            categories.RemoveRange(level, categories.Count - level);
                                        }
                                    }
                                    if (level >= categories.Count)
                                    {
                                        // A new header stores the path of its parent in Category
                                        // and DisplayCategory. For example, the Steel header of
                                        // "Pipe.Steel" gets Category "Pipe", and the Pipe header
                                        // gets an empty one.
                                        EntityTypeInfo categoryInfo = new EntityTypeInfo();
                                        categoryInfo.IsCategory = true;
                                        categoryInfo.DisplayCategory = displayCategory;
                                        categoryInfo.DisplayName = displayNames[level];
                                        categoryInfo.Category = category;
                                        categoryInfo.Name = names[level];
                                        categoryInfo.Type = string.Empty;
                                        categoryInfo.ExternalID = entityTypeInfo.ExternalID;
                                        categoryInfo.SortNo = entityTypeInfo.SortNo;
                                        categoryInfo.Indent = level + indent;
                                        categoryInfo.Count = 0;
                                        categories.Add(categoryInfo);
                                        infos.Add(categoryInfo);
                                    }
                                    // Builds the running path one level at a time, so the next
                                    // level's header gets its parent's full dotted path.
                                    if (level == 0)
                                    {
                                        category = names[0];
                                        displayCategory = displayNames[0];
                                    }
                                    else
                                    {
                                        category = category + "." + names[level];
                                        displayCategory = displayCategory + "." + displayNames[level];
                                    }
                                    level++;
                                }
                                while (level < names.Length);
                            }
                        }
                    }
                    // Every header on the current path, from the top level down, adds this
                    // record's Count, so parent headers hold the sums of all their descendants.
                    using (List<EntityTypeInfo>.Enumerator categoryEnumerator = categories.GetEnumerator())
                    {
                        while (categoryEnumerator.MoveNext())
                        {
                            EntityTypeInfo parent = categoryEnumerator.Current;
                            parent.Count += entityTypeInfo.Count;
                        }
                    }
                    // The record is indented one step below its deepest header. For example, two
                    // header levels at base indent 1 put it at 3.
                    entityTypeInfo.Indent = categories.Count + indent;
                    infos.Add(entityTypeInfo);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the entity of GetExpandBaseItem's entry, or null when there is none.
        /// </summary>
        public DbEntity GetExpandBaseEntity()
        {
            SelectedEntity expandBaseItem = this.GetExpandBaseItem();
            if (expandBaseItem == null)
            {
                return null;
            }
            return expandBaseItem.Entity;
        }

        /// <summary>
        /// Rebuilds the chosen list from the entries that do not match. Each matching entry is
        /// passed to Database.ResetSelected instead of being kept.
        /// </summary>
        public void Remove(uint externalID, UInt32Collection ids)
        {
            List<SelectedEntity> list;
            if (externalID == 0u)
            {
                list = this.items;
            }
            else
            {
                list = this.externalItems;
            }
            List<SelectedEntity> remaining = new List<SelectedEntity>();
            using (List<SelectedEntity>.Enumerator enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectedEntity selectedEntity = enumerator.Current;
                    // The IDs are looked up by key in the KeyedCollection. The ExternalID check
                    // also skips any entry whose entity belongs to another external reference than
                    // the one asked for.
                    if (selectedEntity.Entity.ExternalID == externalID && ((KeyedCollection<uint, uint>)ids).Contains(selectedEntity.Entity.ID))
                    {
                        DbEntity entity = selectedEntity.Entity;
                        Database.ResetSelected(entity);
                    }
                    else
                    {
                        remaining.Add(selectedEntity);
                    }
                }
            }
            // The list object is cleared and refilled rather than replaced, so references handed
            // out by Items, ExternalItems or TotalItems keep seeing the current selection.
            list.Clear();
            if (remaining.Count > 0)
            {
                list.AddRange(remaining);
            }
            // An empty selection resets cancel mode and the expand info, whichever list the
            // removal came from.
            if (this.items.Count <= 0 && this.externalItems.Count <= 0)
            {
                this.cancelMode = false;
                this.expandSelectInfos = null;
            }
        }

        public void Remove(UInt32Collection ids)
        {
            this.Remove(0u, ids);
        }

        /// <summary>
        /// Removes at most one entry: the first one whose two IDs match.
        /// </summary>
        public void Remove(uint externalID, uint id)
        {
            List<SelectedEntity> list;
            if (externalID == 0u)
            {
                list = this.items;
            }
            else
            {
                list = this.externalItems;
            }
            using (List<SelectedEntity>.Enumerator enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectedEntity selectedEntity = enumerator.Current;
                    if (selectedEntity.Entity.ExternalID == externalID && selectedEntity.Entity.ID == id)
                    {
                        // The loop breaks right after this Remove, so the enumerator is never
                        // advanced over the changed list.
                        list.Remove(selectedEntity);
                        DbEntity entity = selectedEntity.Entity;
                        Database.ResetSelected(entity);
                        if (this.items.Count <= 0 && this.externalItems.Count <= 0)
                        {
                            this.cancelMode = false;
                            this.expandSelectInfos = null;
                        }
                        GC.KeepAlive(this);
                        break;
                    }
                }
            }
        }

        public void Remove(uint id)
        {
            this.Remove(0u, id);
        }

        /// <summary>
        /// Runs the same keep-or-reset pass over both lists. The first pass handles the local list
        /// and the second the external one.
        /// </summary>
        public void RemoveModuleChild()
        {
            for (int i = 0; i < 2; i++)
            {
                List<SelectedEntity> list;
                if (i == 0)
                {
                    list = this.items;
                }
                else
                {
                    list = this.externalItems;
                }
                List<SelectedEntity> remaining = new List<SelectedEntity>();
                using (List<SelectedEntity>.Enumerator enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SelectedEntity selectedEntity = enumerator.Current;
                        // Drops entries whose entity is part of a module but is not its base
                        // entity, so module base entities stay selected.
                        if (selectedEntity.Entity.IsModule && !selectedEntity.Entity.IsModuleBase)
                        {
                            DbEntity entity = selectedEntity.Entity;
                            Database.ResetSelected(entity);
                        }
                        else
                        {
                            remaining.Add(selectedEntity);
                        }
                    }
                }
                list.Clear();
                if (remaining.Count > 0)
                {
                    list.AddRange(remaining);
                }
            }
            if (this.items.Count <= 0 && this.externalItems.Count <= 0)
            {
                this.cancelMode = false;
                this.expandSelectInfos = null;
            }
        }

        /// <summary>
        /// Undoes one step of the selection and returns whether anything was selected. With an
        /// empty selection, it only refreshes the interference and marker panels and returns false.
        /// </summary>
        internal override bool Back(bool ctrl)
        {
            int count = this.externalItems.Count;
            if (this.items.Count + count <= 0)
            {
                this.OnUpdateInterferencePanel();
                this.OnUpdateMarkerPanel();
                return false;
            }
            // A pending tracker direction is undone first. A plain back stops after clearing it,
            // while ctrl goes on to clear the whole selection.
            if (this.trackerDirection != null)
            {
                this.ClearTrackerDirection();
                this.ClearTrackerArrow();
                if (!ctrl)
                {
                    return true;
                }
                this.ClearItem();
            }
            else if (!ctrl)
            {
                this.BackItem();
            }
            else
            {
                this.ClearItem();
            }
            // After any change, drag and search state are reset and the status bar, tool tip and
            // both panels are refreshed.
            this.dragBegin = false;
            this.ResetSearch();
            this.UpdateStatusBarPoint();
            this.UpdateToolTip();
            this.OnUpdateInterferencePanel();
            this.OnUpdateMarkerPanel();
            this.activeDrawingPanel = null;
            return true;
        }

        /// <summary>
        /// Drops the last selection step: the entries that share the newest SelectNo. Each list's
        /// newest is the SelectNo of its last element.
        /// </summary>
        public void Back()
        {
            if (this.items.Count <= 0 && this.externalItems.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // -1 marks an empty list, so the other list's number always wins. For example, items
            // ending at 5 and external ending at 3 remove only local entries numbered 5.
            int lastNo = -1;
            int lastExternalNo = -1;
            if (this.items.Count > 0)
            {
                int index = this.items.Count - 1;
                lastNo = this.items[index].SelectNo;
            }
            if (this.externalItems.Count > 0)
            {
                int externalIndex = this.externalItems.Count - 1;
                lastExternalNo = this.externalItems[externalIndex].SelectNo;
            }
            List<SelectedEntity> remaining = new List<SelectedEntity>();
            for (int pass = 0; pass < 2; pass++)
            {
                List<SelectedEntity> target;
                int selectNo;
                if (pass == 0)
                {
                    // The local pass is skipped when the external list's newest number is higher.
                    // When the two are equal, both passes run and entries with that number are
                    // removed from both lists.
                    if (lastNo < lastExternalNo)
                    {
                        continue;
                    }
                    target = this.items;
                    selectNo = lastNo;
                }
                else
                {
                    if (lastNo > lastExternalNo)
                    {
                        continue;
                    }
                    target = this.externalItems;
                    selectNo = lastExternalNo;
                }
                using (List<SelectedEntity>.Enumerator enumerator = target.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SelectedEntity selectedEntity = enumerator.Current;
                        if (selectedEntity.SelectNo == selectNo)
                        {
                            DbEntity entity = selectedEntity.Entity;
                            Database.ResetSelected(entity);
                        }
                        else
                        {
                            remaining.Add(selectedEntity);
                        }
                    }
                }
                // The lists are refilled in place so that outside references stay valid, and
                // remaining is emptied so the second pass starts fresh.
                target.Clear();
                if (remaining.Count > 0)
                {
                    target.AddRange(remaining);
                }
                remaining.Clear();
            }
            if (this.items.Count <= 0 && this.externalItems.Count <= 0)
            {
                this.cancelMode = false;
                this.expandSelectInfos = null;
            }
        }

        /// <summary>
        /// Empties both lists after passing every entity to Database.ResetSelected. An already
        /// empty selection returns early and leaves the last* copies untouched.
        /// </summary>
        public void Clear()
        {
            if (this.items.Count <= 0 && this.externalItems.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }
            using (List<SelectedEntity>.Enumerator enumerator = this.items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectedEntity selectedEntity = enumerator.Current;
                    DbEntity entity = selectedEntity.Entity;
                    Database.ResetSelected(entity);
                }
            }
            using (List<SelectedEntity>.Enumerator externalEnumerator = this.externalItems.GetEnumerator())
            {
                while (externalEnumerator.MoveNext())
                {
                    SelectedEntity externalSelectedEntity = externalEnumerator.Current;
                    DbEntity externalEntity = externalSelectedEntity.Entity;
                    Database.ResetSelected(externalEntity);
                }
            }
            // Saves the selection and the tracker's panel, layout, viewport and entity before they
            // are wiped, so a later restore has something to take back.
            this.lastItems.Clear();
            this.lastItems.AddRange(this.items);
            this.lastExternalItems.Clear();
            this.lastExternalItems.AddRange(this.externalItems);
            this.lastTrackerParam.DrawingPanel = this.trackerParam.DrawingPanel;
            this.lastTrackerParam.Layout = this.trackerParam.Layout;
            this.lastTrackerParam.Viewport = this.trackerParam.Viewport;
            this.lastTrackerParam.Entity = this.trackerParam.Entity;
            // Only after the copies are taken are the live lists and the tracker cleared. Doing
            // this first would leave the saved copies empty.
            this.items.Clear();
            this.externalItems.Clear();
            this.trackerParam.DrawingPanel = null;
            this.trackerParam.Layout = null;
            this.trackerParam.Viewport = null;
            this.trackerParam.Entity = null;
            this.cancelMode = false;
            this.expandSelectInfos = null;
        }

        /// <summary>
        /// Empties only the external list. Local entries stay selected.
        /// </summary>
        public void ClearExternal()
        {
            if (this.externalItems.Count <= 0)
            {
                GC.KeepAlive(this);
                return;
            }
            using (List<SelectedEntity>.Enumerator enumerator = this.externalItems.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SelectedEntity selectedEntity = enumerator.Current;
                    DbEntity entity = selectedEntity.Entity;
                    Database.ResetSelected(entity);
                }
            }
            this.externalItems.Clear();
            // The tracker is cleared only when it points at an external entity, so a tracker on a
            // local entity survives.
            DbEntity trackerEntity = this.trackerParam.Entity;
            if (trackerEntity != null && trackerEntity.IsExternal)
            {
                this.trackerParam.Entity = null;
                this.trackerParam.DrawingPanel = null;
                this.trackerParam.Layout = null;
                this.trackerParam.Viewport = null;
            }
            if (this.items.Count <= 0 && this.externalItems.Count <= 0)
            {
                this.cancelMode = false;
                this.expandSelectInfos = null;
            }
        }
    }
}
