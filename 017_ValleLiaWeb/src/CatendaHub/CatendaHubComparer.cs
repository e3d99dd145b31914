/*
 * Orders CatendaHubProject instances by Name for sorting, through two shared comparers exposed on
 * an abstract base. Both comparers put null projects last, then projects whose Name is null, and
 * compare the remaining names ordinally while ignoring case. The descending comparer swaps its
 * arguments only in that final name comparison, so nulls stay at the end in both orders.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Web.CatendaHub
{
    /// <summary>
    /// Generic abstract base that only restates IComparer&lt;T&gt;.Compare as abstract, so every
    /// derived comparer must supply its own ordering.
    /// </summary>
    public abstract class CatendaHubComparer<T> : IComparer<T>
    {
        public abstract int Compare(T x, T y);
    }

    public abstract class CatendaHubProjectComparer : CatendaHubComparer<CatendaHubProject>
    {
        /// <summary>
        /// One shared instance per order; the comparers hold no state, so callers can reuse these
        /// instead of creating new ones.
        /// </summary>
        public static CatendaHubProjectComparer NameAscending { get; } =
            new CatendaHubProjectNameAscendingComparer();

        public static CatendaHubProjectComparer NameDescending { get; } =
            new CatendaHubProjectNameDescendingComparer();

        private class CatendaHubProjectNameAscendingComparer : CatendaHubProjectComparer
        {
            public override int Compare(CatendaHubProject x, CatendaHubProject y)
            {
                if (x == null && y == null)
                {
                    return 0;
                }
                else if (x == null)
                {
                    // A null x with a non-null y returns positive, so x sorts after y and null
                    // projects end up last.
                    return 1;
                }
                else if (y == null)
                {
                    return -1;
                }
                else if (x.Name == null && y.Name == null)
                {
                    return 0;
                }
                else if (x.Name == null)
                {
                    return 1;
                }
                else if (y.Name == null)
                {
                    return -1;
                }
                else
                {
                    // Ordinal and case-insensitive, so "alpha" and "ALPHA" compare equal, and
                    // "alpha" against "Beta" is negative, which puts alpha first.
                    return StringComparer.OrdinalIgnoreCase.Compare(x.Name, y.Name);
                }
            }
        }

        private class CatendaHubProjectNameDescendingComparer : CatendaHubProjectComparer
        {
            public override int Compare(CatendaHubProject x, CatendaHubProject y)
            {
                if (x == null && y == null)
                {
                    return 0;
                }
                else if (x == null)
                {
                    return 1;
                }
                else if (y == null)
                {
                    return -1;
                }
                else if (x.Name == null && y.Name == null)
                {
                    return 0;
                }
                else if (x.Name == null)
                {
                    return 1;
                }
                else if (y.Name == null)
                {
                    return -1;
                }
                else
                {
                    // The arguments are swapped only here, so "Beta" now sorts before "alpha". The
                    // null checks above are not reversed, so null projects and null names still go
                    // to the end.
                    return StringComparer.OrdinalIgnoreCase.Compare(y.Name, x.Name);
                }
            }
        }
    }
}
