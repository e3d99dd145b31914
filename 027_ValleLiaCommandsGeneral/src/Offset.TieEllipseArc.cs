/*
 * Nested in the Offset command, these wrappers treat an arc and an elliptical arc as curves with a
 * 0-to-1 parameter, measured as the fraction of the sweep angle travelled from the start angle.
 * SetInterpolatorOfSelectPoint and GetProjectInterpolatorXY turn a point into that parameter,
 * LerpXY turns a parameter back into a point, and GetCrossProjectInterpolatorXY collects the
 * parameters where another figure crosses this one. Trimming then builds a new figure between two
 * such parameters, optionally reversed. Rotate transforms the curve and sets the inherited
 * reversed flag, which MoveOffset later reads to decide whether to grow or shrink the radii. When
 * a viewport is passed in, measuring happens in paper space.
 */
using System;
using ValleLia.Math;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General;

public partial class Offset : Command
{
    public partial class TieArc : TieFigure
    {
        /// <summary>
        /// Builds a new TieArc covering the part of this arc between the fractions inpTrimStart and
        /// inpTrimEnd. It returns null when an open arc is trimmed down to nothing. For example,
        /// with start 30, sweep 120, inpTrimStart 0.25 and inpTrimEnd 0.75, the new start is 60 and
        /// the new sweep is 90 − 60 = 60.
        /// </summary>
        public override TieFigure Trimming(double inpTrimStart, double inpTrimEnd, bool isReverse)
        {
            double angle;

            var arc = this.arc;
            // Both new angles are computed from this.arc's own start and sweep. The subtraction on
            // the next line uses the newly set start, so the two assignments must stay in this
            // order.
            arc.StartAngle = Angle.Revise360(this.arc.SweepAngle * inpTrimStart + this.arc.StartAngle);
            // When the end angle folds back past a full turn, this difference can come out
            // negative. The Revise360 of the sweep further down is the step that deals with it.
            arc.SweepAngle = Angle.Revise360(this.arc.SweepAngle * inpTrimEnd + this.arc.StartAngle) - arc.StartAngle;

            // Reversal negates the start angle and the sweep and flips the normal, all together,
            // before the final normalisation.
            if (isReverse)
            {
                arc.StartAngle = Angle.Revise360(-arc.StartAngle);
                arc.SweepAngle = -arc.SweepAngle;
                arc.Normal = -arc.Normal;
            }

            // Both angles are normalised once more because the reversal step and the subtraction
            // above can leave them negative.
            arc.StartAngle = Angle.Revise360(arc.StartAngle);
            angle = Angle.Revise360(arc.SweepAngle);
            arc.SweepAngle = angle;

            // A sweep within 0.1 degree of zero means the trim start and trim end landed on the
            // same angle.
            if (Calc.IsNearZero(angle, 0.1))
            {
                // On a closed circle, equal trim points mean nothing was cut away, so the whole
                // 360-degree circle is kept and marked closed again.
                if (closed)
                {
                    arc.SweepAngle = 360;
                    return new TieArc(entityType, arc, true);
                }

                // On an open arc, the same case leaves no length, and callers get null.
                return null;
            }

            return new TieArc(entityType, arc, false);
        }
    }

    public partial class TieEllipseArc(Type inpEntityType, EllipseArc inpEllipseArc, bool inpClosed)
        : TieFigure(inpEntityType, inpClosed)
    {
        /// <summary>
        /// The elliptical arc that every member below reads. MoveOffset and Rotate change it in
        /// place.
        /// </summary>
        private EllipseArc ellipseArc = inpEllipseArc;

        public EllipseArc EllipseArc => ellipseArc;

        public override Point StartPoint
        {
            get
            {
                Point result = ellipseArc.S;
                // GC.KeepAlive only keeps this object reachable up to this call. It does not
                // change the returned value, here or in the other members.
                GC.KeepAlive(this);

                return result;
            }
        }

        public override Point EndPoint
        {
            get
            {
                Point result = ellipseArc.E;
                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// Despite its Point type, this returns a direction: the XY unit vector of the segment of
        /// the divided arc where parameter inp falls. It returns Point.Empty when no segment is
        /// found.
        /// </summary>
        public override Point this[double inp]
        {
            get
            {
                var vector3dArray = ellipseArc.Divide();
                // LineIndexOfXY picks the segment index for inp within the point array from
                // Divide. Whether the figure is closed tells it whether the segment from the last
                // point back to the first counts.
                var lineIndex = vector3dArray.LineIndexOfXY(closed, inp);
                if (lineIndex >= 0 && lineIndex < vector3dArray.Count)
                {
                    if (closed)
                    {
                        int index;
                        // On a closed figure, the last point's segment wraps back to point 0. For
                        // example, with 12 points, index 11 pairs with index 0.
                        if (lineIndex == vector3dArray.Count - 1)
                            index = 0;
                        else
                            index = lineIndex + 1;

                        var destination = vector3dArray[lineIndex];
                        var point = (vector3dArray[index] - destination).UnitVectorXY();
                        GC.KeepAlive(this);
                        return point;
                    }

                    // On an open figure, the last point starts no segment, so that index falls
                    // through to Point.Empty.
                    if (lineIndex < vector3dArray.Count - 1)
                    {
                        var origin = vector3dArray[lineIndex];
                        var point = (vector3dArray[lineIndex + 1] - origin).UnitVectorXY();
                        GC.KeepAlive(this);
                        return point;
                    }
                }

                var empty = Point.Empty;
                GC.KeepAlive(this);
                return empty;
            }
        }

        /// <summary>
        /// Stores in inpSelectPoint the fraction along the arc that is nearest the picked point. A
        /// pick outside the swept range becomes 0.01 or 0.99, whichever end is closer. Arcs that
        /// are not flat in the working plane are measured through a polyline made by dividing the
        /// arc.
        /// </summary>
        public override void SetInterpolatorOfSelectPoint(Point selectPoint, Viewport viewport)
        {
            var point = selectPoint;
            var isXYPlane = false;
            var ellipseArc = this.ellipseArc;
            // With a viewport, the arc's centre, axes and radii and the pick point are all moved
            // to paper space, so the angle comparison is done in the same space as the pick.
            if (viewport != null)
            {
                ellipseArc.Center = viewport.PointToPaper(ellipseArc.Center);
                ellipseArc.Normal = viewport.VectorToPaper(ellipseArc.Normal);
                ellipseArc.Vector = viewport.VectorToPaper(ellipseArc.Vector);
                ellipseArc.XRadius *= viewport.TransformScale;
                ellipseArc.YRadius *= viewport.TransformScale;
                point = viewport.PointToPaper(selectPoint);

                // Decides whether the arc can be measured by angle directly. It can when its
                // normal is near Z, or, when points are not revised on paper, when the absolute
                // value from Point.Valvavan of the normal and the paper base-plane normal is near
                // 1.
                if (viewport.PointReviseOnPaper)
                {
                    isXYPlane = ellipseArc.Normal.IsNearXY();
                }
                else
                {
                    var paperNormal = viewport.BasePlaneNormalOnPaper;
                    isXYPlane = Calc.IsNearValue(System.Math.Abs(Point.Valvavan(ellipseArc.Normal, paperNormal)), 1);
                }

                var zVector = Point.ZVector;
                // Projects the pick point along Z onto the arc's plane, so a point clicked off the
                // plane still gets a meaningful angle.
                point = Plane.Project(ellipseArc.Center, ellipseArc.Normal, point, zVector);
            }
            else
            {
                isXYPlane = ellipseArc.Normal.IsNearXY();
            }

            if (isXYPlane)
            {
                // For example, with start 30 and sweep 90, a point at angle 75 gives a range angle
                // of 45 and a fraction of 0.5.
                var angle = Angle.Revise360(ellipseArc.GetAngle(point));

                if (ellipseArc.IsInAngleRange(angle))
                {
                    var rangeAngle = Angle.Revise360(angle - ellipseArc.StartAngle);

                    // An angle within 0.1 degree of a full turn from the start is treated as the
                    // start itself. Otherwise a pick right at the start would give 360 / sweep
                    // instead of 0.
                    if (Calc.IsNearValue(rangeAngle, 360, 0.1)) rangeAngle = 0;

                    inpSelectPoint = rangeAngle / ellipseArc.SweepAngle;
                }
                else
                {
                    // Outside the swept range, the nearer endpoint in XY decides the result. Using
                    // 0.01 and 0.99 rather than 0 and 1 keeps the value just inside the arc.
                    var distS = ellipseArc.S.DistanceXY(point);
                    var distE = ellipseArc.E.DistanceXY(point);

                    if (distS < distE)
                        inpSelectPoint = 0.01;
                    else
                        inpSelectPoint = 0.99;
                }
            }
            else
            {
                var closeFlag = closed;
                // The fallback uses a polyline built from the divided arc and no viewport. The
                // pick point and the arc are already in paper space at this stage.
                var tiePolyline = new TiePolyline(entityType, ellipseArc.Divide(), closeFlag);
                tiePolyline.SetInterpolatorOfSelectPoint(point, null);
                inpSelectPoint = tiePolyline.inpSelectPoint;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Converts a point to the arc's fraction from its angle. For example, with start 100 and
        /// sweep 90, a point at 145 gives 0.5.
        /// </summary>
        public override double GetProjectInterpolatorXY(Point point, bool isTrimmed)
        {
            double withInAngle;

            var subtractAngle = ellipseArc.StartAngle;
            var angle = Angle.Revise360(ellipseArc.GetAngle(point)) - subtractAngle;

            // When isTrimmed is set and the point lies before the start and outside the range, the
            // raw negative difference is returned. For example, a point at 50 with start 100 and
            // sweep 90 gives −50 / 90 ≈ −0.56, so callers can tell the point lies before the
            // start.
            if (isTrimmed && angle < -0.001 && !ellipseArc.IsInAngleRange(Angle.Revise360(ellipseArc.GetAngle(point))))
                return angle / ellipseArc.SweepAngle;


            withInAngle = Angle.Revise360(angle);

            // As in SetInterpolatorOfSelectPoint, a value within 0.1 degree of 360 is snapped to 0
            // so the start maps to fraction 0.
            if (Calc.IsNearValue(withInAngle, 360, 0.1)) withInAngle = 0;

            GC.KeepAlive(this);

            return withInAngle / ellipseArc.SweepAngle;
        }

        /// <summary>
        /// Inverse of the fraction mapping. With start 30 and sweep 90, an interpolator of 0.5
        /// gives the circumference point at 75 degrees, and values outside 0 to 1 reach past the
        /// ends.
        /// </summary>
        public override Point LerpXY(double interpolator)
        {
            Point pointInCircumference =
                ellipseArc.GetPointInCircumference(ellipseArc.SweepAngle * interpolator + ellipseArc.StartAngle);
            GC.KeepAlive(this);

            return pointInCircumference;
        }

        /// <summary>
        /// Adds to inpOnList this arc's fraction for each place where the other figure, a
        /// TiePolyline, TieArc or TieEllipseArc, crosses it. When this figure is open and
        /// isExtensionEnd is set, it also adds to inpExList one fraction where the full ellipse
        /// meets the other figure. Any other figure type adds nothing.
        /// </summary>
        public override void GetCrossProjectInterpolatorXY(TieFigure figure, System.Collections.Generic.List<double> inpOnList, System.Collections.Generic.List<double> inpExList, ref bool isNearParallelS, ref bool isNearParallelE, Viewport viewport, bool isExtensionEnd)
        {
            if (figure.GetType() == typeof(TiePolyline))
            {
                var tiePolyline = (TiePolyline)figure;

                // An open polyline with n points has n − 1 segments, and a closed one has n, the
                // last segment running from the last point back to point 0.
                var segmentCount = tiePolyline.Points.Count;
                if (!tiePolyline.closed) segmentCount--;
                var index = 0;
                while (index < segmentCount)
                {
                    var nextIndex = index == tiePolyline.Points.Count - 1 ? 0 : index + 1;
                    var segmentEnd = tiePolyline.Points[nextIndex];
                    var segmentStart = tiePolyline.Points[index];
                    // Crossings come from the arc against the segment. A segment endpoint lying on
                    // this arc's start or end is added as well, so a figure that only touches an
                    // arc end still yields a fraction there.
                    var crossPointXy = ellipseArc.GetCrossPointXY(segmentStart, segmentEnd);
                    if (ellipseArc.S.IsNearXY(tiePolyline.Points[index]) ||
                        ellipseArc.E.IsNearXY(tiePolyline.Points[index]))
                        crossPointXy.Add(tiePolyline.Points[index]);
                    if (ellipseArc.S.IsNearXY(tiePolyline.Points[nextIndex]) ||
                        ellipseArc.E.IsNearXY(tiePolyline.Points[nextIndex]))
                        crossPointXy.Add(tiePolyline.Points[nextIndex]);

                    var crossIndex = 0;
                    while (crossIndex < crossPointXy.Count)
                    {
                        var point = crossPointXy[crossIndex];
                        var projectInterpolaterXy = Line.GetProjectInterpolaterXY(tiePolyline.Points[index],
                            tiePolyline.Points[nextIndex], point);
                        // A crossing is kept when it projects within 0 to 1 on the segment, or
                        // when it sits on either segment endpoint.
                        if (!(projectInterpolaterXy >= 0.0 && projectInterpolaterXy <= 1.0) &&
                            !tiePolyline.Points[index].IsNearXY(point) &&
                            !tiePolyline.Points[nextIndex].IsNearXY(point))
                        {
                            ++crossIndex;
                        }
                        else
                        {
                            // Both the point's angle and the start angle are rounded to one
                            // decimal before subtracting, which keeps small noise from pushing a
                            // crossing at the start up to about 360.
                            var angle = Angle.Revise360(Calc.Round(ellipseArc.GetAngle(point), 1));
                            var startAngle = Angle.Revise360(Calc.Round(ellipseArc.StartAngle, 1));

                            var withInAngle = Angle.Revise360(angle - startAngle);

                            // Differences within 0.1 degree of 0 or 360 both become 0, so a
                            // crossing at the start is recorded as fraction 0.
                            if (Calc.IsNearValue(withInAngle, 360, 0.1) || Calc.IsNearZero(withInAngle, 0.1))
                                withInAngle = 0;
                            inpOnList.Add(withInAngle / ellipseArc.SweepAngle);
                            ++crossIndex;
                        }
                    }

                    ++index;
                }

                // For the extension, only the polyline's first segment, from point 0 to point 1,
                // is tested against the full ellipse. At least two points are needed to form it.
                if (!closed && isExtensionEnd && tiePolyline.Points.Count >= 2)
                {
                    Ellipse ellipse = default;
                    ellipse.Center = ellipseArc.Center;
                    ellipse.Normal = ellipseArc.Normal;
                    ellipse.Vector = ellipseArc.Vector;
                    ellipse.XRadius = ellipseArc.XRadius;
                    ellipse.YRadius = ellipseArc.YRadius;

                    var extensionEnd = false;
                    var interpolatorExtensionEnd = 0.0;
                    var nearestDistance = 0.0;
                    var crossPoint = tiePolyline.Points[1];
                    var point1 = tiePolyline.Points[0];
                    var spParam = point1;
                    var epParam = crossPoint;
                    var line = new Line(spParam, epParam);
                    // Of all crossings, this keeps the one nearest point 0 of the polyline. The
                    // first crossing is always accepted, later ones only when strictly nearer, so
                    // on a tie the earlier crossing wins.
                    foreach (Point crossPoint1 in ellipse.GetCrossPointXY(line.S, line.E))
                    {
                        var distance = line.S.DistanceXY(crossPoint1);
                        if (extensionEnd && !(distance < nearestDistance)) continue;
                        var angle = Angle.Revise360(Calc.Round(ellipseArc.GetAngle(crossPoint1), 1));
                        var rangeAngle = Angle.Revise360(Calc.Round(ellipseArc.StartAngle, 1));
                        var withInAngle = Angle.Revise360(angle - rangeAngle);
                        if (Calc.IsNearValue(withInAngle, 360, 0.1) || Calc.IsNearZero(withInAngle, 0.1)) withInAngle = 0;
                        interpolatorExtensionEnd = withInAngle / ellipseArc.SweepAngle;
                        nearestDistance = distance;
                        extensionEnd = true;
                    }

                    // At most one extension fraction is added per call, and none when the ellipse
                    // and the line do not meet.
                    if (extensionEnd)
                        inpExList.Add(interpolatorExtensionEnd);
                }
            }
            else if (figure.GetType() == typeof(TieArc))
            {
                var tieArc = (TieArc)figure;
                PointArray pointArray;
                if (viewport != null)
                {
                    var arc = tieArc.Arc;
                    // The arc is scaled up to paper size before Divide and the points are scaled
                    // back afterwards, so the subdivision follows the arc's on-screen size but the
                    // points stay in model units.
                    arc *= viewport.TransformScale;
                    pointArray = arc.Divide();
                    pointArray *= 1.0 / viewport.TransformScale;
                }
                else
                {
                    pointArray = tieArc.Arc.Divide();
                }

                // Same segment count rule as the polyline branch, with the other arc's closed flag
                // deciding whether there is a closing segment.
                var segmentCount = pointArray.Count;
                if (!figure.closed) segmentCount--;
                var index = 0;

                while (index < segmentCount)
                {
                    var nextIndex = index == pointArray.Count - 1 ? 0 : index + 1;
                    var segmentEnd = pointArray[nextIndex];
                    var segmentStart = pointArray[index];
                    var points = ellipseArc.GetCrossPointXY(segmentStart, segmentEnd);
                    if (ellipseArc.S.IsNearXY(pointArray[index]) || ellipseArc.E.IsNearXY(pointArray[index]))
                        points.Add(pointArray[index]);
                    if (ellipseArc.S.IsNearXY(pointArray[nextIndex]) || ellipseArc.E.IsNearXY(pointArray[nextIndex]))
                        points.Add(pointArray[nextIndex]);
                    if (0 < points.Count)
                    {
                        var crossIndex = 0;
                        do
                        {
                            var point = points[crossIndex];
                            var interpolator = Line.GetProjectInterpolaterXY(pointArray[index], pointArray[nextIndex], point);
                            // Same keep rule as for polyline segments: a crossing is kept if it
                            // projects within the chord or sits on one of its ends.
                            if (!(interpolator >= 0.0 && interpolator <= 1.0) && (!pointArray[index].IsNearXY(point) &&
                                                                                 !pointArray[nextIndex].IsNearXY(point)))
                            {
                                ++crossIndex;
                            }
                            else
                            {
                                var angle = Angle.Revise360(Calc.Round(ellipseArc.GetAngle(point), 1));
                                var rangeAngle = Angle.Revise360(Calc.Round(ellipseArc.StartAngle, 1));
                                var withInAngle = Angle.Revise360(angle - rangeAngle);
                                if (Calc.IsNearValue(withInAngle, 360, 0.1) || Calc.IsNearZero(withInAngle, 0.1))
                                    withInAngle = 0;
                                inpOnList.Add(withInAngle / ellipseArc.SweepAngle);
                                ++crossIndex;
                            }
                        } while (crossIndex < points.Count);
                    }

                    ++index;
                }

                // For the extension, the other arc is widened to its full circle and divided. This
                // ellipse's crossings with it are filtered to those lying on a chord.
                if (!closed && isExtensionEnd)
                {
                    Ellipse ellipse = default;
                    ellipse.Center = ellipseArc.Center;
                    ellipse.Normal = ellipseArc.Normal;
                    ellipse.Vector = ellipseArc.Vector;
                    ellipse.XRadius = ellipseArc.XRadius;
                    ellipse.YRadius = ellipseArc.YRadius;

                    Circle circle = default;
                    circle.Center = tieArc.Arc.Center;
                    circle.Normal = tieArc.Arc.Normal;
                    circle.Vector = tieArc.Arc.Vector;
                    circle.Radius = tieArc.Arc.Radius;

                    PointArray dividedPoints;
                    if (viewport != null)
                    {
                        var scaledCircle = circle;
                        scaledCircle *= viewport.TransformScale;
                        dividedPoints = scaledCircle.Divide();
                        dividedPoints *= 1.0 / viewport.TransformScale;
                    }
                    else
                    {
                        dividedPoints = circle.Divide();
                    }

                    var extensionEnd = false;
                    var interpolatorExtensionEnd = 0.0;
                    var nearestDistance = 0.0;
                    var pointIndex = 0;

                    // Every chord of the divided circle is tested, including the one from the last
                    // point back to the first.
                    while (pointIndex < dividedPoints.Count)
                    {
                        var nextIndex = pointIndex == dividedPoints.Count - 1 ? 0 : pointIndex + 1;
                        var segmentEnd = dividedPoints[nextIndex];
                        var segmentStart = dividedPoints[pointIndex];
                        foreach (Point crossPoint in ellipse.GetCrossPointXY(segmentStart, segmentEnd))
                        {
                            if (!Line.IsOnLineXY(dividedPoints[pointIndex], dividedPoints[nextIndex], crossPoint)) continue;
                            // Here the kept crossing is the one nearest this arc's end point E,
                            // using the same strict-nearer rule as above.
                            var distance = ellipseArc.E.DistanceXY(crossPoint);
                            if (extensionEnd && !(distance < nearestDistance)) continue;
                            var angle = Angle.Revise360(Calc.Round(ellipseArc.GetAngle(crossPoint), 1));
                            var rangeAngle = Angle.Revise360(Calc.Round(ellipseArc.StartAngle, 1));
                            var withInAngle = Angle.Revise360(angle - rangeAngle);
                            if (Calc.IsNearValue(withInAngle, 360, 0.1) || Calc.IsNearZero(withInAngle, 0.1))
                                withInAngle = 0;
                            interpolatorExtensionEnd = withInAngle / ellipseArc.SweepAngle;
                            nearestDistance = distance;
                            extensionEnd = true;
                        }

                        ++pointIndex;
                    }

                    if (extensionEnd)
                        inpExList.Add(interpolatorExtensionEnd);
                }
            }
            else if (figure.GetType() == typeof(TieArc) || figure.GetType() == typeof(TieEllipseArc))
            {
                // An earlier branch already catches TieArc, so only a TieEllipseArc reaches this
                // point, and the as-cast is non-null here.
                var tieEllipseArc = figure as TieEllipseArc;

                PointArray pointArray;
                // Scaling up before Divide and back down afterwards works as in the TieArc branch.
                if (viewport != null)
                {
                    var tieEllipseArcEllipseArc = tieEllipseArc.ellipseArc;
                    tieEllipseArcEllipseArc *= viewport.TransformScale;
                    pointArray = tieEllipseArcEllipseArc.Divide();
                    pointArray *= 1.0 / viewport.TransformScale;
                }
                else
                {
                    pointArray = tieEllipseArc.ellipseArc.Divide();
                }

                var segmentCount = pointArray.Count;
                if (!figure.closed) segmentCount--;
                var index = 0;

                while (index < segmentCount)
                {
                    var nextIndex = index == pointArray.Count - 1 ? 0 : index + 1;
                    var segmentEnd = pointArray[nextIndex];
                    var segmentStart = pointArray[index];
                    var crossPointXy = ellipseArc.GetCrossPointXY(segmentStart, segmentEnd);
                    if (ellipseArc.S.IsNearXY(pointArray[index]) || ellipseArc.E.IsNearXY(pointArray[index]))
                        crossPointXy.Add(pointArray[index]);
                    if (ellipseArc.S.IsNearXY(pointArray[nextIndex]) || ellipseArc.E.IsNearXY(pointArray[nextIndex]))
                        crossPointXy.Add(pointArray[nextIndex]);

                    // Collects crossings against each chord of the other elliptical arc, with the
                    // same endpoint additions and the same keep rule as the other branches.
                    if (0 < crossPointXy.Count)
                    {
                        var crossIndex = 0;
                        do
                        {
                            var point = crossPointXy[crossIndex];
                            var interpolator = Line.GetProjectInterpolaterXY(pointArray[index], pointArray[nextIndex], point);
                            if (!(interpolator >= 0.0 && interpolator <= 1.0) && (!pointArray[index].IsNearXY(point) &&
                                                                                 !pointArray[nextIndex].IsNearXY(point)))
                            {
                                ++crossIndex;
                            }
                            else
                            {
                                var angle = Angle.Revise360(Calc.Round(ellipseArc.GetAngle(point), 1));
                                var rangeAngle = Angle.Revise360(Calc.Round(ellipseArc.StartAngle, 1));
                                var withInAngle = Angle.Revise360(angle - rangeAngle);
                                if (Calc.IsNearValue(withInAngle, 360, 0.1) || Calc.IsNearZero(withInAngle, 0.1))
                                    withInAngle = 0;
                                inpOnList.Add(withInAngle / ellipseArc.SweepAngle);
                                ++crossIndex;
                            }
                        } while (crossIndex < crossPointXy.Count);
                    }

                    ++index;
                }

                if (!closed && isExtensionEnd)
                {
                    Ellipse ellipse = default;
                    ellipse.Center = ellipseArc.Center;
                    ellipse.Normal = ellipseArc.Normal;
                    ellipse.Vector = ellipseArc.Vector;
                    ellipse.XRadius = ellipseArc.XRadius;
                    ellipse.YRadius = ellipseArc.YRadius;

                    // For the extension, the other elliptical arc is widened to its full ellipse.
                    // Crossings are taken against its divided chords, and the one nearest E is
                    // kept.
                    Ellipse otherEllipse = default;
                    otherEllipse.Center = tieEllipseArc.ellipseArc.Center;
                    otherEllipse.Normal = tieEllipseArc.ellipseArc.Normal;
                    otherEllipse.Vector = tieEllipseArc.ellipseArc.Vector;
                    otherEllipse.XRadius = tieEllipseArc.ellipseArc.XRadius;
                    otherEllipse.YRadius = tieEllipseArc.ellipseArc.YRadius;

                    PointArray dividedPoints;
                    if (viewport != null)
                    {
                        var scaledEllipse = otherEllipse;
                        scaledEllipse *= viewport.TransformScale;
                        dividedPoints = scaledEllipse.Divide();
                        dividedPoints *= 1.0 / viewport.TransformScale;
                    }
                    else
                    {
                        dividedPoints = otherEllipse.Divide();
                    }

                    var extensionEnd = false;
                    var interpolatorExtensionEnd = 0.0;
                    var nearestDistance = 0.0;
                    var pointIndex = 0;

                    while (pointIndex < dividedPoints.Count)
                    {
                        var nextIndex = pointIndex == dividedPoints.Count - 1 ? 0 : pointIndex + 1;
                        var spParam = dividedPoints[nextIndex];
                        var epParam = dividedPoints[pointIndex];
                        // The chord is passed as (start, end). This matches the order used in the
                        // circle branch even though the variable names are swapped.
                        foreach (Point crossPoint in ellipse.GetCrossPointXY(epParam, spParam))
                        {
                            if (!Line.IsOnLineXY(dividedPoints[pointIndex], dividedPoints[nextIndex], crossPoint)) continue;
                            var distance = ellipseArc.E.DistanceXY(crossPoint);
                            if (extensionEnd && !(distance < nearestDistance)) continue;
                            var angle = Angle.Revise360(Calc.Round(ellipseArc.GetAngle(crossPoint), 1));
                            var rangeAngle = Angle.Revise360(Calc.Round(ellipseArc.StartAngle, 1));
                            var withInAngle = Angle.Revise360(angle - rangeAngle);
                            if (Calc.IsNearValue(withInAngle, 360, 0.1) || Calc.IsNearZero(withInAngle, 0.1))
                                withInAngle = 0;
                            interpolatorExtensionEnd = withInAngle / ellipseArc.SweepAngle;
                            nearestDistance = distance;
                            extensionEnd = true;
                        }

                        ++pointIndex;
                    }

                    if (extensionEnd)
                        inpExList.Add(interpolatorExtensionEnd);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a new TieEllipseArc covering the part between the two fractions. The angle steps
        /// match TieArc.Trimming. Unlike TieArc, it never returns null: an open arc with a
        /// near-zero result is still returned as an open piece.
        /// </summary>
        public override TieFigure Trimming(double inpTrimStart, double inpTrimEnd, bool isReverse)
        {
            double sweepAngle;

            var ellipseArc = this.ellipseArc;
            // The start is computed first from the original start and sweep. The sweep below
            // subtracts this new start, so the two assignments must stay in this order.
            ellipseArc.StartAngle =
                Angle.Revise360(this.ellipseArc.SweepAngle * inpTrimStart + this.ellipseArc.StartAngle);
            ellipseArc.SweepAngle =
                Angle.Revise360(this.ellipseArc.SweepAngle * inpTrimEnd + this.ellipseArc.StartAngle) -
                ellipseArc.StartAngle;

            // Reversal negates the start and the sweep and flips the normal together, before the
            // angles are normalised again.
            if (isReverse)
            {
                ellipseArc.StartAngle = Angle.Revise360(-ellipseArc.StartAngle);
                ellipseArc.SweepAngle = -ellipseArc.SweepAngle;
                ellipseArc.Normal = -ellipseArc.Normal;
            }

            ellipseArc.StartAngle = Angle.Revise360(ellipseArc.StartAngle);
            ellipseArc.SweepAngle = sweepAngle = Angle.Revise360(ellipseArc.SweepAngle);

            // Only a closed ellipse whose trim points coincide, with the sweep within 0.1 degree
            // of 0, becomes the full 360-degree closed ellipse. Any other trim of a closed ellipse
            // gives an open arc.
            if (closed)
            {
                if (!Calc.IsNearZero(sweepAngle, 0.1))
                {
                    GC.KeepAlive(this);

                    return new TieEllipseArc(entityType, ellipseArc, false);
                }

                ellipseArc.SweepAngle = 360;

                GC.KeepAlive(this);

                return new TieEllipseArc(entityType, ellipseArc, true);
            }

            return new TieEllipseArc(entityType, ellipseArc, false);
        }

        /// <summary>
        /// Moves the curve sideways by interval, growing both radii when exactly one of right and
        /// reversed is true and shrinking them otherwise. For example, radii 10 and 5 with interval
        /// 2 become 12 and 7, or 8 and 3. There is no check here, so an interval larger than a
        /// radius leaves that radius at zero or below.
        /// </summary>
        public override void MoveOffset(bool right, double interval)
        {
            if (reversed && !right || !reversed && right)
            {
                ellipseArc.XRadius = ellipseArc.XRadius + interval;
                ellipseArc.YRadius = ellipseArc.YRadius + interval;
            }
            else
            {
                ellipseArc.XRadius = ellipseArc.XRadius - interval;
                ellipseArc.YRadius = ellipseArc.YRadius - interval;
            }
        }

        /// <summary>
        /// Applies the matrix to the elliptical arc. Then it records in reversed whether the normal
        /// now points to negative Z, which MoveOffset uses to decide which side is outward.
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            ellipseArc *= mat;
            bool isReversed;
            if (ellipseArc.Normal.Z < 0.0)
                isReversed = true;
            else
                isReversed = false;

            reversed = isReversed;
        }
    }
}
