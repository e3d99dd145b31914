/*
 * Asks an entity, per view ID, whether to show its section mark.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// ビューごとに断面マークを表示するエンティティ
    /// </summary>
    public interface IShowSectionMark
    {
        bool get_ShowSectionMark(uint viewID);
    }
}
