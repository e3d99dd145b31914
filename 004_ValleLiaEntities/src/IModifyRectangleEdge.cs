/*
 * Contract with one void ModifyRectangleEdge method that is driven by a ModifyRectangleEdgeArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 矩形の辺を変更できるエンティティ
    /// </summary>
    public interface IModifyRectangleEdge
    {
        void ModifyRectangleEdge(ModifyRectangleEdgeArg arg);
    }
}
