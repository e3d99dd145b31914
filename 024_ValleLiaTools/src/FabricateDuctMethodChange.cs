using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// 工作方法の設定項目
    /// </summary>
    public class FabricateDuctMethodChange
    {
        #region enum 定義

        /// <summary>
        /// 工作方法の設定項目
        /// </summary>
        public enum Items
        {
            /// <summary>
            /// ダクト工作方法
            /// </summary>
            DuctMethod,
            /// <summary>
            /// ダクトつなぎ目
            /// </summary>
            DuctSeam,
            /// <summary>
            /// ダクトりぶ
            /// </summary>
            DuctReinforcingRib,
            /// <summary>
            /// ダクトシール
            /// </summary>
            DuctSeal,
            /// <summary>
            /// ダクト補強横桟
            /// </summary>
            DuctReinforcingHorizontal,
            /// <summary>
            /// ダクト補強縦桟
            /// </summary>
            DuctReinforcingVertical,
            /// <summary>
            /// 開口部開口オフセット
            /// </summary>
            DuctOpeningOffset,
            // 呼び出し側が使う項目
            Location = 7,
            Method = 8,
            Opening = 9,
            OpeningOffset = 10,
            ReinforcingHorizontal = 11,
            ReinforcingRib = 12,
            ReinforcingVertical = 13,
            Seal = 14,
            Seam = 15,
        }
        #endregion
    }
}
