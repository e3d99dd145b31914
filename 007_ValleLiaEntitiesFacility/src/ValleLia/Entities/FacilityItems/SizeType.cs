namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// 口径タイプ（Size.GetSizeType がサイズカテゴリから決める）
    /// </summary>
    public enum SizeType
    {
        /// <summary>配管</summary>
        Pipe,
        /// <summary>矩形ダクト系</summary>
        RectDuct,
        /// <summary>円形ダクト系</summary>
        CircleDuct,
        /// <summary>冷媒配管</summary>
        RefrigerantPipe,
        /// <summary>冷媒配管（3管式）</summary>
        RefrigerantPipe3,
    }
}
