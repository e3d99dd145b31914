/*
 * Pairs a list of connections with the Chamber entity built for them; the constructor creates the
 * empty list, while Entity stays null until set.
 */
using System.Collections.Generic;

namespace ValleLia.Entities.FacilityItems
{
    public class CEQBoxItem
    {
        /// <summary>
        /// 接続リスト
        /// </summary>
        public List<CEQConnectItem> ConnectItems;

        /// <summary>
        /// 作成実体図形
        /// </summary>
        public ValleLia.Entities.Facility.Chamber Entity;

        /// <summary>
        /// オブジェクトを初期化する。
        /// </summary>
        /// <returns></returns>
		public CEQBoxItem()
        {
            ConnectItems = new List<CEQConnectItem>();
        }
    }
}
