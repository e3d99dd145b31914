namespace ValleLia.Entities {
    /// <summary>
    /// 表
    /// </summary>
    public interface IChart {
        /// <summary>
        /// データリンクの表ならば真
        /// </summary>
        bool IsDataLinkChart();
    }
}
