namespace ValleLia.Entities
{
    /// <summary>
    /// 回転できるエンティティ
    /// </summary>
    public interface IRotate
    {
        void Rotate(RotateArg arg);
    }
}
