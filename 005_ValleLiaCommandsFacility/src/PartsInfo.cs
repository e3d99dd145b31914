namespace ValleLia.Commands.Facility
{
    using ValleLia.Math;
    using ValleLia.Tools;

    /// <summary>
    /// 部品種別を表すクラス
    /// </summary>
    public class PartsInfo
    {
        /// <summary>
        /// 部品種別を表す列挙型
        /// </summary>
        public enum PartsType
        {
            /// <summary>
            /// 不明
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// バルブ
            /// </summary>
            Valve = 1,

            /// <summary>
            /// ダンパー
            /// </summary>
            Damper,
        }

        /// <summary>
        /// シンボルID
        /// </summary>
        public PartsID SymbolID;

        /// <summary>
        /// 型式IDに対する型式名称
        /// </summary>
        public string EntitiyTypeName;

        /// <summary>
        /// 型式ID
        /// </summary>
        public string Code;

        /// <summary>
        /// 部品の高さ
        /// </summary>
        public double Height;

        /// <summary>
        /// 種別
        /// </summary>
        public PartsType Type;

        /// <summary>
        /// 部品の高さを比較します
        /// </summary>
        /// <param name="a">PartsInfo a</param>
        /// <param name="b">PartsInfo b</param>
        /// <returns>等しい場合は0を返す.aの値がBよりも大きな場合は+を返す。aの値がbよりも小さい場合は-を返す</returns>
        public static int CompareByHeight(PartsInfo a, PartsInfo b)
        {
            // Heights that are equal within Calc tolerance compare as 0.
            if (Calc.IsNearValue(a.Height, b.Height))
            {
                return 0;
            }
            else
            {
                // This returns 1 when b is taller, so sorting with this comparison puts the
                // tallest part first: heights 3, 7, 5 sort to 7, 5, 3. Both arguments must be
                // non-null.
                return b.Height > a.Height ? 1 : -1;
            }
        }
    }
}
