using System.Collections.Generic;

namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// Cell settings and results: size, manhole shape and the sizes of chained items keyed by name.
    /// </summary>
    public class CEQCellItem
    {
        /// <summary>
        /// 正方形フラグ
        /// </summary>
        public bool IsCubeCell;

        /// <summary>
        /// 寸法大きいほうをセルに合わせるフラグ
        /// </summary>
        public bool IsBiggerCell;

        /// <summary>
        /// 幅
        /// </summary>
        public double Width;

        /// <summary>
        /// 高さ
        /// </summary>
        public double Height;

        /// <summary>
        /// 奥行き
        /// </summary>
        public double Depth;

        /// <summary>
        /// 直径２ ＭＨ枠
        /// </summary>
        public double Diameter2;

        /// <summary>
        /// 高さ２ 側面ＭＨ
        /// </summary>
        public double Height2;

        /// <summary>
        /// マンホール名
        /// </summary>
        public string ManholeName;

        /// <summary>
        /// マンホール形状 0 = 円形, 1 = 角形
        /// </summary>
        public int ManholeType;

        /// <summary>
        /// マンホール寸法（片方）
        /// </summary>
        public double ManholeWidth;

        /// <summary>
        /// マンホール寸法（片方）
        /// </summary>
        public double ManholeHeight;

        /// <summary>
        /// 接続リスト
        /// </summary>
        public List<CEQConnectItem> ConnectItems;

        /// <summary>
        /// 連鎖図形のサイズリスト
        /// </summary>
        public Dictionary<string, ChainedItemSize> ChainedItemSizes;

        /// <summary>
        /// 作成実体図形
        /// </summary>
        public ValleLia.Entities.Facility.Cell Entity;

        /// <summary>
        /// オブジェクトを初期化する。
        /// </summary>
        /// <returns></returns>
		public CEQCellItem()
        {
            // Both collections start empty so callers can add without a null check.
            ConnectItems = new List<CEQConnectItem>();
            ChainedItemSizes = new Dictionary<string, ChainedItemSize>();
        }

        /// <summary>
        /// Inner and outer size for one chained item, stored by value in the dictionary.
        /// </summary>
        public struct ChainedItemSize
        {
            public double Inner;
            public double Outer;
        }
    }
}
