/*
 * Contract with one void ModifyRadiusOfBend method that is driven by a ModifyRadiusOfBendArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 曲げ半径を変更できるエンティティ
    /// </summary>
    public interface IModifyRadiusOfBend
    {
        void ModifyRadiusOfBend(ModifyRadiusOfBendArg arg);
    }
}
