/*
 * Contract for sleeves. It gives orientation, shape and support flags, a support base point and a
 * purpose group key. It tests whether a point, a point array or a route segment is contained, and
 * lists the routes passing through. A create and clear pair manages cached purpose data.
 */
using ValleLia.Math;
using ValleLia.Databases;

namespace ValleLia.Entities
{
    /// <summary>
    /// スリーブ
    /// </summary>
    public interface ISleeve
    {
        bool IsVertical { get; }
        bool IsCylinder { get; }
        bool IsSupport { get; }
        Point SupportBasePoint { get; }
        string PurposeGroupKey { get; }
        bool SleeveContains(Point point);
        bool SleeveContains(ref PointArray points);
        bool SleeveContainsRoute(Point startPoint, Point endPoint);
        DbEntitiesDictionary GetPassedRouteEntities();
        void CreateCachePurposeData(SleeveCreatePurposeDataArg arg);
        void ClearCachePurposeData();
    }
}
