/*
 * Contract with one void ModifyPieceMove method that is driven by a ModifyPieceMoveArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 部材単位で移動するエンティティ
    /// </summary>
    public interface IModifyPieceMove
    {
        void ModifyPieceMove(ModifyPieceMoveArg arg);
    }
}
