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
        /// <summary>サイズ表から口径を取る接続（配管）</summary>
        Table = Pipe,
        /// <summary>矩形ダクト系（RectDuct と同じ）</summary>
        Rect = RectDuct,
        /// <summary>口径タイプ不明</summary>
        Unknow = 5,
        /// <summary>口径が未確定（不明と同じ）</summary>
        Unfixed = Unknow,
        /// <summary>円形の拡大ダクト（円形として扱う）</summary>
        CircleExpanderDuct = 6,
        /// <summary>任意寸法で固定（どのサイズカテゴリからも決まらない）</summary>
        ArbitraryFixed = 7,
    }
}
