using System;
using System.Collections.Generic;

namespace ValleLia.Databases
{
    /// <summary>
    /// Entities grouped by the drawing they belong to: key 0 holds the drawing's own entities,
    /// any other key the entities of the external reference with that ID.
    /// </summary>
    public class DbEntitiesDictionary
    {
        private Dictionary<uint, DbEntities> dictionary;

        public DbEntitiesDictionary()
        {
            this.dictionary = new Dictionary<uint, DbEntities>();
        }

        /// <summary>
        /// The number of drawings.
        /// </summary>
        public int Count { get { return this.dictionary.Count; } }

        /// <summary>
        /// The number of entities of all drawings.
        /// </summary>
        public int EntitiesCount
        {
            get
            {
                int count = 0;
                foreach (DbEntities entities in this.dictionary.Values)
                {
                    count += entities.Count;
                }
                return count;
            }
        }

        public Dictionary<uint, DbEntities>.KeyCollection Keys { get { return this.dictionary.Keys; } }
        public Dictionary<uint, DbEntities>.ValueCollection Values { get { return this.dictionary.Values; } }

        /// <summary>
        /// The entities of the drawing, or null.
        /// </summary>
        public DbEntities this[uint externalID]
        {
            get { return this.Find(externalID); }
        }

        /// <summary>
        /// Adds the entity to the entities of the drawing.
        /// </summary>
        public void Add(uint externalID, DbEntity entity)
        {
            this.GetEntities(externalID).Add(entity);
        }

        /// <summary>
        /// Adds the entities to those of the drawing; the drawing gets its key even when the
        /// entities are empty.
        /// </summary>
        public void Add(uint externalID, DbEntities entities)
        {
            this.GetEntities(externalID).Add(entities);
        }

        public bool Contains(uint externalID)
        {
            return this.dictionary.ContainsKey(externalID);
        }

        public DbEntities Find(uint externalID)
        {
            DbEntities entities;
            this.dictionary.TryGetValue(externalID, out entities);
            return entities;
        }

        public void Remove(uint externalID)
        {
            this.dictionary.Remove(externalID);
        }

        public void Clear()
        {
            this.dictionary.Clear();
        }

        private DbEntities GetEntities(uint externalID)
        {
            DbEntities entities;
            if (!this.dictionary.TryGetValue(externalID, out entities))
            {
                entities = new DbEntities();
                this.dictionary.Add(externalID, entities);
            }
            return entities;
        }
    }
}
