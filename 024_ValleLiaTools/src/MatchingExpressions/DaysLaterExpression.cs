/*
 * Matches a date cell whose calendar day equals the Date held by the DaysMatchingExpression base,
 * which is built from a day count; Clone, Equals and ToString all carry that count as the
 * expression's identity.
 */
using System;

namespace ValleLia.Tools.MatchingExpressions
{
    public sealed class DaysLaterExpression : DaysMatchingExpression
    {
        public DaysLaterExpression(int days) : base(days)
        {
        }

        public override MatchingExpression Clone()
        {
            return new DaysLaterExpression(Days);
        }

        public override bool Equals(MatchingExpression expression)
        {
            if (!(expression is DaysLaterExpression))
            {
                return false;
            }
            DaysMatchingExpression ex = expression as DaysMatchingExpression;
            return ex == null ? false : ex.Days == Days;
        }

        public override string ToString()
        {
            return "days_eq(" + Days + ")";
        }

        protected override bool IsMatchDate(DateTime value)
        {
            // Only the value's time of day is stripped; the result is then compared exactly
            // against Date.
            return value.Date == this.Date;
        }
    }
}
