using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValleLia.Tools
{
    /// <summary>
    /// Dictionary keyed by EntityKey, with overloads that build the key from a short entityID, an
    /// externalID and entityID pair, or a ulong fullID. Every overload creates a new EntityKey and
    /// forwards to the base Dictionary, so lookups depend on EntityKey equality and hashing.
    /// </summary>
    [Serializable]
    public class EntityKeyDictionary<T> : Dictionary<EntityKey, T>
    {
        #region Indexed Properties

        /// <summary>
        /// Gets or sets the value associated with the specified entityID.
        /// </summary>
        public T this[uint entityID]
        {
            get
            {
                T result;
                EntityKey entityKey = new EntityKey(entityID);
                // The base indexer throws KeyNotFoundException when the key is absent. Use
                // TryGetValue to probe without an exception.
                result = this[entityKey];
                // GC.KeepAlive keeps this dictionary reachable until after the lookup returns. The
                // same call follows the base operation in the other getters, Remove, ContainsKey
                // and TryGetValue overloads.
                GC.KeepAlive(this);
                return (result);
            }
            set
            {
                EntityKey entityKey = new EntityKey(entityID);
                // Setting through the base indexer adds the entry or overwrites an existing one,
                // and never throws on a duplicate, unlike Add.
                this[entityKey] = value;
            }
        }

        /// <summary>
        /// Gets or sets the value associated with the specified externalID and entityID.
        /// </summary>
        public T this[uint externalID, uint entityID]
        {
            get
            {
                T result;
                EntityKey entityKey = new EntityKey(externalID, entityID);
                // Throws KeyNotFoundException if no entry matches this externalID and entityID
                // pair.
                result = this[entityKey];
                GC.KeepAlive(this);
                return (result);
            }
            set
            {
                EntityKey entityKey = new EntityKey(externalID, entityID);
                // Adds or overwrites the entry for the pair; it does not throw on a duplicate.
                this[entityKey] = value;
            }
        }

        /// <summary>
        /// Gets or sets the value associated with the specified fullID.
        /// </summary>
        public T this[ulong fullID]
        {
            get
            {
                T result;
                EntityKey entityKey = new EntityKey(fullID);
                // Throws KeyNotFoundException if no entry matches this fullID.
                result = this[entityKey];
                GC.KeepAlive(this);
                return (result);
            }
            set
            {
                EntityKey entityKey = new EntityKey(fullID);
                // Adds or overwrites the entry for fullID; it does not throw on a duplicate.
                this[entityKey] = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of EntityKeyDictionaryT.
        /// </summary>
        public EntityKeyDictionary() : base()
        {
        }

        /// <summary>
        /// Creates a new instance of EntityKeyDictionaryT.
        /// </summary>
        /// <param name="capacity">Initial capacity.</param>
        public EntityKeyDictionary(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Creates a new instance of EntityKeyDictionaryT as a copy of the specified dictionary. 
        /// </summary>
        /// <param name="dictionary">Initial source dictionary elements to copy.</param>
        public EntityKeyDictionary(System.Collections.Generic.IDictionary<EntityKey, T> dictionary)
            : base(dictionary)
        {
        }

        /// <summary>
        /// Creates a new instance of EntityKeyDictionaryT as a copy of the specified dictionary. 
        /// </summary>
        /// <param name="dictionary">Initial source dictionary elements to copy.</param>
        public EntityKeyDictionary(IDictionary<uint, T> dictionary)
            : base(dictionary.Count)
        {
            // Capacity is presized to the source count. Add throws ArgumentException if two source
            // keys produce equal EntityKeys, which leaves the entries copied so far in place. A
            // null source throws when Count is read in the base call.
            foreach (KeyValuePair<uint, T> kvp in dictionary)
                this.Add(kvp.Key, kvp.Value);
        }

        /// <summary>
        /// Creates a new instance of EntityKeyDictionaryT as a copy of the specified dictionary. 
        /// </summary>
        /// <param name="dictionary">Initial source dictionary elements to copy.</param>
        public EntityKeyDictionary(uint externalID, IDictionary<uint, T> dictionary)
            : base(dictionary.Count)
        {
            // Every copied entry receives the same externalID. For example, externalID 5 with
            // source keys 1 and 2 gives the keys (5, 1) and (5, 2).
            foreach (KeyValuePair<uint, T> kvp in dictionary)
                this.Add(externalID, kvp.Key, kvp.Value);
        }

        /// <summary>
        /// Creates a new instance of EntityKeyDictionaryT as a copy of the specified dictionary. 
        /// </summary>
        /// <param name="dictionary">Initial source dictionary elements to copy.</param>
        public EntityKeyDictionary(IDictionary<ulong, T> dictionary)
            : base(dictionary.Count)
        {
            // Each fullID becomes one EntityKey. Duplicate resulting keys make Add throw
            // ArgumentException partway through the copy.
            foreach (KeyValuePair<ulong, T> kvp in dictionary)
                this.Add(kvp.Key, kvp.Value);
        }

        /// <summary>
        /// Initializes a new instance of the EntityKeyDictionary class with serialized data
        /// </summary>
        /// <param name="si">serialization info object containing data to initialize class with.</param>
        /// <param name="context">Stream containing data to initialize class with.</param>
        protected EntityKeyDictionary(SerializationInfo si, StreamingContext context)
            : base(si, context)
        {
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Adds an entity with the specified entityID and value to the EntityKeyDictionaryT.
        /// </summary>
        /// <param name="entityID">The EntityID of the entity to add.</param>
        /// <param name="value">The T value of the entity to add.</param>
        /// <exception cref="System.ArgumentException">This exceptions is thrown when an element with the same key already exists in the EntityKeyDictionaryT.</exception>
        public void Add(uint entityID, T value)
        {
            EntityKey entityKey = new EntityKey(entityID);
            // The base Add throws ArgumentException when the key already exists. Use the indexer
            // setter to overwrite instead.
            this.Add(entityKey, value);
        }

        /// <summary>
        /// Adds an entity with the specified externalID, entityID and value to the EntityKeyDictionaryT.
        /// </summary>
        /// <param name="externalID">The ExternalID of the entity to add.</param>
        /// <param name="entityID">The EntityID of the entity to add.</param>
        /// <param name="value">The T value of the entity to add.</param>
        /// <exception cref="System.ArgumentException">This exceptions is thrown when an element with the same key already exists in the EntityKeyDictionaryT.</exception>
        public void Add(uint externalID, uint entityID, T value)
        {
            EntityKey entityKey = new EntityKey(externalID, entityID);
            // Throws ArgumentException if the externalID and entityID pair is already present.
            this.Add(entityKey, value);
        }

        /// <summary>
        /// Adds an entity with the specified fullID and value to the EntityKeyDictionaryT.
        /// </summary>
        /// <param name="fullID">The fullID of the entity to add.</param>
        /// <param name="value">The T value of the entity to add.</param>
        /// <exception cref="System.ArgumentException">This exceptions is thrown when an element with the same key already exists in the EntityKeyDictionaryT.</exception>
        public void Add(ulong fullID, T value)
        {
            EntityKey entityKey = new EntityKey(fullID);
            // Throws ArgumentException if the fullID is already present.
            this.Add(entityKey, value);
        }

        /// <summary>
        /// Removes the element with the specified entityID from the EntityKeyDictionaryT.
        /// </summary>
        /// <param name="entityID">The EntityID of the entity to remove.</param>
        /// <returns>True if the EntityYKeyDictionaryT contained the element to remove, or false if it did not.</returns>
        public bool Remove(uint entityID)
        {
            bool result;
            EntityKey entityKey = new EntityKey(entityID);
            // Returns false when the key is absent; no exception is thrown.
            result = this.Remove(entityKey);
            GC.KeepAlive(this);
            return (result);
        }

        /// <summary>
        /// Removes the element with the specified externalID and entityID from the EntityKeyDictionaryT.
        /// </summary>
        /// <param name="externalID">The ExternalID of the entity to remove.</param>
        /// <param name="entityID">The EntityID of the entity to remove.</param>
        /// <returns>True if the EntityYKeyDictionaryT contained the element to remove, or false if it did not.</returns>
        public bool Remove(uint externalID, uint entityID)
        {
            bool result;
            EntityKey entityKey = new EntityKey(externalID, entityID);
            result = this.Remove(entityKey);
            GC.KeepAlive(this);
            return (result);
        }

        /// <summary>
        /// Removes the element with the specified fullID from the EntityKeyDictionaryT.
        /// </summary>
        /// <param name="fullID">The ID of the entity to remove.</param>
        /// <returns>True if the EntityYKeyDictionaryT contained the element to remove, or false if it did not.</returns>
        public bool Remove(ulong fullID)
        {
            bool result;
            EntityKey entityKey = new EntityKey(fullID);
            result = this.Remove(entityKey);
            GC.KeepAlive(this);
            return (result);
        }

        /// <summary>
        /// Removes element that match the EntityKey elements contained in the specified enumerable collection from the EntityKeyDictionaryT.
        /// </summary>
        /// <param name="keys">Enumerable collection of entity identifiers matching the element in the EntityKeyDictionaryT to remove.</param>
        public void RemoveRange(IEnumerable<EntityKey> keys)
        {
            // When the dictionary is empty, keys is never enumerated. A null or lazily evaluated
            // sequence is then not touched and does not throw.
            if (this.Count > 0)
            {
                // Remove returns false for a key that is not present, so missing or repeated keys
                // in the sequence are skipped without error.
                foreach (EntityKey key in keys)
                    this.Remove(key);
            }
        }

        /// <summary>
        /// Removes element that match the EntityKey elements contained in the specified enumerable collection from the EntityKeyDictionaryT.
        /// </summary>
        /// <param name="entityIDs">Enumerable collection of entity identifiers matching the element in the EntityKeyDictionaryT to remove.</param>
        public void RemoveRange(IEnumerable<uint> entityIDs)
        {
            // Same empty check as the EntityKey overload: entityIDs is not enumerated when there
            // is nothing to remove.
            if (this.Count > 0)
            {
                foreach (uint entityID in entityIDs)
                    Remove(entityID);
            }
        }

        /// <summary>
        /// Removes element that match the EntityKey elements contained in the specified enumerable collection from the EntityKeyDictionaryT.
        /// </summary>
        /// <param name="externalID">The ExternalID of the entities to remove.</param>
        /// <param name="entityIDs">Enumerable collection of entity identifiers matching the element in the EntityKeyDictionaryT to remove.</param>
        public void RemoveRange(uint externalID, IEnumerable<uint> entityIDs)
        {
            // The single externalID is paired with each entityID. On an empty dictionary the
            // sequence is not enumerated.
            if (this.Count > 0)
            {
                foreach (uint entityID in entityIDs)
                    Remove(externalID, entityID);
            }
        }

        /// <summary>
        /// Removes the elements with the specified fullIDs from the EntityKeyDictionaryT.
        /// </summary>
        /// <param name="fullIDs">The Enumerable collection of fullID to remove.</param>
        public void RemoveRange(IEnumerable<ulong> fullIDs)
        {
            // Same empty check: fullIDs is not enumerated when the dictionary is empty.
            if (this.Count > 0)
            {
                foreach (ulong fullID in fullIDs)
                    Remove(fullID);
            }
        }

        /// <summary>
        /// Removes all elements with the specified externalID from the EntityKeyDictionaryT.
        /// </summary>
        /// <param name="externalID">The ExternalID of the entities to remove.</param>
        public void RemoveByExternalID(uint externalID)
        {
            // On an empty dictionary no key list is allocated and nothing is enumerated.
            if (this.Count > 0)
            {
                // Matching keys are collected first and removed only after the loop ends. Removing
                // from a Dictionary while enumerating it throws InvalidOperationException on the
                // next MoveNext.
                EntityKeys keysToRemove = new EntityKeys();
                foreach (KeyValuePair<EntityKey, T> item in this)
                {
                    EntityKey key = item.Key;
                    // Only the ExternalID is compared, so every entry from that source is removed
                    // whatever its entity part is.
                    if (key.ExternalID == externalID)
                    {
                        EntityKey bk = item.Key;
                        keysToRemove.Add(bk);
                    }
                }
                // Absent keys are ignored here because Remove returns false for them, so running
                // this twice is harmless.
                this.RemoveRange(keysToRemove);
            }
        }

        /// <summary>
        /// Determines whether the EntityKeyDictionaryT contains an element with the specified EntityKey.
        /// </summary>
        /// <param name="entityID">The entityID of the entity to locate.</param>
        /// <returns>True if the EntityKeyDictionaryT contains an element with the specified EntityKey; otherwise, false.</returns>
        public bool ContainsKey(uint entityID)
        {
            bool result;
            EntityKey entityKey = new EntityKey(entityID);
            // base is called explicitly so the EntityKey overload of the Dictionary is used rather
            // than another overload in this class.
            result = base.ContainsKey(entityKey);
            GC.KeepAlive(this);
            return (result);
        }

        /// <summary>
        /// Determines whether the EntityKeyDictionaryT contains an element with the specified EntityKey.
        /// </summary>
        /// <param name="externalID">The ExternalID of the entity to locate.</param>
        /// <param name="entityID">The EntityID of the entity to locate.</param>
        /// <returns>True if the EntityKeyDictionaryT contains an element with the specified EntityKey; otherwise, false.</returns>
        public bool ContainsKey(uint externalID, uint entityID)
        {
            bool result;
            EntityKey entityKey = new EntityKey(externalID, entityID);
            result = base.ContainsKey(entityKey);
            GC.KeepAlive(this);
            return (result);
        }

        /// <summary>
        /// Determines whether the EntityKeyDictionaryT contains an element with the specified EntityKey.
        /// </summary>
        /// <param name="fullID">The fullID of the entity to locate.</param>
        /// <returns>True if the EntityKeyDictionaryT contains an element with the specified EntityKey; otherwise, false.</returns>
        public bool ContainsKey(ulong fullID)
        {
            bool result;
            EntityKey entityKey = new EntityKey(fullID);
            result = base.ContainsKey(entityKey);
            GC.KeepAlive(this);
            return (result);
        }

        /// <summary>
        /// Gets the value associated with the specified entityID.
        /// </summary>
        /// <param name="entityID">The EntityID of the entity whose value to get.</param>
        /// <param name="value">When this method returns, the value associated with the specified entityID, if the entityID is found; otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.</param>
        /// <returns>True if the EntityKeyDictionaryT contains an element with the specified EntityKey; otherwise, false.</returns>
        public bool TryGetValue(uint entityID, out T value)
        {
            bool result;
            EntityKey entityKey = new EntityKey(entityID);
            // On a miss, value is set to default(T) and false is returned.
            result = base.TryGetValue(entityKey, out value);
            GC.KeepAlive(this);
            return (result);
        }

        /// <summary>
        /// Gets the value associated with the specified externalID and entityID.
        /// </summary>
        /// <param name="externalID">The ExternalID of the entity whose value to get.</param>
        /// <param name="entityID">The EntityID of the entity whose value to get.</param>
        /// <param name="value">When this method returns, the value associated with the specified entityID, if the entityID is found; otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.</param>
        /// <returns>True if the EntityKeyDictionaryT contains an element with the specified EntityKey; otherwise, false.</returns>
        public bool TryGetValue(uint externalID, uint entityID, out T value)
        {
            bool result;
            EntityKey entityKey = new EntityKey(externalID, entityID);
            // On a miss, value is default(T). A reference type T gives null, so check the return
            // value rather than value.
            result = base.TryGetValue(entityKey, out value);
            GC.KeepAlive(this);
            return (result);
        }

        /// <summary>
        /// Gets the value associated with the specified fullID.
        /// </summary>
        /// <param name="fullID">The fullID of the entity whose value to get.</param>
        /// <param name="value">When this method returns, the value associated with the specified fullID, if the fullID is found; otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.</param>
        /// <returns>True if the EntityKeyDictionaryT contains an element with the specified EntityKey; otherwise, false.</returns>
        public bool TryGetValue(ulong fullID, out T value)
        {
            bool result;
            EntityKey entityKey = new EntityKey(fullID);
            // On a miss, value is default(T) and false is returned.
            result = base.TryGetValue(entityKey, out value);
            GC.KeepAlive(this);
            return (result);
        }

        #endregion
    }
}
