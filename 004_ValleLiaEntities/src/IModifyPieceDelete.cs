/*
 * Contract with one void ModifyPieceDelete method that is driven by a ModifyPieceDeleteArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 部材単位で削除するエンティティ
    /// </summary>
    public interface IModifyPieceDelete
    {
        void ModifyPieceDelete(ModifyPieceDeleteArg arg);
    }
}
