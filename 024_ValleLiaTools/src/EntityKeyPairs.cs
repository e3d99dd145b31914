/*
 * Lets a list of entity key pairs be searched and edited from raw key parts instead of prebuilt
 * pair values. Each overload builds one EntityKeyPair in one of four ways: from two EntityKey
 * values, from two ulong full IDs, from four uint parts, or from two uint entity IDs with both
 * external IDs set to 0U. It then hands that pair to the matching List<EntityKeyPair> member.
 * Every lookup and removal matches pairs through the default equality comparer for EntityKeyPair.
 * No state is kept beyond the inherited list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace ValleLia.Tools
{
    /// <summary>
    /// Marked serializable, with the inherited list indexer exposed as the default member; no
    /// fields are added.
    /// </summary>
    [Serializable]
    [DefaultMember("Item")]
    public class EntityKeyPairs : List<EntityKeyPair>
    {
        /// <summary>
        /// Copies the pairs in enumeration order; a null sequence makes the base constructor throw
        /// ArgumentNullException.
        /// </summary>
        public EntityKeyPairs(IEnumerable<EntityKeyPair> pairs)
            : base(pairs)
        {
        }

        /// <summary>
        /// Only presizes storage, so Count starts at zero; a negative capacity throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public EntityKeyPairs(int capacity)
            : base(capacity)
        {
        }

        public EntityKeyPairs()
        {
        }

        /// <summary>
        /// The single-pair Add call inside resolves to List&lt;EntityKeyPair&gt;.Add, because no
        /// overload here takes one EntityKeyPair; adding such an overload would capture every one
        /// of these inner calls.
        /// </summary>
        public void Add(EntityKey first, EntityKey second)
        {
            var pair = new EntityKeyPair(first, second);
            Add(pair);
        }

        public void Add(ulong firstFullID, ulong secondFullID)
        {
            var pair = new EntityKeyPair(firstFullID, secondFullID);
            Add(pair);
        }

        public void Add(uint firstExternalID, uint firstEntityID, uint secondExternalID, uint secondEntityID)
        {
            EntityKeyPair pair = new EntityKeyPair(firstExternalID, firstEntityID, secondExternalID, secondEntityID);
            Add(pair);
        }

        /// <summary>
        /// Shorthand for the four-part form with both external IDs fixed at zero: Add(5, 9) makes
        /// the same constructor call as Add(0, 5, 0, 9).
        /// </summary>
        public void Add(uint firstEntityID, uint secondEntityID)
        {
            EntityKeyPair pair = new EntityKeyPair(0U, firstEntityID, 0U, secondEntityID);
            Add(pair);
        }

        /// <summary>
        /// Index may range from 0 to Count inclusive, where Count appends at the end; any other
        /// index throws ArgumentOutOfRangeException from the base Insert.
        /// </summary>
        public void Insert(int index, EntityKey first, EntityKey second)
        {
            EntityKeyPair pair = new EntityKeyPair(first, second);
            Insert(index, pair);
        }

        public void Insert(int index, ulong firstFullID, ulong secondFullID)
        {
            EntityKeyPair pair = new EntityKeyPair(firstFullID, secondFullID);
            Insert(index, pair);
        }

        public void Insert(int index, uint firstExternalID, uint firstEntityID, uint secondExternalID, uint secondEntityID)
        {
            EntityKeyPair pair = new EntityKeyPair(firstExternalID, firstEntityID, secondExternalID, secondEntityID);
            Insert(index, pair);
        }

        /// <summary>
        /// Like the two-uint Add, it builds the pair with zero external IDs before inserting at
        /// index.
        /// </summary>
        public void Insert(int index, uint firstEntityID, uint secondEntityID)
        {
            EntityKeyPair pair = new EntityKeyPair(0U, firstEntityID, 0U, secondEntityID);
            Insert(index, pair);
        }

        /// <summary>
        /// Removes only the first element equal to the built pair, and returns false when none
        /// matches.
        /// </summary>
        public bool Remove(EntityKey first, EntityKey second)
        {
            EntityKeyPair pair = new EntityKeyPair(first, second);
            var result = Remove(pair);
            // The KeepAlive call only keeps this list reachable up to this point; the result is
            // already computed before it.
            GC.KeepAlive(this);
            return result;
        }

        public bool Remove(ulong firstFullID, ulong secondFullID)
        {
            EntityKeyPair pair = new EntityKeyPair(firstFullID, secondFullID);
            var result = Remove(pair);
            GC.KeepAlive(this);
            return result;
        }

        public bool Remove(uint firstExternalID, uint firstEntityID, uint secondExternalID, uint secondEntityID)
        {
            EntityKeyPair pair = new EntityKeyPair(firstExternalID, firstEntityID, secondExternalID, secondEntityID);
            var result = Remove(pair);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Two-uint form: matches the pair built as (0, firstEntityID, 0, secondEntityID), so it
        /// removes the same element that Remove(0, firstEntityID, 0, secondEntityID) would.
        /// </summary>
        public bool Remove(uint firstEntityID, uint secondEntityID)
        {
            EntityKeyPair pair = new EntityKeyPair(0U, firstEntityID, 0U, secondEntityID);
            var result = Remove(pair);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// This overload takes a sequence, so it does not clash with List&lt;T&gt;.RemoveRange(int,
        /// int). Each item removes at most one matching element. A pair listed twice in the input
        /// therefore removes two occurrences if both are present.
        /// </summary>
        public void RemoveRange(IEnumerable<EntityKeyPair> pairs)
        {
            // Returns before the input is enumerated, so on an empty list a null or lazy sequence
            // is never touched.
            if (Count == 0)
                return;

            foreach (EntityKeyPair item in pairs)
            {
                EntityKeyPair pair = item;
                // The result is ignored, so input pairs with no match are skipped silently.
                Remove(pair);
            }
        }

        /// <summary>
        /// Searches forward from index through count elements. Index and count must describe a
        /// range inside the list, or the base method throws ArgumentOutOfRangeException. For
        /// example, with Count 10, (index 4, count 3) checks positions 4, 5 and 6.
        /// </summary>
        public int IndexOf(EntityKey first, EntityKey second, int index, int count)
        {
            EntityKeyPair pair = new EntityKeyPair(first, second);
            // Calls base explicitly so the inherited List<T>.IndexOf is used; the result is -1
            // when no element in the range matches.
            var result = base.IndexOf(pair, index, count);
            GC.KeepAlive(this);
            return result;
        }

        public int IndexOf(ulong firstFullID, ulong secondFullID, int index, int count)
        {
            EntityKeyPair pair = new EntityKeyPair(firstFullID, secondFullID);
            var result = base.IndexOf(pair, index, count);
            GC.KeepAlive(this);
            return result;
        }

        public int IndexOf(uint firstExternalID, uint firstEntityID, uint secondExternalID, uint secondEntityID, int index, int count)
        {
            EntityKeyPair pair = new EntityKeyPair(firstExternalID, firstEntityID, secondExternalID, secondEntityID);
            var result = base.IndexOf(pair, index, count);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The two-uint form builds its pair with zero external IDs, like the other two-uint
        /// overloads.
        /// </summary>
        public int IndexOf(uint firstEntityID, uint secondEntityID, int index, int count)
        {
            EntityKeyPair pair = new EntityKeyPair(0U, firstEntityID, 0U, secondEntityID);
            var result = base.IndexOf(pair, index, count);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Searches from index to the end of the list; an index equal to Count is allowed and
        /// yields -1.
        /// </summary>
        public int IndexOf(EntityKey first, EntityKey second, int index)
        {
            EntityKeyPair pair = new EntityKeyPair(first, second);
            var result = base.IndexOf(pair, index);
            GC.KeepAlive(this);
            return result;
        }

        public int IndexOf(ulong firstFullID, ulong secondFullID, int index)
        {
            EntityKeyPair pair = new EntityKeyPair(firstFullID, secondFullID);
            var result = base.IndexOf(pair, index);
            GC.KeepAlive(this);
            return result;
        }

        public int IndexOf(uint firstExternalID, uint firstEntityID, uint secondExternalID, uint secondEntityID, int index)
        {
            EntityKeyPair pair = new EntityKeyPair(firstExternalID, firstEntityID, secondExternalID, secondEntityID);
            var result = base.IndexOf(pair, index);
            GC.KeepAlive(this);
            return result;
        }

        public int IndexOf(uint firstEntityID, uint secondEntityID, int index)
        {
            EntityKeyPair pair = new EntityKeyPair(0U, firstEntityID, 0U, secondEntityID);
            var result = base.IndexOf(pair, index);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Searches the whole list and returns the first matching position, or -1.
        /// </summary>
        public int IndexOf(EntityKey first, EntityKey second)
        {
            EntityKeyPair pair = new EntityKeyPair(first, second);
            // Without base, this still binds to List<T>.IndexOf(T), because none of the overloads
            // here takes a single EntityKeyPair.
            var result = IndexOf(pair);
            GC.KeepAlive(this);
            return result;
        }

        public int IndexOf(ulong firstFullID, ulong secondFullID)
        {
            EntityKeyPair pair = new EntityKeyPair(firstFullID, secondFullID);
            var result = IndexOf(pair);
            GC.KeepAlive(this);
            return result;
        }

        public int IndexOf(uint firstExternalID, uint firstEntityID, uint secondExternalID, uint secondEntityID)
        {
            EntityKeyPair pair = new EntityKeyPair(firstExternalID, firstEntityID, secondExternalID, secondEntityID);
            var result = IndexOf(pair);
            GC.KeepAlive(this);
            return result;
        }

        public int IndexOf(uint firstEntityID, uint secondEntityID)
        {
            EntityKeyPair pair = new EntityKeyPair(0U, firstEntityID, 0U, secondEntityID);
            var result = IndexOf(pair);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Searches backward: it starts at index and covers count elements, so the range ends at
        /// index - count + 1. With Count 10, (index 7, count 3) checks positions 7, 6 and 5, and
        /// reports the highest match.
        /// </summary>
        public int LastIndexOf(EntityKey first, EntityKey second, int index, int count)
        {
            EntityKeyPair pair = new EntityKeyPair(first, second);
            // The range must lie inside the list, or the base method throws
            // ArgumentOutOfRangeException; no match gives -1.
            var result = base.LastIndexOf(pair, index, count);
            GC.KeepAlive(this);
            return result;
        }

        public int LastIndexOf(ulong firstFullID, ulong secondFullID, int index, int count)
        {
            EntityKeyPair pair = new EntityKeyPair(firstFullID, secondFullID);
            var result = base.LastIndexOf(pair, index, count);
            GC.KeepAlive(this);
            return result;
        }

        public int LastIndexOf(uint firstExternalID, uint firstEntityID, uint secondExternalID, uint secondEntityID, int index, int count)
        {
            EntityKeyPair pair = new EntityKeyPair(firstExternalID, firstEntityID, secondExternalID, secondEntityID);
            var result = base.LastIndexOf(pair, index, count);
            GC.KeepAlive(this);
            return result;
        }

        public int LastIndexOf(uint firstEntityID, uint secondEntityID, int index, int count)
        {
            EntityKeyPair pair = new EntityKeyPair(0U, firstEntityID, 0U, secondEntityID);
            var result = base.LastIndexOf(pair, index, count);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Searches backward from index down to position 0, returning the last match at or before
        /// index.
        /// </summary>
        public int LastIndexOf(EntityKey first, EntityKey second, int index)
        {
            EntityKeyPair pair = new EntityKeyPair(first, second);
            var result = base.LastIndexOf(pair, index);
            GC.KeepAlive(this);
            return result;
        }

        public int LastIndexOf(ulong firstFullID, ulong secondFullID, int index)
        {
            EntityKeyPair pair = new EntityKeyPair(firstFullID, secondFullID);
            var result = base.LastIndexOf(pair, index);
            GC.KeepAlive(this);
            return result;
        }

        public int LastIndexOf(uint firstExternalID, uint firstEntityID, uint secondExternalID, uint secondEntityID, int index)
        {
            EntityKeyPair pair = new EntityKeyPair(firstExternalID, firstEntityID, secondExternalID, secondEntityID);
            var result = base.LastIndexOf(pair, index);
            GC.KeepAlive(this);
            return result;
        }

        public int LastIndexOf(uint firstEntityID, uint secondEntityID, int index)
        {
            EntityKeyPair pair = new EntityKeyPair(0U, firstEntityID, 0U, secondEntityID);
            var result = base.LastIndexOf(pair, index);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Scans the whole list from the end, so with duplicate pairs it returns the highest
        /// position, where IndexOf returns the lowest.
        /// </summary>
        public int LastIndexOf(EntityKey first, EntityKey second)
        {
            EntityKeyPair pair = new EntityKeyPair(first, second);
            var result = base.LastIndexOf(pair);
            GC.KeepAlive(this);
            return result;
        }

        public int LastIndexOf(ulong firstFullID, ulong secondFullID)
        {
            EntityKeyPair pair = new EntityKeyPair(firstFullID, secondFullID);
            var result = base.LastIndexOf(pair);
            GC.KeepAlive(this);
            return result;
        }

        public int LastIndexOf(uint firstExternalID, uint firstEntityID, uint secondExternalID, uint secondEntityID)
        {
            EntityKeyPair pair = new EntityKeyPair(firstExternalID, firstEntityID, secondExternalID, secondEntityID);
            var result = base.LastIndexOf(pair);
            GC.KeepAlive(this);
            return result;
        }

        public int LastIndexOf(uint firstEntityID, uint secondEntityID)
        {
            EntityKeyPair pair = new EntityKeyPair(0U, firstEntityID, 0U, secondEntityID);
            var result = base.LastIndexOf(pair);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns true if any element equals the built pair; it is a linear scan, taking time
        /// proportional to Count.
        /// </summary>
        public bool Contains(EntityKey first, EntityKey second)
        {
            EntityKeyPair pair = new EntityKeyPair(first, second);
            // Binds to List<T>.Contains(T), since no overload here takes one EntityKeyPair.
            var result = Contains(pair);

            GC.KeepAlive(this);
            return result;
        }

        public bool Contains(ulong firstFullID, ulong secondFullID)
        {
            EntityKeyPair pair = new EntityKeyPair(firstFullID, secondFullID);
            var result = Contains(pair);

            GC.KeepAlive(this);
            return result;
        }

        public bool Contains(uint firstExternalID, uint firstEntityID, uint secondExternalID, uint secondEntityID)
        {
            EntityKeyPair pair = new EntityKeyPair(firstExternalID, firstEntityID, secondExternalID, secondEntityID);
            var result = Contains(pair);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Like the other two-uint overloads, it checks for the pair with both external IDs set to
        /// zero.
        /// </summary>
        public bool Contains(uint firstEntityID, uint secondEntityID)
        {
            EntityKeyPair pair = new EntityKeyPair(0U, firstEntityID, 0U, secondEntityID);
            var result = Contains(pair);

            GC.KeepAlive(this);
            return result;
        }


    }
}
