/*
 * Matches a string when the condition text occurs anywhere inside it, treating full-width and
 * half-width characters as the same. Number and date parsing are turned off, so the IsMatch
 * inherited from ValueMatchingExpression always ends in IsMatchString. Its number and date
 * overrides are never reached through that path.
 */
using System;
using System.Globalization;

namespace ValleLia.Tools.MatchingExpressions
{
    /// <summary>
    /// 含まれていること（部分一致）を表す比較演算を表すクラスである。
    /// </summary>
    public sealed class ContainsExpression : ValueMatchingExpression
    {
        /// <summary>
        /// このクラスの新しいインスタンスを作成する。
        /// </summary>
        /// <param name="value">比較対象となる値。</param>
        public ContainsExpression(string value) { this.Value = value; }

        /// <summary>
        /// 実数との比較が有効かどうかを、
        /// 実数との比較が有効であればtrue、
        /// そうでなければfalseを取得する。
        /// </summary>
        protected sealed override bool EnableValueDouble { get { return false; } }

        /// <summary>
        /// 日付との比較が有効かどうかを、
        /// 日付との比較が有効であればtrue、
        /// そうでなければfalseを取得する。
        /// </summary>
        protected sealed override bool EnableValueDate { get { return false; } }

        /// <summary>
        /// このインスタンスのコピーを作成する。
        /// </summary>
        /// <returns>作成したコピー。</returns>
        public sealed override MatchingExpression Clone()
        {
            // The copy is built from the raw Value string alone, since Clone carries over no other
            // state.
            return new ContainsExpression(this.Value);
        }

        /// <summary>
        /// 指定したオブジェクトが表す条件演算式と、
        /// この条件演算式のインスタンスが等しいかどうかを示す値を取得する。
        /// </summary>
        /// <param name="expression">この条件演算式と比較する条件演算式。</param>
        /// <returns>値がtrueの場合、exp と、このインスタンスは等価。それ以外の場合は false。</returns>
        public sealed override bool Equals(MatchingExpression expression)
        {
            if (!(expression is ContainsExpression))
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
            // EscapedValue backslash-escapes quotes and backslashes, so a value containing a quote
            // still yields a single quoted argument. An empty or null value yields in("").
            return "in(\"" + this.EscapedValue + "\")";
        }

        /// <summary>
        /// 比較演算子に従って、指定した値を文字列で比較する。
        /// </summary>
        /// <param name="value">比較する値。</param>
        /// <returns>比較演算が成功した場合true、失敗した場合false。</returns>
        protected sealed override bool IsMatchString(string value)
        {
            // An empty or null condition is contained in every string, so it matches even a null
            // or empty input.
            if (string.IsNullOrEmpty(this.Value))
            {
                return true;
            }

            // Past the first check the condition is non-empty, and no non-empty text can be found
            // in an empty or null input.
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // IgnoreWidth lets full-width and half-width forms of a character match. For example,
            // searching for ＡＢ finds AB inside xABy.
            return compareInfo.IndexOf(value, this.Value, CompareOptions.IgnoreWidth) >= 0;
        }

        /// <summary>
        /// 比較演算子に従って、指定した値を実数で比較する。
        /// </summary>
        /// <param name="value">比較する値。</param>
        /// <returns>比較演算が成功した場合true、失敗した場合false。</returns>
        protected sealed override bool IsMatchDouble(double value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 比較演算子に従って、指定した値を日付で比較する。
        /// </summary>
        /// <param name="value">比較の対象となる日付。</param>
        /// <returns>比較演算が成功した場合true、失敗した場合false。</returns>
        protected sealed override bool IsMatchDate(DateTime value)
        {
            throw new NotSupportedException();
        }
    }
}
