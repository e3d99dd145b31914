namespace ValleLia.Entities
{
    /// <summary>
    /// 移動できるエンティティ
    /// </summary>
    public interface IMove
    {
        void Move(MoveArg arg);
    }
}
