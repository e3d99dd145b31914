namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 作図で使うパラメータ名
    /// </summary>
    public static class DrawingConstant
    {
        /// <summary>実線長さの仮値(フェイク長さ)のパラメータ名</summary>
        public const string PropertyNameFakedLengthRealLines = "FakedLengthRealLines";
    }
}
