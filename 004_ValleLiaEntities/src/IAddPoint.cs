/*
 * Contract with one void AddPoint method that takes all of its input through an AddPointArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 点を追加できるエンティティ
    /// </summary>
    public interface IAddPoint
    {
        void AddPoint(AddPointArg arg);
    }
}
