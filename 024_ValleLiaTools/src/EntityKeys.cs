/*
 * A List<EntityKey> that also takes keys in raw form: a 64-bit whole value, an external ID with an
 * entity ID, or an entity ID alone with external ID 0. Overloads taking raw IDs build an EntityKey
 * and pass it, directly or through another overload here, to the List<EntityKey> member of the
 * same kind, so matching always uses EntityKey's whole-value equality. The range adders and
 * inserters first grow capacity through the private EnsureCapacity helper when the source reports
 * a count. A static Equals compares two lists element by element in order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    [Serializable()]
    public class EntityKeys : List<EntityKey>
    {
        #region construction

        /// <summary>
        /// Starts empty with zero capacity; when fullIDs is a collection, AddRange then sizes it
        /// through EnsureCapacity, so three IDs give capacity 4.
        /// </summary>
        public EntityKeys(IEnumerable<ulong> fullIDs)
        {
            this.AddRange(fullIDs);
        }


        public EntityKeys(uint externalID, IEnumerable<uint> entityIDs)
        {
            this.AddRange(externalID, entityIDs);
        }


        public EntityKeys(IEnumerable<uint> entityIDs)
        {
            this.AddRange(entityIDs);
        }


        /// <summary>
        /// Copies the keys through the List constructor, which throws ArgumentNullException for a
        /// null sequence.
        /// </summary>
        public EntityKeys(IEnumerable<EntityKey> keys) : base(keys)
        {
        }

 
        public EntityKeys(int capacity) : base(capacity)
        {
        }


        public EntityKeys()
        {
        }

        #endregion

        #region custom collection methods
       
        public void Add(ulong fullID)
        {
            EntityKey key = new EntityKey(fullID);
            // Binds to List<EntityKey>.Add because EntityKey has only explicit conversions to
            // ulong and uint, so none of the raw-ID overloads here applies; an implicit conversion
            // on EntityKey would make this call one of those overloads instead.
            this.Add(key);
        }

        
        public void Add(uint externalID, uint entityID)
        {
            EntityKey key = new EntityKey(externalID, entityID);
            this.Add(key);
        }


        /// <summary>
        /// An int literal, as in Add(5), binds here rather than to Add(ulong), since uint converts
        /// to ulong; on a little-endian machine Add(5UL) yields the same key (0, 5) anyway.
        /// </summary>
        public void Add(uint entityID)
        {
            EntityKey key = new EntityKey(entityID);
            this.Add(key);
        }


        public void AddRange(IEnumerable<ulong> fullIDs)
        {
            if (fullIDs is ICollection<ulong> collection)
            {
                // Sizes for count plus current Count; non-collection sources just grow as they
                // are enumerated.
                this.EnsureCapacity(collection.Count + this.Count);
            }

            // A null fullIDs fails the pattern test above and then throws NullReferenceException
            // here; keys added before an exception from the source's enumerator stay in the list.
            foreach (ulong fullID in fullIDs)
            {
                this.Add(fullID);
            }
        }
        
        
        public void AddRange(uint externalID, IEnumerable<uint> entityIDs)
        {
            if (entityIDs is ICollection<uint> collection)
            {
                this.EnsureCapacity(collection.Count + this.Count);
            }

            // Every entity ID is paired with the same externalID, so AddRange(3, {5, 6}) appends
            // (3, 5) and (3, 6).
            foreach (uint entityID in entityIDs)
            {
                this.Add(externalID, entityID);
            }
        }
        

        public void AddRange(IEnumerable<uint> entityIDs)
        {
            if (entityIDs is ICollection<uint> collection)
            {
                this.EnsureCapacity(collection.Count + this.Count);
            }

            foreach (uint entityID in entityIDs)
            {
                this.Add(entityID);
            }
        }
        
        
        public void Insert(int index, ulong fullID)
        {
            EntityKey key = new EntityKey(fullID);
            this.Insert(index, key);
        }


        public void Insert(int index, uint externalID, uint entityID)
        {
            EntityKey key = new EntityKey(externalID, entityID);
            this.Insert(index, key);
        }


        public void Insert(int index, uint entityID)
        {
            EntityKey key = new EntityKey(entityID);
            this.Insert(index, key);
        }


        public void InsertRange(int index, IEnumerable<ulong> fullIDs)
        {
            // Capacity is raised once up front so the inserts below do not regrow the array one
            // step at a time.
            if (fullIDs is ICollection<ulong> collection)
            {
                this.EnsureCapacity(collection.Count + this.Count);
            }

            foreach (ulong fullID in fullIDs)
            {
                EntityKey key = new EntityKey(fullID);
                // Post-incrementing index keeps source order: inserting {x, y} at 1 into [A, B]
                // gives [A, x, y, B]. Each insert shifts the tail. An index outside 0..Count
                // throws from List.Insert on the first element, before anything is inserted.
                this.Insert(index++, key);
            }
        }
        
        
        public void InsertRange(int index, uint externalID, IEnumerable<uint> entityIDs)
        {
            if (entityIDs is ICollection<uint> collection)
            {
                this.EnsureCapacity(collection.Count + this.Count);
            }

            foreach (uint entityID in entityIDs)
            {
                EntityKey key = new EntityKey(externalID, entityID);
                this.Insert(index++, key);
            }
        }
        

        public void InsertRange(int index, IEnumerable<uint> entityIDs)
        {
            if (entityIDs is ICollection<uint> collection)
            {
                this.EnsureCapacity(collection.Count + this.Count);
            }

            foreach (uint entityID in entityIDs)
            {
                EntityKey key = new EntityKey(entityID);
                this.Insert(index++, key);
            }
        }
        
      
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Remove(ulong fullID)
        {
            EntityKey key = new EntityKey(fullID);

            // Removes only the first element equal to the key by whole value and returns false
            // when none matches, so Remove(5) and Remove(0, 5) find the same element.
            bool removed = base.Remove(key);
            GC.KeepAlive(this);
            return removed;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool Remove(uint externalID, uint entityID)
        {
            EntityKey key = new EntityKey(externalID, entityID);

            bool removed = base.Remove(key);
            GC.KeepAlive(this);
            return removed;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool Remove(uint entityID)
        {
            EntityKey key = new EntityKey(entityID);

            bool removed = base.Remove(key);
            GC.KeepAlive(this);
            return removed;
        }


        public void RemoveRange(IEnumerable<ulong> fullIDs)
        {
            // The Count check skips the loop on an empty list, so a null fullIDs only throws when
            // the list has items. Each ID removes at most one element: {5} on [5, 5, 7] leaves [5,
            // 7].
            if (this.Count != 0)
            {
                foreach (ulong fullID in fullIDs)
                {
                    EntityKey key = new EntityKey(fullID);
                    this.Remove(key);
                }
            }
        }


        public void RemoveRange(uint externalID, IEnumerable<uint> entityIDs)
        {
            if (this.Count != 0)
            {
                foreach (uint entityID in entityIDs)
                {
                    EntityKey key = new EntityKey(externalID, entityID);
                    this.Remove(key);
                }
            }
        }


        public void RemoveRange(IEnumerable<uint> entityIDs)
        {
            if (this.Count != 0)
            {
                foreach (uint entityID in entityIDs)
                {
                    EntityKey key = new EntityKey(entityID);
                    this.Remove(key);
                }
            }
        }


        public void RemoveRange(IEnumerable<EntityKey> keys)
        {
            if (this.Count != 0)
            {
                // Same one-removal-per-entry rule; each Remove scans from the front, so the cost
                // grows with list length times the number of entries.
                foreach (EntityKey key in keys)
                {
                    this.Remove(key);
                }
            }
        }


        public void RemoveByExternalID(uint externalID)
        {
            // Walks from the last index down so that RemoveAt only shifts elements already
            // visited. For [(1, 5), (1, 6), (2, 7)] and externalID 1, index 2 stays, then 1 and 0
            // go, leaving [(2, 7)]. An externalID of 0 removes every key built without one.
            int index = this.Count - 1;

            while (index >= 0)
            {
                EntityKey key = this[index];

                if (key.ExternalID == externalID)
                {
                    this.RemoveAt(index);
                }

                --index;
            }
        }


        public int IndexOf(ulong fullID, int index, int count)
        {
            EntityKey key = new EntityKey(fullID);
            // Searches count elements starting at index and returns -1 when none matches;
            // IndexOf(x, 2, 3) checks indexes 2, 3 and 4, and a range past the end throws
            // ArgumentOutOfRangeException.
            int intIndex = base.IndexOf(key, index, count);
            GC.KeepAlive(this);
            return intIndex;
        }


        /// <summary>
        /// A call such as IndexOf(1u, 2u, 3) reaches this overload only when the second argument is
        /// a uint; with an int second argument it binds to IndexOf(uint, int, int) and treats it as
        /// a start index.
        /// </summary>
        public int IndexOf(uint externalID, uint entityID, int index, int count)
        {
            EntityKey key = new EntityKey(externalID, entityID);
            int intIndex = base.IndexOf(key, index, count);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int IndexOf(uint entityID, int index, int count)
        {
            EntityKey key = new EntityKey(entityID);
            int intIndex = base.IndexOf(key, index, count);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int IndexOf(ulong fullID, int index)
        {
            EntityKey key = new EntityKey(fullID);
            // Searches from index to the end of the list.
            int intIndex = base.IndexOf(key, index);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int IndexOf(uint externalID, uint entityID, int index)
        {
            EntityKey key = new EntityKey(externalID, entityID);
            int intIndex = base.IndexOf(key, index);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int IndexOf(uint entityID, int index)
        {
            EntityKey key = new EntityKey(entityID);
            int intIndex = base.IndexOf(key, index);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int IndexOf(ulong fullID)
        {
            EntityKey key = new EntityKey(fullID);
            int intIndex = base.IndexOf(key);
            GC.KeepAlive(this);
            return intIndex;
        }


        /// <summary>
        /// With two arguments this competes with IndexOf(uint, int): IndexOf(1u, 2) or IndexOf(1,
        /// 2) binds to the entity-ID-plus-start-index form, so both arguments must be uint values
        /// to reach this one.
        /// </summary>
        public int IndexOf(uint externalID, uint entityID)
        {
            EntityKey key = new EntityKey(externalID, entityID);
            int intIndex = base.IndexOf(key);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int IndexOf(uint entityID)
        {
            EntityKey key = new EntityKey(entityID);
            int intIndex = base.IndexOf(key);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int LastIndexOf(ulong fullID, int index, int count)
        {
            EntityKey key = new EntityKey(fullID);
            // Searches backward: index is where the scan starts and count how many elements it
            // covers, so LastIndexOf(x, 5, 3) checks indexes 5, 4 and 3.
            int intIndex = base.LastIndexOf(key, index, count);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int LastIndexOf(uint externalID, uint entityID, int index, int count)
        {
            EntityKey key = new EntityKey(externalID, entityID);
            int intIndex = base.LastIndexOf(key, index, count);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int LastIndexOf(uint entityID, int index, int count)
        {
            EntityKey key = new EntityKey(entityID);
            int intIndex = base.LastIndexOf(key, index, count);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int LastIndexOf(ulong fullID, int index)
        {
            EntityKey key = new EntityKey(fullID);
            // Scans from index back to the start of the list.
            int intIndex = base.LastIndexOf(key, index);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int LastIndexOf(uint externalID, uint entityID, int index)
        {
            EntityKey key = new EntityKey(externalID, entityID);
            int intIndex = base.LastIndexOf(key, index);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int LastIndexOf(uint entityID, int index)
        {
            EntityKey key = new EntityKey(entityID);
            int intIndex = base.LastIndexOf(key, index);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int LastIndexOf(ulong fullID)
        {
            EntityKey key = new EntityKey(fullID);
            int intIndex = base.LastIndexOf(key);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int LastIndexOf(uint externalID, uint entityID)
        {
            EntityKey key = new EntityKey(externalID, entityID);
            int intIndex = base.LastIndexOf(key);
            GC.KeepAlive(this);
            return intIndex;
        }


        public int LastIndexOf(uint entityID)
        {
            EntityKey key = new EntityKey(entityID);
            int intIndex = base.LastIndexOf(key);
            GC.KeepAlive(this);
            return intIndex;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(ulong fullID)
        {
            EntityKey key = new EntityKey(fullID);

            // Matches by whole value, so on a little-endian machine Contains(5UL), Contains(0, 5)
            // and Contains(5) agree.
            bool contains = base.Contains(key);
            GC.KeepAlive(this);
            return contains;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(uint externalID, uint entityID)
        {
            EntityKey key = new EntityKey(externalID, entityID);

            bool contains = base.Contains(key);
            GC.KeepAlive(this);
            return contains;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(uint entityID)
        {
            EntityKey key = new EntityKey(entityID);

            bool contains = base.Contains(key);
            GC.KeepAlive(this);
            return contains;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Equals(EntityKeys keys1, EntityKeys keys2)
        {
            // Two nulls count as equal and one null does not; otherwise both lists need the same
            // Count and equal keys at every index, so [a, b] and [b, a] differ.
            if (keys1 != null)
            {
                if (keys2 == null)
                {
                    return false;
                }

                if (keys1.Count != keys2.Count)
                {
                    return false;
                }
                
                for (int index = 0; index < keys1.Count; ++ index)
                {
                    if (keys1[index] != keys2[index])
                    {
                        return false;
                    }
                }

                return true;
            }

            if (keys2 == null)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region helpers

        private void EnsureCapacity(int min)
        {
            // Grows only when min exceeds Capacity, to double the capacity or to 4 when it is
            // zero, then up to min if that is still short. Capacity 10 with min 13 becomes 20;
            // capacity 0 with min 3 becomes 4; capacity 4 with min 20 becomes 20, since doubling
            // gives only 8.
            if (min > this.Capacity)
            {
                int capacity;

                if (this.Capacity != 0)
                {
                    capacity = this.Capacity * 2;
                }
                else
                {
                    capacity = 4;
                }

                if (capacity < min)
                {
                    capacity = min;
                }

                this.Capacity = capacity;
            }
        }

        #endregion
    }
}
