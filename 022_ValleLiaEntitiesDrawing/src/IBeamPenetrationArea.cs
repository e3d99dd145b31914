using ValleLia.Math;

namespace ValleLia.Entities {
    /// <summary>
    /// 梁貫通可能範囲
    /// </summary>
    public interface IBeamPenetrationArea {
        /// <summary>
        /// 干渉位置が範囲内ならば真
        /// </summary>
        bool IsContainInterference(Point interferencePoint);
    }
}
