/*
 * Matches a string that does not contain the condition text, ignoring width differences. Number
 * and date parsing are disabled, so the inherited IsMatch always uses IsMatchString. That method
 * returns the exact opposite of ContainsExpression's IsMatchString for every input, including null
 * and empty ones.
 */
using System;
using System.Globalization;

namespace ValleLia.Tools.MatchingExpressions
{
    /// <summary>
    /// 含まないこと（部分一致しないこと）を表す比較演算を表すクラスである。
    /// </summary>
    public sealed class NotContainsExpression : ValueMatchingExpression
    {
        /// <summary>
        /// このクラスの新しいインスタンスを作成する。
        /// </summary>
        /// <param name="value">比較対象となる値。</param>
        public NotContainsExpression(string value) { this.Value = value; }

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
            // Only the raw Value is copied, and the number and date forms are never computed for
            // this class.
            return new NotContainsExpression(this.Value);
        }

        /// <summary>
        /// 指定したオブジェクトが表す条件演算式と、
        /// この条件演算式のインスタンスが等しいかどうかを示す値を取得する。
        /// </summary>
        /// <param name="expression">この条件演算式と比較する条件演算式。</param>
        /// <returns>値がtrueの場合、exp と、このインスタンスは等価。それ以外の場合は false。</returns>
        public sealed override bool Equals(MatchingExpression expression)
        {
            // A ContainsExpression with the same Value is not equal, because the type test runs
            // before the base value comparison.
            if (!(expression is NotContainsExpression))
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
            // Written with the ni tag, and the value is escaped the same way as for the other
            // value conditions.
            return "ni(\"" + this.EscapedValue + "\")";
        }

        /// <summary>
        /// 比較演算子に従って、指定した値を文字列で比較する。
        /// </summary>
        /// <param name="value">比較する値。</param>
        /// <returns>比較演算が成功した場合true、失敗した場合false。</returns>
        protected sealed override bool IsMatchString(string value)
        {
            // Every string contains the empty string, so an empty or null condition excludes all
            // input.
            if (string.IsNullOrEmpty(this.Value))
            {
                return false;
            }

            // A non-empty condition cannot occur in an empty or null input, so such input matches.
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }

            // IndexOf returns -1 when the text is not found. With IgnoreWidth, "ｘ" is found in
            // "axb", so that input does not match.
            return compareInfo.IndexOf(value, this.Value, CompareOptions.IgnoreWidth) < 0;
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
        /// <param name="value">比較する値。</param>
        /// <returns>比較演算が成功した場合true、失敗した場合false。</returns>
        protected sealed override bool IsMatchDate(DateTime value)
        {
            throw new NotSupportedException();
        }
    }
}
