using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;

namespace ValleLia.Tools
{
    /// <summary>
    /// One key with an ordered list of values; duplicates are kept and insertion order is
    /// preserved. Only code in this assembly can change it, because the mutators are internal.
    /// </summary>
    [Serializable]
    public class LookupGroup<TKey, TValue> : IGrouping<TKey, TValue>, IReadOnlyList<TValue>
    {
        private TKey key;
        private List<TValue> values;

        /// <summary>
        /// Gets the key of the lookup grouping.
        /// </summary>

        public virtual TKey Key { get { return key; } }

        /// <summary>
        /// Gets the value of the lookup grouping at the given index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>

        public virtual TValue this[int index] { get { var x = values[index]; GC.KeepAlive(this); return x; } }

        /// <summary>
        /// Gets the number of values in the lookup grouping.
        /// </summary>

        public virtual int Count { get { var x = values.Count; GC.KeepAlive(this); return x; } }          


        #region CREATION

        /// <summary>
        /// Starts empty; Lookup creates groups this way and then adds to them.
        /// </summary>
        internal LookupGroup(TKey key)
        {
            this.key = key;
            this.values = new List<TValue>();
        }

        internal LookupGroup(TKey key, TValue value)
        {
            this.key = key;
            this.values = new List<TValue>();
            this.values.Add(value); GC.KeepAlive(this);
        }

        internal LookupGroup(TKey key, IEnumerable<TValue> values)
        {
            this.key = key;
            this.values = new List<TValue>();
            this.values.AddRange(values); GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies the value list, so changes to the copy do not affect the source group. The values
        /// themselves are shared.
        /// </summary>
        internal LookupGroup(LookupGroup<TKey, TValue> grouping)
        {
            key = grouping.key;
            values = new List<TValue>();
            values.AddRange(grouping.values); GC.KeepAlive(this);
        }

        #endregion

        /// <summary>
        /// Returns the values of this grouping as a sorted array (with Array.Sort).
        /// </summary>
        /// <returns></returns>

        public TValue[] GetSortedValues() { var x = GetSortedValues(Comparer<TValue>.Default); GC.KeepAlive(this); return x; }

        /// <summary>
        /// Returns the values of this grouping as a sorted array (with Array.Sort) using the specified comparer.
        /// </summary>
        /// <param name="comparer"></param>
        /// <returns></returns>

        public TValue[] GetSortedValues(IComparer<TValue> comparer)
        {
            // Sorts a copy, so the stored insertion order is left unchanged.
            TValue[] values = new TValue[this.values.Count];         
            this.values.CopyTo(values);
            Array.Sort(values, comparer);
            GC.KeepAlive(this); return values;
        }

        /// <summary>
        /// Adds the given value to this grouping.
        /// </summary>
        /// <param name="value"></param>

        internal void Add(TValue value) { values.Add(value); GC.KeepAlive(this); }

        /// <summary>
        /// Adds the given values to this grouping.
        /// </summary>
        /// <param name="values"></param>

        internal void AddRange(IEnumerable<TValue> values) { this.values.AddRange(values); GC.KeepAlive(this); }

        /// <summary>
        /// Remove the specified item from this grouping.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>

        internal bool Remove(TValue value) { var x = values.Remove(value); GC.KeepAlive(this); return x; } 

        /// <summary>
        /// Removes all values from this grouping.
        /// </summary>

        internal void Clear() { values.Clear(); GC.KeepAlive(this); }

        /// <summary>
        /// Determines whether this grouping contains the specified value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
                        
        internal bool Contains(TValue value) { var x = values.Contains(value); GC.KeepAlive(this); return x; }


        /// <summary>
        /// Returns an enumerator for the values in this grouping.
        /// </summary>
        /// <returns></returns>

        public virtual IEnumerator<TValue> GetEnumerator() { var x = values.GetEnumerator(); GC.KeepAlive(this); return x; }

        /// <summary>
        /// The non-generic enumerator forwards to the generic one so both walk the same list.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
