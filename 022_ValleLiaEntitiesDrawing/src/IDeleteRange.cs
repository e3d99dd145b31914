namespace ValleLia.Entities {
    /// <summary>
    /// 範囲で部分削除・移動・複写されるエンティティ
    /// </summary>
    public interface IDeleteRange {
        /// <summary>
        /// 範囲の辺と交差するときに呼ばれる。元のエンティティを消すならば arg.Target を真にする
        /// </summary>
        void DeleteRange(DeleteRangeArg arg);
    }
}
