namespace ValleLia.Commands.Architecture;
using ValleLia.Math;
using System;
using System.Collections.Generic;

public partial class TerritoryDivide
{
    /// <summary>
    /// 斜線ハッチング（RC）のオブジェクトリストを作成します: across each straight wall, groups of
    /// lineCount slanted lines, offset apart along the wall, one group every pitch, lined up so
    /// that a group starts at the picked point (single: that group only). The lines slant by angle
    /// from the wall's direction (15 to 75 degrees; reverse mirrors them) and are cut to the wall's
    /// outline. With removeOverlapLines, a line that repeats one already made is left out.
    /// </summary>
    /// <returns>hatching用のオブジェクトリスト（躯体ごと）。null when nothing can be made.</returns>
    private List<TerritoryCalculator.TerritoryShapes> CreateHatchingSlashObjectLists(List<TerritoryCalculator.TerritoryInfo> archiFrameList, int lineCount,
        double pitch, double offset, double angle, bool reverse, bool single, Point selectPoint, bool removeOverlapLines)
    {
        if (lineCount < 1 || (!single && pitch < 0.1))
        { return null; }
        if (angle < 15.0) { angle = 15.0; } else if (angle > 75.0) { angle = 75.0; }
        double radian = angle * System.Math.PI / 180.0;

        List<Line> made = new List<Line>();
        List<TerritoryCalculator.TerritoryShapes> resultList = new List<TerritoryCalculator.TerritoryShapes>();
        foreach (TerritoryCalculator.TerritoryInfo archiFrame in archiFrameList)
        {
            TerritoryCalculator.TerritoryInfoPolygon polygon = archiFrame as TerritoryCalculator.TerritoryInfoPolygon;
            if (polygon == null || archiFrame.LineList1 == null || archiFrame.LineList1.Count == 0)
            { continue; }

            Point dirLine = polygon.Vector.UnitVectorXY();
            Point dirNormal = Point.Cross(polygon.Normal, polygon.Vector).UnitVectorXY();
            Point slant = dirLine * (reverse ? -System.Math.Cos(radian) : System.Math.Cos(radian)) + dirNormal * System.Math.Sin(radian);

            // The wall's extent along its direction and across it.
            double minL = double.MaxValue, maxL = double.MinValue, minN = double.MaxValue, maxN = double.MinValue;
            double z = 0;
            foreach (Line l in archiFrame.LineList1)
            {
                foreach (Point p in new Point[] { l.S, l.E })
                {
                    double a = DotXY(p, dirLine), n = DotXY(p, dirNormal);
                    minL = System.Math.Min(minL, a); maxL = System.Math.Max(maxL, a);
                    minN = System.Math.Min(minN, n); maxN = System.Math.Max(maxN, n);
                }
                z = l.S.Z;
            }

            // A slanted line starting on the wall's near side at t reaches the far side at
            // t + run along the wall.
            double run = (maxN - minN) / System.Math.Tan(radian) * (reverse ? -1 : 1);
            double pick = DotXY(selectPoint, dirLine);
            List<double> starts = new List<double>();
            if (single)
            { starts.Add(pick); }
            else
            {
                double from = System.Math.Min(minL, minL - run) - (lineCount - 1) * offset;
                double to = System.Math.Max(maxL, maxL - run);
                double first = pick - System.Math.Ceiling((pick - from) / pitch) * pitch;
                for (double t = first; t <= to; t += pitch) { starts.Add(t); }
            }

            TerritoryCalculator.TerritoryShapes shapes = new TerritoryCalculator.TerritoryShapes();
            foreach (double start in starts)
            {
                for (int i = 0; i < lineCount; i++)
                {
                    double t = start + i * offset;
                    Point origin = dirLine * t + dirNormal * minN;
                    origin.Z = z;
                    foreach (Line line in ClipToOutline(origin, slant, archiFrame.LineList1))
                    {
                        if (removeOverlapLines && made.Exists(m => (m.S.IsNearXY(line.S) && m.E.IsNearXY(line.E)) || (m.S.IsNearXY(line.E) && m.E.IsNearXY(line.S))))
                        { continue; }
                        made.Add(line);
                        TerritoryCalculator.TerritoryShape shape = new TerritoryCalculator.TerritoryShape(line, null);
                        shape.AddBaseArchiFrame(archiFrame);
                        shapes.Add(shape);
                    }
                }
            }
            if (shapes.Count > 0) { resultList.Add(shapes); }
        }
        return resultList;
    }

    private static double DotXY(Point p, Point v)
    {
        return p.X * v.X + p.Y * v.Y;
    }

    /// <summary>
    /// The pieces of the line through origin along direction that lie inside the outline: its
    /// crossings with the edges, in order, taken in pairs (entering, leaving).
    /// </summary>
    private static List<Line> ClipToOutline(Point origin, Point direction, List<Line> edges)
    {
        List<double> crossings = new List<double>();
        foreach (Line edge in edges)
        {
            double ex = edge.E.X - edge.S.X, ey = edge.E.Y - edge.S.Y;
            double det = direction.X * ey - direction.Y * ex;
            if (System.Math.Abs(det) < 1e-12) { continue; }
            double wx = edge.S.X - origin.X, wy = edge.S.Y - origin.Y;
            double u = (wx * ey - wy * ex) / det;
            double v = (wx * direction.Y - wy * direction.X) / det;
            // The crossing lies on the edge; an edge's end point counts for one of the two edges
            // that meet there.
            if (v >= 0 && v < 1) { crossings.Add(u); }
        }
        crossings.Sort();
        List<Line> pieces = new List<Line>();
        for (int i = 0; i + 1 < crossings.Count; i += 2)
        {
            if (crossings[i + 1] - crossings[i] < 1e-9) { continue; }
            pieces.Add(new Line(origin + direction * crossings[i], origin + direction * crossings[i + 1]));
        }
        return pieces;
    }
}
