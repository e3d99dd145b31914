/*
 * Orders strings with non-empty values first, ranked by the wrapped comparer, then empty strings,
 * then nulls. Either constructor sets the wrapped comparer, and Compare consults it only when both
 * inputs are non-empty.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public sealed class EmptyReduceComparer : IComparer<string>
    {
        private IComparer<string> comparer;

        public EmptyReduceComparer(Comparison<string> comparison)
        {
            comparer = (IComparer<string>)Comparer<string>.Create(comparison);
            GC.KeepAlive((object)this);
        }

        public EmptyReduceComparer(IComparer<string> comparer) => this.comparer = comparer;

        /// <summary>
        /// The order of the checks fixes the ranks. Null against an empty string returns 1 from the
        /// x == null test, so null sorts after empty. Two nulls, or one instance compared with
        /// itself, return 0 first.
        /// </summary>
        public int Compare(string x, string y)
        {
            if (object.ReferenceEquals((object)x, (object)y))
            {
                GC.KeepAlive((object)this);
                return 0;
            }
            if (x == null)
            {
                GC.KeepAlive((object)this);
                return 1;
            }
            if (y == null)
            {
                GC.KeepAlive((object)this);
                return -1;
            }
            if (x.Length == 0 && y.Length == 0)
            {
                GC.KeepAlive((object)this);
                return 0;
            }
            if (x.Length == 0)
            {
                GC.KeepAlive((object)this);
                return 1;
            }
            if (y.Length == 0)
            {
                GC.KeepAlive((object)this);
                return -1;
            }
            int comparison = this.comparer.Compare(x, y);
            GC.KeepAlive((object)this);
            return comparison;
        }
    }
}
