/*
 * Contract for an entity that builds and returns its own PrimitiveList.
 */
using ValleLia.Primitives;

namespace ValleLia.Entities
{
    /// <summary>
    /// プリミティブのリストを作成できるエンティティ
    /// </summary>
    public interface ICreatePrimitiveList
    {
        PrimitiveList CreatePrimitiveList();
    }
}
