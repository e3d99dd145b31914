/*
 * Contract with one void ModifyPointOfMeasure method that is driven by a ModifyPointOfMeasureArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 寸法の点を変更できるエンティティ
    /// </summary>
    public interface IModifyPointOfMeasure
    {
        void ModifyPointOfMeasure(ModifyPointOfMeasureArg arg);
    }
}
