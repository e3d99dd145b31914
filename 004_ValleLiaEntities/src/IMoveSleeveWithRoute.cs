/*
 * Contract that tests whether a sleeve holds the segment running from point s to point e.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
    /// <summary>
    /// ルートとともにスリーブを移動するエンティティ
    /// </summary>
    public interface IMoveSleeveWithRoute
    {
        bool SleeveContainsRoute(Point s, Point e);
    }
}
