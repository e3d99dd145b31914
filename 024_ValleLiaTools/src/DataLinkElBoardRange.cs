using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// 分電盤区分を示す総合的なクラスです。
    /// </summary>
    [Serializable]
    public class DataLinkElBoardRange
    {
        /// <summary>
        /// 分電盤情報を表します
        /// </summary>
        public ElectricBoardManagementInfoBoardItem BoardItem;

        /// <summary>
        /// 開始位置を表します。（相対） 
        /// </summary>
        public int StartIndex;

        /// <summary>
        /// 行数です。
        /// </summary>
        public int RowCountWithEmptyRows;

        /// <summary>
        /// 小計、合計がかかれている場合にサブトータル計算する行オフセットを表します。
        /// </summary>
        public int RowOffsetForSum;
    }
}
