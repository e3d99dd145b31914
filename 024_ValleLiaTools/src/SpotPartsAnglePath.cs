using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// 部品ファイル名定義
    /// ・片角(1)から部品ファイル名(1)
    /// ・片角(2)から部品ファイル名(2)
    /// </summary>
    [Serializable]
    public class SpotPartsAnglePath
    {
        /// <summary>
        /// 部品ファイル名
        /// </summary>
        public string Path;

        /// <summary>
        /// 片角(1)
        /// </summary>
        public double AngleAxisX;

        /// <summary>
        /// 片角(2)
        /// </summary>
        public double AngleAxisY;

        /// <summary>
        /// 片角(3)
        /// </summary>
        public double AngleAxisZ;
    }
}
