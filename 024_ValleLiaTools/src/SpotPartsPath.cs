using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// 部品ファイル名定義
    /// 部品ID（＋枝番号）から部品ファイル名
    /// </summary>
    [Serializable]
    public class SpotPartsPath
    {
        /// <summary>
        /// 部品ファイル名
        /// </summary>
        public string Path;

        /// <summary>
        /// SubID
        /// </summary>
        public string SubID;
    }
}
