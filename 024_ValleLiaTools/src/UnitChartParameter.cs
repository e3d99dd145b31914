/*
 * Models one row of a unit-price chart: a shape code, a chart number, a layer name, a set of
 * comparison conditions, and two lists of parameter names flagged for absolute value and for sign
 * flip. Matching takes two calls in a fixed order.
 * ExistAllConditionalExpressionsInFabricateDuctParameters first confirms that every non-numeric
 * operand names a key in the product parameter dictionary. Only then can
 * CheckParametersConditionalExpression resolve those names and evaluate each comparison as
 * integers. IsAbsParameter and IsMinusParameter are membership tests on the flag lists, and Copy
 * and Clone deep-copy the conditions and name lists.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// 単価表シートから抽出されたパラメータ一覧（単価表シートの１行分）
    /// </summary>
    public class UnitChartParameter
    {
        //形状
        private string shapeType;

        //単価表番号
        private int unitChartNo;

        //単価表のレイヤ名称
        private string unitChartLayerName;

        //条件式一式
        private List<ConditionalExpression> conditionalExpressions;

        //パラメータ絶対値化対象項目欄一式
        private List<string> absParameterNames;

        //パラメータ符号反転項目欄一式
        private List<string> minusParameterNames;

        /// <summary>
        /// Left null unless a match lookup finds expected product parameters missing, in which case
        /// it lists their names; Copy neither reads nor resets it.
        /// </summary>
        public List<string> NonExistentParameters;

        /// <summary>
        /// インスタンスを設定する場合に使用
        /// </summary>
        /// <param name="shapeType">形状</param>
        /// <param name="unitChartNo">単価表番号</param>
        /// <param name="unitChartLayerName">単価表のレイヤ名称</param>
        /// <param name="conditionalExpressions">条件式一式</param>
        /// <param name="absParameterNames">パラメータ絶対値化対象項目欄一式</param>
        /// <param name="minusParameterNames">パラメータ符号反転項目欄一式</param>
        public UnitChartParameter(string shapeType, int unitChartNo, string unitChartLayerName, List<ConditionalExpression> conditionalExpressions, List<string> absParameterNames, List<string> minusParameterNames)
        {
            // All lists are kept by reference, not copied.
            this.shapeType = shapeType;
            this.unitChartNo = unitChartNo;
            this.unitChartLayerName = unitChartLayerName;
            this.conditionalExpressions = conditionalExpressions;
            this.absParameterNames = absParameterNames;
            this.minusParameterNames = minusParameterNames;
        }

        /// <summary>
        /// インスタンスを初期化する場合に使用
        /// </summary>
        public UnitChartParameter()
        {
            this.shapeType = "";
            this.unitChartNo = 0;
            this.unitChartLayerName = "";
            this.conditionalExpressions = new List<ConditionalExpression>();
            this.absParameterNames = new List<string>();
            this.minusParameterNames = new List<string>(); ;
        }

        /// <summary>
        /// 形状を返す
        /// </summary>
        public string ShapeType
        {
            get
            {
                return this.shapeType;
            }
        }

        /// <summary>
        /// 単価表のレイヤ名称を返す
        /// </summary>
        public string UnitChartLayerName
        {
            get
            {
                return this.unitChartLayerName;
            }
        }

        /// <summary>
        /// インスタンスの複写
        /// </summary>
        /// <param name="source">複写元</param>
        public void Copy(UnitChartParameter source)
        {
            // Copy overwrites every field except NonExistentParameters. Each ConditionalExpression
            // is duplicated, so the copy's conditions can be edited independently.
            this.shapeType = source.shapeType;
            this.unitChartNo = source.unitChartNo;
            this.unitChartLayerName = source.unitChartLayerName;

            this.conditionalExpressions.Clear();
            foreach (ConditionalExpression conditionalExpression in source.conditionalExpressions)
            {
                ConditionalExpression conditionalExpressionDuplicate = new ConditionalExpression();
                conditionalExpressionDuplicate.Copy(conditionalExpression);
                this.conditionalExpressions.Add(conditionalExpressionDuplicate);
            }

            this.absParameterNames.Clear();
            foreach (string parameterName in source.absParameterNames)
            {
                this.absParameterNames.Add(parameterName);
            }

            this.minusParameterNames.Clear();
            foreach (string parameterName in source.minusParameterNames)
            {
                this.minusParameterNames.Add(parameterName);
            }
        }

        /// <summary>
        /// インスタンスの複写
        /// </summary>
        /// <returns>複写されたインスタンス</returns>
        public UnitChartParameter Clone()
        {
            UnitChartParameter duplicateUnitChartParameter = new UnitChartParameter();
            duplicateUnitChartParameter.Copy(this);
            return duplicateUnitChartParameter;
        }

        /// <summary>
        /// 指定された製品パラメータのリストに、条件式の値が存在するかを判定する
        /// </summary>
        /// <param name="fabricateDuctParameters">製品パラメータ</param>
        /// <returns>存在する場合はtrue、それ以外はfalse</returns>
        public bool ExistAllConditionalExpressionsInFabricateDuctParameters(Dictionary<string, string> fabricateDuctParameters)
        {
            // An operand is treated as a parameter name whenever it does not parse as an Int32,
            // and the two sides are checked independently. Example: for W <= 500 the key "W" must
            // exist while "500" is skipped; for W < H both "W" and "H" must exist. An empty
            // condition list returns true.
            foreach (ConditionalExpression conditionalExpression in this.conditionalExpressions)
            {
                //左辺値が数値の場合はスキップ、数値でない場合で製品パラメータ上に一致する項目がない場合はfalseを返す
                if (conditionalExpression[1] == false) 
                {
                    if (fabricateDuctParameters.ContainsKey(conditionalExpression.get_Value(1)) == false)
                    {
                        return false;
                    }
                }
                //右辺値が数値の場合はスキップ、数値でない場合で製品パラメータ上に一致する項目がない場合はfalseを返す
                if (conditionalExpression[2] == false)
                {
                    if (fabricateDuctParameters.ContainsKey(conditionalExpression.get_Value(2)) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 指定された製品パラメータが製品パラメータが条件式を満たすか判定する
        /// </summary>
        /// <param name="fabricateDuctParameters">製品パラメータ一覧</param>
        /// <returns>条件式がすべて成立した場合はtrue、それ意外はfalse</returns>
        public bool CheckParametersConditionalExpression(Dictionary<String, String> fabricateDuctParameters)
        {
            // Precondition: ExistAllConditionalExpressionsInFabricateDuctParameters must have
            // returned true for the same dictionary. Name operands are looked up with the indexer,
            // which throws KeyNotFoundException for a missing key.
            foreach (ConditionalExpression conditionalExpression in this.conditionalExpressions)
            {
                //左辺値が数値ならそのまま代入、文字なら製品パラメータから取得して代入
                int operandLeft = 0;
                // Numeric literals and dictionary values both go through StringConvert.ToInt32, so
                // every comparison is an integer comparison. Example: with W = "400", the
                // condition W <= 500 becomes 400 <= 500, which holds.
                if (conditionalExpression[1] == true)
                {
                    operandLeft = StringConvert.ToInt32(conditionalExpression.get_Value(1));
                }
                else
                {
                    operandLeft = StringConvert.ToInt32(fabricateDuctParameters[conditionalExpression.get_Value(1)]);
                }
                //右辺値が数値ならそのまま代入、文字なら製品パラメータから取得して代入
                int operandRight = 0;
                if (conditionalExpression[2] == true)
                {
                    operandRight = StringConvert.ToInt32(conditionalExpression.get_Value(2));
                }
                else
                {
                    operandRight = StringConvert.ToInt32(fabricateDuctParameters[conditionalExpression.get_Value(2)]);
                }

                bool conditionalExpressionResult;

                //条件式の判定
                switch (conditionalExpression.Operator)
                {
                    case ConditionalExpression.Operators.LessThan:
                        conditionalExpressionResult = (operandLeft < operandRight);
                        break;
                    case ConditionalExpression.Operators.GreaterThan:
                        conditionalExpressionResult = (operandLeft > operandRight);
                        break;
                    case ConditionalExpression.Operators.LessThanOrEqual:
                        conditionalExpressionResult = (operandLeft <= operandRight);
                        break;
                    case ConditionalExpression.Operators.GreaterThanOrEqual:
                        conditionalExpressionResult = (operandLeft >= operandRight);
                        break;
                    case ConditionalExpression.Operators.Equal:
                        conditionalExpressionResult = (operandLeft == operandRight);
                        break;
                    case ConditionalExpression.Operators.NotEqual:
                        conditionalExpressionResult = (operandLeft != operandRight);
                        break;
                    default:
                        // A condition whose operator stayed None fails the whole row, the same as
                        // an unmet comparison.
                        return false;
                }

                //条件式が不成立であれば中断してfalseを返す
                if (conditionalExpressionResult == false)
                {
                    // Evaluation stops at the first failing condition. A row passes only if no
                    // condition fails, so an empty condition list passes.
                    return false;
                }
            }

            //条件式がすべて成立した時はtrueを返す
            return true;
        }

        /// <summary>
        /// 単価表から抽出した項目が、絶対値化対象パラメータ名と一致するか判定する
        /// </summary>
        /// <param name="checkParameterName">判定対象項目</param>
        /// <returns>絶対値化対象パラメーター名称と一致するものがあったらtrue、それ以外はfalse</returns>
        public bool IsAbsParameter(string checkParameterName)
        {
            // Uses ordinal, case-sensitive equality and returns on the first hit, so duplicates in
            // the list change nothing.
            foreach (string parameterName in this.absParameterNames)
            {
                if (parameterName == checkParameterName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 単価表から抽出した項目が、符号反転対象パラメーター名称と一致するか判定する
        /// </summary>
        /// <param name="checkParameterName">判定対象項目</param>
        /// <returns>符号反転対象パラメーター名称と一致するものがあったらtrue、それ以外はfalse</returns>
        public bool IsMinusParameter(string checkParameterName)
        {
            // Same linear ordinal search as IsAbsParameter, applied to the sign-flip list.
            foreach (string parameterName in this.minusParameterNames)
            {
                if (parameterName == checkParameterName)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
