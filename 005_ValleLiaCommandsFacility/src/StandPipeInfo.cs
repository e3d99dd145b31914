/*
 * Holds the placement, size, insulation and entity IDs of one stand pipe, and tests whether two of
 * them collide along X or along Y. Each test builds an interval around TransformedPoint on its
 * axis. The half-width is half the maximum outside size plus the insulation thickness, taken from
 * ParallelTopInfo whenever that is set. Overlap is reported when the two intervals intersect by
 * more than the Calc.IsNearValue tolerance.
 */
namespace ValleLia.Commands.Facility
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Math;

    /// <summary>
    /// 管座情報を表すクラス
    /// </summary>
    public class StandPipeInfo
    {
        /// <summary>
        /// 配置位置
        /// </summary>
        public Point Point;

        /// <summary>
        /// サイズ
        /// </summary>
        public Size Size;

        /// <summary>
        /// 保温厚
        /// </summary>
        public double InsulationThickness;

        /// <summary>
        /// 配管ID
        /// </summary>
        public uint ExternalID;

        /// <summary>
        /// エンティティID
        /// </summary>
        public uint ID;

        /// <summary>
        /// エンティティIDリスト
        /// </summary>
        public List<uint> IDs;

        /// <summary>
        /// 配管情報のライン
        /// </summary>
        public Line Line;

        /// <summary>
        /// ラインが直線か否か
        /// </summary>
        public bool IsStraight;

        /// <summary>
        /// 平行に配置する場合のトップ情報
        /// </summary>
        public StandPipeInfo ParallelTopInfo;

        /// <summary>
        /// 整形済みの配置位置
        /// </summary>
        public Point TransformedPoint;

        /// <summary>
        /// エンティティIDリストからトップのエンティティIDを取得します
        /// </summary>
        public uint TopID
        {
            // The first element of IDs is the top; a null or empty IDs throws here and in
            // BottomID.
            get
            {
                var id = this.IDs[0];
                return id;
            }
        }

        /// <summary>
        /// エンティティIDリストからボトムのエンティティIDを取得します
        /// </summary>
        public uint BottomID
        {
            get
            {
                var lastIndex = this.IDs.Count - 1;
                var id = this.IDs[lastIndex];
                return id;
            }
        }

        /// <summary>
        /// 管座情報のX方向の領域に重なっているか否かを判定します
        /// </summary>
        /// <param name="info">管座情報</param>
        /// <returns>重なっている場合はtrue, 重なっていない場合はfalse</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOverlapX(StandPipeInfo info)
        {
            double maxSizeXD;
            // A stand pipe with a parallel top entry is sized by that entry, so each side of the
            // test uses ParallelTopInfo's size and insulation when it is present.
            if (this.ParallelTopInfo == null)
            {
                maxSizeXD = this.Size.MaxOutsideSize * 0.5;
                maxSizeXD += this.InsulationThickness;
            }
            else
            {
                maxSizeXD = this.ParallelTopInfo.Size.MaxOutsideSize * 0.5;
                maxSizeXD += this.ParallelTopInfo.InsulationThickness;
            }

            // TransformedPoint, not Point, is compared, so both instances need TransformedPoint
            // filled in before the test.
            var xbX = this.TransformedPoint.X;
            var xmx = xbX + maxSizeXD;
            var xnx = xbX - maxSizeXD;

            double maxSizeYD;
            if (info.ParallelTopInfo == null)
            {
                maxSizeYD = info.Size.MaxOutsideSize * 0.5;
                maxSizeYD += info.InsulationThickness;
            }
            else
            {
                maxSizeYD = info.ParallelTopInfo.Size.MaxOutsideSize * 0.5;
                maxSizeYD += info.ParallelTopInfo.InsulationThickness;
            }

            var ybx = info.TransformedPoint.X;
            var ymx = ybx + maxSizeYD;
            var ynx = ybx - maxSizeYD;

            // Edges that only touch within tolerance count as no overlap; otherwise the usual
            // interval test applies. Example: this at X 0 with outside size 100 and insulation 10
            // spans -60 to 60. info at X 110 with the same sizes spans 50 to 170 and overlaps,
            // while at X 120 it starts at 60, only touches and returns false.
            if (!Calc.IsNearValue(ynx, xmx) && !Calc.IsNearValue(xnx, ymx))
            {
                if (ynx <= xmx && xnx <= ymx)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// 管座情報のY方向の領域に重なっているか否かを判定します
        /// </summary>
        /// <param name="info">管座情報</param>
        /// <returns>重なっている場合はtrue, 重なっていない場合はfalse</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOverlapY(StandPipeInfo info)
        {
            // Here maxSizeXD and its bounds belong to this instance and maxSizeYD and its bounds
            // belong to info, both measured on Y.
            double maxSizeXD;
            if (this.ParallelTopInfo == null)
            {
                maxSizeXD = this.Size.MaxOutsideSize * 0.5;
                maxSizeXD += this.InsulationThickness;
            }
            else
            {
                maxSizeXD = this.ParallelTopInfo.Size.MaxOutsideSize * 0.5;
                maxSizeXD += this.ParallelTopInfo.InsulationThickness;
            }

            var yby = this.TransformedPoint.Y;
            var ymy = yby + maxSizeXD;
            var yny = yby - maxSizeXD;

            double maxSizeYD;
            if (info.ParallelTopInfo == null)
            {
                maxSizeYD = info.Size.MaxOutsideSize * 0.5;
                maxSizeYD += info.InsulationThickness;
            }
            else
            {
                maxSizeYD = info.ParallelTopInfo.Size.MaxOutsideSize * 0.5;
                maxSizeYD += info.ParallelTopInfo.InsulationThickness;
            }

            var xby = info.TransformedPoint.Y;
            var xmy = xby + maxSizeYD;
            var xny = xby - maxSizeYD;

            // Same touching rule and interval test as IsOverlapX, applied to the Y coordinates.
            if (!Calc.IsNearValue(xny, ymy) && !Calc.IsNearValue(yny, xmy))
            {
                if (xny <= ymy && yny <= xmy)
                {
                    return true;
                }

                return false;
            }

            return false;
        }
    }
}
