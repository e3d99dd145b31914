namespace ValleLia.Tools.MatchingExpressions
{
    /// <summary>
    /// 「偽」を表す条件式を表すクラスである。
    /// </summary>
    /// <remarks>
    /// このクラスによる比較演算は、常に失敗する。
    /// </remarks>
    public sealed class FalseExpression : MatchingExpression
    {
        /// <summary>
        /// 条件演算の元となる条件演算式を取得または設定する。
        /// </summary>
        /// <remarks>
        /// このクラスのインスタンスは、このプロパティを参照しない。
        /// </remarks>
        public MatchingExpression InnerExpression { get; set; }

        /// <summary>
        /// 条件式と、指定した文字列が一致しているかどうかを検討する。
        /// </summary>
        /// <param name="value">比較の対象となる文字列。</param>
        /// <returns>一致した場合true、しなかった場合false。</returns>
        public sealed override bool IsMatch(string value)
        {
            // The input is ignored, including null. InnerExpression is never read.
            return false;
        }

        /// <summary>
        /// このインスタンスのコピーを作成する。
        /// </summary>
        /// <returns>作成したコピー。</returns>
        public sealed override MatchingExpression Clone()
        {
            // InnerExpression is not carried over, so the copy always has it null.
            return new FalseExpression();
        }

        /// <summary>
        /// 指定したオブジェクトが表す条件演算式と、
        /// この条件演算式のインスタンスが等しいかどうかを示す値を取得する。
        /// </summary>
        /// <param name="expression">この条件演算式と比較する条件演算式。</param>
        /// <returns>値がtrueの場合、exp と、このインスタンスは等価。それ以外の場合は false。</returns>
        public sealed override bool Equals(MatchingExpression expression)
        {
            // Any two FalseExpression instances are equal whatever their InnerExpression holds.
            if ((expression as FalseExpression) == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 冗長表現を表す文字列を取得する。
        /// </summary>
        /// <returns>冗長表現を表す文字列。</returns>
        public sealed override string ToString()
        {
            // This is the short text form for the constant.
            return "false";
        }
    }
}
