/*
 * Contract with one void ModifyPoint method that is driven by a ModifyPointArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 点を変更できるエンティティ
    /// </summary>
    public interface IModifyPoint
    {
        void ModifyPoint(ModifyPointArg arg);
    }
}
