/*
 * Matches a date cell whose calendar day falls on or after the Date from the
 * DaysMatchingExpression base; Equals and Clone treat the day count as the identity, and ToString
 * writes it as days_ge.
 */
using System;

namespace ValleLia.Tools.MatchingExpressions
{
    public sealed class OnOrAfterDaysExpression : DaysMatchingExpression
    {
        public OnOrAfterDaysExpression(int days) : base(days)
        {
        }

        public override MatchingExpression Clone()
        {
            return new OnOrAfterDaysExpression(Days);
        }

        public override bool Equals(MatchingExpression expression)
        {
            if (!(expression is OnOrAfterDaysExpression))
            {
                return false;
            }
            DaysMatchingExpression ex = expression as DaysMatchingExpression;
            return ex == null ? false : ex.Days == Days;
        }

        public override string ToString()
        {
            return "days_ge(" + Days + ")";
        }

        protected override bool IsMatchDate(DateTime value)
        {
            // Dropping the value's time first means a later hour cannot push it past Date; with
            // Date at midnight, 18:00 on that same day still matches.
            return value.Date >= Date;
        }
    }
}
