using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;

namespace ValleLia.Tools
{
    /// <summary>
    /// Multi-valued map: each key maps to a LookupGroup. Unlike System.Linq.Lookup, it can be
    /// changed after it is built.
    /// </summary>
    [Serializable]
    public class Lookup<TKey, TValue> : ILookup<TKey, TValue>, IEnumerable<LookupGroup<TKey, TValue>>
    {
        private Dictionary<TKey, LookupGroup<TKey, TValue>> dictionary;



        #region INDEXERS

        /// <summary>
        /// Returns the values associated with the specified key, or an empty sequence if the key is not found.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>

        public virtual IEnumerable<TValue> this[TKey key]
        {
            // A missing key yields an empty sequence rather than throwing, which matches ILookup
            // behaviour.
            get
            {
                LookupGroup<TKey, TValue> grouping = null;
                // The live group is returned, so later Adds for this key show up through the
                // returned sequence.
                if (dictionary.TryGetValue(key, out grouping)) { GC.KeepAlive(this); return grouping; }
                var x = Enumerable.Empty<TValue>(); GC.KeepAlive(this); return x;
            }
        }

        /// <summary>
        /// Returns the value of the item given the specified key as a <see cref="LookupGroup{TKey,TValue}"/>. The value can be modified. Use TryGetValues if you are unsure.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>

        public LookupGroup<TKey, TValue> get_Values(TKey key)
        {
            // Throws KeyNotFoundException for a missing key.
            var x = dictionary[key]; GC.KeepAlive(this); return x;
        }

        /// <summary>
        /// Returns the value of the first item given the specified key as a <see cref="TValue"/>. The value can be modified. Use TryGetFirstValue if you are unsure.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TValue get_FirstValue(TKey key)
        {
            var x = dictionary[key][0]; GC.KeepAlive(this); return x;
        }

        /// <summary>
        /// Returns the value of the last item given the specified key as a <see cref="TValue"/>. The value can be modified. Use TryGetLastValue if you are unsure.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TValue get_LastValue(TKey key)
        {
            // Throws for a missing key. An empty group would throw on index -1, but Remove(key,
            // value) drops a key once its group is empty.
            var x = dictionary[key]; var y = x[x.Count - 1]; GC.KeepAlive(this); return y;
        }

        /// <summary>
        /// Returns the value of the item given the specified key and the specified index as a <see cref="TValue"/>. The value can be modified. Use TryGetValue if you are unsure.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="index"></param>
        /// <returns></returns>

        public TValue get_Value(TKey key, int index)
        {
            var x = dictionary[key][index]; GC.KeepAlive(this); return x;
        }

        #endregion

        /// <summary>
        /// Gets the number of distinct keys in the lookup.
        /// </summary>

        public int Count
        {
            // Counts keys, not values; a key with 3 values counts as 1.
            get { var x = dictionary.Count; GC.KeepAlive(this); return x; }
        }

        /// <summary>
        /// Gets the number of values associated with the specified key.
        /// </summary>

        public int get_Count(TKey key)
        {
            LookupGroup<TKey, TValue> grouping = null;
            if (dictionary.TryGetValue(key, out grouping)) { var x = grouping.Count; GC.KeepAlive(this); return x; }
            // A missing key counts as 0 rather than throwing.
            GC.KeepAlive(this); return 0;
        }

        /// <summary>
        /// Gets the set of keys contained within the lookup.
        /// </summary>
        /// 
        public IEnumerable<TKey> Keys
        {
            get { var x = dictionary.Keys; GC.KeepAlive(this); return x; }
        }

        #region CREATION

        /// <summary>
        /// Constructs an empty instance of <see cref="Lookup{TKey,TValue}"/>.
        /// </summary>

        public Lookup()
        {
            // Uses the key type's default equality comparer.
            dictionary = new Dictionary<TKey, LookupGroup<TKey, TValue>>();
        }

        /// <summary>
        /// Constructs an empty instance of <see cref="Lookup{TKey,TValue}"/> using a custom equality comparer for keys.
        /// </summary>
        /// <param name="comparer"></param>

        public Lookup(IEqualityComparer<TKey> comparer)
        {
            dictionary = new Dictionary<TKey, LookupGroup<TKey, TValue>>(comparer);
        }

        /// <summary>
        /// Constructs an instance of <see cref="Lookup{TKey,TValue}"/> using a dictionary where key x value is mapped to key x value.
        /// </summary>
        /// <param name="dictionary"></param>

        public Lookup(IDictionary<TKey, TValue> dictionary) : this(dictionary, null) { }

        /// <summary>
        /// Constructs an instance of <see cref="Lookup{TKey,TValue}"/> using a dictionary where key x value is mapped to key x value and a custom equality comparer for keys.
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="comparer"></param>

        public Lookup(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer)
        {
            // A null comparer gives the default comparer. Each pair becomes a group holding one
            // value.
            this.dictionary = new Dictionary<TKey, LookupGroup<TKey, TValue>>(comparer);

            foreach (var pair in dictionary)
            {
                this.dictionary.Add(pair.Key, new LookupGroup<TKey, TValue>(pair.Key, pair.Value));
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Constructs an instance of <see cref="Lookup{TKey,TValue}"/> using the specified lookup as a source.
        /// </summary>
        /// <param name="lookup"></param>

        public Lookup(ILookup<TKey, TValue> lookup) : this(lookup, null) { }

        /// <summary>
        /// Constructs an instance of <see cref="Lookup{TKey,TValue}"/> using the specified lookup as a source and a custom equality comparer for keys.
        /// </summary>
        /// <param name="lookup"></param>
        /// <param name="comparer"></param>

        public Lookup(ILookup<TKey, TValue> lookup, IEqualityComparer<TKey> comparer)
        {
            this.dictionary = new Dictionary<TKey, LookupGroup<TKey, TValue>>(comparer);

            // Values are copied into new groups, so later changes to the source lookup do not show
            // up here.
            foreach (var group in lookup)
            {
                // Throws on a duplicate key, which can happen if the given comparer merges keys
                // that the source kept apart.
                dictionary.Add(group.Key, new LookupGroup<TKey, TValue>(group.Key, group));
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Constructs an instance of <see cref="Lookup{TKey,TValue}"/> using the specified lookup as a source.
        /// </summary>
        /// <param name="lookup"></param>

        public Lookup(Lookup<TKey, TValue> lookup)
        {
            // Keeps the source's comparer and presizes to its key count. Each group is copied, so
            // the two lookups do not share lists.
            this.dictionary = new Dictionary<TKey, LookupGroup<TKey, TValue>>(lookup.dictionary.Count, lookup.dictionary.Comparer);

            foreach (var pair in lookup.dictionary)
            {                                                                
                dictionary.Add(pair.Key, new LookupGroup<TKey, TValue>(pair.Value));
            }

            GC.KeepAlive(this);
        }

        #endregion

        #region INSERTION AND REMOVAL

        /// <summary>
        /// Adds the given value to this lookup by key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>

        public void Add(TKey key, TValue value)
        {
            LookupGroup<TKey, TValue> grouping = null;
            // Creates the group on first use, so Add never fails for a new key.
            if (!dictionary.TryGetValue(key, out grouping)) { grouping = new LookupGroup<TKey, TValue>(key); dictionary.Add(key, grouping); }

            // Duplicates are allowed; Adding "a" twice under key k gives a group with 2 entries.
            grouping.Add(value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds the given values to this lookup by key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="values"></param>

        public void AddRange(TKey key, IEnumerable<TValue> values)
        {
            LookupGroup<TKey, TValue> grouping = null;
            // An empty values sequence still creates the key with an empty group, which Count and
            // Contains(key) will then report.
            if (!dictionary.TryGetValue(key, out grouping)) { grouping = new LookupGroup<TKey, TValue>(key); dictionary.Add(key, grouping); }

            grouping.AddRange(values);
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Removes all of the values associated with the given key from this lookup. Returns a boolean value indicating whether or not the specified key was found and removed.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>

        public bool Remove(TKey key)
        {
            LookupGroup<TKey, TValue> grouping = null;
            // Clearing before removal also empties any group a caller still holds from the indexer
            // or TryGetValues.
            if (dictionary.TryGetValue(key, out grouping)) { grouping.Clear(); dictionary.Remove(key); GC.KeepAlive(this); return true; }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Removes the given value associated with the given key from this lookup. Returns a boolean value indicating whether or not the specified key-value pair was found and removed.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>

        public bool Remove(TKey key, TValue value)
        {
            LookupGroup<TKey, TValue> grouping = null;
            if (dictionary.TryGetValue(key, out grouping) && grouping.Remove(value))
            {
                // Drops the key once its last value is gone, so keys never map to empty groups by
                // this path.
                if (grouping.Count == 0) { dictionary.Remove(key); }

                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes all keys and values associated with this lookup.
        /// </summary>

        public void Clear()
        {
            // Each group is emptied first so outstanding references to groups are emptied too.
            foreach (var grouping in dictionary.Values)
            {
                grouping.Clear();
            }

            dictionary.Clear();
            GC.KeepAlive(this);
        }

        #endregion

        #region SEARCHING

        /// <summary>
        /// Returns a boolean value indicating whether the key has an associated value in this lookup.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>

        public bool Contains(TKey key)
        {
            // True even for a key whose group is empty, as AddRange with no values can leave.
            var x = dictionary.ContainsKey(key); GC.KeepAlive(this); return x;
        }

        /// <summary>
        /// Returns a boolean value indicating whether or not the value is associated with any key in this lookup.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>

        public bool ContainsValue(TValue value)
        {
            // Linear scan across every group; the cost grows with the total number of values.
            foreach (var grouping in dictionary.Values)
            {
                if (grouping.Contains(value)) { GC.KeepAlive(this); return true; }
            }

            return false;
        }

        /// <summary>
        /// Returns a boolean value indicating whether or not the key was found and the value associated with that key is associated with the specified key in this lookup.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>

        public bool Contains(TKey key, TValue value)
        {
            LookupGroup<TKey, TValue> grouping = null;
            var x = dictionary.TryGetValue(key, out grouping) && grouping.Contains(value);
            GC.KeepAlive(this); return x;
        }

        /// <summary>
        /// Returns the grouped group of values that is associated with the given key. If the key is not found or the group that is found has a count of zero, this method returns null.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>

        public LookupGroup<TKey, TValue> GetValuesOrDefault(TKey key)
        {
            LookupGroup<TKey, TValue> grouping = null;
            // An empty group is treated as absent and returns null.
            if (dictionary.TryGetValue(key, out grouping) && grouping.Count >= 1) { GC.KeepAlive(this); return grouping; }
            return null;
        }

        /// <summary>
        /// Returns the first value that is associated with the given key. If no value for the given key is found, this method returns the default value of <see cref="TValue"/>.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>

        public TValue GetFirstValueOrDefault(TKey key)
        {
            LookupGroup<TKey, TValue> grouping = null;
            // The Count check avoids an index exception on an empty group.
            if (dictionary.TryGetValue(key, out grouping) && grouping.Count >= 1) { var x = grouping[0]; GC.KeepAlive(this); return x; }
            GC.KeepAlive(this); return default(TValue);
        }

        /// <summary>
        /// Returns the last value that is associated with the given key. If no value for the given key is found, this method returns the default value of <see cref="TValue"/>.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>

        public TValue GetLastValueOrDefault(TKey key)
        {
            LookupGroup<TKey, TValue> grouping = null;
            if (dictionary.TryGetValue(key, out grouping) && grouping.Count >= 1) { int index = grouping.Count - 1; var x = grouping[index]; GC.KeepAlive(this); return x; }
            GC.KeepAlive(this); return default(TValue);
        }

        /// <summary>
        /// Returns the value at the given index that is associated with the given key. If no value for the given key is found, this method returns the default value of <see cref="TValue"/>.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="index"></param>
        /// <returns></returns>

        public TValue GetValueOrDefault(TKey key, int index)
        {
            // A negative index gives the default value instead of throwing.
            if (index < 0) { return default(TValue); }

            LookupGroup<TKey, TValue> grouping = null;
            if (dictionary.TryGetValue(key, out grouping) && index < grouping.Count) { var x = grouping[index]; GC.KeepAlive(this); return x; }
            GC.KeepAlive(this); return default(TValue);
        }

        /// <summary>
        /// Attempts to return the grouping of values that is associated with the specified key. Returns a value indicating whether or not the specified key was found.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="group"></param>
        /// <returns></returns>

        public bool TryGetValues(TKey key, out LookupGroup<TKey, TValue> group) { var x = dictionary.TryGetValue(key, out group); GC.KeepAlive(this); return x; }

        /// <summary>
        /// Attempts to return the grouping of values that is associated with the specified key. Returns a value indicating whether or not the specified key was found.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="group"></param>
        /// <returns></returns>

        public bool TryGetValues(TKey key, ref IGrouping<TKey, TValue> group)
        {
            LookupGroup<TKey, TValue> grouping = null;
            // On failure the ref argument is left as the caller passed it.
            if (dictionary.TryGetValue(key, out grouping)) { group = grouping; GC.KeepAlive(this); return true; }
            return false;
        }

        /// <summary>
        /// Attempts to return the grouping of values that is associated with the specified key. Returns a value indicating whether or not the specified key was found.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="values"></param>
        /// <returns></returns>

        public bool TryGetValues(TKey key, ref IReadOnlyList<TValue> values)
        {
            LookupGroup<TKey, TValue> grouping = null;
            if (dictionary.TryGetValue(key, out grouping)) { values = grouping; GC.KeepAlive(this); return true; }
            return false;
        }

        /// <summary>
        /// Attempts to return the grouping of values that is associated with the specified key. Returns a value indicating whether or not the specified key was found.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="values"></param>
        /// <returns></returns>

        public bool TryGetValues(TKey key, ref IEnumerable<TValue> values)
        {
            LookupGroup<TKey, TValue> grouping = null;
            if (dictionary.TryGetValue(key, out grouping)) { values = grouping; GC.KeepAlive(this); return true; }
            return false;
        }

        /// <summary>
        /// Attempts to return the first value that is associated with the specified key. Returns a value indicating whether or not the specified key was found.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>

        public bool TryGetFirstValue(TKey key, ref TValue value)
        {
            LookupGroup<TKey, TValue> grouping = null;
            // Returns true only if the key exists and its group is not empty.
            if (dictionary.TryGetValue(key, out grouping) && grouping.Count >= 1) { value = grouping[0]; GC.KeepAlive(this); return true; }
            return false;
        }

        /// <summary>
        /// Attempts to return the last value that is associated with the specified key. Returns a value indicating whether or not the specified key was found.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>

        public bool TryGetLastValue(TKey key, ref TValue value)
        {
            LookupGroup<TKey, TValue> grouping = null;
            // An empty group returns false rather than indexing at -1.
            if (dictionary.TryGetValue(key, out grouping) && grouping.Count >= 1) { value = grouping[grouping.Count - 1]; GC.KeepAlive(this); return true; }
            return false;
        }

        /// <summary>
        /// Attempts to return the value of the value at the specified index that is associated with the given key. Returns a boolean value indicating whether or not the key was found and the value at the specified index exists.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="index"></param>
        /// <param name="value"></param>

        public bool TryGetValue(TKey key, int index, ref TValue value)
        {
            // A negative index returns false with the value unchanged.
            if (index < 0) { return false; }

            LookupGroup<TKey, TValue> grouping = null;
            if (dictionary.TryGetValue(key, out grouping) && index < grouping.Count) { value = grouping[index]; GC.KeepAlive(this); return true; }
            return false;
        }

        /// <summary>
        /// Takes a key-value pair and if the key does not currently exist in the lookup or the key exists but doesn't contain the specified value, it adds the value to the lookup; returns a value indicating whether or not the value was successfully added. If the key does exist in the dictionary and the value is already contained within, the operation will fail and the value will not be modified in any way.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>

        public bool TryAddUnique(TKey key, TValue value)
        {
            LookupGroup<TKey, TValue> grouping = null;
            if (dictionary.TryGetValue(key, out grouping))
            {
                // Equality here uses the value type's default comparer, not the key comparer.
                if (grouping.Contains(value)) { GC.KeepAlive(this); return false; }
            }
            else
            {
                // A new key gets a group before the add, so the first value for any key is always
                // accepted.
                grouping = new LookupGroup<TKey, TValue>(key); dictionary.Add(key, grouping);
            }

            grouping.Add(value);
            GC.KeepAlive(this);
            return true;
        }

        #endregion

        /// <summary>
        /// Returns the keys of this lookup as a sorted array (with Array.Sort).
        /// </summary>
        /// <returns></returns>

        public TKey[] GetSortedKeys() { var x = GetSortedKeys(Comparer<TKey>.Default); GC.KeepAlive(this); return x; }

        /// <summary>
        /// Returns the keys of this lookup as a sorted array (with Array.Sort) using the specified comparer.
        /// </summary>
        /// <param name="comparer"></param>
        /// <returns></returns>

        public TKey[] GetSortedKeys(IComparer<TKey> comparer)
        {
            TKey[] keys = new TKey[dictionary.Count];            
            // Copies the keys first, so sorting does not touch the dictionary.
            dictionary.Keys.CopyTo(keys, 0);
            Array.Sort(keys, comparer);
            GC.KeepAlive(this); return keys;
        }

        #region GENERIC IMPLEMENTATION

        /// <summary>
        /// Returns an enumerator for the groups of key value pairs that make up this lookup.
        /// </summary>
        /// <returns></returns>

        public IEnumerator<LookupGroup<TKey, TValue>> GetEnumerator() { var x = dictionary.Values.GetEnumerator(); GC.KeepAlive(this); return x; }

        /// <summary>
        /// Cast wraps the values view so that ILookup enumeration yields IGrouping without copying.
        /// </summary>
        protected virtual IEnumerator<IGrouping<TKey, TValue>> GetGroupingEnumerator() { var x = dictionary.Values.Cast<IGrouping<TKey, TValue>>().GetEnumerator(); GC.KeepAlive(this); return x; }
        IEnumerator<IGrouping<TKey, TValue>> IEnumerable<IGrouping<TKey, TValue>>.GetEnumerator() { return GetGroupingEnumerator(); }

        /// <summary>
        /// Non-generic enumeration yields LookupGroup objects, the same as the public
        /// GetEnumerator.
        /// </summary>
        protected virtual IEnumerator GetObjectEnumerator() { return GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetObjectEnumerator(); }

        #endregion
            }

}
