/*
 * Contract with one void ModifyAngle method that is driven by a ModifyAngleArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 角度を変更できるエンティティ
    /// </summary>
    public interface IModifyAngle
    {
        void ModifyAngle(ModifyAngleArg arg);
    }
}
