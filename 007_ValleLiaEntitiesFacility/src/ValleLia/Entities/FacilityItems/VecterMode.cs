namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// 被覆が収まる寸法の方向（CoverArea.Rev が符号にする）
    /// </summary>
    public enum VecterMode
    {
        /// <summary>上側（正の向き）に合わせる</summary>
        EqualUpper,
        /// <summary>下側（負の向き）に合わせる</summary>
        EqualLower,
    }
}
