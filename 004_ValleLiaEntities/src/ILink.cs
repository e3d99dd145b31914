/*
 * Contract for entities that link to others; Link takes its inputs from a LinkArg and returns no
 * result.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 他のエンティティにリンクするエンティティ
    /// </summary>
    public interface ILink
    {
        void Link(LinkArg arg);
    }
}
