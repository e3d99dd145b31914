using System;

namespace ValleLia.Tools.MatchingExpressions
{
    /// <summary>
    /// 比較対象日付と今日の関係を検討する比較演算を表すクラスの抽象クラスである。
    /// </summary>
    public abstract class DaysMatchingExpression : DateMatchingExpression
    {
        /// <summary>
        /// 今日からの乗離を取得あるいは設定する。
        /// </summary>
        private int days;

        /// <summary>
        /// 今日からの乗離を取得あるいは設定する。
        /// </summary>
        /// <remarks>
        /// 大小比較演算の比較対象となる日付を決定する基礎となる。
        /// </remarks>
        public int Days { get { return this.days; } set { this.days = value; } }

        protected DaysMatchingExpression()
        {
        }

        /// <summary>
        /// 今日からの乗離を指定して作成する。
        /// </summary>
        protected DaysMatchingExpression(int days)
        {
            this.days = days;
        }

        /// <summary>
        /// 今日からの乗離が設定されたときの日付を取得する。
        /// </summary>
        /// <remarks>
        /// 大小比較演算の比較対象となる日付を決定する基礎となる。
        /// </remarks>
        public DateTime Date { get { return DateTime.Today.AddDays(this.days); } }

        /// <summary>
        /// 指定したオブジェクトが表す条件演算式と、
        /// この条件演算式のインスタンスが等しいかどうかを示す値を取得する。
        /// </summary>
        /// <param name="expression">この条件演算式と比較する条件演算式。</param>
        /// <returns>値がtrueの場合、exp と、このインスタンスは等価。それ以外の場合は false。</returns>
        public override bool Equals(MatchingExpression expression)
        {
            if ((expression as DaysMatchingExpression) == null)
            {
                return false;
            }

            // Only the offset is compared. Two instances with the same offset are equal even when
            // their Date is evaluated on different days.
            if ((expression as DaysMatchingExpression).days != this.days) { return false; }

            return true;
        }
    }
}
