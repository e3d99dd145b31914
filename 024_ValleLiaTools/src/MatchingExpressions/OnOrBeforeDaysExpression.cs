/*
 * Matches a date cell whose calendar day falls on or before the Date from the
 * DaysMatchingExpression base; Equals and Clone treat the day count as the identity, and ToString
 * writes it as days_le.
 */
using System;

namespace ValleLia.Tools.MatchingExpressions
{
    public sealed class OnOrBeforeDaysExpression : DaysMatchingExpression
    {
        public OnOrBeforeDaysExpression(int days) : base(days)
        {
        }

        public override MatchingExpression Clone()
        {
            return new OnOrBeforeDaysExpression(Days);
        }

        public override bool Equals(MatchingExpression expression)
        {
            if (!(expression is OnOrBeforeDaysExpression))
            {
                return false;
            }
            DaysMatchingExpression ex = expression as DaysMatchingExpression;
            return ex == null ? false : ex.Days == Days;
        }

        public override string ToString()
        {
            return "days_le(" + Days + ")";
        }

        protected override bool IsMatchDate(DateTime value)
        {
            // Dropping the time matters here: 23:30 on a midnight Date's day would exceed Date,
            // yet its day compares equal and so it matches.
            return value.Date <= Date;
        }
    }
}
