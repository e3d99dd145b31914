/*
 * Pairs a text with a cell address in two public fields, with no logic beyond default
 * construction.
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// 登録された静的テキストを示すクラス
    /// </summary>
    [Serializable]
    public class DataLinkStaticTextItem
    {
        public string Text;
        public DataLinkCellAddress Addr;

        public DataLinkStaticTextItem()
        {

        }
    }
}
