/*
 * Enumerates a store's entities filtered by their class: MoveNext walks a snapshot of the store's
 * type buckets, skips buckets IsTarget rejects, and yields each entity of accepted buckets in
 * turn. Two enumerators carry the position between calls, the outer over buckets and the inner
 * over the current bucket's entities.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Databases
{
    public partial class DbEntitiesExEnumerator
    {
        /// <summary>
        /// Walks the type buckets of the store (enumerator1) and, within each bucket whose type is
        /// one of the types (or derives from or implements one) and none of the exclusion types,
        /// its entities (enumerator2).
        /// </summary>
        public virtual bool MoveNext()
        {
            if (this.enumerator1 == null)
            {
                // Copying the buckets into a list on the first call means buckets added to the
                // store later are not seen by this pass.
                this.enumerator1 = new List<KeyValuePair<Type, DbEntities>>(this.entities.CacheClassCategory).GetEnumerator();
            }
            while (true)
            {
                if (this.enumerator2 != null && this.enumerator2.MoveNext())
                {
                    return true;
                }
                // Skips rejected buckets; an empty accepted bucket just fails the inner MoveNext
                // on the next round, so the loop moves on.
                do
                {
                    if (!this.enumerator1.MoveNext())
                    {
                        this.enumerator2 = null;
                        return false;
                    }
                }
                while (!this.IsTarget(((KeyValuePair<Type, DbEntities>)this.enumerator1.Current).Key));
                this.enumerator2 = ((KeyValuePair<Type, DbEntities>)this.enumerator1.Current).Value.Values.GetEnumerator();
            }
        }

        private bool IsTarget(Type type)
        {
            bool target = false;
            foreach (Type t in this.types)
            {
                if (t != null && t.IsAssignableFrom(type))
                {
                    target = true;
                    break;
                }
            }
            // Exclusion wins: a derived type listed in exclusionTypes under an included base type
            // is rejected.
            if (target && this.exclusionTypes != null)
            {
                foreach (Type t in this.exclusionTypes)
                {
                    if (t != null && t.IsAssignableFrom(type))
                    {
                        return false;
                    }
                }
            }
            return target;
        }
    }
}
