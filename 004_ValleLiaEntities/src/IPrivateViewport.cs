/*
 * Contract that pairs a getter and a setter for an entity's viewport name string.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 専用のビューポートを持つエンティティ
    /// </summary>
    public interface IPrivateViewport
    {
        string GetViewportName();
        void SetViewportName(string name);
    }
}
