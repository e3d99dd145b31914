/*
 * Contract that exposes a settable ShadingSettings.AlphaTypes value on an entity.
 */
using ValleLia.Tools;

namespace ValleLia.Entities
{
    /// <summary>
    /// シェーディングの透過種類を持つエンティティ
    /// </summary>
    public interface IShadingAlphaType
    {
        ShadingSettings.AlphaTypes ShadingAlphaType { get; set; }
    }
}
