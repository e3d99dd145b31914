using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// シーンコメントの参照対象となる情報。
    /// </summary>
    public class SceneCommentTargetData
    {
        /// <summary>
        /// エンティティ名。
        /// </summary>
        public string EntityName;

        /// <summary>
        /// 実体名またはエンティティ名。
        /// </summary>
        public string Name;

        /// <summary>
        /// GUID("{}"が付いたままの文字列形式)。
        /// </summary>
        public string Guid;
    }
}
