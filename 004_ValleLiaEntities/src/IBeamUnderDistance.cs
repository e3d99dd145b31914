/*
 * Contract that exposes a user-input flag, the distance that was entered and a Box that bounds the
 * search area.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
    /// <summary>
    /// 梁下寸法を持つエンティティ
    /// </summary>
    public interface IBeamUnderDistance
    {
        bool IsUserInput { get; }
        double UserInputDistance { get; }
        Box SearchAreaBox { get; }
    }
}
