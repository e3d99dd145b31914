/*
 * Contract with one void ModifyTrimLength method that is driven by a ModifyTrimLengthArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// トリム長さを変更できるエンティティ
    /// </summary>
    public interface IModifyTrimLength
    {
        void ModifyTrimLength(ModifyTrimLengthArg arg);
    }
}
