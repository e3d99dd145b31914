/*
 * Keeps a list of integers that can only grow by consecutive values, and exposes it read-only
 * through IReadOnlyList. Values enter only through TryAdd, which enforces the run. Indexing,
 * Count, Contains and enumeration read the underlying List directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace ValleLia.Tools
{
    [Serializable]
    public class Int32SeriesList : IReadOnlyList<int>
    {
        private List<int> items;

        public Int32SeriesList()
        {
            items = new List<int>();
        }

        public virtual int Count
        {
            get
            {
                int result = items.Count;
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual int this[int index]
        {
            get
            {
                int result = items[index];
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// The first value is always accepted; after that, only last + 1 is. Example: after 5, 6,
        /// 7, adding 8 succeeds, but adding 9 returns false and leaves the list unchanged.
        /// </summary>
        public bool TryAdd(int value)
        {
            if (items.Count != 0)
            {
                int count = items.Count - 1;
                if (items[count] + 1 != value)
                    return false;
            }
            items.Add(value);
            GC.KeepAlive(this);
            return true;
        }

        public bool Contains(int value)
        {
            // Scans the list linearly rather than checking the run's bounds.
            bool result = items.Contains(value);
            GC.KeepAlive(this);
            return result;
        }

        public virtual IEnumerator<int> GetEnumerator()
        {
            IEnumerator<int> result = (IEnumerator<int>)((IEnumerable<int>)items).GetEnumerator();
            GC.KeepAlive(this);
            return result;
        }

        public virtual System.Collections.IEnumerator _GetEnumerator()
        {
            return this.GetEnumerator();

        }

        /// <summary>
        /// The non-generic enumerator goes through the virtual _GetEnumerator, so a subclass that
        /// overrides GetEnumerator changes both.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._GetEnumerator();
        }
    }

}
