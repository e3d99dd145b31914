using System;
using System.Collections;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    #region Public class DbEntities

    /// <summary>
    /// データベースエンティティのコレクションクラスです。
    /// Entities are keyed by their ID, so one ID holds at most one entity. The order of the values
    /// is the drawing order: the head is drawn first (at the back), the tail last (in front).
    /// </summary>
    [Serializable]
    public class DbEntities : IEnumerable<DbEntity>
    {
        #region Private fields

        private Dictionary<uint, DbEntity> dictionary;

        #endregion

        #region Contructors

        public DbEntities()
        {
            this.dictionary = new Dictionary<uint, DbEntity>();
        }

        public DbEntities(int capacity)
        {
            this.dictionary = new Dictionary<uint, DbEntity>(capacity);
        }

        #endregion

        #region Public properties

        public int Count
        {
            get
            {
                int value = this.dictionary.Count;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// The dictionary's live view: it follows later Add and Remove calls.
        /// </summary>
        public Dictionary<uint, DbEntity>.ValueCollection Values
        {
            get
            {
                Dictionary<uint, DbEntity>.ValueCollection value = this.dictionary.Values;
                GC.KeepAlive(this);
                return value;
            }
        }

        public Dictionary<uint, DbEntity>.KeyCollection Keys
        {
            get
            {
                Dictionary<uint, DbEntity>.KeyCollection value = this.dictionary.Keys;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// The entity with the ID, or null.
        /// </summary>
        public DbEntity this[uint id]
        {
            get
            {
                return this.Find(id);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adds the entity; an entity already held under its ID is replaced in place, so it keeps
        /// its drawing order. A null entity is ignored.
        /// </summary>
        public virtual void Add(DbEntity entity)
        {
            if (entity != null)
            {
                this.dictionary[entity.id] = entity;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds every entity of the collection, in its order.
        /// </summary>
        public void Add(DbEntities entities)
        {
            if (entities == null)
            {
                return;
            }
            // A copy is enumerated, so adding a collection to itself does not change it while it
            // is read.
            foreach (DbEntity entity in new List<DbEntity>(entities.Values))
            {
                this.Add(entity);
            }
        }

        public void Add(IEnumerable<DbEntity> entities)
        {
            if (entities == null)
            {
                return;
            }
            foreach (DbEntity entity in new List<DbEntity>(entities))
            {
                this.Add(entity);
            }
        }

        public virtual void Remove(uint id)
        {
            this.dictionary.Remove(id);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removes the entity held under the entity's ID.
        /// </summary>
        public void Remove(DbEntity entity)
        {
            if (entity != null)
            {
                this.Remove(entity.id);
            }
        }

        public void Remove(DbEntities entities)
        {
            if (entities == null)
            {
                return;
            }
            foreach (uint id in new List<uint>(entities.Keys))
            {
                this.Remove(id);
            }
        }

        public virtual void Clear()
        {
            this.dictionary.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The entity with the ID, or null when none is held.
        /// </summary>
        public DbEntity Find(uint id)
        {
            DbEntity entity;
            this.dictionary.TryGetValue(id, out entity);
            GC.KeepAlive(this);
            return entity;
        }

        public bool Contains(uint id)
        {
            bool value = this.dictionary.ContainsKey(id);
            GC.KeepAlive(this);
            return value;
        }

        public bool Contains(DbEntity entity)
        {
            return (entity != null) && this.Contains(entity.id);
        }

        public uint[] ToIDArray()
        {
            uint[] ids = new uint[this.dictionary.Count];
            this.dictionary.Keys.CopyTo(ids, 0);
            GC.KeepAlive(this);
            return ids;
        }

        public UInt32Collection GetIDs()
        {
            UInt32Collection ids = new UInt32Collection();
            foreach (uint id in this.dictionary.Keys)
            {
                ids.Add(id);
            }
            GC.KeepAlive(this);
            return ids;
        }

        /// <summary>
        /// Moves the given entities to the head, so they are drawn first (at the back). Their order
        /// among themselves is kept; IDs not held are ignored.
        /// </summary>
        public void ToHead(DbEntities entities)
        {
            Dictionary<uint, DbEntity> moved = new Dictionary<uint, DbEntity>(this.dictionary.Count);
            foreach (uint id in entities.Keys)
            {
                DbEntity entity;
                if (this.dictionary.TryGetValue(id, out entity))
                {
                    moved[id] = entity;
                }
            }
            foreach (KeyValuePair<uint, DbEntity> pair in this.dictionary)
            {
                if (!moved.ContainsKey(pair.Key))
                {
                    moved[pair.Key] = pair.Value;
                }
            }
            this.dictionary = moved;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Moves the given entities to the tail, so they are drawn last (in front).
        /// </summary>
        public void ToTail(DbEntities entities)
        {
            Dictionary<uint, DbEntity> moved = new Dictionary<uint, DbEntity>(this.dictionary.Count);
            foreach (KeyValuePair<uint, DbEntity> pair in this.dictionary)
            {
                if (!entities.Contains(pair.Key))
                {
                    moved[pair.Key] = pair.Value;
                }
            }
            foreach (uint id in entities.Keys)
            {
                DbEntity entity;
                if (this.dictionary.TryGetValue(id, out entity))
                {
                    moved[id] = entity;
                }
            }
            this.dictionary = moved;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rebuilds the store in its present order, so the places left by removed entities are
        /// gone and entities added later come at the tail.
        /// </summary>
        public void Normalize()
        {
            this.dictionary = new Dictionary<uint, DbEntity>(this.dictionary);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Lets every entity follow the ID replacement (links, linkage items, hidden lines).
        /// </summary>
        public void ReplacedEntityID(ReplacedInformation info)
        {
            foreach (DbEntity entity in new List<DbEntity>(this.dictionary.Values))
            {
                entity.ReplacedEntityID(info);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removes the entities that are no longer valid in their database (deleted, or only a
        /// backup copy), such as those an undo took away.
        /// </summary>
        public void RemoveDisableEntity()
        {
            List<uint> ids = new List<uint>();
            foreach (DbEntity entity in this.dictionary.Values)
            {
                if (!entity.IsStatusEnable)
                {
                    ids.Add(entity.id);
                }
            }
            foreach (uint id in ids)
            {
                this.Remove(id);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A new collection without the members of modules. With includeModuleBase the base entity
        /// of each module stays, so the module is still represented once.
        /// </summary>
        public DbEntities ExcludeModule(bool includeModuleBase)
        {
            DbEntities result = new DbEntities();
            foreach (DbEntity entity in this.dictionary.Values)
            {
                if (!entity.IsModule || (includeModuleBase && entity.IsModuleBase))
                {
                    result.Add(entity);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// A new collection with the entities whose EntityType is one of the names.
        /// </summary>
        public DbEntities NarrowedDownWithEntityTypes(System.Collections.Specialized.StringCollection entityTypes)
        {
            DbEntities result = new DbEntities();
            foreach (DbEntity entity in this.dictionary.Values)
            {
                if (entityTypes.Contains(entity.EntityType))
                {
                    result.Add(entity);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// A new collection with the entities of the entity type category.
        /// </summary>
        public DbEntities NarrowedDownWithEntityTypeCategory(string category)
        {
            DbEntities result = new DbEntities();
            foreach (DbEntity entity in this.dictionary.Values)
            {
                if (entity.EntityCategory == category)
                {
                    result.Add(entity);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The distinct group IDs of the entities, in drawing order. Entities in no group (ID 0)
        /// give 0 only with includeNoGroup.
        /// </summary>
        public uint[] GetGroupIDs(bool includeNoGroup)
        {
            List<uint> ids = new List<uint>();
            foreach (DbEntity entity in this.dictionary.Values)
            {
                uint groupID = entity.GetGroupID();
                if ((groupID != 0 || includeNoGroup) && !ids.Contains(groupID))
                {
                    ids.Add(groupID);
                }
            }
            GC.KeepAlive(this);
            return ids.ToArray();
        }

        public DbEntities GetEntitiesInGroup(uint groupID)
        {
            DbEntities result = new DbEntities();
            foreach (DbEntity entity in this.dictionary.Values)
            {
                if (entity.GetGroupID() == groupID)
                {
                    result.Add(entity);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The box around the entities of the group, oriented as the first entity's box.
        /// </summary>
        public Box GetBoundingBox(uint groupID)
        {
            Box box = new Box();
            bool first = true;
            foreach (DbEntity entity in this.dictionary.Values)
            {
                if (entity.GetGroupID() != groupID)
                {
                    continue;
                }
                Box entityBox = entity.GetBoundingBox();
                if (entityBox.IsInvalid())
                {
                    continue;
                }
                if (first)
                {
                    box = entityBox;
                    first = false;
                }
                else
                {
                    box.ExpandArea(entityBox);
                }
            }
            GC.KeepAlive(this);
            return box;
        }

        public IEnumerator<DbEntity> GetEnumerator()
        {
            return this.dictionary.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }

    #endregion
}
