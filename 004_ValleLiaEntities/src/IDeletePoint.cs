/*
 * Contract with one void DeletePoint method that is driven by a DeletePointArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 点を削除できるエンティティ
    /// </summary>
    public interface IDeletePoint
    {
        void DeletePoint(DeletePointArg arg);
    }
}
