/*
 * Represents one product row: a product name, the parameter names that row expects, and the
 * candidate unit-chart rows to match against. GetUnitChartParameter walks the candidates in list
 * order and returns a deep copy of the first one that passes three tests: all its condition
 * operands exist among the given product parameters, its shape matches, and all its conditions
 * hold. It then records which of the row's expected parameter names are missing from the product.
 * Copy and Clone duplicate the lists and each UnitChartParameter, so a clone can be changed
 * without touching the source.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 製品のパラメータ一覧（製品テーブルの１行）
    /// </summary>
    public class FabricateDuctParameter
    {
        //製品の名称
        private String entityName;

        //パラメータ名称
        private List<string> parameterNames;

        //単価表パラメータ一覧（相対位置が相関しているパラメータ名称一覧と計算用の定数内容）
        private List<UnitChartParameter> unitChartParameters;

        /// <summary>
        /// インスタンス化時に各メンバを指定する場合に使用
        /// </summary>
        /// <param name="entityName">名称</param>
        /// <param name="parameterNames">パラメータ名称</param>
        /// <param name="unitChartParameters">単価表パラメータ</param>
        public FabricateDuctParameter(string entityName, List<string> parameterNames, List<UnitChartParameter> unitChartParameters)
        {
            // The lists are stored by reference, so later changes the caller makes to them show
            // through this instance.
            this.entityName = entityName;
            this.parameterNames = parameterNames;
            this.unitChartParameters = unitChartParameters;
        }

        /// <summary>
        /// インスタンス化時に全メンバを初期化する場合に使用
        /// </summary>
        public FabricateDuctParameter()
        {
            this.entityName = "";
            this.parameterNames = new List<string>();
            this.unitChartParameters = new List<UnitChartParameter>();
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="source">複写元</param>
        public void Copy(FabricateDuctParameter source)
        {
            // Unlike the constructor, Copy refills this instance's own lists and duplicates each
            // UnitChartParameter instead of sharing them.
            this.entityName = source.entityName;

            this.parameterNames.Clear();
            foreach (string parameterName in source.parameterNames)
            {
                this.parameterNames.Add(parameterName);
            }


            this.unitChartParameters.Clear();
            foreach (UnitChartParameter unitChartParameter in source.unitChartParameters)
            {
                UnitChartParameter duplicateUnitChartParameter = new UnitChartParameter();
                duplicateUnitChartParameter.Copy(unitChartParameter);
                this.unitChartParameters.Add(duplicateUnitChartParameter);
            }
        }

        /// <summary>
        /// 複写
        /// </summary>
        /// <returns>製品パラメータ</returns>
        public FabricateDuctParameter Clone()
        {
            FabricateDuctParameter duplicateFabricateDuctParameter = new FabricateDuctParameter();
            duplicateFabricateDuctParameter.Copy(this);
            return duplicateFabricateDuctParameter;
        }

        /// <summary>
        /// 指定された形状、サイズのダクトに合ったパラメータリスト
        /// </summary>
        /// <param name="fabricateDuctPartInfos">製品情報一覧</param>
        /// <param name="fabricateDuctParameters">製品パラメータ一覧</param>
        /// <returns>該当する単価表パラメータ、該当なしの場合はnull</returns>
        public UnitChartParameter GetUnitChartParameter(Dictionary<String, KeyValuePair<String, String>> fabricateDuctPartInfos, Dictionary<String, String> fabricateDuctParameters)
        {
            // This is filled only on a match, so the caller receives a copy and cannot alter the
            // stored candidate through it.
            UnitChartParameter temporaryUnitChartParameter = new UnitChartParameter();
            // The existence check must run before the condition check, because
            // CheckParametersConditionalExpression indexes the dictionary directly and would throw
            // KeyNotFoundException for a missing name. The shape test reads
            // fabricateDuctPartInfos["形状"], so that key must be present. A shape key of "0" is
            // compared as an empty string, so it matches rows whose shape is blank.
            foreach (UnitChartParameter unitChartParameter in this.unitChartParameters)
            {
                //指定された条件式上の値を含む製品パラメータが存在し
                if (unitChartParameter.ExistAllConditionalExpressionsInFabricateDuctParameters(fabricateDuctParameters) == true)
                {
                    //指定された形状と、単価表から抽出されたパラメータの形状が一致し
                    if ((unitChartParameter.ShapeType == (fabricateDuctPartInfos["形状"].Key == "0" ? "" : fabricateDuctPartInfos["形状"].Key)) == true)
                    {
                        //指定された製品パラメータに、単価表から抽出されたパラメータの条件式がすべて成立するもの
                        if (unitChartParameter.CheckParametersConditionalExpression(fabricateDuctParameters) == true)
                        {
                            temporaryUnitChartParameter.Copy(unitChartParameter);
                            List<string> nonExistentParameters = new List<string>();
                            // A fresh list is passed because the helper appends to it and judges
                            // success by its count. When every expected name is present,
                            // NonExistentParameters stays null on the returned copy, since Copy
                            // does not carry that field.
                            if(this.ExistAllParametersInFabricateDuctParameters(fabricateDuctParameters, nonExistentParameters) == false)
                            {
                                temporaryUnitChartParameter.NonExistentParameters = nonExistentParameters;
                            }
                            return temporaryUnitChartParameter;
                        }
                    }
                }
            }
            // null means no candidate passed all three tests; this includes an empty candidate
            // list.
            return null;
        }

        /// <summary>
        /// 単価表で抽出されている製品パラメータがすべて含まれているか判定する
        /// </summary>
        /// <param name="fabricateDuctParameters">製品パラメータ一覧</param>
        /// <param name="nonExistentParameters">存在しなかったパラメータ名称の格納先</param>
        /// <returns>すべて存在していたらtrue、それ以外はfalse</returns>
        private bool ExistAllParametersInFabricateDuctParameters(Dictionary<string, string> fabricateDuctParameters, List<string> nonExistentParameters)
        {
            // Appends each missing name in parameterNames order, repeated once per occurrence if a
            // name is listed twice. Returns true only when the list ends up empty.
            foreach (string parameterName in this.parameterNames)
            {
                if (fabricateDuctParameters.ContainsKey(parameterName) == false)
                {
                    nonExistentParameters.Add(parameterName);
                }
            }
            return(nonExistentParameters.Count == 0);
        }
    }
}
