namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 作図環境の値
    /// </summary>
    public static class DepictionEnvironment
    {
        /// <summary>
        /// 内部の点・角度の値を丸める小数桁数。Point.Round() の既定と同じ 3 桁。
        /// </summary>
        public static int getDecimalPlaceNumberInnerPoint()
        {
            return 3;
        }
    }
}
