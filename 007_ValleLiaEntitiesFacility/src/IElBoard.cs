namespace ValleLia.Entities
{
    /// <summary>
    /// 電気盤の回路情報を持つエンティティ
    /// </summary>
    public interface IElBoard
    {
    }
}
