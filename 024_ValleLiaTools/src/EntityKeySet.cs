using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ValleLia.Tools
{
    /// <summary>
    /// A set of keys without duplicates. The uint-only overloads make keys through EntityKey(uint),
    /// the pair overloads through EntityKey(uint, uint), and full ids through EntityKey(ulong).
    /// Keys built in different ways match only when EntityKey treats them as equal.
    /// </summary>
    [Serializable]
    public class EntityKeySet : HashSet<EntityKey>
    {
        //
        // Summary:
        //     Initializes a new instance of the System.Collections.Generic.HashSet`1 class
        //     with serialized data.
        //
        // Parameters:
        //   info:
        //     A System.Runtime.Serialization.SerializationInfo object that contains the information
        //     required to serialize the System.Collections.Generic.HashSet`1 object.
        //
        //   context:
        //     A System.Runtime.Serialization.StreamingContext structure that contains the source
        //     and destination of the serialized stream associated with the System.Collections.Generic.HashSet`1
        //     object.
        protected EntityKeySet(SerializationInfo si, StreamingContext context) : base(si, context)
        {
        }

        /// <summary>
        /// Duplicate full ids collapse to one key. A null sequence throws once enumeration starts.
        /// </summary>
        public EntityKeySet(IEnumerable<ulong> fullIDs)
        {
            foreach (ulong fullID in fullIDs)
                Add(fullID);
        }

        /// <summary>
        /// Every key takes the same externalID. Repeated entity ids are stored once.
        /// </summary>
        public EntityKeySet(uint externalID, IEnumerable<uint> entityIDs)
        {
            foreach (uint entityID in entityIDs)
                Add(externalID, entityID);
        }

        /// <summary>
        /// Adds through base.Add, so the result of each Add is ignored and repeats are dropped.
        /// </summary>
        public EntityKeySet(IEnumerable<uint> entityIDs)
        {
            foreach (uint entityID in entityIDs)
                base.Add(new EntityKey(entityID));
        }

        //
        // Summary:
        //     Initializes a new instance of the System.Collections.Generic.HashSet`1 class
        //     that uses the default equality comparer for the set type, contains elements copied
        //     from the specified collection, and has sufficient capacity to accommodate the
        //     number of elements copied.
        //
        // Parameters:
        //   collection:
        //     The collection whose elements are copied to the new set.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     collection is null.
        public EntityKeySet(IEnumerable<EntityKey> keys) : base(keys)
        {
        }

        //
        // Summary:
        //     Initializes a new instance of the System.Collections.Generic.HashSet`1 class
        //     that is empty and uses the default equality comparer for the set type.
        public EntityKeySet()
        {
        }

        //
        // Summary:
        //     Determines whether two Sets contain the same elements without any regard for
        //     element order or number of duplicate elements.
        //
        // Parameters:
        //   set1:
        //     The first set to compare.
        //
        //   set2:
        //     The second set to compare.
        //
        // Returns:
        //     true if the two sets contain the same elements without any regard for element
        //     order; otherwise, false.
        public static bool SetEquals(EntityKeySet set1, EntityKeySet set2)
        {
            // This check comes first, so two null arguments count as equal.
            if (ReferenceEquals(set1, set2))
                return true;

            // A single null argument makes the sets unequal and never throws.
            if (set1 == null || set2 == null)
                return false;

            // Ignores order and compares only membership.
            return set1.SetEquals(set2);
        }

        //
        // Summary:
        //     Adds the specified element to a set.
        //
        // Parameters:
        //   fullID:
        //     The element to add to the set.
        //
        // Returns:
        //     true if the element is added to the System.Collections.Generic.HashSet`1 object;
        //     false if the element is already present.
        public bool Add(ulong fullID)
        {
            // Returns false and leaves the set unchanged when an equal key is already present.
            EntityKey key = new EntityKey(fullID);
            var result = base.Add(key);

            GC.KeepAlive(this);
            return result;
        }

        //
        // Summary:
        //     Adds the specified key to a set.
        //
        // Parameters:
        //   externalID:
        //     The external ID of the key to add to the set.
        //
        //   entityID:
        //     The entity ID of the key to add to the set.
        //
        // Returns:
        //     true if the key is added to the System.Collections.Generic.HashSet`1 object;
        //     false if the key is already present.
        public bool Add(uint externalID, uint entityID)
        {
            EntityKey key = new EntityKey(externalID, entityID);
            var result = base.Add(key);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Uses the EntityKey(uint) constructor, whose external id is set by EntityKey and is not
        /// given here.
        /// </summary>
        public bool Add(uint entityID)
        {
            EntityKey key = new EntityKey(entityID);
            var result = base.Add(key);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Duplicates are skipped without notice. There is no count of how many keys were added.
        /// </summary>
        public void AddRange(IEnumerable<ulong> fullIDs)
        {
            foreach (ulong fullID in fullIDs)
                Add(fullID);
        }

        public void AddRange(uint externalID, IEnumerable<uint> entityIDs)
        {
            foreach (uint entityID in entityIDs)
                Add(externalID, entityID);
        }

        public void AddRange(IEnumerable<uint> entityIDs)
        {
            foreach (uint entityID in entityIDs)
                Add(entityID);
        }

        /// <summary>
        /// Does the same as UnionWith, one element at a time.
        /// </summary>
        public void AddRange(IEnumerable<EntityKey> keys)
        {
            foreach (EntityKey key in keys)
                base.Add(key);
        }

        //
        // Summary:
        //     Removes the specified element from a System.Collections.Generic.HashSet`1 object.
        //
        // Parameters:
        //   fullID:
        //     The element to remove.
        //
        // Returns:
        //     true if the element is successfully found and removed; otherwise, false. This
        //     method returns false if `fullID` is not found in the System.Collections.Generic.HashSet`1
        //     object.
        public bool Remove(ulong fullID)
        {
            EntityKey key = new EntityKey(fullID);
            var result = base.Remove(key);

            GC.KeepAlive(this);
            return result;
        }

        //
        // Summary:
        //     Removes the specified key from a System.Collections.Generic.HashSet`1 object.
        //
        // Parameters:
        //   externalID:
        //     The external ID of the key to remove.
        //
        //   entityID:
        //     The entity ID of the key to remove.
        //
        // Returns:
        //     true if the key is successfully found and removed; otherwise, false. This method
        //     returns false if the key is not found in the System.Collections.Generic.HashSet`1 object.
        public bool Remove(uint externalID, uint entityID)
        {
            EntityKey key = new EntityKey(externalID, entityID);
            var result = base.Remove(key);

            GC.KeepAlive(this);
            return result;
        }

        public bool Remove(uint entityID)
        {
            EntityKey key = new EntityKey(entityID);
            var result = base.Remove(key);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// An empty set returns before fullIDs is enumerated. Ids that are not in the set are
        /// ignored.
        /// </summary>
        public void RemoveRange(IEnumerable<ulong> fullIDs)
        {
            if (Count == 0)
                return;

            foreach (ulong fullID in fullIDs)
                Remove(fullID);
        }

        public void RemoveRange(uint externalID, IEnumerable<uint> entityIDs)
        {
            if (Count == 0)
                return;

            foreach (uint entityID in entityIDs)
                Remove(externalID, entityID);
        }

        public void RemoveRange(IEnumerable<uint> entityIDs)
        {
            if (Count == 0)
                return;

            foreach (uint entityID in entityIDs)
                Remove(entityID);
        }

        /// <summary>
        /// keys must not be this set, because removing while enumerating it throws.
        /// </summary>
        public void RemoveRange(IEnumerable<EntityKey> keys)
        {
            if (Count == 0)
                return;

            foreach (EntityKey key in keys)
                base.Remove(key);
        }

        /// <summary>
        /// Collects the matching keys first and removes them afterwards, because removing from the
        /// set during the foreach would throw. When nothing matches, the set is unchanged.
        /// </summary>
        public void RemoveByExternalID(uint externalID)
        {
            if (Count == 0)
                return;

            EntityKeys keys = new EntityKeys();
            foreach (EntityKey key in this)
            {
                var keyExternalID = key.ExternalID;

                if (keyExternalID == externalID)
                    ((List<EntityKey>)keys).Add(key);
            }

            // The cast picks the EntityKey overload of RemoveRange instead of the ulong or uint
            // ones.
            RemoveRange((IEnumerable<EntityKey>)keys);
        }

        public bool Contains(ulong fullID)
        {
            EntityKey key = new EntityKey(fullID);
            var result = base.Contains(key);

            GC.KeepAlive(this);
            return result;
        }

        public bool Contains(uint externalID, uint entityID)
        {
            EntityKey key = new EntityKey(externalID, entityID);
            var result = base.Contains(key);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Builds the key through EntityKey(uint), so it can only match keys built the same way or
        /// keys equal to them.
        /// </summary>
        public bool Contains(uint entityID)
        {
            EntityKey key = new EntityKey(entityID);
            var result = base.Contains(key);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Groups each key's entity id under its external id. How repeated external ids are merged
        /// depends on UInt32CollectionDictionary.Add.
        /// </summary>
        public UInt32CollectionDictionary GetClassifyByExternalID()
        {
            UInt32CollectionDictionary returnValue = new UInt32CollectionDictionary();

            foreach (EntityKey key in this)
                returnValue.Add(key.ExternalID, key.EntityID);

            return returnValue;
        }

        /// <summary>
        /// Builds a new array sized to Count. The element order is the set's enumeration order and
        /// is not sorted.
        /// </summary>
        public EntityKey[] ToArray()
        {
            EntityKey[] returnValue = new EntityKey[this.Count];
            this.CopyTo(returnValue);

            return returnValue;
        }

    }

}
