/*
 * Holds one comparison taken from a table row: two operand strings and an operator parsed from a
 * symbol. Operands are addressed by number, where 1 is the left side and any other number is the
 * right side. The IsValue indexer reports whether an operand parses as a 32-bit integer, which
 * callers use to tell literal numbers from parameter names. SetOperator accepts both full-width
 * and ASCII symbols and falls back to None for anything else, including null. Copy and Clone give
 * an independent instance, because every field is a string or an enum.
 */
using System;

namespace ValleLia.Tools
{
    public class ConditionalExpression
    {
        /// <summary>
        /// None marks a symbol that SetOperator did not recognise; the condition evaluator in
        /// UnitChartParameter treats a condition with this operator as failed.
        /// </summary>
        public enum Operators
        {
            None = 0,
            /// <summary>
            /// ＜（小なり）
            /// </summary>
            LessThan = 1,
            /// <summary>
            /// ＞（大なり）
            /// </summary>
            GreaterThan = 2,
            /// <summary>
            /// ≦（小なりイコール）
            /// </summary>
            LessThanOrEqual = 3,
            /// <summary>
            /// ≧（大なりイコール）
            /// </summary>
            GreaterThanOrEqual = 4,
            /// <summary>
            /// ＝（イコール）
            /// </summary>
            Equal = 5,
            /// <summary>
            /// ≠（ノットイコール）
            /// </summary>
            NotEqual = 6
        }

        /// <summary>
        /// Left operand as read: either an integer literal or a parameter name that is looked up
        /// later.
        /// </summary>
        private string operand1;
        private string operand2;
        private Operators operator_;

        /// <summary>
        /// インスタンスを初期化する場合に使用
        /// </summary>
        public ConditionalExpression()
        {
            this.operand1 = "";
            this.operand2 = "";
            this.operator_ = Operators.None;
        }

        /// <summary>
        /// 値（Value）
        /// </summary>
        /// <param name="operandNo">演算対象番号</param>
        public string get_Value(int operandNo)
        {
            // Only 1 selects the left operand; 0, 2 or any other number all fall through to the
            // right one.
            if (operandNo == 1)
            {
                return this.operand1;
            }
            else
            {
                return this.operand2;
            }
        }

        /// <summary>
        /// 値（Value）を設定する
        /// </summary>
        /// <param name="operandNo">演算対象番号</param>
        /// <param name="value">値</param>
        public void set_Value(int operandNo, string value)
        {
            if (operandNo == 1)
            {
                this.operand1 = value;
            }
            else
            {
                this.operand2 = value;
            }
        }

        /// <summary>
        /// 値が数値であるか判定する
        /// </summary>
        /// <param name="operandNo">演算対象番号</param>
        /// <returns>数値であればtrue、それ以外はfalse</returns>
        [System.Runtime.CompilerServices.IndexerName("IsValue")]
        public bool this[int operandNo]
        {
            get
            {
                if (operandNo == 1)
                {
                    // The parsed value is discarded; only whether parsing succeeds matters. An
                    // empty operand, as left by the default constructor, is not numeric, and
                    // neither is a value beyond Int32 range such as "3000000000".
                    return Int32.TryParse(this.operand1, out int value);
                }
                else
                {
                    return Int32.TryParse(this.operand2, out int value);
                }
            }
        }

        /// <summary>
        /// 演算子を返す
        /// </summary>
        public Operators Operator
        {
            get
            {
                return operator_;
            }
        }

        /// <summary>
        /// 演算子記号から演算子の列挙子を設定する
        /// </summary>
        /// <param name="value">演算子記号</param>
        public void SetOperator(string value)
        {
            // Starting from None means an unmatched symbol resets any operator set earlier rather
            // than keeping it.
            Operators operator_ = Operators.None;

            switch (value)
            {
                case "＜":
                case "<":
                    operator_ = Operators.LessThan;
                    break;
                case "＞":
                case ">":
                    operator_ = Operators.GreaterThan;
                    break;
                case "≦":
                case "<=":
                    operator_ = Operators.LessThanOrEqual;
                    break;
                case "≧":
                case ">=":
                    operator_ = Operators.GreaterThanOrEqual;
                    break;
                case "＝":
                case "=":
                    operator_ = Operators.Equal;

                    break;
                case "≠":
                case "!=":
                    operator_ = Operators.NotEqual;
                    break;
            }

            this.operator_ = operator_;
        }

        /// <summary>
        /// インスタンスを複写する
        /// </summary>
        /// <param name="source">複写元</param>
        public void Copy(ConditionalExpression source)
        {
            // Plain field assignment is enough because strings are immutable, so the copy shares
            // no mutable state with source.
            this.operand1 = source.operand1;
            this.operand2 = source.operand2;
            this.operator_ = source.operator_;
        }

        /// <summary>
        /// インスタンスを複写する
        /// </summary>
        /// <returns>複写したインスタンス</returns>
        public ConditionalExpression Clone()
        {
            ConditionalExpression duplicateConditionalExpression = new ConditionalExpression();
            duplicateConditionalExpression.Copy(this);
            return duplicateConditionalExpression;
        }
    }
}
