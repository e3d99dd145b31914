/*
 * Contract with one void ModifyRectangleVertex method that is driven by a
 * ModifyRectangleVertexArg.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 矩形の頂点を変更できるエンティティ
    /// </summary>
    public interface IModifyRectangleVertex
    {
        void ModifyRectangleVertex(ModifyRectangleVertexArg arg);
    }
}
