/*
 * Contract that exposes a BaseFloorName string, which can be read and written.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 基準階を持つエンティティ
    /// </summary>
    public interface IBaseFloorName
    {
        string BaseFloorName { get; set; }
    }
}
