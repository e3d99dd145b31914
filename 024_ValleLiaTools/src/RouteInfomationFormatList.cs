/*
 * Builds an ordered list of route formats from the children of one XML node. Load replaces the
 * list, hands each child to RouteInfomationFormat.Load and keeps only the ones it accepts, in
 * document order; Count, the indexer and GetEnumerator all read that list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
    public class RouteInfomationFormatList : IEnumerable
    {
        #region フィールド
        /// <summary>
        /// 経路情報書式リスト
        /// </summary>
        List<RouteInfomationFormat> formats;

        #endregion フィールド

        #region 公開プロパティ

        public int Count { get { return (this.formats == null) ? 0 : this.formats.Count; } }
        /// <summary>
        /// An index at or past Count yields null rather than throwing; with 3 formats loaded,
        /// this[3] returns null.
        /// </summary>
        public RouteInfomationFormat this[int no] { get { return (this.formats != null && this.formats.Count > no) ? this.formats[no] : null; } }

        #endregion 公開プロパティ

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
		public RouteInfomationFormatList()
		{
	    }

        #endregion コンストラクタ

        #region 公開メソッド

        /// <summary>
        /// ファイルの読み込み
        /// </summary>
        /// <returns>成功時:true, 失敗時:false</returns>
        public bool Load(XmlNode sizeTypeGroupNode)
        {
            // The list is replaced before the null check, so a failed load still discards the
            // formats loaded earlier.
            this.formats = new List<RouteInfomationFormat>();

            if (sizeTypeGroupNode != null && sizeTypeGroupNode.ChildNodes != null)
            {
                foreach (XmlNode node in sizeTypeGroupNode.ChildNodes)
                {
                    RouteInfomationFormat setting = new RouteInfomationFormat();
                    if (setting.Load(node))
                        this.formats.Add(setting);
                }

                if (this.formats.Count > 0)
                    return true;
                else
                    return false;
            }

			return false;
		}

        public virtual IEnumerator GetEnumerator()
        {
            return (IEnumerator)this.formats.GetEnumerator();
        }
        #endregion 公開メソッド
    }
}
