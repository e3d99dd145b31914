/*
 * Contract for entities that rotate one piece at a time.
 */
namespace ValleLia.Entities {
    /// <summary>
    /// 部材単位で回転するエンティティ
    /// </summary>
    public interface IModifyPieceRotate {
        void ModifyPieceRotate(ModifyPieceRotateArg arg);
    }
}
