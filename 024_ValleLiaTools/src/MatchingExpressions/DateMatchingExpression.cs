/*
 * Base class for conditions that test dates. IsMatch parses the incoming string with
 * StringConvert.TryToDateTime and hands the parsed value to the subclass's IsMatchDate.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Tools.MatchingExpressions
{
    /// <summary>
    /// 日付を検討する比較演算を表すクラスの抽象クラスである。
    /// </summary>
    public abstract class DateMatchingExpression : MatchingExpression
    {
        /// <summary>
        /// 条件式と、指定した日付が一致しているかどうかを検討する。
        /// </summary>
        /// <param name="value">比較の対象となる日付を表す文字列。</param>
        /// <returns>一致した場合true、しなかった場合false。</returns>
        public sealed override bool IsMatch(string value)
        {
            DateTime valueDate = default(DateTime);

            // A string that does not parse as a date never matches, whatever the subclass would
            // decide, and IsMatchDate only ever receives a successfully parsed value.
            if (StringConvert.TryToDateTime(value, ref valueDate, true))
            {
                return this.IsMatchDate(valueDate);
            }

            return false;
        }

        /// <summary>
        /// 条件式と、指定した日付が一致しているかどうかを検討する。
        /// </summary>
        /// <param name="value">比較の対象となる日付。</param>
        /// <returns>一致した場合true、しなかった場合false。</returns>
        protected abstract bool IsMatchDate(DateTime value);
    }
}
