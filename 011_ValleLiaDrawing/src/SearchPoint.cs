/*
 * Snap targets that tie a cursor position in search space to a point on a model-space curve or on
 * a viewport grid. Each curve class holds its shape twice, one copy for searching and one for the
 * model. UpdatePoint projects the incoming point onto the search copy and reads a parameter from
 * it: a line fraction, an angle or a Bezier interpolant. It then evaluates both copies at that
 * parameter to fill PointForSearch and Point, and writes the parameter into PropertyName as
 * prefix[value]. Move shifts the two copies by separate vectors so they stay paired, while the
 * grid class snaps in model space and maps the result back to paper.
 */
using ValleLia.Math;

namespace ValleLia.Drawing
{
    /// <summary>
    /// Both lines are parametrised from their base points, so a fraction k along VectorForSearch
    /// maps to the same fraction k along Vector.
    /// </summary>
    public class SearchOnXLinePoint : SearchPoint
    {
        public string PropertyNamePrefix;

        /// <summary>
        /// Start and direction of the search-space line; the length of VectorForSearch sets the
        /// scale of k, with k = 1 at its tip.
        /// </summary>
        public Point BasePointForSearch;

        public Point VectorForSearch;

        /// <summary>
        /// Model-space counterpart of BasePointForSearch and VectorForSearch; UpdatePoint and
        /// GetCross evaluate it at the parameter found on the search line.
        /// </summary>
        public Point BasePoint;

        public Point Vector;

        /// <summary>
        /// When false the line acts as a ray from its base point and negative parameters are
        /// clamped to 0; when true it extends both ways.
        /// </summary>
        public bool IsBoth;

        public override SearchPointType PointType => SearchPointType.OnLine;

        public override bool IsLine => true;

        public override bool EnableIsParallel => true;

        /// <summary>
        /// Rebuilt on every access, so changes to the fields take effect immediately.
        /// </summary>
        public Line LineForSearch => new Line(BasePointForSearch, VectorForSearch + BasePointForSearch);

        public Line Line => new Line(BasePoint, Vector + BasePoint);

        public override void UpdatePoint(Point point)
        {
            // When VectorForSearch.IsNearXY() holds, the full projection interpolator is used,
            // otherwise the XY-only one; k is 0 at BasePointForSearch.
            double k = (VectorForSearch.IsNearXY() ? LineForSearch.GetProjectInterpolater(point) : LineForSearch.GetProjectInterpolaterXY(point));
            // For a ray, cursor positions behind the start snap to the start.
            if (!IsBoth && k < 0.0)
            {
                k = 0.0;
            }
            // The name holds k times 1000, formatted with the current culture, so k = 0.25 gives
            // prefix[250].
            base.PropertyName = GetPropertyName(k * 1000.0);
            Point pointForSearch = VectorForSearch * k + BasePointForSearch;
            base.PointForSearch = pointForSearch;
            // The same k is applied to the model line, so if Vector is twice as long as
            // VectorForSearch, k = 0.5 lands at the tip of Vector.
            Point point2 = (base.Point = (Vector * k + BasePoint));
        }

        public override void Move(Point vector, Point vectorForSearch)
        {
            // Only the base points move; the direction vectors stay unchanged.
            base.Move(vector, vectorForSearch);
            BasePoint += vector;
            BasePointForSearch += vectorForSearch;
        }

        public override bool GetCross(Line line, ref Point pointForSearch, ref Point point)
        {
            // The crossing is found in XY only; when there is none, false is returned and point is
            // not set.
            if (!LineForSearch.GetCrossPointXY(line.S, line.E, ref pointForSearch))
            {
                return false;
            }
            // The crossing becomes a parameter on the search line and is reapplied to the model
            // line; there is no ray clamp here, so a crossing behind the start gives a negative
            // parameter.
            double projectInterpolaterXY = LineForSearch.GetProjectInterpolaterXY(pointForSearch);
            point = Vector * projectInterpolaterXY + BasePoint;
            return true;
        }

        public override Line GetLine()
        {
            // A finite segment 1000 vector lengths long: with BasePoint (0,0) and Vector (1,0) it
            // runs from (-1000,0) to (1000,0) when IsBoth, otherwise from (0,0) to (1000,0).
            if (IsBoth)
            {
                return new Line(BasePoint - Vector * 1000, BasePoint + Vector * 1000);
            }
            Point e = BasePoint + Vector * 1000;
            return new Line(BasePoint, e);
        }

        public override Point GetOnLinePoint(Point point)
        {
            // This works on the model line directly; d is the scalar Point.Valvavan returns for
            // the unit direction and the offset from BasePoint, and the result lies d along that
            // direction.
            Point point2 = Vector.UnitVector();
            Point v = point - BasePoint;
            double d = Point.Valvavan(point2, v);
            if (!IsBoth && d < 0.0)
            {
                d = 0.0;
            }
            return point2 * d + BasePoint;
        }

        public override bool IsParallel(Line line)
        {
            // Degenerate input, meaning a line whose ends coincide in XY or a search vector for
            // which IsNearXY holds, is reported as not parallel.
            if (!line.S.IsNearXY(line.E) && !VectorForSearch.IsNearXY())
            {
                Point vector = line.E - line.S;
                Point vector2 = VectorForSearch;
                // Z is dropped before normalising, so only the XY directions are compared.
                vector.Z = 0.0;
                vector2.Z = 0.0;
                vector.Normalize();
                vector2.Normalize();
                return vector.IsParallel(vector2);
            }
            return false;
        }

        public string GetPropertyName(double interpolater)
        {
            return PropertyNamePrefix + $"[{interpolater}]";
        }
    }
    /// <summary>
    /// Circle target; positions are shared between the search and model circles by angle, not by
    /// arc length.
    /// </summary>
    public class SearchOnCirclePoint : SearchPoint
    {
        public string PropertyNamePrefix;

        public Circle CircleForSearch;

        public Circle Circle;

        public override SearchPointType PointType => SearchPointType.OnLine;

        public override void UpdatePoint(Point point)
        {
            Point pointForSearch = default(Point);
            // A normal with near-zero Z means the circle stands vertically and, seen along Z,
            // collapses to a segment, so this branch works on that segment rather than projecting
            // along Z.
            if (Calc.IsNearZero(CircleForSearch.Normal.Z))
            {
                Point p = default(Point);
                // The normal scaled to the radius and turned 90 degrees about Z lies along the
                // horizontal diameter; e and d are its ends.
                p = CircleForSearch.Normal * CircleForSearch.Radius;
                p.RotateZ(90.0);
                Point e = CircleForSearch.Center + p;
                Point d = CircleForSearch.Center - p;
                // The cursor is projected in XY onto that diameter.
                pointForSearch = Line.ProjectXYOnSegment(e, d, point);
                double distanceXY = CircleForSearch.Center.DistanceXY(pointForSearch);
                double radius = CircleForSearch.Radius;
                // The height is recovered from the circle: with radius 5 and an XY distance of 3
                // from the centre, the offset is sqrt(25 - 9) = 4. At or beyond the rim it is 0,
                // and only the upper half of the circle is ever reached.
                pointForSearch.Z = ((!(radius > distanceXY)) ? 0.0 : System.Math.Sqrt(System.Math.Pow(radius, 2.0) - System.Math.Pow(distanceXY, 2.0)));
                // The offset computed above is measured from the centre, so the centre's Z is
                // added.
                pointForSearch.Z = CircleForSearch.Center.Z + pointForSearch.Z;
            }
            else
            {
                Point zVector = Point.ZVector;
                // For a non-vertical circle, the cursor is projected along Z onto the circle.
                pointForSearch = CircleForSearch.Project(point, zVector);
            }
            double angle = CircleForSearch.GetAngle(pointForSearch);
            base.PropertyName = GetPropertyName(angle);
            base.PointForSearch = pointForSearch;
            // The angle read from the search circle is evaluated on the model circle.
            Point point2 = (base.Point = Circle.GetPointInCircumference(angle));
        }

        public override void Move(Point vector, Point vectorForSearch)
        {
            base.Move(vector, vectorForSearch);
            Circle += vector;
            CircleForSearch += vectorForSearch;
        }

        public string GetPropertyName(double angle)
        {
            return PropertyNamePrefix + $"[{angle}]";
        }
    }
    /// <summary>
    /// Arc target; it follows the same scheme as the circle, but finds the height by intersecting
    /// with the arc, because the arc may not cover the top point.
    /// </summary>
    public class SearchOnArcPoint : SearchPoint
    {
        public string PropertyNamePrefix;

        public Arc ArcForSearch;

        public Arc Arc;

        public override void Move(Point vector, Point vectorForSearch)
        {
            base.Move(vector, vectorForSearch);
            Arc += vector;
            ArcForSearch += vectorForSearch;
        }

        public override SearchPointType PointType => SearchPointType.OnLine;

        public override void UpdatePoint(Point point)
        {
            Point pointForSearch = default(Point);
            if (Calc.IsNearZero(ArcForSearch.Normal.Z))
            {
                Point p = default(Point);
                p = ArcForSearch.Normal * ArcForSearch.Radius;
                p.RotateZ(90.0);
                Point e = ArcForSearch.Center + p;
                Point d = ArcForSearch.Center - p;
                pointForSearch = Line.ProjectXYOnSegment(e, d, point);
                double distanceXY = ArcForSearch.Center.DistanceXY(pointForSearch);
                // A vertical segment 2r long, centred on the projected point, is intersected with
                // the arc.
                Point point2 = Point.ZVector * ArcForSearch.Radius;
                Point p2 = pointForSearch + point2;
                Point p3 = pointForSearch - point2;
                PointArray crossPoint = ArcForSearch.GetCrossPoint(p3, p2);
                // With two hits the higher Z wins, with one it is used, and with none the arc
                // centre is taken; with more than two, the XY projection is kept as is.
                switch (crossPoint.Count)
                {
                    default:
                        {
                            if (crossPoint.Count == 2)
                            {
                                Point point4 = crossPoint[0];
                                Point p4 = crossPoint[1];
                                pointForSearch = ((!(point4.Z > p4.Z)) ? crossPoint[1] : crossPoint[0]);
                            }
                            break;
                        }
                    case 1:
                        pointForSearch = crossPoint[0];
                        break;
                    case 0:
                        pointForSearch = ArcForSearch.Center;
                        break;
                }
            }
            else
            {
                Point zVector = Point.ZVector;
                pointForSearch = ArcForSearch.Project(point, zVector);
            }
            double angle = ArcForSearch.GetAngle(pointForSearch);
            base.PropertyName = GetPropertyName(angle);
            base.PointForSearch = pointForSearch;
            Point point3 = (base.Point = Arc.GetPointInCircumference(angle));
        }

        public string GetPropertyName(double angle)
        {
            return PropertyNamePrefix + $"[{angle}]";
        }
    }
    /// <summary>
    /// Ellipse target; the vertical-plane case sizes its segments by the larger radius so that they
    /// span the whole outline.
    /// </summary>
    public class SearchOnEllipsePoint : SearchPoint
    {
        public string PropertyNamePrefix;

        public Ellipse EllipseForSearch;

        public Ellipse Ellipse;

        public override SearchPointType PointType => SearchPointType.OnLine;

        public override void UpdatePoint(Point point)
        {
            Point pointForSearch = default(Point);
            if (Calc.IsNearZero(EllipseForSearch.Normal.Z))
            {
                Point p = default(Point);
                // The normal scaled by max(XRadius, YRadius) and turned about Z gives the
                // half-length of the flattened ellipse's XY footprint.
                p = EllipseForSearch.Normal * System.Math.Max(EllipseForSearch.XRadius, EllipseForSearch.YRadius);
                p.RotateZ(90.0);
                Point e = EllipseForSearch.Center + p;
                Point d = EllipseForSearch.Center - p;
                pointForSearch = Line.ProjectXYOnSegment(e, d, point);
                double distanceXY = EllipseForSearch.Center.DistanceXY(pointForSearch);
                // The centre's Z is added to the projected point's Z before the vertical segment
                // is built around it.
                pointForSearch.Z = EllipseForSearch.Center.Z + pointForSearch.Z;
                Point point2 = Point.ZVector * System.Math.Max(EllipseForSearch.XRadius, EllipseForSearch.YRadius);
                Point p2 = pointForSearch + point2;
                Point p3 = pointForSearch - point2;
                // Hits are resolved as for arcs: the higher of two, the single one, or the centre
                // when there are none.
                PointArray crossPoint = EllipseForSearch.GetCrossPoint(p3, p2);
                switch (crossPoint.Count)
                {
                    default:
                        {
                            if (crossPoint.Count == 2)
                            {
                                Point point4 = crossPoint[0];
                                Point p4 = crossPoint[1];
                                pointForSearch = ((!(point4.Z > p4.Z)) ? crossPoint[1] : crossPoint[0]);
                            }
                            break;
                        }
                    case 1:
                        pointForSearch = crossPoint[0];
                        break;
                    case 0:
                        pointForSearch = EllipseForSearch.Center;
                        break;
                }
            }
            else
            {
                Point zVector = Point.ZVector;
                pointForSearch = EllipseForSearch.Project(point, zVector);
            }
            double angle = EllipseForSearch.GetAngle(pointForSearch);
            base.PropertyName = GetPropertyName(angle);
            base.PointForSearch = pointForSearch;
            Point point3 = (base.Point = Ellipse.GetPointInCircumference(angle));
        }

        public override void Move(Point vector, Point vectorForSearch)
        {
            base.Move(vector, vectorForSearch);
            Ellipse += vector;
            EllipseForSearch += vectorForSearch;
        }

        public string GetPropertyName(double angle)
        {
            return PropertyNamePrefix + $"[{angle}]";
        }
    }
    /// <summary>
    /// Elliptical-arc target; it follows exactly the ellipse procedure, using the arc's own
    /// intersection and angle methods.
    /// </summary>
    public class SearchOnEllipseArcPoint : SearchPoint
    {
        public string PropertyNamePrefix;

        public EllipseArc EllipseArcForSearch;

        public EllipseArc EllipseArc;

        public override SearchPointType PointType => SearchPointType.OnLine;

        public override void UpdatePoint(Point point)
        {
            Point pointForSearch = default(Point);
            if (Calc.IsNearZero(EllipseArcForSearch.Normal.Z))
            {
                Point p = default(Point);
                p = EllipseArcForSearch.Normal * System.Math.Max(EllipseArcForSearch.XRadius, EllipseArcForSearch.YRadius);
                p.RotateZ(90.0);
                Point e = EllipseArcForSearch.Center + p;
                Point d = EllipseArcForSearch.Center - p;
                pointForSearch = Line.ProjectXYOnSegment(e, d, point);
                double distanceXY = EllipseArcForSearch.Center.DistanceXY(pointForSearch);
                pointForSearch.Z = EllipseArcForSearch.Center.Z + pointForSearch.Z;
                // The vertical probe is 2 * max(XRadius, YRadius) long, so it reaches any part of
                // the arc above or below the projected point.
                Point point2 = Point.ZVector * System.Math.Max(EllipseArcForSearch.XRadius, EllipseArcForSearch.YRadius);
                Point p2 = pointForSearch + point2;
                Point p3 = pointForSearch - point2;
                PointArray crossPoint = EllipseArcForSearch.GetCrossPoint(p3, p2);
                switch (crossPoint.Count)
                {
                    default:
                        {
                            if (crossPoint.Count == 2)
                            {
                                Point point4 = crossPoint[0];
                                Point p4 = crossPoint[1];
                                pointForSearch = ((!(point4.Z > p4.Z)) ? crossPoint[1] : crossPoint[0]);
                            }
                            break;
                        }
                    case 1:
                        pointForSearch = crossPoint[0];
                        break;
                    case 0:
                        pointForSearch = EllipseArcForSearch.Center;
                        break;
                }
            }
            else
            {
                Point zVector = Point.ZVector;
                pointForSearch = EllipseArcForSearch.Project(point, zVector);
            }
            double angle = EllipseArcForSearch.GetAngle(pointForSearch);
            base.PropertyName = GetPropertyName(angle);
            base.PointForSearch = pointForSearch;
            // The angle from the search arc is evaluated on the model arc.
            Point point3 = (base.Point = EllipseArc.GetPointInCircumference(angle));
        }

        public override void Move(Point vector, Point vectorForSearch)
        {
            base.Move(vector, vectorForSearch);
            EllipseArc += vector;
            EllipseArcForSearch += vectorForSearch;
        }

        public string GetPropertyName(double angle)
        {
            return PropertyNamePrefix + $"[{angle}]";
        }
    }
    /// <summary>
    /// Bezier target; both curves are evaluated with Lerp at one shared interpolant.
    /// </summary>
    public class SearchOnBezierPoint : SearchPoint
    {
        public string PropertyNamePrefix;

        public Bezier BezierForSearch;

        public Bezier Bezier;

        public override SearchPointType PointType => SearchPointType.OnLine;

        public override void UpdatePoint(Point point)
        {
            // The parameter comes from an XY projection onto the search curve, and unlike the line
            // target it is stored in the name without the factor of 1000.
            double projectInterpolaterXY = BezierForSearch.GetProjectInterpolaterXY(point);
            base.PropertyName = GetPropertyName(projectInterpolaterXY);
            Point pointForSearch = BezierForSearch.Lerp(projectInterpolaterXY);
            base.PointForSearch = pointForSearch;
            Point point2 = (base.Point = Bezier.Lerp(projectInterpolaterXY));
        }

        public override void Move(Point vector, Point vectorForSearch)
        {
            base.Move(vector, vectorForSearch);
            Bezier += vector;
            BezierForSearch += vectorForSearch;
        }

        public string GetPropertyName(double interpolater)
        {
            return PropertyNamePrefix + $"[{interpolater}]";
        }
    }
    /// <summary>
    /// Grid target; the snap itself happens in model space and the result is then mapped back to
    /// paper.
    /// </summary>
    public class SearchOnViewportGrid : SearchPoint
    {
        public Viewport Viewport;

        public double Scale;

        public override SearchPointType PointType => SearchPointType.OnGrid;

        public override void UpdatePoint(Point point)
        {
            // The viewport offset is added and Z cleared before the point is converted to model
            // coordinates.
            point.X += Viewport.Offset.X;
            point.Y += Viewport.Offset.Y;
            point.Z = 0.0;
            point = Viewport.PointToModel(point);
            // The point is projected onto the base plane through GridOrigin, then rounded to the
            // grid with Scale.
            point = Viewport.ProjectPointToBasePlaneOnPaper(Viewport.GridOrigin, point);
            point = Viewport.ReviseOnGrid(point, Scale);
            // Point is stored in model space before the same variable is transformed further, so
            // this assignment must stay before the multiplications.
            base.Point = point;
            // The paper matrix and then the viewport scale carry the snapped point back into
            // search coordinates for PointForSearch.
            point.op_MultiplicationAssignment(Viewport.ToPaperMatrix);
            point.op_MultiplicationAssignment(Viewport.Scale);
            base.PointForSearch = point;
        }
    }
}
