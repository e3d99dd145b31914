/*
 * Loads groups of route connection entries from an XML file into a dictionary keyed by "ID1.ID2".
 * It answers lookups for a pair of route names given in either order. Load fills the dictionary
 * and the two-name indexer finds a group. GetRouteConnectInfos uses that indexer, then filters the
 * group's entries by a product ID and a base ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ValleLia.Tools
{
    /// <summary>
    /// ルート名から接続品・数量をあらわす情報。
    /// </summary>
    public class RouteConnectInfos
    {
        /// <summary>
        /// Keyed by a group's ID1 and ID2 joined with a dot, as built by Load.
        /// </summary>
        private Dictionary<string, RouteConnectGroup> groups;
        
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public RouteConnectInfos()
        {
            this.groups = new Dictionary<string, RouteConnectGroup>();
        }

        #region プロパティ
        
        /// <summary>
        /// ルート名1および2で<see cref="RouteConnectGroup"/>を取得する。
        /// </summary>
        /// <param name="grpid1">ルート名1を指定する。</param>
        /// <param name="grpid2">ルート名2を指定する。</param>
        public RouteConnectGroup this[string grpid1, string grpid2]
        {
            get
            {
                RouteConnectGroup group = null;
                // Null or empty names skip the lookup and yield null. The stored order is tried
                // first, then the reversed one, so a group stored as "A.B" is returned by both
                // this["A","B"] and this["B","A"].
                if (!string.IsNullOrEmpty(grpid1) && !string.IsNullOrEmpty(grpid2))
                {
                    if (!this.groups.TryGetValue(grpid1 + "." + grpid2, out group))
                    {
                        this.groups.TryGetValue(grpid2 + "." + grpid1, out group);
                    }
                }
                GC.KeepAlive(this);
                return group;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// ファイルからロードを行う。
        /// </summary>
        /// <param name="fileName">ファイル名を指定する。</param>
        /// <returns></returns>
        public bool Load(string fileName)
        {
            var doc = new XmlDocument();
            doc.Load(fileName);
            var rootElem = doc.DocumentElement;
            if (rootElem == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Only child elements named RouteConnectGroup are read; other nodes are skipped. The
            // dictionary is not cleared first, so groups from earlier loads stay. An ID1.ID2 key
            // that is already present makes Dictionary.Add throw.
            foreach (var node in rootElem.ChildNodes)
            {
                if (node is XmlElement element && element.Name == nameof(RouteConnectGroup))
                {
                    var routeInfo = new RouteConnectGroup();
                    routeInfo.ID1 = element.GetAttribute(nameof(routeInfo.ID1));
                    routeInfo.ID2 = element.GetAttribute(nameof(routeInfo.ID2));
                    routeInfo.Load(element.ChildNodes);
                    var id = routeInfo.ID2;
                    this.groups.Add(routeInfo.ID1 + "." + id, routeInfo);
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ルート名とIDから<see cref="RouteConnectInfo"/>を取得する。
        /// </summary>
        /// <param name="grpid1">ルート名1を指定する。</param>
        /// <param name="grpid2">ルート名2を指定する。</param>
        /// <param name="id">"ID1.ID2"の形を取り、あらわす製品のIDを指定する。</param>
        /// <returns><see cref="RouteConnectInfo"/>を返す。</returns>
        public RouteConnectInfo[] GetRouteConnectInfos(string grpid1, string grpid2, string id)
        {
            
            var result = new List<RouteConnectInfo>();
            if (this[grpid1, grpid2] is RouteConnectGroup group)
            {
                foreach (var info in group.Values)
                {
                    // Each info ID must contain at least one dot, or ids[1] is out of range.
                    var ids = info.ID.Split('.');
                    var id2 = ids[1];
                    // The info ID is rebuilt from its first two valvavan-separated parts, so "X.Y.Z"
                    // compares as "X.Y".
                    if (ids[0] + "." + id2 is string key)
                    {
                        if (key == id)
                        {
                            // BaseID is compared with grpid1 as the caller passed it, not with the
                            // group's stored ID1. For a group stored as "A.B" and looked up with
                            // ("B","A"), entries with an empty BaseID or "B" are kept and entries
                            // with "A" are dropped.
                            if (string.IsNullOrEmpty(info.BaseID) || info.BaseID == grpid1)
                            {
                                result.Add(info);
                            }
                        }
                    }
                }
            }
            var array = result.ToArray();
            GC.KeepAlive(this);
            return array;
        }
        #endregion
    }
}
