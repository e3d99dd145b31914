/*
 * Records whether each entity key, made of an external ID and an entity ID, is marked single,
 * double or neither, using two key sets. SetState moves a key between the sets so it ends up in at
 * most one of them, and the query methods check the single set before the double set. Keys,
 * SingleKeys and DoubleKeys expose read-only views that go back to this object's fields on each
 * call, so they stay valid when ReplaceExternalEntityIDs, CopyTo or Read installs new sets. Read
 * and Write store the sets as two UInt64 arrays under the given key with an S or D suffix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using ValleLia.Tools;

namespace ValleLia.Drawing
{
    [Serializable]
    public sealed class ExternalDoubleSingleStatus : IEquatable<ExternalDoubleSingleStatus>
    {
        /// <summary>
        /// Membership in these two sets is the whole of the state; a key in neither set is Unset.
        /// </summary>
        private EntityKeySet singleEntityKeys;
        private EntityKeySet doubleEntityKeys;

        /// <summary>
        /// The views are created lazily and are not serialized, so a deserialized instance rebuilds
        /// them on first access.
        /// </summary>
        [NonSerialized]
        private KeyCollection keyCollection;
        [NonSerialized]
        private KeyCollection singleKeyCollection;
        [NonSerialized]
        private KeyCollection doubleKeyCollection;

        public ExternalDoubleSingleStatus()
        {
            singleEntityKeys = new EntityKeySet();
            doubleEntityKeys = new EntityKeySet();
        }

        /// <summary>
        /// This is the sum of both sets; when keys are only set through SetState, each key is
        /// counted once because SetState keeps a key in at most one set.
        /// </summary>
        public int Count
        {
            get { return SingleCount + DoubleCount; }
        }

        public int SingleCount
        {
            get
            {
                int value = singleEntityKeys.Count;
                GC.KeepAlive(this);
                return value;
            }
        }
        public int DoubleCount
        {
            get
            {
                int value = doubleEntityKeys.Count;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// The two flags tell the view which sets to include: this property includes both, and the
        /// next two include only the single set or only the double set.
        /// </summary>
        public KeyCollection Keys
        {
            get
            {
                if (keyCollection is null)
                    keyCollection = new KeyCollection(this, true, true); return keyCollection;
            }
        }
        public KeyCollection SingleKeys
        {
            get
            {
                if (singleKeyCollection is null)
                    singleKeyCollection = new KeyCollection(this, true, false); return singleKeyCollection;
            }
        }
        public KeyCollection DoubleKeys
        {
            get
            {
                if (doubleKeyCollection is null)
                    doubleKeyCollection = new KeyCollection(this, false, true); return doubleKeyCollection;
            }
        }

        /// <summary>
        /// Builds the key from its two IDs and passes it to the EntityKey overload; the other
        /// ID-pair overloads below work the same way.
        /// </summary>
        public ExternalDoubleSingleState GetState(uint externalID, uint entityID)
        {
            EntityKey entityKey = new EntityKey(externalID, entityID);
            var value = GetState(entityKey);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// The single set is checked first, so a key present in both sets, which Read can produce,
        /// reports Single.
        /// </summary>
        public ExternalDoubleSingleState GetState(EntityKey entityKey)
        {
            if (singleEntityKeys.Contains(entityKey))
            {
                GC.KeepAlive(this);
                return ExternalDoubleSingleState.Single;
            }
            else
            if (doubleEntityKeys.Contains(entityKey))
            {
                GC.KeepAlive(this);
                return ExternalDoubleSingleState.Double;
            }
            return ExternalDoubleSingleState.Unset;
        }

        public void SetState(uint externalID, uint entityID, ExternalDoubleSingleState state)
        {
            EntityKey entityKey = new EntityKey(externalID, entityID);
            SetState(entityKey, state);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Single is added after removing the key from the double set. Any other state clears
        /// Single, then adds the key to Double or removes it from Double. Unset therefore clears
        /// both sets.
        /// </summary>
        public void SetState(EntityKey entityKey, ExternalDoubleSingleState state)
        {
            // The key is removed from the other set before it is added or cleared, which keeps the
            // two sets disjoint for every key passed through here.
            if (state == ExternalDoubleSingleState.Single)
            {
                doubleEntityKeys.Remove(entityKey);
                singleEntityKeys.Add(entityKey);
            }
            else
            {
                singleEntityKeys.Remove(entityKey);
                if (state == ExternalDoubleSingleState.Double)
                    doubleEntityKeys.Add(entityKey);
                else
                    doubleEntityKeys.Remove(entityKey);
            }
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsUnset(uint externalID, uint entityID)
        {
            bool value;
            EntityKey entityKey = new EntityKey(externalID, entityID);
            value = IsUnset(entityKey);
            GC.KeepAlive(this);
            return value;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsUnset(EntityKey entityKey)
        {
            // Returns true only when the key is in neither set.
            if (!singleEntityKeys.Contains(entityKey))
            {
                bool f = doubleEntityKeys.Contains(entityKey);
                GC.KeepAlive(this);
                return !f;
            }
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSingle(uint externalID, uint entityID)
        {
            bool value = singleEntityKeys.Contains(new EntityKey(externalID, entityID));
            GC.KeepAlive(this);
            GC.KeepAlive(this);
            return value;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSingle(EntityKey entityKey)
        {
            bool value = singleEntityKeys.Contains(entityKey);
            GC.KeepAlive(this);
            return value;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDouble(uint externalID, uint entityID)
        {
            bool value = doubleEntityKeys.Contains(new EntityKey(externalID, entityID));
            GC.KeepAlive(this);
            GC.KeepAlive(this);
            return value;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDouble(EntityKey entityKey)
        {
            bool value = doubleEntityKeys.Contains(entityKey);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// Applies RemoveByExternalID to both sets, so keys of that external ID lose their state
        /// whichever state it was.
        /// </summary>
        public void Clear(uint externalID)
        {
            singleEntityKeys.RemoveByExternalID(externalID);
            doubleEntityKeys.RemoveByExternalID(externalID);
            GC.KeepAlive(this);
        }

        public void Clear()
        {
            singleEntityKeys.Clear();
            doubleEntityKeys.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Rebuilds both sets from array snapshots. Keys of other external IDs are copied
        /// unchanged. Keys of externalID keep their state under the mapped entity ID, and those
        /// with no entry in replaceIDs are dropped. With externalID 5, keys (5,10), (5,11), (6,10)
        /// and replaceIDs {10→20}, the result is (5,20) and (6,10).
        /// </summary>
        public void ReplaceExternalEntityIDs(uint externalID, UInt32Dictionary replaceIDs)
        {
            EntityKeySet newSingleEntityKeys = new EntityKeySet();
            foreach (var entityKey in singleEntityKeys.ToArray())
            {
                if (entityKey.ExternalID == externalID)
                {
                    if (replaceIDs.TryGetValue(entityKey.EntityID, out uint newEntityID))
                        newSingleEntityKeys.Add(entityKey.ExternalID, newEntityID);
                }
                else
                    newSingleEntityKeys.Add(entityKey.ExternalID, entityKey.EntityID);
            }
            // A new set is assigned instead of editing the old one in place; the key views read
            // this field on each call and see the new set, but an enumerator already obtained
            // keeps the old one.
            singleEntityKeys = newSingleEntityKeys;

            EntityKeySet newDoubleEntityKeys = new EntityKeySet();
            foreach (var entityKey in doubleEntityKeys.ToArray())
            {
                if (entityKey.ExternalID == externalID)
                {
                    if (replaceIDs.TryGetValue(entityKey.EntityID, out uint newEntityID))
                        newDoubleEntityKeys.Add(entityKey.ExternalID, newEntityID);
                }
                else
                    newDoubleEntityKeys.Add(entityKey.ExternalID, entityKey.EntityID);
            }
            doubleEntityKeys = newDoubleEntityKeys;
        }
        public void Remove(EntityKey entityKey)
        {
            singleEntityKeys.Remove(entityKey);
            doubleEntityKeys.Remove(entityKey);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Two nulls compare equal, and a null compared with a non-null compares unequal.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        static public bool Equals(ExternalDoubleSingleStatus status1, ExternalDoubleSingleStatus status2)
        {
            if (status1 is null)
                return status2 is null;
            return status1.Equals(status2);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Equals(ExternalDoubleSingleStatus obj)
        {
            if (obj is null)
                return false;
            // The order of keys does not matter: both sets must hold the same members, and they
            // are compared set by set.
            if (!obj.singleEntityKeys.SetEquals(singleEntityKeys))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!obj.doubleEntityKeys.SetEquals(doubleEntityKeys))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public sealed override bool Equals(object obj)
            => Equals(obj as ExternalDoubleSingleStatus);
        public ExternalDoubleSingleStatus Clone()
        {
            // CopyTo gives the clone new sets built from this object's sets, in place of the empty
            // ones the constructor made.
            ExternalDoubleSingleStatus clone = new ExternalDoubleSingleStatus();
            this.CopyTo(clone);
            return clone;
        }

        public void CopyTo(ExternalDoubleSingleStatus status)
        {
            // The target's sets are replaced rather than merged, so keys it held before are lost;
            // its key views keep working because they read these fields again on each call.
            status.singleEntityKeys = new EntityKeySet(singleEntityKeys);
            status.doubleEntityKeys = new EntityKeySet(doubleEntityKeys);
        }
        public void Read(DictionaryReader reader, string key)
        {
            ulong[] entityKeys = null;

            // Both sets are emptied first, so a missing S or D entry leaves that state with no
            // keys rather than with the old ones.
            singleEntityKeys.Clear();
            doubleEntityKeys.Clear();

            entityKeys = null;
            // Each stored ulong becomes an EntityKey through the explicit conversion, which is the
            // reverse of the conversion Write uses.
            if (reader.ReadUInt64Array(key + "S", ref entityKeys))
            {
                EntityKey[] eks = new EntityKey[entityKeys.Length];
                for (int i = 0; i < entityKeys.Length; i++)
                    eks[i] = (EntityKey)entityKeys[i];
                singleEntityKeys = new EntityKeySet(eks);
            }

            entityKeys = null;
            if (reader.ReadUInt64Array(key + "D", ref entityKeys))
            {
                EntityKey[] eks = new EntityKey[entityKeys.Length];
                for (int i = 0; i < entityKeys.Length; i++)
                    eks[i] = (EntityKey)entityKeys[i];
                doubleEntityKeys = new EntityKeySet(eks);
            }
        }
        public void Write(DictionaryWriter writer, string key)
        {
            // An empty set writes no entry; Read treats the absent entry as an empty set, so the
            // round trip still matches.
            if (singleEntityKeys.Count >= 1)
            {
                ulong[] entityKeys = new ulong[singleEntityKeys.Count];
                int index = 0;
                foreach (EntityKey entityKey in singleEntityKeys)
                    entityKeys[index++] = (ulong)entityKey;
                writer.WriteUInt64Array(key + "S", entityKeys);
            }
            if (doubleEntityKeys.Count >= 1)
            {
                ulong[] entityKeys = new ulong[doubleEntityKeys.Count];
                int index = 0;
                foreach (EntityKey entityKey in doubleEntityKeys)
                    entityKeys[index++] = (ulong)entityKey;
                writer.WriteUInt64Array(key + "D", entityKeys);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A read-only view over one or both sets of its owner; it holds no keys of its own, and
        /// Add, Remove and Clear throw NotSupportedException.
        /// </summary>
        public sealed class KeyCollection : ICollection<EntityKey>, IReadOnlyCollection<EntityKey>
        {
            private ExternalDoubleSingleStatus status;
            private bool singleKey;
            private bool doubleKey;

            internal KeyCollection(ExternalDoubleSingleStatus status, [MarshalAs(UnmanagedType.U1)] bool singleKey, [MarshalAs(UnmanagedType.U1)] bool doubleKey)
            {
                this.status = status;
                this.singleKey = singleKey;
                this.doubleKey = doubleKey;
            }

            public int Count
            {
                get
                {
                    // With both flags false the view is empty and reports 0; the owner only builds
                    // views with at least one flag set.
                    if (singleKey)
                    {
                        if (doubleKey)
                        {
                            int doubleCount = status.doubleEntityKeys.Count;
                            int value = status.singleEntityKeys.Count + doubleCount;
                            GC.KeepAlive(this);
                            return value;
                        }
                        else
                        {
                            int singleCount = status.singleEntityKeys.Count;
                            GC.KeepAlive(this);
                            return singleCount;
                        }
                    }
                    else
                    {
                        if (doubleKey)
                        {
                            int doubleCount = status.doubleEntityKeys.Count;
                            GC.KeepAlive(this);
                            return doubleCount;
                        }
                    }
                    GC.KeepAlive(this);
                    return 0;
                }
            }

            public bool IsReadOnly
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return true; }
            }

            public void Add(EntityKey key)
            {
                throw new NotSupportedException();
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool Remove(EntityKey key)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool Contains(EntityKey key)
            {
                // A key counts when it is in any set the view includes, so a single-only view
                // returns false for a key marked double.
                if (singleKey)
                {
                    if (status.singleEntityKeys.Contains(key))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                if (doubleKey)
                {
                    if (status.doubleEntityKeys.Contains(key))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                return false;
            }

            public void CopyTo(EntityKey[] array, int index)
            {
                // The checks run in this order: a null array, then an index outside 0 to Length,
                // then too little room for Count keys starting at index.
                if (array is null)
                    throw new ArgumentNullException();

                if (index < 0 || index > array.Length)
                    throw new ArgumentOutOfRangeException();

                if (array.Length - index < Count)
                    throw new ArgumentException();

                // Single keys are written first and double keys follow them; with index 2 and
                // three single keys, the double keys start at 5.
                if (singleKey)
                {
                    status.singleEntityKeys.CopyTo(array, index);
                    if (doubleKey)
                    {
                        int newIndex = status.singleEntityKeys.Count + index;
                        status.doubleEntityKeys.CopyTo(array, newIndex);
                    }
                }
                else
                {
                    if (doubleKey)
                        status.doubleEntityKeys.CopyTo(array, index);
                }

                GC.KeepAlive(this);
            }

            public EntityKey[] ToArray()
            {
                // The array is sized from Count, which matches the room CopyTo requires when
                // starting at index 0.
                EntityKey[] key = new EntityKey[Count];
                CopyTo(key, 0);
                return key;
            }

            public IEnumerator<EntityKey> GetEnumerator()
            {
                // The sets in use at this call are captured and joined lazily, single keys before
                // double keys; a set replaced later, for example by ReplaceExternalEntityIDs, is
                // not seen by this enumerator.
                ExternalDoubleSingleStatus s = status;
                IEnumerable<EntityKey> singleKeys = singleKey ? s.singleEntityKeys : Enumerable.Empty<EntityKey>();
                IEnumerable<EntityKey> doubleKeys = doubleKey ? s.doubleEntityKeys : Enumerable.Empty<EntityKey>();
                var value = singleKeys.Concat(doubleKeys).GetEnumerator();
                GC.KeepAlive(this);
                return value;
            }

            /// <summary>
            /// The non-generic enumerator is routed through this method to the generic enumerator.
            /// </summary>
            protected IEnumerator GetObjectEnumerator()
                => GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator()
                => GetObjectEnumerator();
        }
    }
}
