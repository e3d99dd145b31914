using System;
using System.Globalization;

namespace ValleLia.Tools.MatchingExpressions
{
    /// <summary>
    /// 等しくないこと（指定した値と等しくないこと）を表す比較演算を表すクラスである。
    /// </summary>
    public sealed class NotEqualsExpression : ValueMatchingExpression
    {
        /// <summary>
        /// このクラスの新しいインスタンスを作成する。
        /// </summary>
        /// <param name="value">比較対象となる値。</param>
        public NotEqualsExpression(string value) { this.Value = value; }

        /// <summary>
        /// 実数との比較が有効かどうかを、
        /// 実数との比較が有効であればtrue、
        /// そうでなければfalseを取得する。
        /// </summary>
        protected sealed override bool EnableValueDouble { get { return true; } }

        /// <summary>
        /// 日付との比較が有効かどうかを、
        /// 日付との比較が有効であればtrue、
        /// そうでなければfalseを取得する。
        /// </summary>
        protected sealed override bool EnableValueDate { get { return true; } }

        /// <summary>
        /// このインスタンスのコピーを作成する。
        /// </summary>
        /// <returns>作成したコピー。</returns>
        public sealed override MatchingExpression Clone()
        {
            // The constructor reparses the text, so the copy has the same cached number and date.
            return new NotEqualsExpression(this.Value);
        }

        /// <summary>
        /// 指定したオブジェクトが表す条件演算式と、
        /// この条件演算式のインスタンスが等しいかどうかを示す値を取得する。
        /// </summary>
        /// <param name="expression">この条件演算式と比較する条件演算式。</param>
        /// <returns>値がtrueの場合、exp と、このインスタンスは等価。それ以外の場合は false。</returns>
        public sealed override bool Equals(MatchingExpression expression)
        {
            // The exact type is checked because the base class compares only the text. Otherwise
            // "eq" with the same text would count as equal.
            if (!(expression is NotEqualsExpression))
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
            // The short name is "ne". The escaped value sits inside double quotes.
            return "ne(\"" + this.EscapedValue + "\")";
        }

        /// <summary>
        /// 比較演算子に従って、指定した値を文字列で比較する。
        /// </summary>
        /// <param name="value">比較する値。</param>
        /// <returns>比較演算が成功した場合true、失敗した場合false。</returns>
        protected sealed override bool IsMatchString(string value)
        {
            // An empty condition matches exactly the non-empty inputs.
            if (string.IsNullOrEmpty(this.Value))
            {
                return !string.IsNullOrEmpty(value);
            }

            if (string.IsNullOrEmpty(value))
            {
                // Empty or null input differs from a non-empty condition, so it matches.
                return true;
            }

            // Width is ignored, so this is the opposite of EqualsExpression whenever both the
            // condition and the input are non-empty.
            return compareInfo.Compare(value, this.Value, CompareOptions.IgnoreWidth) != 0;
        }

        /// <summary>
        /// 比較演算子に従って、指定した値を実数で比較する。
        /// </summary>
        /// <param name="value">比較する値。</param>
        /// <returns>比較演算が成功した場合true、失敗した場合false。</returns>
        protected sealed override bool IsMatchDouble(double value)
        {
            // This is exact floating-point inequality, so 1 and 1.0 count as equal.
            return value != this.ValueDouble;
        }

        /// <summary>
        /// 比較演算子に従って、指定した値を日付で比較する。
        /// </summary>
        /// <param name="value">比較する値。</param>
        /// <returns>比較演算が成功した場合true、失敗した場合false。</returns>
        protected sealed override bool IsMatchDate(DateTime value)
        {
            // Any time-of-day difference makes the dates unequal.
            return value != this.ValueDate;
        }
    }
}
