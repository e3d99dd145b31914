using ValleLia.Tools;

namespace ValleLia.Entities {
    /// <summary>
    /// 外部参照のエンティティにリンクするエンティティ
    /// </summary>
    public interface ILinkExternalEntity {
        /// <summary>
        /// 指定した外部参照のエンティティにリンクしていれば真
        /// </summary>
        bool IsLinkingExternalEntity(uint externalID);

        /// <summary>
        /// いずれかの外部参照のエンティティにリンクしていれば真
        /// </summary>
        bool IsLinkingExternalEntity();

        /// <summary>
        /// 外部参照のエンティティキーを置き換える。置き換えたならば真
        /// </summary>
        bool ReplaceExternalEntityIDs(uint externalID, UInt32Dictionary replaceIDs);
    }
}
