/*
 * Holds the comparison value as a string and, when a subclass enables them, also as a parsed
 * number and a parsed date. The Value setter parses once and caches the results. IsMatch then
 * parses each input and dispatches to IsMatchDouble, IsMatchDate or IsMatchString, trying number
 * first, then date, then text. Subclasses fix EnableValueDouble and EnableValueDate to constants,
 * decide each comparison in the three abstract methods, and add a type test in front of Equals.
 */
using System;
using System.Globalization;
using ValleLia.Math;

namespace ValleLia.Tools.MatchingExpressions
{
    /// <summary>
    /// 文字列、実数、日付を検討する比較演算を表すクラスの抽象クラスである。
    /// </summary>
    public abstract class ValueMatchingExpression : MatchingExpression
    {
        /// <summary>
        /// 文字列の比較のためのオブジェクトを表す。
        /// </summary>
        protected static CompareInfo compareInfo = CompareInfo.GetCompareInfo("ja-JP");

        /// <summary>
        /// 比較対象となる文字列を取得する。
        /// </summary>
        private string value;

        /// <summary>
        /// 比較対象となる実数を取得する。
        /// </summary>
        private double? valueDouble;

        /// <summary>
        /// 比較対象となる日付を取得する。
        /// </summary>
        private DateTime? valueDate;

        /// <summary>
        /// 実数との比較が有効かどうかを、
        /// 実数との比較が有効であればtrue、
        /// そうでなければfalseを取得する。
        /// </summary>
        protected abstract bool EnableValueDouble { get; }

        /// <summary>
        /// 日付との比較が有効かどうかを、
        /// 日付との比較が有効であればtrue、
        /// そうでなければfalseを取得する。
        /// </summary>
        protected abstract bool EnableValueDate { get; }

        /// <summary>
        /// 比較対象となる値を取得する。
        /// </summary>
        /// <remarks>
        /// 比較対象となる値は、
        /// 実数、日付に対する比較であっても、
        /// 文字列として指定しなければならない。
        /// </remarks>
        protected ValueMatchingExpression()
        {
        }

        /// <summary>
        /// 比較対象となる値を指定して作成する。
        /// </summary>
        protected ValueMatchingExpression(string value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Setting Value is the only place the cached number and date are refreshed. Each enabled
        /// cache is replaced on every set and becomes null when parsing fails.
        /// </summary>
        public string Value
        {
            get { return this.value; }

            set
            {
                this.value = value;

                #region 実数
                // Skipped entirely when numbers are disabled, leaving valueDouble untouched.
                if (this.EnableValueDouble)
                {
                    double valueDouble;

                    // A failed parse stores null rather than 0, so a condition such as "abc" never
                    // takes the numeric path in IsMatch.
                    if (TryParse(value, out valueDouble))
                    {
                        this.valueDouble = valueDouble;
                    }
                    else
                    {
                        this.valueDouble = null;
                    }
                }
                #endregion

                #region 日付
                if (this.EnableValueDate)
                {
                    DateTime valueDate = default(DateTime);

                    // Uses the same call and arguments as IsMatch uses for inputs, so a condition
                    // and an input go through the same date parsing.
                    if (StringConvert.TryToDateTime(value, ref valueDate, true))
                    {
                        this.valueDate = valueDate;
                    }
                    else
                    {
                        this.valueDate = null;
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// 比較演算の実数の値を取得する。
        /// </summary>
        protected double ValueDouble
        {
            get
            {
                // A class with numbers disabled gets an exception rather than a value, unlike
                // HasValueDouble, which just reports false.
                if (!this.EnableValueDouble)
                {
                    throw new NotSupportedException();
                }

                if (this.valueDouble != null)
                {
                    return (double)this.valueDouble;
                }
                else
                {
                    // Returns 0 when the condition did not parse. IsMatch only reaches the numeric
                    // comparison after checking HasValueDouble, so this fallback is not used
                    // there.
                    return 0;
                }
            }
        }

        /// <summary>
        /// 比較演算の実数の値を持っていれば、true、そうでなければfalseを取得する。
        /// </summary>
        protected bool HasValueDouble
        {
            get
            {
                if (!this.EnableValueDouble)
                {
                    return false;
                }

                return this.valueDouble != null;
            }
        }

        /// <summary>
        /// 比較演算の日付の値を取得する。
        /// </summary>
        protected DateTime ValueDate
        {
            get
            {
                if (!this.EnableValueDate)
                {
                    throw new NotSupportedException();
                }

                if (this.valueDate != null)
                {
                    return (DateTime)this.valueDate;
                }
                else
                {
                    // Returns DateTime.MinValue when the condition did not parse, and IsMatch
                    // checks HasValueDate before any date comparison.
                    return DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// 比較演算の日付の値を持っていれば、true、そうでなければfalseを取得する。
        /// </summary>
        protected bool HasValueDate
        {
            get
            {
                if (!this.EnableValueDate)
                {
                    return false;
                }

                return this.valueDate != null;
            }
        }

        /// <summary>
        /// エスケープ シーケンスを適用した比較対象となる値を表す文字列を取得する。
        /// </summary>
        protected string EscapedValue
        {
            get
            {
                // Null and empty both render as an empty string between the quotes.
                if (string.IsNullOrEmpty(this.value))
                {
                    return "";
                }

                // Backslashes are doubled before quotes are escaped, otherwise the backslash added
                // before each quote would be doubled too. Example: a"b\ becomes a\"b\\.
                return this.value.
                    Replace(@"\", @"\\").
                    Replace("\"", @"\""");
            }
        }

        /// <summary>
        /// 比較演算子に従って、指定した値を比較する。
        /// </summary>
        /// <param name="value">比較する値。</param>
        /// <returns>指定したオブジェクトが現在のインスタンスと等しければtrue、そうでなければfalse。</returns>
        public sealed override bool IsMatch(string value)
        {
            #region 文字列から実数に変換できた場合
            double valueDouble;

            // The numeric path needs both sides to parse. With condition "10" and input "abc",
            // TryParse fails and control moves on to the date and text checks.
            if (this.HasValueDouble && TryParse(value, out valueDouble))
            {
                return this.IsMatchDouble(valueDouble);
            }
            #endregion

            #region 文字列から日付に変換できた場合
            // Reached when numbers are disabled, the condition is not numeric, or the input is not
            // numeric. A non-numeric input against a date condition is tried as a date here.
            if (this.HasValueDate)
            {
                DateTime valueDate = default(DateTime);

                if (StringConvert.TryToDateTime(value, ref valueDate, true))
                {
                    return this.IsMatchDate(valueDate);
                }
            }
            #endregion

            // Text comparison is the last resort. It is also used when the condition is a number
            // or date but the input cannot be parsed the same way.
            return this.IsMatchString(value);
        }

        /// <summary>
        /// 比較演算子に従って、指定した値を文字列で比較する。
        /// </summary>
        /// <param name="value">比較する値。</param>
        /// <returns>比較演算が成功した場合true、失敗した場合false。</returns>
        protected abstract bool IsMatchString(string value);

        /// <summary>
        /// 比較演算子に従って、指定した値を実数で比較する。
        /// </summary>
        /// <param name="value">比較する値。</param>
        /// <returns>比較演算が成功した場合true、失敗した場合false。</returns>
        protected abstract bool IsMatchDouble(double value);

        /// <summary>
        /// 比較演算子に従って、指定した値を日付で比較する。
        /// </summary>
        /// <param name="value">比較する値。</param>
        /// <returns>比較演算が成功した場合true、失敗した場合false。</returns>
        protected abstract bool IsMatchDate(DateTime value);

        /// <summary>
        /// 指定したオブジェクトが表す条件演算式と、
        /// この条件演算式のインスタンスが等しいかどうかを示す値を取得する。
        /// </summary>
        /// <param name="expression">この条件演算式と比較する条件演算式。</param>
        /// <returns>値がtrueの場合、exp と、このインスタンスは等価。それ以外の場合は false。</returns>
        public override bool Equals(MatchingExpression expression)
        {
            // Accepts any ValueMatchingExpression, and subclasses narrow this with their own type
            // test before calling here.
            if ((expression as ValueMatchingExpression) == null)
            {
                return false;
            }

            // Compares the raw strings with ordinal string equality, so "1" and "1.0", or "A" and
            // "Ａ", count as different conditions although they can match the same inputs.
            if ((expression as ValueMatchingExpression).value != this.value) { return false; }

            return true;
        }

        /// <summary>
        /// 文字列から実数に変換を試みる。
        /// </summary>
        /// <param name="value">変換する実数を表す文字列。</param>
        /// <param name="result">実数に変換した結果の実数。</param>
        /// <returns>変換に成功した場合true、失敗した場合false。</returns>
        private static bool TryParse(string value, out double result)
        {
            // Null or empty text never parses, so an empty condition or input skips the numeric
            // path.
            if (string.IsNullOrEmpty(value))
            {
                result = 0.0;
                return false;
            }

            // double.TryParse here uses the current culture, so decimal and grouping separators
            // follow the thread's culture settings.
            if (double.TryParse(value, out result))
            {
                return true;
            }

            // A second attempt is made on the text returned by StringConvert.ToHalfNumber with
            // NumberType.Real. Only if that also fails is the value treated as non-numeric.
            if (double.TryParse(StringConvert.ToHalfNumber(value, StringConvert.NumberType.Real), out result))
            {
                return true;
            }

            return false;
        }
    }
}
