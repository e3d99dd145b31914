/*
 * Extends the chart creation option with a flag that selects unit-numbered rows (one row per route
 * item) or a single summary row.
 */
using System;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 配管製作表基本情報作成設定情報を表すクラス
    /// </summary>
    public class PipeFabricateChartCreateOption : ChartCreateOption
    {
        /// <summary>
        /// ユニット番号を使用するかの設定フラグ
        /// </summary>
        public Boolean IsUseUnitNumber;

        /// <summary>
        /// 他の配管製作表基本情報作成設定情報をコピーする
        /// </summary>
        /// <param name="option">配管製作表基本情報作成設定情報</param>
        public override void Copy(ChartCreateOption option)
        {
            base.Copy(option);

            // Copying from an option of another type copies the base fields only and leaves this
            // flag unchanged.
            var tagetOption = option as PipeFabricateChartCreateOption;
            if (tagetOption != null)
            {
                this.IsUseUnitNumber = tagetOption.IsUseUnitNumber;
            }
        }
    }
}
