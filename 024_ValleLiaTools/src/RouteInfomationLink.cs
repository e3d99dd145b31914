/*
 * Reads one route link from an XML element, taking its ID, Name and Operation attributes; Load
 * returns true only when the element is named Item and carries an ID attribute.
 */
using System.Xml;

namespace ValleLia.Tools
{
    public class RouteInfomationLink
    {
        #region 公開プロパティ

        /// <summary>
        /// ID
        /// </summary>
        string id;
        public string ID { get { return id; } }

        /// <summary>
        /// 名前
        /// </summary>
        string name;
        public string Name { get { return name; } }

        /// <summary>
        /// 演算子
        /// </summary>
        string operation;
        public string Operation { get { return operation; } }

        #endregion 公開プロパティ

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
		public RouteInfomationLink()
		{
	    }
        #endregion コンストラクタ

        #region 公開メソッド

        /// <summary>
        /// LLユーティリティXMLファイルの読み込み
        /// </summary>
        /// <returns>成功時:true, 失敗時:false</returns>
        public bool Load(XmlNode node)
        {
            // A null node, or any node with another name such as a comment or a different element,
            // falls through to false.
            if (node != null)
            {
                const string nodeGroupName = "Item";

                if (node.Name == nodeGroupName)
                {
                    const string idAttributeName = "ID";
                    // Without an ID nothing is assigned and Load returns false, so the values from
                    // an earlier successful load stay in place.
                    if (node.Attributes[idAttributeName] != null) {
                        this.id = node.Attributes[idAttributeName].InnerText;
                        const string nameAttributeName = "Name";
                        // Name and Operation are optional: each missing one is set to null rather
                        // than keeping a value from an earlier call, and the link is still
                        // accepted.
                        if (node.Attributes[nameAttributeName] != null)
                            name = node.Attributes[nameAttributeName].InnerText;
                        else
                            name = null;

                        const string operationAttributeName = "Operation";
                        if (node.Attributes[operationAttributeName] != null)
                            operation = node.Attributes[operationAttributeName].InnerText;
                        else
                            operation = null;

                        return true;
                    }
                }
            }

			return false;
		}
        #endregion 公開メソッド
    }
}
