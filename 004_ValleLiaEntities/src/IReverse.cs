/*
 * Contract for entities that can be reversed; Reverse takes its inputs from a ReverseArg and
 * returns no result.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 反転できるエンティティ
    /// </summary>
    public interface IReverse
    {
        void Reverse(ReverseArg arg);
    }
}
