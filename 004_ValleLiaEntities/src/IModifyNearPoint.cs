/*
 * Contract with one void ModifyNearPoint method that is driven by a ModifyNearPointArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 近い点を変更できるエンティティ
    /// </summary>
    public interface IModifyNearPoint
    {
        void ModifyNearPoint(ModifyNearPointArg arg);
    }
}
