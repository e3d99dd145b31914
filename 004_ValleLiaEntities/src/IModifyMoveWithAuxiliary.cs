/*
 * Contract with one void ModifyMoveWithAuxiliary method that is driven by a
 * ModifyMoveWithAuxiliaryArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 補助点で移動できるエンティティ
    /// </summary>
    public interface IModifyMoveWithAuxiliary
    {
        void ModifyMoveWithAuxiliary(ModifyMoveWithAuxiliaryArg arg);
    }
}
