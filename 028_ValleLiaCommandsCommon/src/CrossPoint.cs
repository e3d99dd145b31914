/*
 * Finds where two drawing entities cross, as seen through a viewport, when at least one of them is
 * a Line; otherwise it returns an empty PointArray. For two lines, the endpoints are taken into
 * paper coordinates, intersected there, and the crossing is mapped back to model coordinates. For
 * a line against a circle or arc, the line is projected along the view normal onto the curve's
 * plane before the geometric circle computes the crossings.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using Line = ValleLia.Entities.General.Line;
using Arc = ValleLia.Entities.General.Arc;
using Circle = ValleLia.Entities.General.Circle;

namespace ValleLia.Commands.Common
{
    public class CrossPoint
    {
        public CrossPoint()
        { }

        /// <summary>
        /// 2つのエンティティの交点を求める
        /// </summary>
        /// <param name="dbEntity0">エンティティ</param>
        /// <param name="dbEntity1">エンティティ</param>
        /// <param name="viewport">基点(投影面)</param>
        /// <returns>交点(モデル座標)</returns>
        public static PointArray GetCrossPoint(DbEntity dbEntity0, DbEntity dbEntity1, Viewport viewport)
        {
            var pas = new PointArray();
            // Exact type comparison is used, so a subclass of Line does not match.
            if (dbEntity0.GetType() == typeof(Line) || dbEntity1.GetType() == typeof(Line))
            {
                DbEntity dbEntity;
                // Puts the line in dbEntity and the other entity in dbEntity1. When both are
                // lines, dbEntity0 becomes line0.
                if (dbEntity0.GetType() == typeof(Line))
                {
                    dbEntity = dbEntity0;
                    dbEntity1 = dbEntity1;
                }
                else
                {
                    dbEntity = dbEntity1;
                    dbEntity1 = dbEntity0;
                }

                var line0 = dbEntity as Line;
                if (dbEntity1.GetType() == typeof(Line))
                {
                    // 直線と直線
                    var line1 = dbEntity1 as Line;
                    // Working in paper coordinates gives the crossing as seen in the projection
                    // plane, so lines that do not meet in 3D can still cross in the view.
                    var p0 = viewport.PointToPaper(line0.StartPoint);
                    var p1 = viewport.PointToPaper(line0.EndPoint);
                    var p2 = viewport.PointToPaper(line1.StartPoint);
                    var p3 = viewport.PointToPaper(line1.EndPoint);
                    var cp = new Math.Line();
                    // Only when this reports a crossing is a point added, taken from cp.S.
                    if (Math.Line.GetCrossPoint(p0, p1, p2, p3, ref cp))
                    {
                        // Maps the crossing back so the result is in model coordinates.
                        var pp = viewport.PointToModel(cp.S);
                        pas.Add(pp);
                    }
                }
                else if (dbEntity1.GetType() == typeof(Circle))
                {
                    // 直線と円
                    var circle = dbEntity1 as Circle;
                    var cir = new Math.Circle()
                    {
                        Center = circle.CenterPoint,
                        Radius = circle.Radius,
                        Normal = circle.Normal,
                        Vector = circle.Vector
                    };
                    // Projects each line endpoint onto the circle's plane along the viewport
                    // normal, so the line and circle are compared as they appear in the view.
                    var p0 = Math.Plane.Project(circle.CenterPoint, circle.Normal, line0.StartPoint, viewport.Normal);
                    var p1 = Math.Plane.Project(circle.CenterPoint, circle.Normal, line0.EndPoint, viewport.Normal);
                    // Adds whatever crossings the circle reports for the projected segment.
                    pas.Add(cir.GetCrossPoint(p0, p1));
                }
                else if (dbEntity1.GetType() == typeof(Arc))
                {
                    // 直線と円弧
                    var arc = dbEntity1 as Arc;
                    var cir = new Math.Circle()
                    {
                        Center = arc.CenterPoint,
                        Radius = arc.Radius,
                        Normal = arc.Normal,
                        Vector = arc.Vector
                    };
                    var p0 = Math.Plane.Project(arc.CenterPoint, arc.Normal, line0.StartPoint, viewport.Normal);
                    var p1 = Math.Plane.Project(arc.CenterPoint, arc.Normal, line0.EndPoint, viewport.Normal);
                    pas.Add(cir.GetCrossPoint(p0, p1));
                }
            }
            // Empty when neither entity is a Line, the pair is unsupported, or nothing crosses.
            return pas;
        }
    }
}
