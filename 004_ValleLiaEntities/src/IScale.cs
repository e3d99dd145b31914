namespace ValleLia.Entities
{
    /// <summary>
    /// 拡大縮小できるエンティティ
    /// </summary>
    public interface IScale
    {
        void Scale(ScaleArg arg);
    }
}
