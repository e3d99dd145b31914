/*
 * Supplies shared comparers for sorting topics by a time field and boards by name. Each one puts
 * nulls after all real values, whichever way it sorts.
 */
using System;

namespace ValleLia.Web.CatendaHub
{
    /// <summary>
    /// Orders of topics by time. Null topics, then topics without the time, sort last in both
    /// directions; the shared instances are stateless.
    /// </summary>
    public abstract class CatendaHubTopicComparer : CatendaHubComparer<CatendaHubTopic>
    {
        public static CatendaHubTopicComparer CreatedAscending { get; } = new ByTime(t => t.CreatedAt, false);

        public static CatendaHubTopicComparer CreatedDescending { get; } = new ByTime(t => t.CreatedAt, true);

        public static CatendaHubTopicComparer ModifiedAscending { get; } = new ByTime(t => t.ModifiedAt, false);

        public static CatendaHubTopicComparer ModifiedDescending { get; } = new ByTime(t => t.ModifiedAt, true);

        public static CatendaHubTopicComparer DueDateAscending { get; } = new ByTime(t => t.DueDate, false);

        public static CatendaHubTopicComparer DueDateDescending { get; } = new ByTime(t => t.DueDate, true);

        /// <summary>
        /// Holds a time selector and a direction; the direction is applied only when both times are
        /// present.
        /// </summary>
        private class ByTime : CatendaHubTopicComparer
        {
            private readonly Func<CatendaHubTopic, DateTimeOffset?> time;
            private readonly bool descending;

            public ByTime(Func<CatendaHubTopic, DateTimeOffset?> time, bool descending)
            {
                this.time = time;
                this.descending = descending;
            }

            public override int Compare(CatendaHubTopic x, CatendaHubTopic y)
            {
                if (x == null || y == null)
                {
                    // Both null gives 0; only x null gives 1, so x goes after y; only y null gives
                    // -1.
                    return (x == null ? 1 : 0) - (y == null ? 1 : 0);
                }
                var a = time(x);
                var b = time(y);
                if (a == null || b == null)
                {
                    // This check comes before the direction is applied, so a topic without the
                    // time stays last even in a descending sort. A null DueDate against any date
                    // gives 1.
                    return (a == null ? 1 : 0) - (b == null ? 1 : 0);
                }
                // Swapping the operands reverses the order, so in a descending sort the later time
                // comes first.
                return descending ? b.Value.CompareTo(a.Value) : a.Value.CompareTo(b.Value);
            }
        }
    }

    /// <summary>
    /// Null boards, then null names, sort last. Names compare ordinally, ignoring case.
    /// </summary>
    public abstract class CatendaHubIssueBoardComparer : CatendaHubComparer<CatendaHubIssueBoard>
    {
        public static CatendaHubIssueBoardComparer NameAscending { get; } = new ByName();

        private class ByName : CatendaHubIssueBoardComparer
        {
            public override int Compare(CatendaHubIssueBoard x, CatendaHubIssueBoard y)
            {
                if (x == null || y == null)
                {
                    return (x == null ? 1 : 0) - (y == null ? 1 : 0);
                }
                if (x.Name == null || y.Name == null)
                {
                    return (x.Name == null ? 1 : 0) - (y.Name == null ? 1 : 0);
                }
                // Ordinal and case-insensitive, so alpha and Alpha tie, and the order follows
                // character codes rather than culture.
                return StringComparer.OrdinalIgnoreCase.Compare(x.Name, y.Name);
            }
        }
    }
}
