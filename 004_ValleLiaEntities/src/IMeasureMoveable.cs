/*
 * Contract that asks whether an entity would move on a given drawing surface by a given vector.
 */
using ValleLia.Math;
using ValleLia.Drawing;

namespace ValleLia.Entities
{
    /// <summary>
    /// 寸法の移動で動くか調べられるエンティティ
    /// </summary>
    public interface IMeasureMoveable
    {
        bool IsMoveable(IDrawingSurface drawingSurface, Point vector);
    }
}
