/*
 * Matches cells at or below a limit string, comparing them as text, as a number through
 * ValueDouble or as a date through ValueDate; both Enable overrides return true to switch the
 * number and date comparisons on in the base.
 */
using System;
using System.Globalization;

namespace ValleLia.Tools.MatchingExpressions
{
    public sealed class LessOrEqualsExpression : ValueMatchingExpression
    {
        public LessOrEqualsExpression(string value) : base(value)
        {
        }

        protected override bool EnableValueDouble { get { return true; } }
        protected override bool EnableValueDate { get { return true; } }

        public override MatchingExpression Clone()
        {
            return new LessOrEqualsExpression(Value);
        }

        public override bool Equals(MatchingExpression expression)
        {
            if (!(expression is LessOrEqualsExpression))
            {
                return false;
            }
            // Only another LessOrEqualsExpression reaches the base comparison, and a null argument
            // fails the is test.
            return base.Equals(expression);
        }

        public override string ToString()
        {
            return "le(\"" + EscapedValue + "\")";
        }

        /// <summary>
        /// An empty limit matches only empty cells, while an empty cell always matches a
        /// non-empty limit.
        /// </summary>
        protected override bool IsMatchString(string value)
        {
            if (string.IsNullOrEmpty(Value))
            {
                return string.IsNullOrEmpty(value);
            }
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }
            // IgnoreWidth makes full-width and half-width forms equal, so "ＡＢ" against a limit of
            // "AB" compares as 0 and matches.
            return compareInfo.Compare(value, Value, CompareOptions.IgnoreWidth) <= 0;
        }

        protected override bool IsMatchDouble(double value)
        {
            return value <= this.ValueDouble;
        }

        protected override bool IsMatchDate(DateTime value)
        {
            // Time of day counts here, unlike in the Days expressions.
            return value <= this.ValueDate;
        }
    }
}
