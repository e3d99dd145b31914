/*
 * Contract that exposes a settable array of shared viewport names and a read-only flag that
 * enables them.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 共有するビューポートを持つエンティティ
    /// </summary>
    public interface ISharedViewport
    {
        bool EnabledSharedViewportNames { get; }
        string[] SharedViewportNames { get; set; }
    }
}
