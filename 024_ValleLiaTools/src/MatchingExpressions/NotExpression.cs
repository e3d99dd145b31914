/*
 * Inverts a single inner condition, so a string matches exactly when InnerExpression rejects it.
 * Clone copies the inner tree, and ToString wraps the inner text in not(...).
 */
namespace ValleLia.Tools.MatchingExpressions
{
    /// <summary>
    /// 「否定」を表す条件式を表すクラスである。
    /// </summary>
    /// <remarks>
    /// このクラスによる比較演算は、元となる条件演算式の比較結果と反比例する。
    /// </remarks>
    public sealed class NotExpression : UnaryLogicalExpression
    {
        /// <summary>
        /// このクラスの新しいインスタンスを作成する。
        /// </summary>
        /// <param name="expression">条件演算の元となる条件演算式。</param>
        public NotExpression(MatchingExpression expression) : base(expression) { }

        /// <summary>
        /// 条件式と、指定した文字列が一致しているかどうかを検討する。
        /// </summary>
        /// <param name="value">比較の対象となる文字列。</param>
        /// <returns>一致した場合true、しなかった場合false。</returns>
        public sealed override bool IsMatch(string value)
        {
            this.ThrowIfInnerExpressionNull();
            // Example: with InnerExpression in("x"), the input "abc" gives false there and true
            // here. For any input this equals the result of a NotContainsExpression with the same
            // value.
            return !InnerExpression.IsMatch(value);
        }

        /// <summary>
        /// このインスタンスのコピーを作成する。
        /// </summary>
        /// <returns>作成したコピー。</returns>
        public sealed override MatchingExpression Clone()
        {
            // The inner expression is cloned rather than shared, and a null inner slot stays null.
            return new NotExpression(this.InnerExpression == null ? null : this.InnerExpression.Clone());
        }

        /// <summary>
        /// 指定したオブジェクトが表す条件演算式と、
        /// この条件演算式のインスタンスが等しいかどうかを示す値を取得する。
        /// </summary>
        /// <param name="expression">この条件演算式と比較する条件演算式。</param>
        /// <returns>値がtrueの場合、exp と、このインスタンスは等価。それ以外の場合は false。</returns>
        public sealed override bool Equals(MatchingExpression expression)
        {
            // Another kind of expression never equals this one, even if it would give the same
            // result.
            if (!(expression is NotExpression))
            {
                return false;
            }

            return base.Equals(expression);
        }

        /// <summary>
        /// 冗長表現を表す文字列を取得する。
        /// </summary>
        /// <returns>冗長表現を表す文字列。</returns>
        public sealed override string ToString()
        {
            this.ThrowIfInnerExpressionNull();
            // Example: an inner true renders as not(true).
            return "not(" + InnerExpression.ToString() + ")";
        }
    }
}
