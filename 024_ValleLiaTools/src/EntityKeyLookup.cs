/*
 * Wraps a lookup keyed by EntityKey so callers can reach its groups with raw numeric IDs instead
 * of building keys themselves. Each indexer and method builds an EntityKey from one of three ID
 * shapes (an entity ID alone, an external ID with an entity ID, or one 64-bit full ID), forwards
 * it to the base member of the same purpose and returns that result unchanged. The constructors
 * turn lookups and dictionaries keyed by uint or ulong into this type by passing each group or
 * pair through the Add and AddRange overloads. The static Create builds one from a key selector.
 * The class keeps no state of its own, so all storage and grouping rules come from the base
 * Lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace ValleLia.Tools
{
    /// <summary>
    /// Serializable only marks this type for runtime serialization. Overloads that differ only by
    /// uint versus ulong are chosen by the static type of the argument, so the caller's variable
    /// type decides which EntityKey constructor runs.
    /// </summary>
    [Serializable]
    public class EntityKeyLookup<T>: Lookup<EntityKey, T>
    {
        /// <summary>
        /// Virtual, so a subclass can change how the entity-only key is resolved. A uint argument
        /// or a non-negative int constant binds here rather than to the ulong indexer, because uint
        /// is the better conversion. So lookup[5] builds EntityKey(5u), while lookup[5UL] goes to
        /// the full-ID indexer.
        /// </summary>
        public virtual IEnumerable<T> this[uint entityID] {
            get {
                var _ek = new EntityKey(entityID);
                var o = base[_ek];
                // KeepAlive keeps this instance reachable until the base call has returned. It has
                // no other effect, so the value in o is returned as the base produced it. The same
                // call closes every forwarding member below.
                System.GC.KeepAlive(this);
                return o;
            }
        }

        /// <summary>
        /// Builds the key from the pair, with the external ID first and the entity ID second.
        /// Swapping the two arguments compiles without error, because both are uint, but it
        /// produces a different key.
        /// </summary>
        public virtual IEnumerable<T> this[uint externalID, uint entityID] {
            get {
                var _ek = new EntityKey(externalID, entityID);
                var o = base[_ek];
                System.GC.KeepAlive(this);
                return o;
            }
        }

        /// <summary>
        /// Reached only when the argument is typed ulong, for example a variable declared ulong or
        /// a literal with a UL suffix. A uint argument goes to the entity-only indexer instead,
        /// even when the number is the same.
        /// </summary>
        public virtual IEnumerable<T> this[ulong fullID] {
            get {
                var _ek = new EntityKey(fullID);
                var o = base[_ek];
                System.GC.KeepAlive(this);
                return o;
            }
        }

        /// <summary>
        /// Returns the base group object for the key. How a missing key is handled depends on
        /// base.get_Values, and GetValuesOrDefault and TryGetValues are the alternatives below.
        /// </summary>
        public LookupGroup<EntityKey, T> get_Values(uint entityID) {
            var _ek = new EntityKey(entityID);
            var o = base.get_Values(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        public LookupGroup<EntityKey, T> get_Values(uint externalID, uint entityID) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.get_Values(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        public LookupGroup<EntityKey, T> get_Values(ulong fullID) {
            var _ek = new EntityKey(fullID);
            var o = base.get_Values(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// Returns the first value of the key's group as the base orders it, with the same
        /// key-building rules as the indexers.
        /// </summary>
        public T get_FirstValue(uint entityID) {
            var _ek = new EntityKey(entityID);
            var o = base.get_FirstValue(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        public T get_FirstValue(uint externalID, uint entityID) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.get_FirstValue(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        public T get_FirstValue(ulong fullID) {
            var _ek = new EntityKey(fullID);
            var o = base.get_FirstValue(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// Mirror of get_FirstValue, taking the last value of the group instead.
        /// </summary>
        public T get_LastValue(uint entityID) {
            var _ek = new EntityKey(entityID);
            var o = base.get_LastValue(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        public T get_LastValue(uint externalID, uint entityID) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.get_LastValue(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        public T get_LastValue(ulong fullID) {
            var _ek = new EntityKey(fullID);
            var o = base.get_LastValue(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// The index is passed through unchecked, so both the range and the numbering come from
        /// base.get_Value.
        /// </summary>
        public T get_Value(uint entityID, int index) {
            var _ek = new EntityKey(entityID);
            var o = base.get_Value(_ek, index);
            System.GC.KeepAlive(this);
            return o;
        }

        public T get_Value(uint externalID, uint entityID, int index) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.get_Value(_ek, index);
            System.GC.KeepAlive(this);
            return o;
        }

        public T get_Value(ulong fullID, int index) {
            var _ek = new EntityKey(fullID);
            var o = base.get_Value(_ek, index);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// Creates an empty lookup, which Create fills afterwards.
        /// </summary>
        public EntityKeyLookup() {
        }

        /// <summary>
        /// Copies nothing itself: the source lookup goes straight to the base constructor, which
        /// keeps its EntityKey keys as they are.
        /// </summary>
        public EntityKeyLookup(ILookup<EntityKey, T> lookup): base(lookup) {
        }

        /// <summary>
        /// Each grouping's uint key becomes an entity-only key, and all its values are added under
        /// it in one AddRange call. Groups go in the order the source enumerates them. If the
        /// source throws part way through, the constructor fails and no object is returned.
        /// </summary>
        public EntityKeyLookup(ILookup<uint, T> lookup) {
            foreach(IGrouping<uint, T> grouping in lookup)
                AddRange(grouping.Key, grouping);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Puts every group under the same externalID. For example, externalID 7 with groups 1 and
        /// 2 gives the keys (7, 1) and (7, 2).
        /// </summary>
        public EntityKeyLookup(uint externalID, ILookup<uint, T> lookup) {
            foreach(IGrouping<uint, T> grouping in lookup)
                AddRange(externalID, grouping.Key, grouping);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// grouping.Key is ulong here, so AddRange binds to the full-ID overload and each group is
        /// added under a key built from that 64-bit value.
        /// </summary>
        public EntityKeyLookup(ILookup<ulong, T> lookup) {
            foreach(IGrouping<ulong, T> grouping in lookup)
                AddRange(grouping.Key, grouping);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Hands the dictionary to the base constructor unchanged, so each EntityKey entry becomes
        /// one value under its key.
        /// </summary>
        public EntityKeyLookup(IDictionary<EntityKey, T> dictionary): base(dictionary) {
        }

        /// <summary>
        /// Each pair adds one value through Add(uint, T). Because a dictionary holds each key at
        /// most once, every resulting group starts with a single value.
        /// </summary>
        public EntityKeyLookup(IDictionary<uint, T> dictionary) {
            foreach(KeyValuePair<uint, T> pair in dictionary)
                Add(pair.Key, pair.Value);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// As in the lookup version, externalID is combined with every dictionary key, so all
        /// entries share the same external part.
        /// </summary>
        public EntityKeyLookup(uint externalID, IDictionary<uint, T> dictionary) {
            foreach(KeyValuePair<uint, T> pair in dictionary)
                Add(externalID, pair.Key, pair.Value);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// The pair keys are ulong, so each entry goes through Add(ulong, T) and the full-ID key
        /// constructor.
        /// </summary>
        public EntityKeyLookup(IDictionary<ulong, T> dictionary) {
            foreach(KeyValuePair<ulong, T> pair in dictionary)
                Add(pair.Key, pair.Value);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends one value under the entity-only key. Whether an existing group gets a new value
        /// or a new group is started is left to base.Add.
        /// </summary>
        public void Add(uint entityID, T value) {
            var _ek = new EntityKey(entityID);
            base.Add(_ek, value);
            System.GC.KeepAlive(this);
        }

        public void Add(uint externalID, uint entityID, T value) {
            var _ek = new EntityKey(externalID, entityID);
            base.Add(_ek, value);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Typed ulong on purpose, so that passing a uint variable picks Add(uint, T) instead. Keep
        /// this in mind when the ID comes from a narrower field.
        /// </summary>
        public void Add(ulong fullID, T value) {
            var _ek = new EntityKey(fullID);
            base.Add(_ek, value);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Hands the whole sequence to base.AddRange under one key, so it is not split into several
        /// Add calls here.
        /// </summary>
        public void AddRange(uint entityID, IEnumerable<T> values) {
            var _ek = new EntityKey(entityID);
            base.AddRange(_ek, values);
            System.GC.KeepAlive(this);
        }

        public void AddRange(uint externalID, uint entityID, IEnumerable<T> values) {
            var _ek = new EntityKey(externalID, entityID);
            base.AddRange(_ek, values);
            System.GC.KeepAlive(this);
        }

        public void AddRange(ulong fullID, IEnumerable<T> values) {
            var _ek = new EntityKey(fullID);
            base.AddRange(_ek, values);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// MarshalAs U1 marshals the bool result as a single byte when the method is called from
        /// native code, and it has no effect on managed callers. The result is whatever base.Remove
        /// reports for removing the key.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Remove(uint entityID) {
            EntityKey _ek = new EntityKey(entityID);
            bool _o;
            _o = base.Remove(_ek);
            System.GC.KeepAlive(this);
            return _o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Remove(uint externalID, uint entityID) {
            EntityKey _ek = new EntityKey(externalID, entityID);
            bool _o;
            _o = base.Remove(_ek);
            System.GC.KeepAlive(this);
            return _o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Remove(ulong fullID) {
            EntityKey _ek = new EntityKey(fullID);
            bool _o;
            _o = base.Remove(_ek);
            System.GC.KeepAlive(this);
            return _o;
        }

        /// <summary>
        /// This overload removes one value from the key's group rather than the whole key. The true
        /// or false result comes from base.Remove(key, value).
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Remove(uint entityID, T value) {
            EntityKey _ek = new EntityKey(entityID);
            bool _o;
            _o = base.Remove(_ek, value);
            System.GC.KeepAlive(this);
            return _o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Remove(uint externalID, uint entityID, T value) {
            EntityKey _ek = new EntityKey(externalID, entityID);
            bool _o;
            _o = base.Remove(_ek, value);
            System.GC.KeepAlive(this);
            return _o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Remove(ulong fullID, T value) {
            EntityKey _ek = new EntityKey(fullID);
            bool _o;
            _o = base.Remove(_ek, value);
            System.GC.KeepAlive(this);
            return _o;
        }

        /// <summary>
        /// Named ContainsKey, but it forwards to base.Contains with the key only, which tests for
        /// the key's presence and not for any particular value.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsKey(uint entityID) {
            EntityKey _ek = new EntityKey(entityID);
            bool _o;
            _o = base.Contains(_ek);
            System.GC.KeepAlive(this);
            return _o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsKey(uint externalID, uint entityID) {
            EntityKey _ek = new EntityKey(externalID, entityID);
            bool _o;
            _o = base.Contains(_ek);
            System.GC.KeepAlive(this);
            return _o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsKey(ulong fullID) {
            EntityKey _ek = new EntityKey(fullID);
            bool _o;
            _o = base.Contains(_ek);
            System.GC.KeepAlive(this);
            return _o;
        }

        /// <summary>
        /// Checks for a specific value under the key. Value equality is decided by
        /// base.Contains(key, value).
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(uint entityID, T value) {
            EntityKey _ek = new EntityKey(entityID);
            bool _o;
            _o = base.Contains(_ek, value);
            System.GC.KeepAlive(this);
            return _o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(uint externalID, uint entityID, T value) {
            EntityKey _ek = new EntityKey(externalID, entityID);
            bool _o;
            _o = base.Contains(_ek, value);
            System.GC.KeepAlive(this);
            return _o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(ulong fullID, T value) {
            EntityKey _ek = new EntityKey(fullID);
            bool _o;
            _o = base.Contains(_ek, value);
            System.GC.KeepAlive(this);
            return _o;
        }

        /// <summary>
        /// Lets the base decide what default group to return when the key is absent, instead of
        /// relying on get_Values.
        /// </summary>
        public LookupGroup<EntityKey, T> GetValuesOrDefault(uint entityID) {
            var _ek = new EntityKey(entityID);
            var o = base.GetValuesOrDefault(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        public LookupGroup<EntityKey, T> GetValuesOrDefault(uint externalID, uint entityID) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.GetValuesOrDefault(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        public LookupGroup<EntityKey, T> GetValuesOrDefault(ulong fullID) {
            var _ek = new EntityKey(fullID);
            var o = base.GetValuesOrDefault(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// Returns the first value, or the base default when there is nothing to take.
        /// </summary>
        public T GetFirstValueOrDefault(uint entityID) {
            var _ek = new EntityKey(entityID);
            var o = base.GetFirstValueOrDefault(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        public T GetFirstValueOrDefault(uint externalID, uint entityID) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.GetFirstValueOrDefault(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        public T GetFirstValueOrDefault(ulong fullID) {
            var _ek = new EntityKey(fullID);
            var o = base.GetFirstValueOrDefault(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// Last-value counterpart of GetFirstValueOrDefault, with the same three key shapes.
        /// </summary>
        public T GetLastValueOrDefault(uint entityID) {
            var _ek = new EntityKey(entityID);
            var o = base.GetLastValueOrDefault(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        public T GetLastValueOrDefault(uint externalID, uint entityID) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.GetLastValueOrDefault(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        public T GetLastValueOrDefault(ulong fullID) {
            var _ek = new EntityKey(fullID);
            var o = base.GetLastValueOrDefault(_ek);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// The index goes through unchecked, and the base defines what counts as out of range and
        /// which default is returned.
        /// </summary>
        public T GetValueOrDefault(uint entityID, int index) {
            var _ek = new EntityKey(entityID);
            var o = base.GetValueOrDefault(_ek, index);
            System.GC.KeepAlive(this);
            return o;
        }

        public T GetValueOrDefault(uint externalID, uint entityID, int index) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.GetValueOrDefault(_ek, index);
            System.GC.KeepAlive(this);
            return o;
        }

        public T GetValueOrDefault(ulong fullID, int index) {
            var _ek = new EntityKey(fullID);
            var o = base.GetValueOrDefault(_ek, index);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// The caller's variable is taken by ref but passed to the base as out. The language
        /// therefore requires the base to assign it, so the caller's earlier value is overwritten
        /// whether the key is found or not.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetValues(uint entityID, ref LookupGroup<EntityKey, T> group) {
            var _ek = new EntityKey(entityID);
            var o = base.TryGetValues(_ek, out group);
            System.GC.KeepAlive(this);
            return o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetValues(uint externalID, uint entityID, ref LookupGroup<EntityKey, T> group) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.TryGetValues(_ek, out group);
            System.GC.KeepAlive(this);
            return o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetValues(ulong fullID, ref LookupGroup<EntityKey, T> group) {
            var _ek = new EntityKey(fullID);
            var o = base.TryGetValues(_ek, out group);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// Unlike the LookupGroup overloads, this one passes group by ref, so whether the caller's
        /// value survives a miss depends on base.TryGetValues.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetValues(uint entityID, ref IGrouping<EntityKey, T> group) {
            var _ek = new EntityKey(entityID);
            var o = base.TryGetValues(_ek, ref group);
            System.GC.KeepAlive(this);
            return o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetValues(uint externalID, uint entityID, ref IGrouping<EntityKey, T> group) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.TryGetValues(_ek, ref group);
            System.GC.KeepAlive(this);
            return o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetValues(ulong fullID, ref IGrouping<EntityKey, T> group) {
            var _ek = new EntityKey(fullID);
            var o = base.TryGetValues(_ek, ref group);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// Returns the key's values as a read-only list through a ref parameter. The success flag
        /// comes from the base.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetValues(uint entityID, ref IReadOnlyList<T> values) {
            var _ek = new EntityKey(entityID);
            var o = base.TryGetValues(_ek, ref values);
            System.GC.KeepAlive(this);
            return o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetValues(uint externalID, uint entityID, ref IReadOnlyList<T> values) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.TryGetValues(_ek, ref values);
            System.GC.KeepAlive(this);
            return o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetValues(ulong fullID, ref IReadOnlyList<T> values) {
            var _ek = new EntityKey(fullID);
            var o = base.TryGetValues(_ek, ref values);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// The ref value is filled by base.TryGetFirstValue. Check the returned bool before using
        /// it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetFirstValue(uint entityID, ref T value) {
            var _ek = new EntityKey(entityID);
            var o = base.TryGetFirstValue(_ek, ref value);
            System.GC.KeepAlive(this);
            return o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetFirstValue(uint externalID, uint entityID, ref T value) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.TryGetFirstValue(_ek, ref value);
            System.GC.KeepAlive(this);
            return o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetFirstValue(ulong fullID, ref T value) {
            var _ek = new EntityKey(fullID);
            var o = base.TryGetFirstValue(_ek, ref value);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// Last-value counterpart of TryGetFirstValue, with the same ref handling.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetLastValue(uint entityID, ref T value) {
            var _ek = new EntityKey(entityID);
            var o = base.TryGetLastValue(_ek, ref value);
            System.GC.KeepAlive(this);
            return o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetLastValue(uint externalID, uint entityID, ref T value) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.TryGetLastValue(_ek, ref value);
            System.GC.KeepAlive(this);
            return o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetLastValue(ulong fullID, ref T value) {
            var _ek = new EntityKey(fullID);
            var o = base.TryGetLastValue(_ek, ref value);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// Combines the index lookup with a success flag. The key is built first, and the base
        /// decides how an invalid index is reported.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetValue(uint entityID, int index, ref T value) {
            var _ek = new EntityKey(entityID);
            var o = base.TryGetValue(_ek, index, ref value);
            System.GC.KeepAlive(this);
            return o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetValue(uint externalID, uint entityID, int index, ref T value) {
            var _ek = new EntityKey(externalID, entityID);
            var o = base.TryGetValue(_ek, index, ref value);
            System.GC.KeepAlive(this);
            return o;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetValue(ulong fullID, int index, ref T value) {
            var _ek = new EntityKey(fullID);
            var o = base.TryGetValue(_ek, index, ref value);
            System.GC.KeepAlive(this);
            return o;
        }

        /// <summary>
        /// Builds a new lookup by calling keySelector once per value, in enumeration order. Each
        /// value is added under the key the selector returns for it. An empty sequence gives an
        /// empty lookup. If the selector or the enumeration throws, the partly filled lookup is
        /// never returned.
        /// </summary>
        public static EntityKeyLookup<T> Create(IEnumerable<T> values, Func<T, EntityKey> keySelector) {
            var o = new EntityKeyLookup<T>();
            foreach(T value in values) {
                // The selector returns a finished EntityKey, so none of the uint or ulong
                // conversions run here. Two values with equal keys end up in the same group.
                EntityKey key = keySelector(value);
                o.Add(key, value);
            }
            return o;
        }
    }
}
