using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Databases
{
    #region Public class DbEntitiesEx
    /// <summary>
    /// Represents the DbEntitiesEx class.
    /// </summary>
    public class DbEntitiesEx : DbEntities
    {
        #region Private fields

        /// <summary>
        /// Maps each exact entity type to the entities of that type held in this store.
        /// </summary>
        Dictionary<Type,DbEntities> cacheClassCategory;

        #endregion

        #region Contructors

        /// <summary>
        /// Initializes a new instance of the DbEntitiesEx class.
        /// </summary>
        public DbEntitiesEx(DbEntities entities)
        {
            cacheClassCategory = new Dictionary<Type, DbEntities>();
            // The index must exist before Add runs, since every Add files the entity into a type
            // bucket.
            this.Add(entities);
        }

        /// <summary>
        /// Initializes a new instance of the DbEntitiesEx class.
        /// </summary>
        public DbEntitiesEx()
        {
            cacheClassCategory = new Dictionary<Type, DbEntities>();
        }

        #endregion
        #region Internal properties
        
        /// <summary>
        /// Gets the CacheClassCategory internal property.
        /// </summary>
        internal Dictionary<Type, DbEntities> CacheClassCategory
        {
            get
            {
                return cacheClassCategory;
            }
        }

        #endregion
        #region Public indexers

        /// <summary>
        /// Gets the Values indexer.
        /// </summary>
        /// <param name="type">The Type.</param>
        /// <returns>The Dictionary item for the given key.</returns>
        [System.Runtime.CompilerServices.IndexerName("Values")]
        public Dictionary<uint, DbEntity>.ValueCollection this[Type type]
        {
            get
            {
                // An unknown type yields the values of a fresh empty collection, so callers get an
                // empty sequence rather than an exception.
                Dictionary<uint, DbEntity>.ValueCollection res = this.FindCacheEntities(type).Values;

                return res;
            }
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Adds a item to dictionary.
        /// </summary>
        /// <param name="entity">Entity database object.</param>
        public override void Add(DbEntity entity)
        {
            if (entity != null)
            {
                // Look up the previous entity under this id so the per-type index can be kept in
                // step when an entry is replaced.
                DbEntity e = this.Find(entity.id);
                if (e != null)
                {
                    // When the replacement has a different runtime type, the old entry is dropped
                    // from its type bucket; otherwise the id would stay listed under both types.
                    if (e.GetType() != entity.GetType())
                    {
                        this.GetCacheEntities(e.GetType()).Remove(e.id);
                    }
                }
                // The main store is written first, then the entity is filed under its own runtime
                // type, so each id sits in exactly one type bucket.
                base.Add(entity);

                // Buckets are keyed by the exact runtime type, so an entity is found under its own
                // class and not under a base class.
                this.GetCacheEntities(entity.GetType()).Add(entity);
            }
        }

        /// <summary>
        /// Removes a item from a dictionary.
        /// </summary>
        /// <param name="id">Entity id.</param>
        public override void Remove(uint id)
        {
            DbEntity entity = this.Find(id);
            if (entity != null)
            {
                // The entity's type bucket is updated before the base removal, while the entity
                // can still be found by id to learn its type.
                this.GetCacheEntities(entity.GetType()).Remove(id);
            }

            base.Remove(id);
        }

        public override void Clear()
        {
            base.Clear();
            // Clearing the index together with the store keeps the two from drifting apart; the
            // buckets are recreated lazily by later adds.
            this.cacheClassCategory.Clear();
        }

        /// <summary>
        /// Finds the entities.
        /// </summary>
        /// <returns>The database entities matching the types.</returns>
        /// <param name="types">Types.</param>
        /// <param name="exclusionTypes">Exclusion types.</param>
        public DbEntities FindEntities(Type[] types, Type[] exclusionTypes)
        {
            // Copies the enumerated entities into a new standalone collection, so changes made to
            // this store afterwards do not show up in the result.
            DbEntities res = new DbEntities();
            foreach (DbEntity o in new DbEntitiesExEnumerator(this, types, exclusionTypes))
            {
                res.Add(o);
            }

            return res;
        }

        public DbEntities FindEntities(Type type, Type[] exclusionTypes)
        {
            DbEntities res = new DbEntities();
            foreach (DbEntity o in new DbEntitiesExEnumerator(this, new Type[] { type }, exclusionTypes))
            {
                res.Add(o);
            }

            return res;
        }

        public DbEntities FindEntities(Type type)
        {
            DbEntities res = new DbEntities();
            // With no exclusion list, only the single given type is enumerated.
            foreach (DbEntity o in this.GetEnumerator(type))
            {
                res.Add(o);
            }

            return res;
        }

        /// <summary>
        /// Gets an enumerator to enumerate over the given entities cached.
        /// </summary>
        /// <param name="types">Cacheable entity types.</param>
        /// <param name="exclusionTypes">Type to exlude.</param>
        /// <returns>An Enumerator to enumerate items in the cache.</returns>
        public DbEntitiesExEnumerator GetEnumerator(Type[] types, Type[] exclusionTypes)
        {
            return new DbEntitiesExEnumerator(this, types, exclusionTypes);
        }

        /// <summary>
        /// Gets an enumerator to enumerate over the given entities cached.
        /// </summary>
        /// <param name="type">Entity type.</param>
        /// <param name="exclusionTypes">Types to exlude.</param>
        /// <returns>An Enumerator to enumerate items in the cache.</returns>
        public DbEntitiesExEnumerator GetEnumerator(Type type, Type[] exclusionTypes)
        {
            return new DbEntitiesExEnumerator(this, new Type[] { type }, exclusionTypes);
        }

        /// <summary>
        ///  Gets an enumerator to enumerate over the given entities cached.
        /// </summary>
        /// <param name="type">Entity type.</param>
        /// <returns>An Enumerator to enumerate items in the cache.</returns>
        public DbEntitiesExEnumerator GetEnumerator(Type type)
        {
            return new DbEntitiesExEnumerator(this, new Type[] { type }, null);
        }

        #endregion
        #region Private methods
        /// <summary>
        /// Gets the entities from the cache.
        /// </summary>
        /// <param name="type">The Type.</param>
        /// <returns>The DbEntities cached.</returns>
        private DbEntities GetCacheEntities(Type type)
        {
            DbEntities res = null;
            // Creates and registers an empty bucket on first use, so Add and Remove can always
            // work on a bucket.
            if (this.cacheClassCategory.TryGetValue(type, out res) == false)
            {
                res = new DbEntities();
                this.cacheClassCategory[type] = res;
            }
            return res;
        }

        /// <summary>
        /// Finds the entities in the cache.
        /// </summary>
        /// <returns>The CacheEntities.</returns>
        /// <param name="type">The Type.</param>
        private DbEntities FindCacheEntities(Type type)
        {
            DbEntities res = null;
            if (this.cacheClassCategory.TryGetValue(type, out res) == false)
            {
                res = new DbEntities();
            }
            return res;
        }

        #endregion
    }

    #endregion

    #region DbEntitiesExEnumerator

    /// <summary>
    /// Enumerates the cached database entities of the given types.
    /// </summary>
    public partial class DbEntitiesExEnumerator : System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        #region Private fields

        private DbEntitiesEx entities;
        /// <summary>
        /// The types to list and the types to leave out; the exclusion list may be null.
        /// </summary>
        private System.Type[] types;
        private System.Type[] exclusionTypes;
        /// <summary>
        /// Both inner enumerators start out null and are reset to null, so enumeration begins again
        /// from the first type.
        /// </summary>
        private System.Collections.IEnumerator enumerator1;
        private System.Collections.IEnumerator enumerator2;

        #endregion

        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the DbEntitiesExEnumerator class.
        /// </summary>
        /// <param name="entities">Database entities.</param>
        /// <param name="types">Entities Types.</param>
        /// <param name="exclusionTypes">Exclusion Entities Types.</param>
        public DbEntitiesExEnumerator(DbEntitiesEx entities, Type[] types, Type[] exclusionTypes)
        {
            this.entities = entities;
            this.types = types;
            this.exclusionTypes = exclusionTypes;

            this.enumerator1 = null;
            this.enumerator2 = null;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the current item.
        /// </summary>
        public virtual object Current { get { return this.enumerator2.Current; } }
        
        /// <summary>
        /// Resets the enumerator.
        /// </summary>
        public virtual void Reset() { this.enumerator1 = null; this.enumerator2 = null; }
        
        /// <summary>
        /// Gets an enumerator.
        /// </summary>
        /// <returns>The enumerator of the given list types.</returns>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            // Returns itself, so one instance supports a single pass at a time; a foreach over it
            // continues from its present position.
            return this;
        }

        #endregion
    }

    #endregion
}
