/*
 * Contract with one void ModifyRadiusOfCircle method that is driven by a ModifyRadiusOfCircleArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 円の半径を変更できるエンティティ
    /// </summary>
    public interface IModifyRadiusOfCircle
    {
        void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg);
    }
}
