/*
 * Holds one route information format string read from an XML node: Load accepts only an element
 * named Item, copies its Format attribute text, and reports whether the node was taken.
 */
using System.Xml;

namespace ValleLia.Tools
{
    public class RouteInfomationFormat
    {
        #region 公開プロパティ
        /// <summary>
        /// 書式
        /// </summary>
        string format;
        public string Format { get { return format; } }
        #endregion 公開プロパティ

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
		public RouteInfomationFormat()
		{
        }
        #endregion コンストラクタ

        #region 公開メソッド

        /// <summary>
        /// LLユーティリティXMLファイルの読み込み
        /// </summary>
        /// <param name="node">ノード</param>
        /// <returns>成功時:true, 失敗時:false</returns>
        public bool Load(XmlNode node)
        {
            if (node != null)
            {
                const string nodeGroupName = "Item";

                if (node.Name == nodeGroupName)
                {
                    const string formatAttributeName = "Format";
                    // A missing Format attribute still counts as success but sets the format to
                    // null, so callers must allow a null Format after a true result.
                    if (node.Attributes[formatAttributeName] != null)
                        format = node.Attributes[formatAttributeName].InnerText;
                    else
                        format = null;

                    return true;
                }
            }

            return false;
        }

        #endregion 公開メソッド
    }
}
