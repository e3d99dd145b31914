using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// 設定値画面の情報。
    /// </summary>
    public class SettingsPageInfo
    {
        /// <summary>
        /// 識別子。
        /// </summary>
        public string ID;

        /// <summary>
        /// カテゴリ。
        /// </summary>
        public string Category;

        /// <summary>
        /// 中カテゴリ。
        /// </summary>
        public string SubCategory;

        /// <summary>
        /// 名前。
        /// </summary>
        public string Name;

        /// <summary>
        /// 表示型。
        /// </summary>
        public string Type;

        /// <summary>
        /// グループ化するかどうか。
        /// </summary>
        public bool IsReflect;
    }
}
