/*
 * Contract that exposes a settable FabricateNumberingInfo on an entity.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 製作・単品番号を持つエンティティ
    /// </summary>
    public interface IFabricateNumbering
    {
        FabricateNumberingInfo FabricateNumbering { get; set; }
    }
}
