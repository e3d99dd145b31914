namespace ValleLia.Entities
{
    /// <summary>
    /// クリップボードへ複写できるエンティティ
    /// </summary>
    public interface ICopyToClipboard
    {
        /// <summary>
        /// 複写するデータを arg に設定する。設定したならば真
        /// </summary>
        bool GetCopyToClipboard(CopyToClipboardArg arg);
    }
}
