/*
 * Turns the current selection into figures that can be offset, and turns those figures back into
 * drawable preview shapes. CollectSelectedFigures walks selectEntity in order and maps each entity
 * type it recognises to a TiePolyline, TieArc or TieEllipseArc. Each figure is tied to the point
 * and viewport where its entity was picked, and isSteelMode is set when a steel section produced a
 * figure. GetPointsXLine clips endless lines and rays to what a viewport shows, so they can be
 * handled as open two-point polylines. CreatePrimitive converts one figure into a primitive and
 * returns null for figures it cannot draw.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web;
using Arc = ValleLia.Entities.General.Arc;
using Circle = ValleLia.Entities.General.Circle;
using Ellipse = ValleLia.Entities.General.Ellipse;
using EllipseArc = ValleLia.Entities.General.EllipseArc;
using Line = ValleLia.Entities.General.Line;
using Polyline = ValleLia.Entities.General.Polyline;
using Rectangle = ValleLia.Entities.General.Rectangle;
using ArchiBaseLine = ValleLia.Entities.Architecture.ArchiBaseLine;
using Point = ValleLia.Math.Point;
using RegularPolygon = ValleLia.Entities.General.RegularPolygon;
using SteelOfCType = ValleLia.Entities.General.SteelOfCType;
using SteelOfLType = ValleLia.Entities.General.SteelOfLType;
using SteelOfOType = ValleLia.Entities.General.SteelOfOType;
using SteelOfTType = ValleLia.Entities.General.SteelOfTType;
using SteelOfHType = ValleLia.Entities.General.SteelOfHType;
using SteelOfIType = ValleLia.Entities.General.SteelOfIType;
using SteelOfLipType = ValleLia.Entities.General.SteelOfLipType;
using SteelOfDactorType = ValleLia.Entities.General.SteelOfDactorType;
using SteelOfFlatType = ValleLia.Entities.General.SteelOfFlatType;
using SteelOfCylinderType = ValleLia.Entities.General.SteelOfCylinderType;
using Viewport = ValleLia.Drawing.Viewport;
using Xline = ValleLia.Entities.General.Xline;

namespace ValleLia.Commands.General
{
    public partial class Offset : Command
    {
        /// <summary>
        /// Builds one figure per selection entry that yields geometry, keeping selectEntity order.
        /// Entries of other types, or lines that miss the viewport, are skipped, so the list can be
        /// shorter than selectEntity. It reads selectEntity and CurrentViewport and writes
        /// isSteelMode.
        /// </summary>
        private List<Offset.TieFigure> CollectSelectedFigures(SelectedPoint selectedPoint)
        {
            List<Offset.TieFigure> figures = [];
            // matrix expresses geometry in the plane of the selected point. Below it decides
            // whether a curve stays a true arc, which way a cylinder circle faces, and the winding
            // of steel outlines.
            Matrix matrix = Matrix.ToPlane(selectedPoint.Normal, selectedPoint.Vector);
            Matrix matrix2 = Matrix.FromPlane(selectedPoint.Normal, selectedPoint.Vector);
            // Cleared on every collection and only ever set to true in the loop, so afterwards it
            // is true exactly when at least one steel section produced a figure.
            isSteelMode = false;
            for (int i = 0; i < selectEntity.Count; i++)
            {
                Offset.TieFigure? tieFigure = null;
                // Non-common entities are handled only when their exact runtime type is
                // ArchiBaseLine; any other entity here leaves tieFigure null and is skipped.
                if (selectEntity[i].Entity is not CommonEntity commonEntity)
                {
                    if (selectEntity[i].Entity is ValleLia.Entities.Entity entity && entity.GetType() == typeof(ArchiBaseLine))
                    {
                        ArchiBaseLine archiBaseLine = (ArchiBaseLine)entity;
                        PointArray points3 = [];
                        // Uses the base line as drawn in the current viewport, not its stored
                        // data, and keeps its two ends as an open polyline with Extension set,
                        // like the other straight lines here.
                        ValleLia.Math.Line drawShape = archiBaseLine.GetDrawShape(CurrentViewport);
                        points3.Add(drawShape.S);
                        points3.Add(drawShape.E);
                        tieFigure = new Offset.TiePolyline(entity.GetType(), points3, false)
                        {
                            Extension = true
                        };
                    }
                }
                else
                {
                    // Every branch below compares the exact runtime type, so a class derived from
                    // one of these types matches none of them and produces no figure unless it is
                    // itself one of the steel types.
                    Type type = commonEntity.GetType();
                    if (type == typeof(Line))
                    {
                        Line line = (Line)commonEntity;
                        PointArray points = [line.StartPoint, line.EndPoint];
                        tieFigure = new Offset.TiePolyline(commonEntity.GetType(), points, false)
                        {
                            Extension = true
                        };
                    }
                    else if (type == typeof(Polyline))
                    {
                        Polyline polyline = (Polyline)commonEntity;
                        // A polyline keeps its own closed flag, and Extension is set only when it
                        // is open, so closed outlines are never marked for extension.
                        tieFigure = new Offset.TiePolyline(commonEntity.GetType(), polyline.Points, polyline.Closed);
                        tieFigure.Extension = !polyline.Closed;
                    }
                    else if (type == typeof(Arc))
                    {
                        Arc entity2 = (Arc)commonEntity;
                        ValleLia.Math.Arc arc = new()
                        {
                            Center = entity2.CenterPoint,
                            Vector = entity2.Vector,
                            Normal = entity2.Normal,
                            Radius = entity2.Radius,
                            StartAngle = entity2.StartAngle,
                            SweepAngle = entity2.SweepAngle
                        };
                        // A sweep within 0.1 degree of 360 counts as a full circle: 359.95 gives a
                        // closed figure, 359.8 an open one.
                        bool isClosed = Calc.IsNearValue(arc.SweepAngle, 360.0, 0.1);
                        // When the arc's normal, taken into the selected plane, passes IsNearXY,
                        // the arc is kept exact. Otherwise it is flattened into a point list,
                        // which is offset as a polyline but keeps the arc's entity type and closed
                        // flag.
                        if ((arc.Normal * matrix).IsNearXY())
                        {
                            tieFigure = new Offset.TieArc(commonEntity.GetType(), arc, isClosed);
                        }
                        else
                        {
                            if (selectedPoint.Viewport != null)
                            {
                                // Divides the arc at the viewport's TransformScale and then
                                // divides the points by the same factor to bring them back to
                                // model size. For example, with a scale of 0.02 a radius 500 arc
                                // is divided as radius 10, and each point is then multiplied by
                                // 50.
                                ValleLia.Math.Arc arc2 = arc;
                                arc2 *= selectedPoint.Viewport.TransformScale;
                                PointArray points2 = arc2.Divide();
                                points2 *= 1.0 / selectedPoint.Viewport.TransformScale;
                                tieFigure = new Offset.TiePolyline(commonEntity.GetType(), points2, isClosed);
                            }
                            else
                            {
                                // Without a viewport the arc is divided at its model size.
                                PointArray points3 = arc.Divide();
                                tieFigure = new Offset.TiePolyline(commonEntity.GetType(), points3, isClosed);
                            }
                        }
                    }
                    else if (type == typeof(EllipseArc))
                    {
                        EllipseArc ellipseArc = (EllipseArc)commonEntity;
                        ValleLia.Math.EllipseArc ellipseArc2 = new()
                        {
                            Center = ellipseArc.CenterPoint,
                            Vector = ellipseArc.Vector,
                            Normal = ellipseArc.Normal,
                            XRadius = ellipseArc.RadiusX,
                            YRadius = ellipseArc.RadiusY,
                            StartAngle = ellipseArc.StartAngle,
                            SweepAngle = ellipseArc.SweepAngle
                        };
                        // Uses the same 0.1 degree tolerance as plain arcs to decide whether the
                        // elliptic arc is closed.
                        bool isClosed2 = Calc.IsNearValue(ellipseArc2.SweepAngle, 360.0, 0.1);
                        if ((ellipseArc2.Normal * matrix).IsNearXY())
                        {
                            tieFigure = new Offset.TieEllipseArc(commonEntity.GetType(), ellipseArc2, isClosed2);
                        }
                        else
                        {
                            if (selectedPoint.Viewport != null)
                            {
                                // Same scale-up, divide and scale-back path as for arcs, so the
                                // point count follows the viewport scale and not the model size.
                                ValleLia.Math.EllipseArc ellipseArc3 = ellipseArc2;
                                ellipseArc3 *= selectedPoint.Viewport.TransformScale;
                                PointArray points4 = ellipseArc3.Divide();
                                points4 *= 1.0 / selectedPoint.Viewport.TransformScale;
                                tieFigure = new Offset.TiePolyline(commonEntity.GetType(), points4, isClosed2);
                            }
                            else
                            {
                                PointArray points5 = ellipseArc2.Divide();
                                tieFigure = new Offset.TiePolyline(commonEntity.GetType(), points5, isClosed2);
                            }
                        }
                    }
                    else if (type == typeof(Rectangle))
                    {
                        Rectangle rectangle = (Rectangle)commonEntity;
                        // The four corners go in the order right-top, left-top, left-bottom,
                        // right-bottom, always as a closed polyline.
                        PointArray points6 = [rectangle.RightTopPoint, rectangle.LeftTopPoint, rectangle.LeftBottomPoint, rectangle.RightBottomPoint];
                        tieFigure = new Offset.TiePolyline(commonEntity.GetType(), points6, true);
                    }
                    else if (type == typeof(RegularPolygon))
                    {
                        RegularPolygon regularPolygon = (RegularPolygon)commonEntity;
                        PointArray pointArray = [];
                        // Takes one pass point per corner. With zero corners the polyline is
                        // empty, and CreatePrimitive later returns null for it because it has
                        // fewer than two points.
                        for (int k = 0; k < regularPolygon.Corners; k++)
                        {
                            Point passPoint = regularPolygon.get_PassPoint(k);
                            pointArray.Add(passPoint);
                        }
                        tieFigure = new Offset.TiePolyline(commonEntity.GetType(), pointArray, true);
                    }
                    else if (type == typeof(Circle))
                    {
                        // A circle becomes a full 0 to 360 degree arc that is always closed, with
                        // the same exact-or-flattened choice as arcs.
                        Circle circle = (Circle)commonEntity;
                        ValleLia.Math.Arc arc3 = new()
                        {
                            Center = circle.CenterPoint,
                            Vector = circle.Vector,
                            Normal = circle.Normal,
                            Radius = circle.Radius,
                            StartAngle = 0.0,
                            SweepAngle = 360.0
                        };
                        if ((arc3.Normal * matrix).IsNearXY())
                        {
                            tieFigure = new Offset.TieArc(commonEntity.GetType(), arc3, true);
                        }
                        else
                        {
                            if (selectedPoint.Viewport != null)
                            {
                                ValleLia.Math.Arc arc4 = arc3;
                                arc4 *= selectedPoint.Viewport.TransformScale;
                                PointArray points7 = arc4.Divide();
                                points7 *= 1.0 / selectedPoint.Viewport.TransformScale;
                                tieFigure = new Offset.TiePolyline(commonEntity.GetType(), points7, true);
                            }
                            else
                            {
                                PointArray points7 = arc3.Divide();
                                tieFigure = new Offset.TiePolyline(commonEntity.GetType(), points7, true);
                            }
                        }
                    }
                    else if (type == typeof(Ellipse))
                    {
                        // An ellipse becomes a full elliptic arc that is always closed, following
                        // the same branches as elliptic arcs.
                        Ellipse ellipse = (Ellipse)commonEntity;
                        ValleLia.Math.EllipseArc ellipseArc4 = new()
                        {
                            Center = ellipse.CenterPoint,
                            Vector = ellipse.Vector,
                            Normal = ellipse.Normal,
                            XRadius = ellipse.RadiusX,
                            YRadius = ellipse.RadiusY,
                            StartAngle = 0.0,
                            SweepAngle = 360.0
                        };
                        if ((ellipseArc4.Normal * matrix).IsNearXY())
                        {
                            tieFigure = new Offset.TieEllipseArc(commonEntity.GetType(), ellipseArc4, true);
                        }
                        else
                        {
                            if (selectedPoint.Viewport != null)
                            {
                                ValleLia.Math.EllipseArc ellipseArc5 = ellipseArc4;
                                ellipseArc5 *= selectedPoint.Viewport.TransformScale;
                                PointArray points7 = ellipseArc5.Divide();
                                points7 *= 1.0 / selectedPoint.Viewport.TransformScale;
                                tieFigure = new Offset.TiePolyline(commonEntity.GetType(), points7, true);
                            }
                            else
                            {
                                PointArray points7 = ellipseArc4.Divide();
                                tieFigure = new Offset.TiePolyline(commonEntity.GetType(), points7, true);
                            }
                        }
                    }
                    else if (type == typeof(InterimLine))
                    {
                        InterimLine interimLine = (InterimLine)commonEntity;
                        // The Line style is a finite segment between its two points. Any other
                        // style is handled like an Xline, clipped to the viewport of this
                        // selection entry.
                        if (interimLine.Style == InterimLine.StyleFlags.Line)
                        {
                            PointArray points8 = [];
                            points8.Add(interimLine.StartPoint);
                            points8.Add(interimLine.EndPoint);
                            tieFigure = new Offset.TiePolyline(commonEntity.GetType(), points8, false);
                            tieFigure.Extension = true;
                        }
                        else
                        {
                            Point vector = interimLine.Vector;
                            Point startPoint = interimLine.StartPoint;
                            Viewport viewport = selectEntity[i].Viewport;
                            PointArray pointsXLine = GetPointsXLine(startPoint, vector, interimLine.IsBoth, viewport);
                            // The entry yields a figure only when clipping gives both ends; an
                            // empty result, for example when the line misses the viewport, drops
                            // the entry.
                            if (pointsXLine.Count == 2)
                            {
                                tieFigure = new Offset.TiePolyline(commonEntity.GetType(), pointsXLine, false);
                                tieFigure.Extension = true;
                            }
                        }
                    }
                    else if (type == typeof(Xline))
                    {
                        Xline entity3 = (Xline)commonEntity;
                        Point vector2 = entity3.Vector;
                        Point startPoint2 = entity3.StartPoint;
                        Viewport viewport = selectEntity[i].Viewport;
                        // Clipped in the viewport where the Xline was picked, which may differ
                        // from the selected point's viewport.
                        PointArray pointsXLine = GetPointsXLine(startPoint2, vector2, entity3.IsBoth, viewport);
                        if (pointsXLine.Count == 2)
                        {
                            tieFigure = new Offset.TiePolyline(commonEntity.GetType(), pointsXLine, false);
                            tieFigure.Extension = true;
                        }
                    }
                    else
                    {
                        // Steel sections return outline points for the selected point. The
                        // cylinder helper may instead report a circle through flag2 and circle,
                        // and that circle takes precedence over any returned points.
                        PointArray pointArray = null;
                        ValleLia.Math.Circle circle = new();
                        bool flag2 = false;
                        if (type == typeof(SteelOfHType))
                        {
                            pointArray = GetPointsSteelOfHType((SteelOfHType)commonEntity, selectedPoint);
                        }
                        else if (type == typeof(SteelOfCType))
                        {
                            pointArray = GetPointsSteelOfCType((SteelOfCType)commonEntity, selectedPoint);
                        }
                        else if (type == typeof(SteelOfLipType))
                        {
                            pointArray = GetPointsSteelOfLipType((SteelOfLipType)commonEntity, selectedPoint);
                        }
                        else if (type == typeof(SteelOfDactorType))
                        {
                            pointArray = GetPointsSteelOfDactorType((SteelOfDactorType)commonEntity, selectedPoint);
                        }
                        else if (type == typeof(SteelOfLType))
                        {
                            pointArray = GetPointsSteelOfLType((SteelOfLType)commonEntity, selectedPoint);
                        }
                        else if (type == typeof(SteelOfIType))
                        {
                            pointArray = GetPointsSteelOfIType((SteelOfIType)commonEntity, selectedPoint);
                        }
                        else if (type == typeof(SteelOfTType))
                        {
                            pointArray = GetPointsSteelOfTType((SteelOfTType)commonEntity, selectedPoint);
                        }
                        else if (type == typeof(SteelOfOType))
                        {
                            pointArray = GetPointsSteelOfOType((SteelOfOType)commonEntity, selectedPoint);
                        }
                        else if (type == typeof(SteelOfCubeType))
                        {
                            pointArray = GetPointsSteelOfCubeType((SteelOfCubeType)commonEntity, selectedPoint);
                        }
                        else if (type == typeof(SteelOfCylinderType))
                        {
                            // flag2 and circle are passed by ref, so only this helper can switch
                            // the figure to the circle path below.
                            pointArray = GetPointsSteelOfCylinderType((SteelOfCylinderType)commonEntity, selectedPoint, ref flag2, ref circle);
                        }
                        else if (type == typeof(SteelOfFlatType))
                        {
                            pointArray = GetPointsSteelOfFlatType((SteelOfFlatType)commonEntity, selectedPoint);
                        }
                        // A circular cylinder section is offset as a closed circle and recorded
                        // with the Circle type rather than the steel type.
                        if (flag2)
                        {
                            ValleLia.Math.Arc arc5 = new()
                            {
                                Center = circle.Center,
                                Normal = circle.Normal,
                                Vector = circle.Vector,
                                Radius = circle.Radius,
                                StartAngle = 0.0,
                                SweepAngle = 360.0
                            };
                            // arc6 only serves the orientation test. A negative Z on the normal in
                            // plane coordinates means the circle faces away from the selected
                            // plane, so arc5's normal is reversed.
                            ValleLia.Math.Arc arc6 = arc5;
                            arc6 *= matrix;
                            if (arc6.Normal.Z < 0.0)
                            {
                                arc5.Normal.Reverse();
                            }
                            tieFigure = new Offset.TieArc(typeof(Circle), arc5, true);
                            isSteelMode = true;
                        }
                        else if (pointArray != null)
                        {
                            // The winding test runs on a transformed clone so the model-space
                            // points stay untouched. A clockwise outline in the selected plane has
                            // its original points reversed, so every steel outline reaches
                            // TiePolyline counterclockwise and closed.
                            PointArray pointArray2 = pointArray.Clone();
                            pointArray2 *= matrix;
                            if (pointArray2.IsClockwiseXY())
                            {
                                pointArray.Reverse();
                            }
                            tieFigure = new Offset.TiePolyline(commonEntity.GetType(), pointArray, true);
                            isSteelMode = true;
                        }
                    }
                }
                // Only a figure that was actually built is tied to the pick point and viewport of
                // its own selection entry and then added.
                if (tieFigure != null)
                {
                    Viewport viewport2 = selectEntity[i].Viewport;
                    Point selectPoint = selectEntity[i].SelectPoint;
                    tieFigure.SetInterpolatorOfSelectPoint(selectPoint, viewport2);
                    figures.Add(tieFigure);
                }
            }
            // Keeps this instance reachable until the list is complete, since the loop reads its
            // fields and writes isSteelMode.
            GC.KeepAlive(this);
            return figures;
        }

        /// <summary>
        /// Dispatches on the exact figure type. A TiePolyline with fewer than two points matches
        /// neither later check, so it falls through to null, as does any other figure type; callers
        /// must handle null.
        /// </summary>
        private Primitive CreatePrimitive(Offset.TieFigure figure)
        {
            if (figure.GetType() == typeof(Offset.TiePolyline))
            {
                Offset.TiePolyline tiePolyline = (Offset.TiePolyline)figure;
                if (tiePolyline.Points.Count >= 2)
                {
                    ValleLia.Primitives.Polyline polyline = new()
                    {
                        Closed = tiePolyline.Closed
                    };
                    // Copies the points one by one into the primitive's own list, keeping their
                    // order and the closed flag.
                    for (int i = 0; i < tiePolyline.Points.Count; i++)
                    {
                        Point value = tiePolyline.Points[i];
                        polyline.Points.Add(value);
                    }
                    GC.KeepAlive(this);
                    return polyline;
                }
            }
            if (figure.GetType() == typeof(Offset.TieArc))
            {
                // The primitive is given the figure's arc as its shape, without conversion.
                ValleLia.Math.Arc shape = ((Offset.TieArc)figure).Arc;
                ValleLia.Primitives.Arc arc = new() { Shape = shape };
                GC.KeepAlive(this);
                return arc;
            }
            if (figure.GetType() == typeof(Offset.TieEllipseArc))
            {
                // The elliptic arc shape is handed over the same way as for arcs.
                ValleLia.Math.EllipseArc shape2 = ((Offset.TieEllipseArc)figure).EllipseArc;
                ValleLia.Primitives.EllipseArc ellipseArc = new() { Shape = shape2 };
                GC.KeepAlive(this);
                return ellipseArc;
            }
            return null;
        }

        /// <summary>
        /// The part of an endless line (isBoth) or of a ray from startPoint along vector that the
        /// viewport shows: its two ends in model coordinates, found on the paper where the
        /// viewport's range is a rectangle. Empty when the line misses the range or there is no
        /// viewport.
        /// </summary>
        private static PointArray GetPointsXLine(Point startPoint, Point vector, bool isBoth, Viewport viewport)
        {
            // Stays empty on every failure path, so callers test for a count of two.
            PointArray result = new PointArray();
            if (viewport == null)
            {
                return result;
            }
            // The viewport range is a rectangle on the paper, so clipping is done there and the
            // results are mapped back to the model.
            ValleLia.Math.Rectangle range = new ValleLia.Math.Rectangle(viewport.Range);
            Point p = viewport.PointToPaper(startPoint);
            Point v = viewport.VectorToPaper(vector);
            // Dropping Z and normalising keeps only the on-paper direction. If the result equals
            // Point.Empty, no line can be drawn and the result stays empty.
            v.Z = 0;
            v = v.UnitVector();
            if (v == Point.Empty)
            {
                return result;
            }
            // The length is large enough to pass through the whole range. Any range point is
            // within the distance to the centre plus half the width plus half the height, for
            // example 50 + 150 = 200 for a 200 by 100 range whose centre is 50 away, against a
            // length of 351.
            double length = (range.Center - p).Length() + viewport.Range.Width + viewport.Range.Height + 1.0;
            // A ray starts at its own point, while an endless line also extends the same length
            // backwards.
            Point s = isBoth ? p - v * length : p;
            Point e = p + v * length;
            // Crossings are taken only in XY, matching the Z that was dropped from the direction.
            PointArray crosses = range.GetCrossPointOnSegmentXY(s, e);
            if (crosses.Count >= 2)
            {
                // Sorting along the direction makes the first and last crossings the entry and
                // exit ends, even when extra crossings occur at corners.
                crosses.Sort(v);
                result.Add(viewport.PointToModel(crosses[0]));
                result.Add(viewport.PointToModel(crosses.LastPoint));
            }
            else if (crosses.Count == 1 && !isBoth)
            {
                result.Add(startPoint);
                result.Add(viewport.PointToModel(crosses[0]));
            }
            return result;
        }
    }
}
