/*
 * Contract with one void ModifyOnAxis method that is driven by a ModifyOnAxisArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 軸上で変形できるエンティティ
    /// </summary>
    public interface IModifyOnAxis
    {
        void ModifyOnAxis(ModifyOnAxisArg arg);
    }
}
