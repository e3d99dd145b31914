/*
 * Models a route as an ordered list of pass points with a direction vector and a normal at each
 * end. The lower end is point 0 and the upper end is the last point. Geometry queries treat each
 * pair of neighbouring points as a segment and project, intersect or measure against it, often in
 * paper XY after a matrix transform. Editing methods (Trim, EdgeMove, Divide, SetPassPoint,
 * SetPassLine, AdjustHeight) move, insert or remove points and then re-derive or keep the end
 * vectors, so the points and the four vectors form one shared state. Most access goes through the
 * indexer, which yields Point.Empty out of range, so Set, Read or Copy must fill the points before
 * queries give meaningful results.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// Marked Serializable, so the runtime serializer stores the four end vectors and the point
    /// list as fields; Read and Write below are the separate key-based store path.
    /// </summary>
    [Serializable]
    public class MvFlexibleRoute : Movement
    {
        /// <summary>
        /// Start direction. Set, Divide and EdgeMove derive it as the unit vector from point 0
        /// toward point 1, so it points into the route; for example, points (0,0,0),(10,0,0) give
        /// (1,0,0).
        /// </summary>
        private Point lowerVector;
        /// <summary>
        /// Normal paired with lowerVector. Set and Divide build it as Cross(lowerVector,
        /// -lowerVector.Vertical()), AdjustHeight may replace it with ZVector or XVector, and
        /// Rotate and Reverse transform it together with the vector.
        /// </summary>
        private Point lowerNormal;
        /// <summary>
        /// End direction, derived from the last point toward the one before it, so it also points
        /// back into the route; for points (0,0,0),(10,0,0) it is (-1,0,0). ReverseRoute relies on
        /// both vectors pointing inward when it swaps them.
        /// </summary>
        private Point upperVector;
        /// <summary>
        /// Normal paired with upperVector, built and transformed the same way as lowerNormal.
        /// </summary>
        private Point upperNormal;
        /// <summary>
        /// Ordered pass points; may be null until Set, Read or Copy fills it. PassPointCount reads
        /// null as 0.
        /// </summary>
        private PointArray passPoints;

        /// <summary>
        /// Возвращает тип маршрута (F - гибкий).
        /// </summary>
        public override string ShapeType => "F";

        /// <summary>
        /// Вектор нормали нижнего вектора.
        /// </summary>
        public override Point Normal => lowerNormal;

        /// <summary>
        /// Вектор нормали верхнего вектора.
        /// </summary>
        public override Point UpperNormal
        {
            get => upperNormal;
            set => upperNormal = value;
        }

        /// <summary>
        /// Вектор нормали нижнего вектора.
        /// </summary>
        public override Point LowerNormal
        {
            get => lowerNormal;
            set => lowerNormal = value;
        }

        /// <summary>
        /// Получает направление нижнего вектора.
        /// </summary>
        public override Point Vector => lowerVector;

        /// <summary>
        /// Y_Vector Y-А
        /// </summary>
        public override Point YVector => Point.Cross(lowerNormal, lowerVector);

        /// <summary>
        /// Получает или задает направление верхнего вектора.
        /// </summary>
        public override Point UpperVector
        {
            get { return upperVector; }
            set
            {
                if (upperVector != value) 
                    upperVector = value;
            }
        }

        /// <summary>
        /// Нижний вектор
        /// </summary>
        public override Point LowerVector
        {
            get { return lowerVector; }
            set
            {
                if (lowerVector != value) 
                    lowerVector = value;
            }
        }

        /// <summary>
        /// Проходная точка по индексу
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("PassPoint")]
        public override Point this[int idx]
        {
            get
            {
                // A null array or an index outside 0..PassPointCount-1 yields Point.Empty instead
                // of throwing, so end lookups such as this[PassPointCount - 1] on an empty route
                // return Point.Empty; GetLine and the other end accessors depend on that.
                if (passPoints != null && PassPointCount > idx && idx >= 0) return PassPointCount > idx ? passPoints[idx] : passPoints[0];
                return Point.Empty;
            }
            // Out-of-range writes are dropped silently, so callers such as SetPassLine can write
            // to index + 1 past the end without an exception.
            set { if (passPoints != null && PassPointCount > idx && idx >= 0) if (passPoints[idx] != value) passPoints[idx] = value; }
        }

        /// <summary>
        /// Длина прямой секции
        /// </summary>
        public double StraightLength => 500;

        /// <summary>
        /// Массив промежуточных точек
        /// </summary>
        public PointArray PassPoints
        {
            // Returns and replaces the stored array reference itself, so edits made through it
            // change this route's points directly.
            get => passPoints;
            set => passPoints = value;
        }

        /// <summary>
        /// Число точек во множестве. 0 - не определено.
        /// </summary>
        public int PassPointCount => passPoints?.Count ?? 0;
  
        #region Точки промежуточного маршрута

        /// <summary>
        /// Builds one Line per neighbouring pair, so N points give N - 1 lines and fewer than two
        /// points give an empty list.
        /// </summary>
        public override List<Line> GetLines()
        {
            List<Line> retV = new List<Line>();
            for (int n = 0; n < PassPointCount - 1; n++)
            {
                int nNext = n + 1;
                Line line = new Line(this[n], this[nNext]);
                retV.Add(line);
            }

            return retV;
        }

        public override Line GetLine()
        {
            // Chord from the first to the last point, ignoring any bends; with no points both ends
            // come back as Point.Empty through the indexer.
            return new Line(this[0], this[PassPointCount - 1]);
        }

        public override Line GetLineForTextPoint()
        {
            // Starts as a default Line and stays that way for fewer than two points.
            var retV = new Line();
            if (PassPointCount >= 2)
            {
                retV.S = this[0];
                retV.E = this[1];
                // Direction of the first segment; every later segment is compared with this one,
                // not with its predecessor.
                Point V = (retV.E - retV.S).UnitVector();
                if (PassPointCount >= 3)
                    for (int i = 2; i <= PassPointCount - 1; i++)
                    {
                        // Extends the end while the next segment stays parallel to the first; the
                        // first bend stops the scan. For example, points
                        // (0,0),(10,0),(20,0),(20,5) give the line (0,0)-(20,0).
                        Point VN = (this[i] - this[i - 1]).UnitVector();
                        if (VN.IsParallel(V))
                            retV.E = this[i];
                        else
                            break;
                    }
            }

            return retV;
        }

        public override Line GetUpperVectorLine()
        {
            // Ends at the last point and starts one UpperVector away from it. For last point
            // (10,0,0) and UpperVector (-1,0,0) the line runs (9,0,0)->(10,0,0), pointing toward
            // the end.
            Point P = this[PassPointCount - 1];
            Line line = new Line(this[PassPointCount - 1] + UpperVector, P);
            return line;
        }

        public override Line GetLowerVectorLine()
        {
            // Starts at point 0 and runs one LowerVector along it; with a unit vector the line is
            // one unit long.
            Line line = new Line(this[0], this[0] + LowerVector);
            return line;
        }

        public override Line GetUpperLine()
        {
            Point P = this[PassPointCount - 1];
            // Last segment, from the second-to-last point to the last; with one point the start
            // index is -1 and reads as Point.Empty.
            Line line = new Line(this[PassPointCount - 2], P);
            return line;
        }

        public override Line GetLowerLine()
        {
            Point P = this[1];
            // First segment, from point 0 to point 1.
            Line line = new Line(this[0], P);
            return line;
        }
        public override Point GetOnLinePoint(Point point, Matrix toPaperMatrix)
        {
            // Works in paper space. The query point and each route point go through toPaperMatrix
            // and only XY distances count, while the returned point is built from the
            // untransformed route points with the same segment parameter.
            Point localPoint = point * toPaperMatrix;
            // An empty route has no segments, so the input point is returned unchanged.
            if (PassPointCount == 0) return point;
            Point listPoint = this[0] * toPaperMatrix;
            var nearLocal = localPoint;
            var retV = point;
            for (int n = 0; n < PassPointCount - 1; n++)
            {
                int nNext = n + 1;
                Point nextPoint = this[nNext] * toPaperMatrix;
                // Skips segments that shrink to a point in paper XY, such as purely vertical ones,
                // because they give no usable projection parameter.
                if (!listPoint.IsNearXY(nextPoint))
                {
                    Point catchP = Line.ProjectXY(listPoint, nextPoint, localPoint);
                    double catchInter = Line.GetProjectInterpolaterXY(listPoint, nextPoint, catchP);
                    // A foot is accepted when its parameter lies in [0, 1] or when it falls near
                    // either segment end, which keeps hits at joints despite rounding.
                    if ((catchInter >= 0 && catchInter <= 1) || catchP.IsNear(listPoint) || catchP.IsNear(nextPoint))
                    {
                        // A foot at zero XY distance means the point already lies on this segment,
                        // so the search ends here.
                        if (Calc.IsNearZero(catchP.DistanceXY(localPoint)))
                        {
                            retV = Line.Lerp(this[n], this[nNext], catchInter);
                            break;
                        }

                        // nearLocal starts equal to the query point, so the first accepted foot
                        // always passes the near-zero test; after that only a strictly closer foot
                        // replaces it. For example, feet at XY distances 3 and then 1 keep the
                        // second.
                        if (Calc.IsNearZero(nearLocal.DistanceXY(localPoint)) || nearLocal.DistanceXY(localPoint) > catchP.DistanceXY(localPoint))
                        {
                            retV = Line.Lerp(this[n], this[nNext], catchInter);
                            // nearLocal keeps the paper-space foot for later distance comparisons,
                            // while retV keeps the model-space point.
                            nearLocal = catchP;
                        }
                    }
                }

                // Carries the transformed end forward as the next segment's start, so each point
                // is transformed once.
                listPoint = nextPoint;
            }

            return retV;
        }

        public override Point GetOnLinePoint(Point point, Point vector)
        {
            // Finds where the line from point along vector meets the route. textParallel receives
            // the flag from IsParallel's ref argument, the same flag IsInversion calls opposite.
            bool textParallel = false;
            Point nearLocal = point;
            Point retV = point;
            Point ploint3;
            bool startline = false;
            bool endline = false;
            Line moveLine = new Line();
            Point ploint1 = this[0] - point;
            // Point 0 counts as a hit when the direction from point to it is parallel to vector
            // and the ref flag comes back false.
            if (ploint1.IsParallel(vector, ref textParallel))
                startline = !textParallel || startline;

            Point point2 = this[PassPointCount - 1] - point;
            // Same test for the last point.
            if (point2.IsParallel(vector, ref textParallel))
                endline = !textParallel || endline;

            // If both ends lie on the line, the nearer one in 3D is returned; with a single end
            // hit, that end is returned without looking at the segments.
            if (startline)
            {
                if (endline)
                {
                    Point start = this[0];
                    Point end = this[PassPointCount - 1];
                    if (start.Distance(point) < end.Distance(point)) return this[0];

                    return this[PassPointCount - 1];
                }

                return this[0];
            }

            if (endline)
                return this[PassPointCount - 1];

            // Intersects each segment with the line through point and point + vector.
            // GetCrossPoint fills moveLine, and its S is accepted only when it lies on the
            // segment.
            for (int n = 0; n < PassPointCount - 1; n++)
            {
                Point temp = point + vector;
                int nNext = n + 1;
                Point nextPoint = this[nNext];
                if (Line.GetCrossPoint(this[n], nextPoint, point, temp, ref moveLine))
                {
                    ploint3 = this[nNext];
                    var line2 = new Line(this[n], ploint3);
                    if (line2.IsOnLine(moveLine.S))
                    {
                        // A crossing at point itself is returned at once.
                        if (point.IsNear(moveLine.S))
                            return moveLine.S;
                        // A crossing with the same XY but another height goes to nearLocal, and
                        // other crossings go to retV. Each keeps its nearest 3D candidate; the
                        // first candidate is always taken because both start equal to point.
                        if (point.IsNearXY(moveLine.S))
                        {
                            if (Calc.IsNearZero(nearLocal.Distance(point)))
                                nearLocal = moveLine.S;
                            else if (nearLocal.Distance(point) > moveLine.S.Distance(point))
                                nearLocal = moveLine.S;
                        }
                        else
                        {
                            if (Calc.IsNearZero(retV.Distance(point)))
                                retV = moveLine.S;
                            else if (retV.Distance(point) > moveLine.S.Distance(point))
                                retV = moveLine.S;
                        }
                    }
                }
            }

            // Same-XY crossings win over the others. If neither variable got a candidate, the
            // perpendicular projection below is used instead.
            if (!Calc.IsNearZero(nearLocal.Distance(point))) return nearLocal;

            if (!Calc.IsNearZero(retV.Distance(point))) return retV;

            return GetOnLinePoint(point);
        }

        public override Point GetOnLinePoint(Point point)
        {
            // Projects point perpendicularly in 3D onto each segment and picks a foot by the same
            // preference as the line version: an exact hit first, then a same-XY foot, then the
            // nearest foot.
            double interpolater;
            var nearLocal = point;
            var retV = point;
            for (int n = 0; n < PassPointCount - 1; n++)
            {
                int nNext = n + 1;
                Point nextPoint = this[nNext];
                Point cp = Line.Project(this[n], nextPoint, point);
                interpolater = Line.GetProjectInterpolater(this[n], this[nNext], cp);
                // Feet outside the segment are skipped unless they lie near one of its ends.
                if (!(interpolater >= 0 && interpolater <= 1)
                    && !cp.IsNear(this[n]) && !cp.IsNear(this[nNext]))
                    continue;

                // Zero 3D distance means point is already on the route.
                if (Calc.IsNearZero(cp.Distance(point)))
                    return cp;

                // Zero XY distance with non-zero 3D distance means point is straight above or
                // below the foot. For segment (0,0,0)-(10,0,0), point (4,0,5) puts foot (4,0,0)
                // into nearLocal, while point (4,3,0) puts the same foot into retV.
                if (Calc.IsNearZero(cp.DistanceXY(point)))
                {
                    if (Calc.IsNearZero(nearLocal.Distance(point)) || nearLocal.Distance(point) > cp.Distance(point))
                        nearLocal = cp;
                }
                else
                if (Calc.IsNearZero(retV.Distance(point)) || retV.Distance(point) > cp.Distance(point))
                    retV = cp;
            }

            // If nearLocal still equals point, no same-XY foot was found and retV is returned; if
            // retV was never set either, the input point comes back unchanged.
            if (!Calc.IsNearZero(nearLocal.Distance(point))) return nearLocal;

            return retV;
        }
        #endregion

        /// <summary>
        /// Получает множество точек.
        /// </summary>
        public override PointArray GetPassPoint()
        {
            // Returns a new array, so callers can transform, add or remove entries without
            // touching the route's own list; IsOnLine relies on this when it transforms the points
            // in place.
            PointArray retV = new PointArray();
            if (passPoints != null && PassPointCount > 0)
                retV.Add(passPoints);
            return retV;
        }

        /// <summary>
        /// Получает флаг проверки на наличие точки равной начальной.
        /// </summary>
        /// <param name="point">Проверяемая точка.</param>
        /// <returns>
        /// Проверяемая точка определяет положение на маршруте в начальном положении?
        /// </returns>
        public override bool IsOnLowerPoint(Point point)
        {
            // Compares point 0 with the given point through the near-zero test of their
            // difference; on an empty route point 0 reads as Point.Empty.
            Point checkPoint = this[0] - point;
            if (checkPoint.IsNear()) return true;

            return false;
        }

        /// <summary>
        /// Получает флаг проверки на наличие точки в конце маршрута с учетом его смещения.
        /// </summary>
        /// <param name="point">Проверяемая точка.</param>
        /// <returns>Проверяемая точка определяет конечную точку?</returns>
        public override bool IsOnUpperPoint(Point point)
        {
            // Same test against the last point.
            Point checkPoint = this[PassPointCount - 1] - point;
            if (checkPoint.IsNear()) 
                return true;
            return false;
        }

        /// <summary>
        /// Получает флаг проверки на наличие точки на одной из опроных прямых с учетом его смещения в прямоугольной системе координат.
        /// </summary>
        /// <param name="point">Проверяемая точка.</param>
        /// <param name="toPaperMatrix">Матрица для перевода в прямоугольную систему координат.</param>
        /// <param name="vertical">true - проверка на вертикальное положение.</param>
        /// <returns>Проверяемая точка определяет находится на опорной прямой?</returns>
        public override bool IsOnLine(Point point, Matrix toPaperMatrix, bool vertical)
        {
            // Tests whether point lies on the route in paper space. The two route ends never
            // count, and which segment ends count depends on whether the neighbouring segments
            // collapse in XY.
            Point checkPoint = point * toPaperMatrix;
            PointArray migPoints = GetPassPoint();
            if (migPoints.Count == 0) return false;

            // Transforms the copy from GetPassPoint, leaving passPoints untouched.
            for (int n = 0; n < migPoints.Count; n++) migPoints[n] *= toPaperMatrix;

            Point first = migPoints[0];
            Point last = migPoints[migPoints.Count - 1];
            // A point on either route end in XY returns false.
            if (first.IsNearXY(checkPoint) || last.IsNearXY(checkPoint)) return false;

            for (int n = 0; n < migPoints.Count - 1; n++)
            {
                Point ploint2 = migPoints[n + 1];
                Point ploint1 = migPoints[n];
                // Segments that shrink to a point in XY, such as vertical risers, are skipped.
                if (ploint1.IsNearXY(ploint2)) continue;
                double interpolater = Line.GetProjectInterpolaterXY(migPoints[n], ploint2, checkPoint);
                Point intersection = Line.Lerp(migPoints[n], migPoints[n + 1], interpolater);
                bool found;
                if (n == 0)
                {
                    // First segment: its start is excluded and its end included, so t is in (0,
                    // 1]. A two-point route also takes this branch, and its end was already
                    // excluded above.
                    found = !migPoints[0].IsNearXY(intersection) && interpolater > 0 && interpolater <= 1;
                }
                else if (n == migPoints.Count - 2)
                {
                    // Last segment: start included and end excluded, so t is in [0, 1).
                    found = !migPoints[n + 1].IsNearXY(intersection) && interpolater >= 0 && interpolater < 1;
                }
                else
                {
                    // Middle segment n, where index n + 2 always exists. If the previous segment
                    // collapses in XY, the start is excluded; if the next one collapses too, both
                    // ends are excluded and t must be in (0, 1).
                    Point ploint3 = migPoints[n - 1];
                    Point point4 = migPoints[n];
                    if (point4.IsNearXY(ploint3))
                    {
                        Point point5 = migPoints[n + 2];
                        Point point6 = migPoints[n + 1];
                        if (point6.IsNearXY(point5))
                        {
                            Point point7 = migPoints[n];
                            Point ploint4 = migPoints[n + 1];
                            found = !point7.IsNearXY(intersection) && !ploint4.IsNearXY(intersection) && interpolater > 0 && interpolater < 1;
                        }
                        else
                        {
                            Point ploint4 = migPoints[n];
                            found = !ploint4.IsNearXY(intersection) && interpolater > 0 && interpolater <= 1;
                        }
                    }
                    else
                    {
                        // When the previous segment has XY length, a collapsing next segment
                        // excludes the end; otherwise both ends count and t is in [0, 1].
                        Point ploint5 = migPoints[n + 2];
                        Point ploint4 = migPoints[n + 1];
                        if (ploint4.IsNearXY(ploint5))
                            found = !migPoints[n + 1].IsNearXY(intersection) && interpolater >= 0 && interpolater < 1;
                        else
                            found = interpolater >= 0 && interpolater <= 1;
                    }
                }

                // The first segment whose parameter test passes decides the result; later segments
                // are not tried.
                if (!found) continue;

                // With vertical set, the parameter range alone is enough; otherwise point must
                // also lie at near-zero XY distance from the segment.
                if (vertical) return true;
                return Calc.IsNearZero(Line.DistanceXY(migPoints[n], migPoints[n + 1], checkPoint));
            }

            return false;
        }

        /// <summary>
        /// Получает флаг проверки на наличие точки на одной из опроных прямых с учетом его смещения в пространстве.
        /// </summary>
        /// <param name="point">Проверяемая точка.</param>
        /// <param name="vertical">true - проверка на вертикальное положение.</param>
        /// <returns>Проверяемая точка определяет находится на опорной прямой?</returns>
        public override bool IsOnLine(Point point, bool vertical)
        {
            // 3D version: the first segment whose projection parameter lies strictly inside (0, 1)
            // decides, so points exactly at joints or ends never count.
            for (int n = 0; n < PassPointCount - 1; n++)
            {
                int nNext = n + 1;
                Point nextPoint = this[nNext];
                double interpolater = Line.GetProjectInterpolater(this[n], nextPoint, point);
                if (interpolater > 0 && interpolater < 1)
                {
                    // With vertical set, the parameter alone is enough; otherwise the 3D distance
                    // to the segment must be near zero.
                    if (vertical) return true;
                    Point nextP = this[n + 1];
                    return Calc.IsNearZero(Line.Distance(this[n], nextP, point));
                }
            }

            return false;
        }

        /// <summary>
        /// Получает флаг проверки на возможность создания обратного маршрута.
        /// </summary>
        /// <returns>true - обратный маршрут возможен.</returns>
        public override bool IsInversion(Point checkVector)
        {
            // Needs at least two points, the second-to-last point near point 0, a non-zero
            // checkVector, and a checkVector parallel to lowerVector; the result is then the ref
            // flag IsParallel sets. For two points the second-to-last point is point 0 itself, so
            // the position test always passes.
            if (passPoints == null || PassPointCount < 2) return false;

            bool opposite;
            Point CheckPoint1 = this[PassPointCount - 2];
            Point CheckPoint2 = this[0];
            if (!CheckPoint2.IsNear(CheckPoint1)) return false;

            if (checkVector.IsNear()) return false;

            opposite = false;
            if (lowerVector.IsParallel(checkVector, ref opposite)) return opposite;
            return false;
        }

        /// <summary>
        /// Получает флаг проверки на возможность создания обратного маршрута.
        /// </summary>
        /// <returns>true - обратный маршрут возможен.</returns>
        public override bool IsInversion()
        {
            return IsInversion(lowerVector);
        }

        /// <summary>
        /// Получает флаг маршрутаи из прямых линий.
        /// </summary>
        /// <returns>true - маршрут из отрезков прямых.</returns>
        public override bool IsStraight()
        {
            // An empty route is not straight. One or two points always count as straight, since
            // the loop then has no interior point to test.
            if (passPoints == null || PassPointCount == 0) return false;

            bool straight = true;
            // At each interior point n, the incoming and outgoing segments must be parallel. For
            // example, (0,0),(5,0),(10,0) is straight and (0,0),(5,0),(5,5) is not.
            for (int n = 1; n < PassPointCount - 1; n++)
            {
                // Stops after the first bend.
                if (!straight) break;

                Point ploint1 = this[n + 1];
                Point ploint2 = this[n];
                Point ploint3 = this[n - 1] - ploint2;
                Point point2 = ploint2 - ploint1;

                straight = ploint3.IsParallel(point2);
            }

            return straight;
        }

        /// <summary>
        /// Возвращает флаг заполненности множества векторов маршрута.
        /// </summary>
        /// <returns>true - маршрут возможен.</returns>
        public override bool IsRoute() => true;

        /// <summary>
        /// Проверяет, является ли данный экземпляр гибким.
        /// </summary>
        /// <returns>true - гибкий.</returns>
        public override bool IsFlexible() => true;

        /// <summary>
        /// Проверяет, доступна ли функция обрезки в данный момент.
        /// Всегда возвращает true.
        /// </summary>
        /// <returns>true - обрезка доступна.</returns>
        public override bool CanTrim() => true;

        /// <summary>
        /// Проверяет, доступна ли функция деления в данный момент.
        /// Всегда возвращает true.
        /// </summary>
        /// <returns>true - деление доступно.</returns>
        public override bool CanDivide() => true;

        /// <summary>
        /// Проверяет, доступна ли функция изменения размера ребра в данный момент.
        /// Всегда возвращает true.
        /// </summary>
        /// <returns>true - изменение размера ребра доступно.</returns>
        public override bool CanChangeSize() => true;

        /// <summary>
        /// Проверяет, доступен ли обратный маршрут в данный момент.
        /// Если их две, то можно сделать и обратный.
        /// </summary>
        /// <returns>true - возможен.</returns>
        public override bool CanInversion() => PassPointCount == 2;

        /// <summary>
        /// Обрезает маршрут.
        /// </summary>
        /// <param name="no">Номер обрезаемого конца маршрута.</param>
        /// <param name="movePoint">Точка оси движения.</param>
        /// <param name="vector">Новый вектор обрезки на конце.</param>
        /// <returns>Признак результата обрезки.</returns>
        public override bool Trim(short no, Point movePoint, Point vector)
        {
            // Both branches need at least two points; a no other than 1 or 2 changes nothing yet
            // still returns true.
            if ((passPoints != null) && (PassPointCount >= 2))
            {
                Point moveVector = default(Point);
                if (no == 1)
                {
                    // For a new end direction, the end translates to movePoint. With more than
                    // three points its neighbour moves by the same amount, so the end segment
                    // keeps its direction; lowerVector then becomes vector.
                    if (!vector.IsNear(lowerVector))
                    {
                        // If the old normal is parallel to the new vector, a new normal is built
                        // from vector.
                        if (vector.IsParallel(this.LowerNormal))
                            lowerNormal = Point.Cross(vector, -vector.Vertical());
                        
                        Point last = this[0];
                        moveVector = movePoint - last;
                        // An end already within the 0.01 argument of movePoint returns true early,
                        // and lowerVector stays unchanged.
                        if (moveVector.IsNear(0.01)) return true;
                        this[0] += moveVector;
                        // With two or three points only the end moves, so the first segment tilts
                        // instead of translating.
                        if (PassPointCount > 3) this[1] += moveVector;
                        lowerVector = vector;
                    }
                    else
                    {
                        // With the same direction, the end move is split into a slide along the
                        // first segment and a perpendicular offset. For p0 (0,0,0), p1 (10,0,0)
                        // and movePoint (3,4,0): the foot is (3,0,0), point6 is the slide (3,0,0),
                        // movePoint becomes the offset (0,4,0), and p0 ends at (3,4,0).
                        Point first = this[0];
                        this[0] = Line.Project(this[0], this[1], movePoint);
                        movePoint -= this[0];
                        Point point6 = this[0] - first;
                        this[0] += movePoint;
                        // Inner points are carried along only when there are more than three
                        // points and something actually moved.
                        if (PassPointCount > 3 && (!movePoint.IsNear() || !point6.IsNear()))
                        {
                            int lastMovedInner = 0;
                            // Shifts inner points by the offset while each next point lies, within
                            // the 0.01 argument, on the line through the current one along vector.
                            // lastMovedInner records the last aligned n, and setting n to
                            // PassPointCount leaves the loop at the first point that is not
                            // aligned.
                            for (int n = 1; n < PassPointCount - 2; n++)
                            {
                                Point ploint2 = this[n + 1];
                                Point vertVector = vector * 100;
                                Point ploint4 = this[n] + vertVector;
                                // The projection uses this[n] before it is shifted and this[n + 1]
                                // before its own shift, so alignment is checked on the old
                                // positions.
                                first = Line.Project(this[n], ploint4, ploint2);
                                this[n] = this[n] + movePoint;
                                Point ploint5 = this[n + 1];
                                if (first.IsNear(ploint5, 0.01)) lastMovedInner = n;
                                else n = PassPointCount;
                            }

                            // If aligned points were carried and the end also slid, point 1
                            // receives the slide too, unless the slide runs along lowerVector.
                            if ((lastMovedInner > 0) && !point6.IsNear())
                            {
                                Point unitVector = point6.UnitVector();
                                if (!unitVector.IsNear(lowerVector))
                                    this[1] += point6;
                            }
                        }
                    }
                }
                else if (no == 2)
                {
                    // Mirror of the lower-end branch, using the last and second-to-last points and
                    // UpperVector; the new vector is stored through the UpperVector setter.
                    if (!vector.IsNear(UpperVector))
                    {
                        if (vector.IsParallel(UpperNormal))
                            upperNormal = Point.Cross(vector, -vector.Vertical());

                        Point last = this[PassPointCount - 1];
                        moveVector = movePoint - last;
                        if (moveVector.IsNear(0.01)) return true;
                        int i5 = PassPointCount - 1;
                        this[i5] += moveVector;
                        if (PassPointCount > 3)
                        {
                            int beforeLast = PassPointCount - 2;
                            this[beforeLast] += moveVector;
                        }

                        UpperVector = vector;
                    }
                    else
                    {
                        // Same decomposition at the upper end: point11 is the slide along the last
                        // segment, movePoint becomes the remaining offset, and the last point ends
                        // exactly at the original movePoint.
                        Point last = this[PassPointCount - 1];
                        this[PassPointCount - 1] = Line.Project(this[PassPointCount - 1], this[PassPointCount - 2], movePoint);
                        movePoint -= this[PassPointCount - 1];
                        Point point11 = this[PassPointCount - 1] - last;
                        int lastIndex = PassPointCount - 1;
                        this[lastIndex] += movePoint;
                        if (PassPointCount > 3)
                        {
                            int firstMovedInner;
                            if ((!movePoint.IsNear()) || (!point11.IsNear()))
                            {
                                // PassPointCount here means no inner point was aligned. The loop
                                // walks down from the second-to-last point to index 2.
                                firstMovedInner = PassPointCount;
                                // Setting innerIndex to 0 ends the loop at the first inner point that is
                                // off the line along vector.
                                for (int innerIndex = PassPointCount - 2; innerIndex > 1; innerIndex--)
                                {
                                    Point ploint1 = this[innerIndex - 1];
                                    Point vertVector = vector * 100;
                                    Point ploint2 = this[innerIndex] + vertVector;
                                    last = Line.Project(this[innerIndex], ploint2, ploint1);
                                    Point ploint4 = this[innerIndex] + movePoint;
                                    this[innerIndex] = ploint4;
                                    Point ploint5 = this[innerIndex - 1];
                                    if (last.IsNear(ploint5, 0.01))
                                        firstMovedInner = innerIndex;
                                    else
                                        innerIndex = 0;
                                }

                                // Any aligned carry lowers firstMovedInner below PassPointCount -
                                // 1, which, together with a non-zero slide, lets the
                                // second-to-last point take the slide too.
                                if ((firstMovedInner < PassPointCount - 1) && !point11.IsNear())
                                {
                                    Point point18 = point11.UnitVector();
                                    // The slide is compared with UpperVector.
                                    if (!point18.IsNear(UpperVector))
                                    {
                                        int secondLastIndex = PassPointCount - 2;
                                        this[secondLastIndex] += point11;
                                    }
                                }
                            }
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Изменяет положение для одного из концов маршрута без учета его смещения.
        /// </summary>
        /// <param name="no">Номер конца маршрута. 1 - первый, 2 - второй.</param>
        /// <param name="movePoint">Точка.</param>
        /// <returns>Признак выравнивания.</returns>
        public override bool Trim(short no, Point movePoint)
        {
            // Slides one end along its end segment to the foot of movePoint, so the end segment's
            // line does not change. For example, p0 (0,0,0), p1 (10,0,0) and movePoint (3,4,0)
            // move p0 to (3,0,0).
            if ((passPoints != null) && (PassPointCount >= 2))
            {
                if (no == 1)
                {
                    Point first = this[0];
                    Point second = this[1];
                    // With a zero-length first segment, the line is taken from point 0 along
                    // LowerVector * 100 instead.
                    if (first.IsNear(second)) second = first + (LowerVector * 100);
                    Point last = Line.Project(first, second, movePoint);
                    this[0] = last;
                }
                else if (no == 2)
                {
                    Point last = this[PassPointCount - 1];
                    Point first = this[PassPointCount - 2];
                    // Same for the upper end, along UpperVector.
                    if (last.IsNear(first))
                        first = last + (UpperVector * 100);
                    Point ploint4 = Line.Project(last, first, movePoint);
                    this[PassPointCount - 1] = ploint4;
                }

                if (PassPointCount == 3)
                {
                    var line = new Line();
                    Point ploint1 = this[1];
                    Point ploint2 = this[2];
                    Point item = this[1];
                    Line.GetCrossPoint(this[0], item, ploint2, ploint1, ref line);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Изменяет положение ребра без учета изменения смещения концов маршрута.
        /// </summary>
        /// <param name="no">Номер ребра.</param>
        /// <param name="movePoint">Точка.</param>
        /// <returns>Признак выравнивания.</returns>
        public override bool EdgeMove(short no, Point movePoint)
        {
            // Moves the first edge when no is 1, and the last edge for any other no, so that the
            // route end sits at movePoint. It removes points that become redundant and re-derives
            // that end's vector.
            Point unitVector = default(Point);
            if (no == 1)
            {
                // Walks from point 1 and removes later interior points while the segment from each
                // to the next point is parallel to lowerVector. It decrements n so the point
                // shifted into that index is tested next, and the first non-parallel segment stops
                // the walk. Point 1 itself is never removed here.
                if (PassPointCount > 3)
                    for (int n = 1; n < PassPointCount - 2; n++)
                    {
                        Point ploint1 = passPoints[n + 1];
                        Point ploint2 = passPoints[n];
                        Point ploint3 = ploint2 - ploint1;
                        unitVector = ploint3.UnitVector();
                        if (!lowerVector.IsParallel(unitVector)) 
                            break;
                        if (n > 1)
                        {
                            passPoints.RemoveAt(n);
                            n--;
                        }
                    }

                // Default used when no new direction is derived below.
                unitVector = lowerVector;
                // With more than three points, point 1 is dropped and the new lowerVector points
                // from movePoint toward old point 2, which becomes point 1. If movePoint coincides
                // with point 2, the direction of the following segment is used instead.
                if (PassPointCount > 3)
                {
                    var point = this[2];
                    if (point.IsNear(movePoint))
                    {
                        Point ploint1 = this[2];
                        Point ploint2 = this[3] - ploint1;
                        unitVector = ploint2.UnitVector();
                    }
                    else
                    {
                        Point ploint1 = this[2] - movePoint;
                        unitVector = ploint1.UnitVector();
                    }

                    passPoints.RemoveAt(1);
                }
                else
                {
                    Point ploint3 = this[1];
                    if (ploint3.IsNear(movePoint))
                    {
                        Point ploint2 = this[1] - movePoint;
                        unitVector = ploint2.UnitVector();
                    }
                }

                // The start moves to movePoint only after the removals, so index 0 is unaffected
                // by the RemoveAt calls.
                passPoints[0] = movePoint;
                lowerVector = unitVector;
            }
            else
            {
                // Mirror walk from the second-to-last point down to index 2, compared with
                // UpperVector. The starting index PassPointCount - 2 is never removed, only the
                // points below it while their segments stay parallel.
                if (PassPointCount > 3)
                    for (int n = PassPointCount - 2; n > 1; n--)
                    {
                        int prevIndex = n - 1;
                        Point ploint1 = passPoints[prevIndex];
                        Point point3 = passPoints[n] - ploint1;
                        Point unitVector2 = point3.UnitVector();
                        point3 = UpperVector;
                        if (point3.IsParallel(unitVector2))
                        {
                            if (n < PassPointCount - 2) passPoints.RemoveAt(n);
                        }
                        else
                            break;
                    }

                unitVector = UpperVector;
                // With more than three points, the second-to-last point is dropped and UpperVector
                // points from movePoint toward old point PassPointCount - 3, which becomes the new
                // neighbour of the end. If the two coincide, the direction toward the point before
                // it is used.
                if (PassPointCount > 3)
                {
                    Point point4 = this[PassPointCount - 3];
                    if (point4.IsNear(movePoint))
                    {
                        Point ploint7 = this[PassPointCount - 3];
                        unitVector = (this[PassPointCount - 4] - ploint7).UnitVector();
                    }
                    else
                    {
                        Point ploint7 = this[PassPointCount - 3] - movePoint;
                        unitVector = ploint7.UnitVector();
                    }

                    int beforeLastIndex = PassPointCount - 2;
                    this.passPoints.RemoveAt(beforeLastIndex);
                }
                else
                {
                    Point point6 = this[PassPointCount - 2];
                    if (point6.IsNear(movePoint))
                    {
                        Point ploint7 = this[PassPointCount - 2] - movePoint;
                        unitVector = ploint7.UnitVector();
                    }
                }

                // The index is taken after the removal, so it addresses the current last point.
                int lastIndex = PassPointCount - 1;
                passPoints[lastIndex] = movePoint;
                UpperVector = unitVector;
            }

            return true;
        }

        /// <summary>
        /// Перемещает маршрут на указанную позицию, не затрагивая другие его положения.
        /// </summary>
        /// <param name="move">Точка переноса маршрута в новое положение.</param>
        public override void Move(Point move)
        {
            // Translation leaves directions as they are, so only the points move.
            PointArray array = passPoints;
            array?.Move(move);
        }

        /// <summary>
        /// Вращает точки маршрута согласно указанной матрице, не затрагивая другие его положения.
        /// </summary>
        /// <param name="matrix">Матрица вращения.</param>
        public override void Rotate(Matrix matrix)
        {
            // End vectors and normals rotate with the points, so each end keeps its direction
            // relative to the route.
            lowerVector *= matrix;
            upperVector *= matrix;
            lowerNormal *= matrix;
            upperNormal *= matrix;
            PointArray array = passPoints;
            array?.Rotate(matrix);
        }

        /// <summary>
        /// Масштабирует точки маршрута, не затрагивая другие его положения.
        /// </summary>
        /// <param name="scale">Масштаб.</param>
        public override void Scale(double scale)
        {
            // Only the points are scaled; the end vectors keep their values.
            PointArray array = passPoints;
            array?.Scale(scale);
        }

        /// <summary>
        /// Инвертирует маршрут относительно указанных локальных осей координат.
        /// </summary>
        /// <param name="x">Реверс по локальной оси Х.</param>
        /// <param name="y">Реверс по локальной оси Y.</param>
        /// <param name="z">Реверс по локальной оси Z.</param>
        public override void Reverse(bool x, bool y, bool z)
        {
            // Mirrors the vectors and normals on the same axes as the points, so the ends stay
            // consistent with the mirrored points.
            lowerVector.Reverse(x, y, z);
            upperVector.Reverse(x, y, z);
            lowerNormal.Reverse(x, y, z);
            upperNormal.Reverse(x, y, z);
            PointArray array = passPoints;
            array?.Reverse(x, y, z);
        }

        /// <summary>
        /// Перемещает точки по указанной координате Z.
        /// </summary>
        /// <param name="height">Новый уровень Z.</param>
        /// <param name="lowerVectorFlag">true - перемещать нижний конец.</param>
        /// <param name="upperVectorFlag">true - перемещать верхний конец.</param>
        public override void AdjustHeight(double height, bool lowerVectorFlag, bool upperVectorFlag)
        {
            // Moves points to Z = height: lowerVectorFlag includes point 0 and upperVectorFlag
            // includes the last point. Each end vector is then kept, taken from its end segment,
            // or flattened and normalised. Routes with one point or none are left alone.
            if (PassPointCount <= 1) return;

            int position2 = lowerVectorFlag ? 0 : 1;
            var endIndex = PassPointCount;
            if (!upperVectorFlag) endIndex--;

            for (int i = position2; i < endIndex; i++)
            {
                Point ploint1 = this[i];
                ploint1.Z = height;
                this[i] = ploint1;
            }

            // A start vector whose XY part is near zero by IsNearXY() is replaced by the direction
            // of the first segment when that segment has length and the start was not moved.
            if (lowerVector.IsNearXY() && !(this[0] - this[1]).IsNear() && !lowerVectorFlag)
            {
                this.lowerVector = (this[1] - this[0]).UnitVector();
            }
            else
            {
                // Otherwise point 0 is set to height even when lowerVectorFlag is false. A
                // lowerVector with no XY part is replaced by the offset to the first later point
                // that has one, and that offset is then flattened and normalised.
                Point item = this[0];
                item.Z = height;
                this[0] = item;
                for (int j = 1; j < PassPointCount && lowerVector.IsNearXY(); j++)
                    lowerVector = this[j] - this[0];

                lowerVector.Z = 0.0;
                var unitVector = lowerVector.UnitVector();
                lowerVector = unitVector;
                // A non-empty horizontal direction gets ZVector as its normal. An empty result
                // falls back to ZVector as the vector, with XVector as the normal unless
                // IsVertical holds for the old normal. For example, points
                // (0,0,0),(0,0,0),(10,0,0) with both flags set give lowerVector (1,0,0) and normal
                // ZVector.
                if (!lowerVector.IsEmpty())
                {
                    lowerNormal = Point.ZVector;
                }
                else
                {
                    lowerVector = Point.ZVector;
                    if (!lowerVector.IsVertical(lowerNormal))
                        lowerNormal = Point.XVector;
                }
            }

            // Mirror for the upper end, using the last two points and upperVector.
            if (upperVector.IsNearXY() && !(this[PassPointCount - 2] - this[PassPointCount - 1]).IsNear() && !upperVectorFlag)
            {
                this.upperVector = (this[PassPointCount - 2] - this[PassPointCount - 1]).UnitVector();
            }
            else
            {
                Point last = this[PassPointCount - 1];
                last.Z = height;
                this[PassPointCount - 1] = last;
                for (int k = PassPointCount - 2; k >= 0 && upperVector.IsNearXY(); k--)
                    upperVector = this[k] - this[PassPointCount - 1];

                upperVector.Z = 0.0;
                var unitVector = upperVector.UnitVector();
                upperVector = unitVector;
                if (!upperVector.IsEmpty())
                {
                    upperNormal = Point.ZVector;
                }
                else
                {
                    upperVector = Point.ZVector;
                    if (!upperVector.IsVertical(upperNormal))
                        upperNormal = Point.XVector;
                }
            }
        }

        /// <summary>
        /// Пытается разделить маршрут в указанной точке без учета смещения этой точки. Точка должна лежать на опорной прямой.
        /// </summary>
        /// <param name="no">Номер конца маршрута для перемещения. 1 - первый, 2 - второй.</param>
        /// <param name="movePoint">Точка для деления маршрута.</param>
        /// <returns>Признак результата деления.</returns>
        public override bool Divide(short no, Point movePoint)
        {
            // Cuts the route at movePoint and keeps one side: no == 1 keeps the part toward the
            // upper end and no == 2 keeps the part from the start. End vectors and normals are
            // rebuilt afterwards the same way Set builds them.
            if (PassPointCount < 2) return false;
            PointArray pointArray = new PointArray();
            int foundIndex = -1;
            PointArray[] pointList = new PointArray[2];
            pointList[0] = new PointArray();
            pointList[1] = new PointArray();
            int listIndex = 0;
            // First looks for a vertex within 0.01 of movePoint. Points up to and including it go
            // to pointList[0], and it also starts pointList[1], so both halves share it.
            for (int n = 0; n < PassPointCount; n++)
            {
                Point ploint1 = this[n];
                pointList[listIndex].Add(ploint1);
                if (listIndex == 0)
                {
                    Point ploint2 = this[n];
                    if (ploint2.IsNear(movePoint, 0.01))
                    {
                        listIndex = 1;
                        var ploint3 = this[n];
                        pointList[1].Add(ploint3);
                        foundIndex = n;
                    }
                }
            }

            // A vertex match counts only past index 0; a match at point 0 falls through to the
            // projection path. Each half must keep at least two points.
            if (foundIndex > 0)
            {
                if ((pointList[0].Count < 2) || (pointList[1].Count < 2)) return false;
                if (no == 1)
                    pointArray.Add(pointList[1]);
                else
                    pointArray.Add(pointList[0]);
            }
            else
            {
                // With no vertex match, movePoint is projected onto the route, and the first
                // segment holding that foot gives foundIndex and the exact divide point.
                pointArray = GetPassPoint();
                Point first = GetOnLinePoint(movePoint);
                Point dividePoint = first;
                for (int i = 0; i < pointArray.Count - 1; i++)
                {
                    // Stops at the first matching segment, so a foot at a shared joint belongs to
                    // the earlier segment.
                    if (foundIndex >= 0) break;
                    Point ploint4 = pointArray[i + 1];
                    Point startPoint = pointArray[i];
                    var line = new Line(startPoint, ploint4);
                    if (line.IsOnLine(first))
                    {
                        Point ploint5 = pointArray[i + 1];
                        var interpolater = Line.GetProjectInterpolater(pointArray[i], ploint5, first);
                        if (interpolater <= 1 && interpolater >= 0)
                        {
                            Point ploint6 = pointArray[i + 1];
                            dividePoint = Line.Lerp(pointArray[i], ploint6, interpolater);
                            foundIndex = i;
                        }
                    }
                }

                if (no == 1)
                {
                    // Without a hit, the divide point is projected onto the first segment's line.
                    // The divide point then replaces point foundIndex, and all points before it
                    // are removed, so it becomes the new start.
                    if (foundIndex < 0 || foundIndex == pointArray.Count - 1)
                    {
                        var ploint7 = pointArray[1];
                        dividePoint = Line.Project(pointArray[0], ploint7, movePoint);
                        foundIndex = 0;
                    }

                    pointArray[foundIndex] = dividePoint;
                    if (foundIndex > 0)
                        for (int n = foundIndex; n > 0; n--)
                            pointArray.RemoveAt(0);
                }
                else if (no == 2)
                {
                    // Without a hit, the projection goes onto the last segment's line. The divide
                    // point replaces point foundIndex + 1 and everything after it is removed. For
                    // example, route (0,0,0),(10,0,0),(10,10,0) with movePoint (5,1,0) keeps
                    // (0,0,0),(5,0,0).
                    if (foundIndex < 0)
                    {
                        var ploint8 = pointArray[pointArray.Count - 1];
                        dividePoint = Line.Project(pointArray[pointArray.Count - 2], ploint8, movePoint);
                        foundIndex = pointArray.Count - 2;
                    }

                    pointArray[foundIndex + 1] = dividePoint;
                    int j2 = foundIndex + 2;
                    while (pointArray.Count > j2)
                        pointArray.RemoveAt(j2);
                }

                // A no other than 1 or 2 leaves the full copy in pointArray. A result with fewer
                // than two points is rejected before passPoints is touched.
                if (pointArray.Count < 2) return false;
            }

            // Consecutive points that are near each other are stored once, so a divide point that
            // lands on a vertex is not repeated.
            passPoints.Clear();
            for (int n = 0; n < pointArray.Count; n++)
            {
                var ploint9 = pointArray[n];
                if ((PassPointCount == 0) || (!this[PassPointCount - 1].IsNear(ploint9)))
                    passPoints.Add(ploint9);
            }

            // End vectors come from pointArray, not from the deduplicated list, and a zero first
            // or last segment gives XVector. For the kept (0,0,0),(5,0,0), lowerVector is (1,0,0)
            // and upperVector is (-1,0,0).
            Point ploint10 = pointArray[0];
            Point point9 = pointArray[1] - ploint10;
            var unitVector = point9.UnitVector();
            lowerVector = unitVector;
            if (lowerVector.IsNear()) lowerVector = Point.XVector;
            Point vert;
            vert = -lowerVector.Vertical();
            lowerNormal = Point.Cross(lowerVector, vert);
            Point point10 = pointArray[pointArray.Count - 1];
            point9 = pointArray[pointArray.Count - 2] - point10;
            unitVector = point9.UnitVector();
            upperVector = unitVector;
            if (upperVector.IsNear()) upperVector = Point.XVector;
            Point vert1;
            vert1 = -upperVector.Vertical();
            upperNormal = Point.Cross(upperVector, vert1);
            return true;
        }

        /// <summary>
        /// Разворачивает маршрут в обратном направлении.
        /// </summary>
        public override void ReverseRoute()
        {
            // Swaps the end vectors and normals and reverses the point order. Both vectors point
            // from their end into the route, so the old upper vector already describes the new
            // start.
            var ploint1 = lowerVector;
            lowerVector = upperVector;
            upperVector = ploint1;
            ploint1 = lowerNormal;
            lowerNormal = upperNormal;
            upperNormal = ploint1;
            PointArray array = passPoints;
            array?.Reverse();
        }

        /// <summary>
        /// Задает новую точку на локации в соответствии с параметрами.
        /// </summary>
        /// <param name="index">Локальный индекс проходной точки маршрута.</param>
        /// <param name="newPoint">Смещение от текущего положения точки.</param>
        /// <param name="connectedStart">true - начальный конец присоединен, его направление сохраняется.</param>
        /// <param name="connectedEnd">true - конечный конец присоединен, его направление сохраняется.</param>
        public override void SetPassPoint(int index, Point newPoint, bool connectedStart, bool connectedEnd)
        {
            // Moves point index by the offset newPoint. A connected end keeps its direction:
            // moving that end also moves its neighbour, and if the end segment then stops being
            // parallel to the end vector, a new point is inserted along that vector.
            if (passPoints != null && PassPointCount > index && index >= 0)
            {
                int position1;

                Point lowerVector;

                Point unitVector1;
                Point upperVector;

                Point point2;
                // Lengths of both end segments, measured before any move; they set how far an
                // inserted point sits from its end. They are halved for a two-point route or when
                // the moved point is next to an end.
                var lowerLength = (this[1] - this[0]).Length();
                var upperLength = (this[PassPointCount - 2] - this[PassPointCount - 1]).Length();
                if (PassPointCount == 2)
                {
                    lowerLength *= 0.5;
                    upperLength *= 0.5;
                }
                else if (index == 1 || index == PassPointCount - 2)
                {
                    lowerLength *= 0.5;
                    upperLength *= 0.5;
                }

                // Moving a connected end carries its neighbour, so the whole end segment
                // translates and keeps its direction.
                if (connectedStart && index == 0)
                    this[1] += newPoint;
                if (connectedEnd && index == PassPointCount - 1)
                {
                    position1 = PassPointCount - 2;
                    this[position1] += newPoint;
                }

                this[index] += newPoint;
                // The locals lowerVector and upperVector shadow the fields, so this method reads
                // the end vectors but never changes them.
                if (connectedStart)
                {
                    lowerVector = this.LowerVector;
                    unitVector1 = this[0];
                    point2 = this[1] - unitVector1;
                    // For points (0,0,0),(10,0,0) with LowerVector (1,0,0), moving index 1 by
                    // (0,5,0) with connectedStart halves lowerLength to 5. The new first segment
                    // is no longer parallel, so (5,0,0) is inserted, giving
                    // (0,0,0),(5,0,0),(10,5,0).
                    if (!point2.IsParallel(lowerVector))
                    {
                        unitVector1 = this.LowerVector * lowerLength;
                        var ploint3 = this[0] + unitVector1;
                        passPoints.Insert(1, ploint3);
                    }
                }

                // The upper check uses PassPointCount after any insertion at the start, and it
                // inserts just before the last point.
                if (!connectedEnd) return;

                upperVector = UpperVector;
                unitVector1 = this[PassPointCount - 1];
                point2 = this[PassPointCount - 2] - unitVector1;
                if (!point2.IsParallel(upperVector))
                {
                    unitVector1 = UpperVector * upperLength;
                    var ploint4 = this[PassPointCount - 1] + unitVector1;
                    position1 = PassPointCount - 1;
                    passPoints.Insert(position1, ploint4);
                }
            }
        }

        /// <summary>
        /// Задает новую точку на локации в соответствии с параметрами.
        /// </summary>
        /// <param name="index">Локальный индекс проходной точки маршрута.</param>
        /// <param name="newPoint">Смещение от текущего положения точки.</param>
        /// <param name="connectedStart">true - начальный конец присоединен, его направление сохраняется.</param>
        /// <param name="connectedEnd">true - конечный конец присоединен, его направление сохраняется.</param>
        public override void SetPassLine(int index, Point newPoint, bool connectedStart, bool connectedEnd)
        {
            // Moves the segment from index to index + 1 by newPoint, then applies the same
            // end-direction repair as SetPassPoint. For the last index, the write to index + 1 is
            // dropped by the indexer.
            if (passPoints != null && PassPointCount > index && index >= 0)
            {
                int ploint3;

                Point lowerVector;

                Point unitVector1;
                Point upperVector;

                Point point2;
                // Here the end lengths are halved only for a two-point route.
                var lowerLength = (this[1] - this[0]).Length();
                var upperLength = (this[PassPointCount - 2] - this[PassPointCount - 1]).Length();
                if (PassPointCount == 2)
                {
                    lowerLength *= 0.5;
                    upperLength *= 0.5;
                }

                this[index] += newPoint;
                ploint3 = index + 1;
                this[ploint3] += newPoint;
                if (connectedStart)
                {
                    lowerVector = LowerVector;
                    unitVector1 = this[0];
                    point2 = this[1] - unitVector1;
                    if (!point2.IsParallel(lowerVector))
                    {
                        unitVector1 = LowerVector * lowerLength;
                        var ploint4 = this[0] + unitVector1;
                        passPoints.Insert(1, ploint4);
                    }
                }

                if (!connectedEnd) return;

                upperVector = this.UpperVector;
                unitVector1 = this[PassPointCount - 1];
                point2 = this[PassPointCount - 2] - unitVector1;
                if (!point2.IsParallel(upperVector))
                {
                    unitVector1 = UpperVector * upperLength;
                    var ploint5 = this[PassPointCount - 1] + unitVector1;
                    ploint3 = PassPointCount - 1;
                    passPoints.Insert(ploint3, ploint5);
                }
            }
        }

        /// <summary>
        /// Задает новый маршрут в соответствии с параметрами.
        /// </summary>
        /// <param name="lowerpoint">Начальная точка.</param>
        /// <param name="upperpoint">Конечная точка.</param>
        /// <param name="v_normal">Вектор нормали.</param>
        /// <returns>Признак задания нового маршрута.</returns>
        public override bool Set(Point lowerpoint, Point upperpoint, Point v_normal)
        {
            // Builds a two-point list and delegates, so both end vectors and normals are derived
            // from the two points.
            PointArray points = new PointArray();
            points.Add(lowerpoint);
            points.Add(upperpoint);
            return Set(points);
        }

        /// <summary>
        /// Задает новый маршрут в соответствии с параметрами.
        /// </summary>
        /// <param name="points">Множество точек.</param>
        /// <returns>Признак задания нового маршрута.</returns>
        public override bool Set(PointArray points)
        {
            // Rejects null or fewer than two points and leaves the route unchanged.
            if (points == null || points.Count < 2) return false;

            Point first = points[0];
            // lowerVector points from point 0 toward point 1, and upperVector from the last point
            // toward the one before it. Coinciding points give a zero vector, which is replaced by
            // XVector.
            lowerVector = (points[1] - first).UnitVector();
            Point last = points[points.Count - 1];
            upperVector = (points[points.Count - 2] - last).UnitVector();
            if (lowerVector.IsNear())
                lowerVector = Point.XVector;
            Point lowerVert;
            lowerVert = -lowerVector.Vertical();
            // Each normal is the cross product of its vector with the negated result of
            // Vertical().
            lowerNormal = Point.Cross(lowerVector, lowerVert);
            if (upperVector.IsNear()) upperVector = Point.XVector;
            Point upperVert;
            upperVert = -upperVector.Vertical();
            upperNormal = Point.Cross(upperVector, upperVert);
            // Reuses the existing array object when there is one, so references obtained through
            // PassPoints see the new points.
            if (passPoints != null) passPoints.Clear();
            else passPoints = new PointArray();
            for (int n = 0; n < points.Count; n++)
            {
                Point ploint2 = points[n];
                passPoints.Add(ploint2);
            }

            return true;
        }

        /// <summary>
        /// Задает новый маршрут в соответствии с параметрами.
        /// </summary>
        /// <param name="rev">true - пересчитать векторы концов маршрута по проходным точкам.</param>
        /// <returns>Признак задания нового маршрута.</returns>
        public override bool Set(bool rev)
        {
            // With rev set and more than two points, re-derives the end vectors from the end
            // segments; a zero-length end segment keeps the old vector. Normals are not touched,
            // and the result is always true.
            if (rev && PassPointCount > 2)
            {
                Point firstLineVector = this[0];
                Point point1 = this[1] - firstLineVector;
                if (!point1.IsNear())
                {
                    Point unitVector = point1.UnitVector();
                    lowerVector = unitVector;
                }

                Point lastLineVector = this[PassPointCount - 1];
                point1 = this[PassPointCount - 2] - lastLineVector;
                if (!point1.IsNear())
                {
                    Point unitVector = point1.UnitVector();
                    upperVector = unitVector;
                }
            }

            return true;
        }

        /// <summary>
        /// Скопировать в себя из маршрута-источника.
        /// </summary>
        /// <param name="movement">Маршрут-источник.</param>
        public override void Copy(Movement movement)
        {
            // Only another MvFlexibleRoute is copied; any other Movement leaves this route
            // unchanged.
            if (movement is MvFlexibleRoute from)
            {
                this.lowerVector = from.lowerVector;
                this.upperVector = from.upperVector;
                this.lowerNormal = from.lowerNormal;
                this.upperNormal = from.upperNormal;
                // The route's own array is cleared and refilled from the source's points; a source
                // without points leaves an empty, non-null array.
                if (passPoints != null) passPoints.Clear();
                else passPoints = new PointArray();
                PointArray point2 = from.passPoints;
                if (point2 != null)
                    passPoints.Add(point2);
            }
        }

        /// <summary>
        /// Инициализировать класс значениями из хранилища БД по ключу.
        /// </summary>
        /// <param name="reader">Хранилище БД.</param>
        /// <param name="key">Ключ.</param>
        public override void Read(DictionaryReader reader, string key)
        {
            // Entries are read under key plus a suffix matching Write, and points under key +
            // ".Point." + n, for example "R.Point.0" for key "R".
            reader.ReadVector(key + ".LowerVector", ref lowerVector);
            reader.ReadVector(key + ".LowerNormal", ref lowerNormal);
            reader.ReadVector(key + ".UpperVector", ref upperVector);
            reader.ReadVector(key + ".UpperNormal", ref upperNormal);
            int count = 0;
            // Without a Count entry, passPoints is left as it was. Otherwise a new array is
            // filled, and a point that fails to read is skipped, so later points move down one
            // index and the array may end up shorter than count.
            if (reader.ReadInt32(key + ".Count", ref count))
            {
                passPoints = new PointArray();
                for (int n = 0; n < count; n++)
                {
                    Point ploint1 = new Point();
                    if (reader.ReadPoint(key + ".Point." + n, ref ploint1))
                        passPoints.Add(ploint1);
                }
            }
        }

        /// <summary>
        /// Сохранить класс в хранилище БД по ключу.
        /// </summary>
        /// <param name="writer">Хранилище БД.</param>
        /// <param name="key">Ключ.</param>
        public override void Write(DictionaryWriter writer, string key)
        {
            writer.WriteVector(key + ".LowerVector", lowerVector);
            writer.WriteVector(key + ".LowerNormal", lowerNormal);
            writer.WriteVector(key + ".UpperVector", upperVector);
            writer.WriteVector(key + ".UpperNormal", upperNormal);
            // Count and points are written only when the array exists, so reading such an entry
            // back leaves passPoints unchanged.
            if (passPoints != null)
            {
                writer.WriteInt32(key + ".Count", PassPointCount);
                for (int n = 0; n < PassPointCount; n++)
                {
                    var ploint = this[n];
                    writer.WritePoint(key + ".Point." + n, ploint);
                }
            }
        }

        /// <summary>
        /// Создать новый маршрут и загрузить в него себя.
        /// </summary>
        /// <returns>Маршрут.</returns>
        public override Movement Clone()
        {
            // Builds a fresh route and fills it through Copy, so the clone gets its own point
            // array.
            MvFlexibleRoute retV = new MvFlexibleRoute();
            retV.Copy(this);
            return retV;
        }

        /// <summary>
        /// Преобразовать в строку.
        /// </summary>
        /// <returns>Строка.</returns>
        public override string ToString()
        {
            // Without pass points both ends are read as empty points.
            int pos2 = this.PassPointCount - 1;
            var ploint2 = this[pos2];
            var ploint1 = this[0];
            string paper;
            paper = ")";
            string plot;
            plot = ")-(";
            // Produces text of the form MvFlexibleRoute (first)-(last), using each point's own
            // ToString.
            return "MvFlexibleRoute (" + ploint1 + plot + ploint2 + paper;
        }
    }
}
