/*
 * Combines two inner conditions so that a string matches only when both match. IsMatch, Clone,
 * Equals and ToString each work on the pair InnerExpression1 and InnerExpression2 held by
 * BinaryLogicalExpression. Clone copies the whole tree below this node.
 */
namespace ValleLia.Tools.MatchingExpressions
{
    /// <summary>
    /// 「論理積」を表す条件式を表すクラスである。
    /// </summary>
    /// <remarks>
    /// このクラスによる比較演算は、2個の元となる条件演算式の比較結果の論理積となる。
    /// </remarks>
    public sealed class AndExpression : BinaryLogicalExpression
    {
        /// <summary>
        /// このクラスの新しいインスタンスを作成する。
        /// </summary>
        /// <param name="expression1">条件演算の元となる条件演算式。</param>
        /// <param name="expression2">条件演算の元となる条件演算式。</param>
        public AndExpression(MatchingExpression expression1, MatchingExpression expression2) : base(expression1, expression2) { }

        /// <summary>
        /// 条件式と、指定した文字列が一致しているかどうかを検討する。
        /// </summary>
        /// <param name="value">比較の対象となる文字列。</param>
        /// <returns>一致した場合true、しなかった場合false。</returns>
        public sealed override bool IsMatch(string value)
        {
            this.ThrowIfInnerExpressionNull();
            // The && stops early: when InnerExpression1 rejects the value,
            // InnerExpression2.IsMatch is not called at all.
            return InnerExpression1.IsMatch(value) && InnerExpression2.IsMatch(value);
        }

        /// <summary>
        /// このインスタンスのコピーを作成する。
        /// </summary>
        /// <returns>作成したコピー。</returns>
        public sealed override MatchingExpression Clone()
        {
            // Each inner expression is cloned in turn, so the copy shares no nodes with this one,
            // and a null inner slot stays null instead of being cloned.
            return new AndExpression(this.InnerExpression1 == null ? null : this.InnerExpression1.Clone(),
                                    this.InnerExpression2 == null ? null : this.InnerExpression2.Clone());
        }

        /// <summary>
        /// 指定したオブジェクトが表す条件演算式と、
        /// この条件演算式のインスタンスが等しいかどうかを示す値を取得する。
        /// </summary>
        /// <param name="expression">この条件演算式と比較する条件演算式。</param>
        /// <returns>値がtrueの場合、exp と、このインスタンスは等価。それ以外の場合は false。</returns>
        public sealed override bool Equals(MatchingExpression expression)
        {
            // Only another AndExpression can be equal, so an OrExpression over the same two
            // operands is rejected here before the base comparison runs.
            if (!(expression is AndExpression))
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
            // Example: inner expressions eq("a") and true give and(eq("a"),true).
            return "and(" + InnerExpression1.ToString() + "," + InnerExpression2.ToString() + ")";
        }
    }
}
