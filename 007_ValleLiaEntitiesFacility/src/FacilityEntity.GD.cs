/*
 * Converts a seismic flag into a SupportIntervalItem.SupportType, Antiseismic when true and Normal
 * otherwise. It then forwards to the type-based support interval lookups for vertical and
 * horizontal runs.
 */
using System;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity
    {
        /// <summary>
        /// 縦走りの最大支持間隔（耐震支持なら耐震用の値、そうでなければ通常の値）
        /// </summary>
        /// <param name="isSeismic">耐震支持の間隔を得るか</param>
        /// <returns>支持間隔 単位：mm</returns>
        public double GetSupportIntervalV(bool isSeismic)
        {
            return GetSupportIntervalV(isSeismic ? SupportIntervalItem.SupportType.Antiseismic : SupportIntervalItem.SupportType.Normal);
        }

        /// <summary>
        /// 横走りの経路上の最大支持間隔（耐震支持なら耐震用の値、そうでなければ通常の値）
        /// </summary>
        /// <param name="isSeismic">耐震支持の間隔を得るか</param>
        /// <returns>支持間隔 単位：mm</returns>
        public double GetSupportIntervalH(bool isSeismic)
        {
            // Horizontal lookups always request the Route horizontal type and pass false as the
            // third argument, so callers of this overload cannot choose either.
            return GetSupportIntervalH(isSeismic ? SupportIntervalItem.SupportType.Antiseismic : SupportIntervalItem.SupportType.Normal,
                SupportIntervalItem.SupportHorizontalType.Route, false);
        }
    }
}
