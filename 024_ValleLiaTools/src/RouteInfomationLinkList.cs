/*
 * Builds a lookup of route links keyed by their ID from the children of one XML node. Load
 * rebuilds the dictionary, lets RouteInfomationLink.Load filter each child, and stores the
 * accepted ones; the indexer, Keys and Values then read that dictionary.
 */
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
    public class RouteInfomationLinkList
    {
        #region フィールド
        /// <summary>
        /// 経路情報リンクリスト
        /// </summary>
        Dictionary<string, RouteInfomationLink> links;

        #endregion フィールド

        #region 公開プロパティ

        public int Count { get { return (this.links == null) ? 0: this.links.Count; } }
        /// <summary>
        /// ContainsKey guards the lookup, so an unknown ID, or a list never loaded, yields null
        /// instead of throwing.
        /// </summary>
        public RouteInfomationLink this[string id] { get { return (this.links != null && this.links.ContainsKey(id)) ? this.links[id] : null; } }
        public Dictionary<string, RouteInfomationLink>.KeyCollection Keys { get { return this.links.Keys; } }
        public Dictionary<string, RouteInfomationLink>.ValueCollection Values { get { return this.links.Values; } }

        #endregion 公開プロパティ

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
		public RouteInfomationLinkList()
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
            this.links = new Dictionary<string, RouteInfomationLink>();

            if (sizeTypeGroupNode != null && sizeTypeGroupNode.ChildNodes != null)
            {
                foreach (XmlNode node in sizeTypeGroupNode.ChildNodes)
                {
                    RouteInfomationLink setting = new RouteInfomationLink();
                    // Links are keyed by ID, so a second child carrying an ID already stored makes
                    // Dictionary.Add throw an ArgumentException.
                    if (setting.Load(node))
                        this.links.Add(setting.ID, setting);
                }

                // True only when at least one link was accepted; a node whose children are all
                // rejected gives false and leaves an empty dictionary.
                if (this.links.Count > 0)
                    return true;
                else
                    return false;
            }

            return false;
		}
        #endregion 公開メソッド
    }
}
