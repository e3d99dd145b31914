namespace ValleLia.Commands.Architecture;
using ValleLia.Math;
using System;
using System.Collections.Generic;

public partial class TerritoryDivide
{
    /// <summary>
    /// オフセット線のオブジェクトリストを作成します: each shape of the territory outline moved by
    /// interval toward the inside of the outline (outside when inside is false). Lines and
    /// polylines move along their normal on the XY plane, arcs change their radius; neighbouring
    /// straight ends are joined at the crossing of their offset lines.
    /// </summary>
    /// <param name="shapes">領域の外形（ビューポートの座標）。</param>
    /// <param name="interval">オフセット間隔。</param>
    /// <param name="inside">内側へオフセットするなら true。</param>
    /// <returns>オフセットした形状。</returns>
    private TerritoryCalculator.TerritoryShapes GetOffsetObjectList(TerritoryCalculator.TerritoryShapes shapes, double interval, bool inside)
    {
        TerritoryCalculator.TerritoryShapes result = new TerritoryCalculator.TerritoryShapes();
        result.Closed = shapes.Closed;

        // The outline's turning direction, from the shoelace area of its vertices in order: the
        // inside of a counter-clockwise outline is on the left of each segment.
        PointArray outline = new PointArray();
        foreach (TerritoryCalculator.TerritoryShape shape in shapes.ShapeList)
        {
            if (shape.IsLine) { Line l = (Line)shape.Line; outline.Add(l.S); outline.Add(l.E); }
            else if (shape.IsPoints && shape.Points != null) { outline.Add(shape.Points); }
            else if (shape.IsArc) { Arc a = (Arc)shape.Arc; outline.Add(a.S); outline.Add(a.Middle); outline.Add(a.E); }
        }
        double area = 0;
        for (int i = 0; i < outline.Count; i++)
        {
            Point p = outline[i];
            Point q = outline[(i + 1) % outline.Count];
            area += p.X * q.Y - q.X * p.Y;
        }
        // Distance to move along the left normal of each segment.
        double leftOffset = (area >= 0 ? interval : -interval) * (inside ? 1 : -1);

        // The moved shapes: a line or a polyline as points (a line has two), or an arc.
        List<OffsetItem> items = new List<OffsetItem>();
        foreach (TerritoryCalculator.TerritoryShape shape in shapes.ShapeList)
        {
            if (shape.IsLine)
            {
                Line l = (Line)shape.Line;
                PointArray points = new PointArray();
                points.Add(l.S);
                points.Add(l.E);
                items.Add(new OffsetItem { Base = shape, IsLine = true, Points = OffsetPolyline(points, leftOffset, false) });
            }
            else if (shape.IsPoints)
            {
                PointArray points = shape.Points;
                if (points == null || points.Count < 2) { continue; }
                items.Add(new OffsetItem { Base = shape, Closed = shape.Closed, Points = OffsetPolyline(points, leftOffset, shape.Closed) });
            }
            else if (shape.IsArc)
            {
                Arc a = (Arc)shape.Arc;
                // The centre lies on the side the offset moves toward: the radius shrinks,
                // otherwise it grows. An arc that would vanish is left out.
                Point toward = LeftNormal(a.S, a.E) * leftOffset;
                Point toCenter = a.Center - a.Middle;
                double radius = toward.X * toCenter.X + toward.Y * toCenter.Y > 0 ? a.Radius - interval : a.Radius + interval;
                if (radius <= 0) { continue; }
                a.Radius = radius;
                items.Add(new OffsetItem { Base = shape, IsArc = true, Arc = a });
            }
        }

        // Neighbouring straight ends meet at the crossing of their offset lines, so corners
        // between shapes neither gap nor overlap.
        int count = items.Count;
        int last = result.Closed ? count : count - 1;
        for (int i = 0; i < last; i++)
        {
            OffsetItem a = items[i];
            OffsetItem b = items[(i + 1) % count];
            if (a == b || a.IsArc || b.IsArc || a.Closed || b.Closed) { continue; }
            int ac = a.Points.Count;
            Point cross;
            if (CrossXY(a.Points[ac - 2], a.Points[ac - 1], b.Points[0], b.Points[1], out cross))
            {
                a.Points[ac - 1] = cross;
                b.Points[0] = cross;
            }
        }

        foreach (OffsetItem item in items)
        {
            if (item.IsArc) { result.Add(new TerritoryCalculator.TerritoryShape(item.Arc, item.Base)); }
            else if (item.IsLine) { result.Add(new TerritoryCalculator.TerritoryShape(new Line(item.Points[0], item.Points[1]), item.Base)); }
            else { result.Add(new TerritoryCalculator.TerritoryShape(item.Points, item.Closed, item.Base)); }
        }
        return result;
    }

    /// <summary>One moved shape of GetOffsetObjectList.</summary>
    private class OffsetItem
    {
        public TerritoryCalculator.TerritoryShape Base;
        public bool IsLine;
        public bool IsArc;
        public bool Closed;
        public PointArray Points;
        public Arc Arc;
    }

    /// <summary>The unit normal on the left of the direction from s to e on the XY plane.</summary>
    private static Point LeftNormal(Point s, Point e)
    {
        Point d = e - s;
        double length = System.Math.Sqrt(d.X * d.X + d.Y * d.Y);
        if (length < 1e-9) { return new Point(0, 0, 0); }
        return new Point(-d.Y / length, d.X / length, 0);
    }

    /// <summary>A polyline moved along the left normal of each segment, corners at the crossings.</summary>
    private static PointArray OffsetPolyline(PointArray points, double leftOffset, bool closed)
    {
        int n = points.Count;
        int segments = closed ? n : n - 1;
        Point[] s = new Point[segments];
        Point[] e = new Point[segments];
        for (int i = 0; i < segments; i++)
        {
            Point p = points[i];
            Point q = points[(i + 1) % n];
            Point normal = LeftNormal(p, q) * leftOffset;
            s[i] = p + normal;
            e[i] = q + normal;
        }
        PointArray result = new PointArray();
        for (int i = 0; i < n; i++)
        {
            // Vertex i joins segment i-1 and segment i; an open end keeps its segment's end.
            int before = i - 1;
            if (before < 0) { before = closed ? segments - 1 : -1; }
            int after = i < segments ? i : -1;
            Point cross;
            if (before >= 0 && after >= 0 && CrossXY(s[before], e[before], s[after], e[after], out cross)) { result.Add(cross); }
            else if (after >= 0) { result.Add(s[after]); }
            else { result.Add(e[before]); }
        }
        return result;
    }

    /// <summary>The crossing of the lines through a0-a1 and b0-b1 on the XY plane (Z of a1); false when parallel.</summary>
    private static bool CrossXY(Point a0, Point a1, Point b0, Point b1, out Point cross)
    {
        cross = a1;
        double dax = a1.X - a0.X, day = a1.Y - a0.Y;
        double dbx = b1.X - b0.X, dby = b1.Y - b0.Y;
        double det = dax * dby - day * dbx;
        double la = System.Math.Sqrt(dax * dax + day * day), lb = System.Math.Sqrt(dbx * dbx + dby * dby);
        if (la < 1e-9 || lb < 1e-9 || System.Math.Abs(det) < 1e-9 * la * lb) { return false; }
        double t = ((b0.X - a0.X) * dby - (b0.Y - a0.Y) * dbx) / det;
        cross = new Point(a0.X + dax * t, a0.Y + day * t, a1.Z);
        return true;
    }
}
