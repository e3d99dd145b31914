/*
 * Contract that exposes the read-only start and end Points of a route.
 */
using ValleLia.Math;

namespace ValleLia.Entities
{
    /// <summary>
    /// 始点と終点を持つルート
    /// </summary>
    public interface IRoute
    {
        Point StartPoint { get; }
        Point EndPoint { get; }
    }
}
