/*
 * Finds where another figure meets this open or closed polyline, and writes each meeting as a
 * fraction of the polyline's XY length: 0 at its first point, 1 at its last, below 0 before the
 * start and above 1 past the end. Meetings on the figure itself go into inpOnList, and meetings
 * reached by extending end segments go into inpExList. For a polyline partner it gathers direct
 * crossings and collinear end overlaps. When both polylines allow Extension, it also runs two
 * passes that extend one polyline's end segments against the other's segments. For arc and
 * ellipse-arc partners it walks its own segments and sums their lengths to turn each crossing into
 * a fraction, then may extend the last segment against the full circle or ellipse. The ref flags
 * isNearParallelS and isNearParallelE both steer and report which start and end extension hits are
 * kept.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Commands.General {
    public partial class Offset {
        public partial class TiePolyline : TieFigure {
            #region METHODS

            /// <summary>
            /// Only appends to the caller's two lists and never clears them. A figure that is not
            /// exactly a TiePolyline, TieArc or TieEllipseArc adds nothing. isExtensionEnd is read
            /// only in the arc and ellipse-arc branches.
            /// </summary>
            public override void GetCrossProjectInterpolatorXY(TieFigure figure,List<double> inpOnList,List<double> inpExList, ref bool isNearParallelS, ref bool isNearParallelE, Drawing.Viewport viewport,bool isExtensionEnd ) {
                // This compares exact runtime types, so a figure of a type derived from
                // TiePolyline takes none of these branches.
                if (figure.GetType() == typeof(TiePolyline)) {
                    TiePolyline polyline = (TiePolyline)figure;
                    // Crossings from the PointArray helper, which is given both closed flags and
                    // the tolerances 0.001 and 0. They are added without further filtering.
                    foreach ( double onParam  in points.GetCrossPointProjectInterpolaterXY(closed, polyline.points, polyline.closed, 0.001, 0)) {
                        inpOnList.Add(onParam);
                    }

                    // Own total XY length, passed this polyline's closed flag. Every fraction
                    // below is divided by it, or scaled by a segment's share of it.
                    double lengthOwn = points.LengthXY(closed);
                    // End segments exist only when both polylines are open and have at least two
                    // points, so closed polylines get only the crossings found above.
                    if (!closed && !polyline.closed && ( points.Count >= 2 && polyline.points.Count >= 2)) {
                        // lineOS and lineS2 are this polyline's first and last segments. lineOS2
                        // and lineOS3 are the other polyline's first and last segments. With
                        // exactly two points, first and last are the same segment.
                        Line lineOS = new Line(points[0], points[1]);
                        Line lineS2 = new Line(points[points.Count -2], points[points.Count-1]);
                        Line lineOS2 = new Line(polyline.points[0], polyline.points[1]);
                        Line lineOS3 = new Line(polyline.points[polyline.points.Count-2], polyline.points[polyline.points.Count-1]);
                        // Share of the total length taken by the first segment. A local parameter
                        // t on it maps to t * startPortionPer. For example, a first segment of 2
                        // in a length of 10 gives 0.2, and t = 0.5 maps to 0.1.
                        double startPortionPer = lineOS.LengthXY()/lengthOwn;
                        // Share of the last segment, used as t * endPortionPer + (1 -
                        // endPortionPer). For example, a last segment of 3 in 10 gives 0.3, and t
                        // = 0.5 maps to 0.15 + 0.7 = 0.85.
                        double endPortionPer = lineS2.LengthXY()/lengthOwn;
                        {
                            // Collinear check: the segments are parallel, the other segment's
                            // midpoint lies at near-zero distance from lineOS, and the other's
                            // start lies on lineOS. Then that start is recorded as a position on
                            // the own first segment.
                            if (lineOS.Vector.IsParallelXY(lineOS2.Vector)) {
                                if (Calc.IsNearZero(lineOS.DistanceXY(lineOS2.Middle))) {
                                    if (lineOS.IsOnLineXY(lineOS2.S)) {
                                        inpOnList.Add(lineOS.GetProjectInterpolaterXY(lineOS2.S) * startPortionPer);
                                    }
                                }
                            }

                            // Same test against the other polyline's last segment, recording where
                            // its end point falls on the own first segment.
                            if (lineOS.Vector.IsParallelXY(lineOS3.Vector)) {
                                if (Calc.IsNearZero(lineOS.DistanceXY(lineOS3.Middle))) {
                                    if (lineOS.IsOnLineXY(lineOS3.E)) {
                                        inpOnList.Add(lineOS.GetProjectInterpolaterXY(lineOS3.E) * startPortionPer);
                                    }
                                }
                            }
                            // Same test on the own last segment with the other's first segment.
                            // The local parameter is mapped into the final stretch of the length.
                            if (lineOS2.Vector.IsParallelXY(lineS2.Vector)) {
                                if (Calc.IsNearZero(lineS2.DistanceXY(lineOS2.Middle))) {
                                    if (lineS2.IsOnLineXY(lineOS2.S)) {
                                        inpOnList.Add(lineS2.GetProjectInterpolaterXY(lineOS2.S) * endPortionPer + (1 - endPortionPer));
                                    }
                                }
                            }
                            // Same test on the own last segment with the other's last segment end
                            // point.
                            if (lineOS3.Vector.IsParallelXY(lineS2.Vector)) {
                                if (Calc.IsNearZero(lineS2.DistanceXY(lineOS3.Middle))) {
                                    if (lineS2.IsOnLineXY(lineOS3.E)) {
                                        inpOnList.Add(lineS2.GetProjectInterpolaterXY(lineOS3.E) * endPortionPer + (1 - endPortionPer));
                                    }
                                }
                            }
                        }
                        // Extension hits are searched only when both figures have Extension set.
                        if (Extension && polyline.Extension) {
                            // S slots hold the best hit before this polyline's start, E slots hold
                            // the best hit past its end, and the plain slots hold a hit inside
                            // this polyline made by extending the other. Each distance field is
                            // the ranking value of the stored hit, and each IsFounOn flag shows
                            // whether the slot is filled.
                            bool IsFoundNearParallelS = false;
                            bool IsFoundNearParallelE = false;
                            double distanceNearToS = 0;
                            double distanceNearToE = 0;
                            double distanceNearTo = 0;
                            bool IsFounOnS = false;
                            bool IsFounOnE = false;
                            bool IsFounOn = false;
                            double distanceOnParallelZeroS = 0;
                            double distanceOnParallelZeroE = 0;
                            double distanceOnParallelZero = 0;


                            // First pass: extend this polyline's first and last segments and test
                            // them against every segment p2-p3 of the other polyline.
                            for (int point2Index = 0; point2Index < polyline.points.Count - 1; point2Index++) {
                                Point p2 = polyline.points[point2Index];
                                Point p3 = polyline.points[point2Index + 1];

                                Point point2Vector = p3 - p2;
                                Point point2UnitVector = point2Vector.UnitVectorXY();

                                Point crossPointPointOS2 = new Point();

                                // The crossing is judged afterwards by its parameter on both
                                // lines, so the ranges that count as a hit are set by the tests
                                // below.
                                if (lineOS.GetCrossPointXY(p2, p3, ref crossPointPointOS2)) {
                                    {
                                        double projectPointPointOS2ToOS2 = lineOS.GetProjectInterpolaterXY(crossPointPointOS2);
                                        // Keeps only hits behind the own start (parameter below
                                        // 0). A hit at lineOS.S itself is skipped, because that is
                                        // a crossing on the figure, not an extension.
                                        if ((projectPointPointOS2ToOS2 < 0 && ( ! lineOS.S.IsNearXY(crossPointPointOS2)))) {
                                            double OS2ToPoint2ProjectInterpolater = Line.GetProjectInterpolaterXY(p2, p3, crossPointPointOS2);

                                            // A hit outside p2-p3 still counts if it lies before
                                            // the other polyline's first point on its first
                                            // segment, or past its last point on its last segment.
                                            // This lets both polylines be extended at once.
                                            bool isCrossPointPointOS2BeforeOS2Point2 = point2Index == 0 && OS2ToPoint2ProjectInterpolater < 0;
                                            bool isCrossPointPointOS2AfterOS2Point3 = point2Index == polyline.points.Count - 2 && OS2ToPoint2ProjectInterpolater > 1;

                                            // Accepts hits inside the segment, at either of its
                                            // end points, or on the other's extended ends found
                                            // just above.
                                            if ( (OS2ToPoint2ProjectInterpolater >= 0 && OS2ToPoint2ProjectInterpolater <= 1) || ( p2.IsNearXY(crossPointPointOS2) || p3.IsNearXY(crossPointPointOS2) || isCrossPointPointOS2BeforeOS2Point2 || isCrossPointPointOS2AfterOS2Point3)) {
                                                Point vectorOS = lineOS.Vector;
                                                Point unitVectorOS = vectorOS.UnitVectorXY();
                                                // Ranking value is the Valvavan of the gap from the
                                                // hit to lineOS.S with the first segment's unit
                                                // direction.
                                                double distance = Point.Valvavan(lineOS.S - crossPointPointOS2, unitVectorOS);
                                                // When the other polyline must also be extended to
                                                // reach the hit, the Valvavan over that extra
                                                // stretch is added, so such hits rank behind ones
                                                // needing only this extension.
                                                if (isCrossPointPointOS2BeforeOS2Point2) {
                                                    distance = Point.Valvavan(p2 - crossPointPointOS2, point2UnitVector) + distance;

                                                }
                                                if (isCrossPointPointOS2AfterOS2Point3) {
                                                    distance = Point.Valvavan(crossPointPointOS2 - p3, point2UnitVector) + distance;
                                                }
                                                // The first hit always fills the slot. Later hits
                                                // replace it only with a smaller ranking value.
                                                if ( (! IsFounOnS || distance < distanceNearToS)) {
                                                    Point  v1= p3 - p2;
                                                    Point v2 = lineOS.Vector;

                                                    // Near-parallel means the angle between the two
                                                    // directions, folded by Angle.ReviseHalf, stays
                                                    // below 5 after adding 0.005.
                                                    IsFoundNearParallelS = System.Math.Abs(Angle.ReviseHalf(v2.AngleXY(v1))) + 0.005 < 5;
                                                    // A near-parallel flag survives only for hits on the
                                                    // other's extended ends, and only when the two sign
                                                    // tests agree. A hit inside p2-p3 is never flagged
                                                    // near-parallel.
                                                    if (IsFoundNearParallelS) {
                                                        if (isCrossPointPointOS2BeforeOS2Point2) {
                                                            bool b1 = Point.Valvavan(crossPointPointOS2 - p2, point2UnitVector) < 0;
                                                            bool b2 = Point.Valvavan(crossPointPointOS2 - lineOS.S, point2UnitVector) < 0;
                                                            IsFoundNearParallelS = b1 == b2;
                                                        } else if (isCrossPointPointOS2AfterOS2Point3) {
                                                            bool b1 = Point.Valvavan(crossPointPointOS2 - p3, point2UnitVector) < 0;
                                                            bool b2 = Point.Valvavan(crossPointPointOS2 - lineOS.S, point2UnitVector) < 0;
                                                            IsFoundNearParallelS = b1 == b2;
                                                        } else {
                                                            IsFoundNearParallelS = false;
                                                        }

                                                    }

                                                    // A near-parallel hit is stored only if the caller's
                                                    // isNearParallelS is already true. Because the ref
                                                    // flag is overwritten here, later candidates in this
                                                    // call see the new value.
                                                    if (isNearParallelS || ! IsFoundNearParallelS) {
                                                        // Own parameter behind the start, so it is negative.
                                                        // For example, a local -0.5 with a start share of
                                                        // 0.2 gives -0.1.
                                                        distanceOnParallelZeroS = projectPointPointOS2ToOS2 * startPortionPer;
                                                        distanceNearToS = distance;
                                                        isNearParallelS = IsFoundNearParallelS;
                                                        IsFounOnS = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Mirror of the start case: extend the own last segment and look
                                // for hits past its end.
                                if (lineS2.GetCrossPointXY(p2, p3, ref crossPointPointOS2)) {
                                    {
                                        double projectPointPointOS2ToOS2 = lineS2.GetProjectInterpolaterXY(crossPointPointOS2);
                                        // Only hits beyond the segment's end (parameter above 1)
                                        // count, and a hit at lineS2.E itself is skipped.
                                        if (projectPointPointOS2ToOS2 > 1 && (! lineS2.E.IsNearXY(crossPointPointOS2))) {
                                            double OS2ToPoint2ProjectInterpolater = Line.GetProjectInterpolaterXY(p2, p3, crossPointPointOS2);

                                            bool isCrossPointPointOS2BeforeOS2Point2 = point2Index == 0 && OS2ToPoint2ProjectInterpolater < 0;
                                            bool isCrossPointPointOS2AfterOS2Point3 = point2Index == polyline.points.Count - 2 && OS2ToPoint2ProjectInterpolater > 1;

                                            if ((OS2ToPoint2ProjectInterpolater >= 0 && OS2ToPoint2ProjectInterpolater <= 1) || (p2.IsNearXY(crossPointPointOS2) || p3.IsNearXY(crossPointPointOS2) || isCrossPointPointOS2BeforeOS2Point2 || isCrossPointPointOS2AfterOS2Point3)) {
                                                Point vectorS2 = lineS2.Vector;
                                                Point unitVectorS2 = vectorS2.UnitVectorXY();
                                                // The Valvavan runs from lineS2.E towards the hit,
                                                // so hits ahead of the end get positive ranking
                                                // values.
                                                double distance = Point.Valvavan(crossPointPointOS2 - lineS2.E , unitVectorS2);
                                                if (isCrossPointPointOS2BeforeOS2Point2) {
                                                    distance = Point.Valvavan(p2 - crossPointPointOS2, point2UnitVector) + distance;

                                                }
                                                if (isCrossPointPointOS2AfterOS2Point3) {
                                                    distance = Point.Valvavan(crossPointPointOS2 - p3, point2UnitVector) + distance;
                                                }
                                                if ((! IsFounOnE || distance < distanceNearToE)) {
                                                    Point v1 = p3 - p2;
                                                    Point v2 = lineS2.Vector;

                                                    IsFoundNearParallelE = System.Math.Abs(Angle.ReviseHalf(v2.AngleXY(v1))) + 0.005 < 5;
                                                    if (IsFoundNearParallelE) {
                                                        if (isCrossPointPointOS2BeforeOS2Point2) {
                                                            bool b1 = Point.Valvavan(crossPointPointOS2 - p2, point2UnitVector) < 0;
                                                            bool b2 = Point.Valvavan(crossPointPointOS2 - lineS2.E, point2UnitVector) < 0;
                                                            IsFoundNearParallelE = b1 == b2;
                                                        } else if (isCrossPointPointOS2AfterOS2Point3) {
                                                            bool b1 = Point.Valvavan(crossPointPointOS2 - p3, point2UnitVector) < 0;
                                                            bool b2 = Point.Valvavan(crossPointPointOS2 - lineS2.E, point2UnitVector) < 0;
                                                            IsFoundNearParallelE = b1 == b2;
                                                        } else {
                                                            IsFoundNearParallelE = false;
                                                        }

                                                    }

                                                    // The E slot follows the same rule as the S slot,
                                                    // steered by the caller's isNearParallelE.
                                                    if (isNearParallelE || !IsFoundNearParallelE) {
                                                        // For example, a local 1.5 with an end share of 0.3
                                                        // gives 0.45 + 0.7 = 1.15, which is past the own
                                                        // end.
                                                        distanceOnParallelZeroE = projectPointPointOS2ToOS2 * endPortionPer + (1 - endPortionPer);
                                                        distanceNearToE = distance;
                                                        isNearParallelE = IsFoundNearParallelE;
                                                        IsFounOnE = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Length of the own segments before the current one. It turns a
                            // position on segment p2-p3 into a position along the whole polyline.
                            double OwnLengthSum = 0;

                            // Second pass: extend the other polyline's first and last segments and
                            // test them against each of this polyline's own segments.
                            for (int point2Index = 0; point2Index < points.Count - 1; point2Index++) {
                                Point p2 = points[point2Index];
                                Point p3 = points[point2Index + 1];

                                Point point2Vector = p3 - p2;
                                Point point2UnitVector = point2Vector.UnitVectorXY();

                                Point crossPointPointOS2 = new Point();

                                if (lineOS2.GetCrossPointXY(p2, p3, ref crossPointPointOS2)) {
                                    double projectPointPointOS2ToOS2 = lineOS2.GetProjectInterpolaterXY(crossPointPointOS2);
                                    // Only hits behind the other's start count, and a hit at
                                    // lineOS2.S itself is skipped.
                                    if (projectPointPointOS2ToOS2 < 0 && (! lineOS2.S.IsNearXY(crossPointPointOS2))) {
                                        double OS2ToPoint2ProjectInterpolater = Line.GetProjectInterpolaterXY(p2, p3, crossPointPointOS2);

                                        // Here the before and after flags refer to this polyline's
                                        // own first and last points. They decide whether the hit
                                        // fills the S, E or plain slot.
                                        bool isCrossPointPointOS2BeforeOS2Point2 = point2Index == 0 && OS2ToPoint2ProjectInterpolater < 0;
                                        bool isCrossPointPointOS2AfterOS2Point3 = point2Index == points.Count - 2 && OS2ToPoint2ProjectInterpolater > 1;

                                        if ((OS2ToPoint2ProjectInterpolater >= 0 && OS2ToPoint2ProjectInterpolater <= 1) || (p2.IsNearXY(crossPointPointOS2) || p3.IsNearXY(crossPointPointOS2) || isCrossPointPointOS2BeforeOS2Point2 || isCrossPointPointOS2AfterOS2Point3)) {
                                            Point vectorS1 = lineOS2.Vector;
                                            Point unitVectorS1 = vectorS1.UnitVectorXY();
                                            // Ranking value along the other polyline's first
                                            // segment, from the hit to its start.
                                            double distance = Point.Valvavan(lineOS2.S - crossPointPointOS2, unitVectorS1);
                                            // An added stretch along the own segment when this
                                            // polyline must also be extended, as in the first
                                            // pass.
                                            if (isCrossPointPointOS2BeforeOS2Point2) {
                                                distance = Point.Valvavan(p2 - crossPointPointOS2, point2UnitVector) + distance;

                                            }
                                            if (isCrossPointPointOS2AfterOS2Point3) {
                                                distance = Point.Valvavan(crossPointPointOS2 - p3, point2UnitVector) + distance;
                                            }
                                            // The hit is compared only against the slot it would
                                            // fill: S before the own first point, E past the own
                                            // last point, plain otherwise.
                                            if ( ( isCrossPointPointOS2BeforeOS2Point2 && ( ! IsFounOnS || distance < distanceNearToS)) || (isCrossPointPointOS2AfterOS2Point3 && (! IsFounOnE || distance < distanceNearToE)) || ((!isCrossPointPointOS2BeforeOS2Point2 && ! isCrossPointPointOS2AfterOS2Point3) && (! IsFounOn || distance < distanceNearTo))) {
                                                Point v1 = p3 - p2;
                                                Point v2 = lineOS2.Vector;

                                                // The near-parallel test is run against the other's
                                                // first segment, and its result is kept in
                                                // IsFoundNearParallelS.
                                                IsFoundNearParallelS = System.Math.Abs(Angle.ReviseHalf(v2.AngleXY(v1))) + 0.005 < 5;
                                                if (IsFoundNearParallelS) {
                                                    if (isCrossPointPointOS2BeforeOS2Point2) {
                                                        bool b1 = Point.Valvavan(crossPointPointOS2 - p2, point2UnitVector) < 0;
                                                        bool b2 = Point.Valvavan(crossPointPointOS2 - lineOS2.S, point2UnitVector) < 0;
                                                        IsFoundNearParallelS = b1 == b2;
                                                    } else if (isCrossPointPointOS2AfterOS2Point3) {
                                                        bool b1 = Point.Valvavan(crossPointPointOS2 - p3, point2UnitVector) < 0;
                                                        bool b2 = Point.Valvavan(crossPointPointOS2 - lineOS2.S, point2UnitVector) < 0;
                                                        IsFoundNearParallelS = b1 == b2;
                                                    } else {
                                                        IsFoundNearParallelS = false;
                                                    }
                                                }

                                                // A hit before the own start may replace the S slot
                                                // under the same near-parallel rule as the first
                                                // pass.
                                                if (isCrossPointPointOS2BeforeOS2Point2) {
                                                    if (isNearParallelS || ! IsFoundNearParallelS) {
                                                        // Valvavan product plus the length already walked,
                                                        // divided by the whole length. It is negative for a
                                                        // hit before this polyline's first point. For
                                                        // example, 1 unit back gives (-1 + 0) / 10 = -0.1.
                                                        distanceOnParallelZeroS = ( Point.Valvavan(crossPointPointOS2 - p2, point2UnitVector) + OwnLengthSum) / lengthOwn;
                                                        distanceNearToS = distance;

                                                        isNearParallelS = IsFoundNearParallelS;
                                                        IsFounOnS = true;
                                                    }
                                                } else if (isCrossPointPointOS2AfterOS2Point3) {
                                                    if (isNearParallelE || ! IsFoundNearParallelS) {
                                                        // For a hit past the last point, OwnLengthSum is the
                                                        // length before the last segment. So the value
                                                        // exceeds 1 when the hit lies beyond p3.
                                                        distanceOnParallelZeroE = ( Point.Valvavan(crossPointPointOS2 - p2, point2UnitVector) + OwnLengthSum) / lengthOwn;
                                                        distanceNearToE = distance;

                                                        isNearParallelE = IsFoundNearParallelS;
                                                        IsFounOnE = true;
                                                    }
                                                } else {
                                                    distanceOnParallelZero = ( Point.Valvavan(crossPointPointOS2 - p2, point2UnitVector) + OwnLengthSum) / lengthOwn;
                                                    distanceNearTo = distance;

                                                    IsFounOn = true;
                                                }
                                            }
                                        }
                                    }
                                }


                                // Same search with the other polyline's last segment extended past
                                // its end point.
                                if (lineOS3.GetCrossPointXY(p2, p3, ref crossPointPointOS2)) {
                                    double projectPointPointOS2ToOS2 = lineOS3.GetProjectInterpolaterXY(crossPointPointOS2);
                                    // Only hits beyond lineOS3's end count, and a hit at lineOS3.E
                                    // itself is skipped.
                                    if (projectPointPointOS2ToOS2 > 1 && (! lineOS3.E.IsNearXY(crossPointPointOS2))) {
                                        double OS2ToPoint2ProjectInterpolater = Line.GetProjectInterpolaterXY(p2, p3, crossPointPointOS2);

                                        bool isCrossPointPointOS2BeforeOS2Point2 = point2Index == 0 && OS2ToPoint2ProjectInterpolater < 0;
                                        bool isCrossPointPointOS2AfterOS2Point3 = point2Index == points.Count - 2 && OS2ToPoint2ProjectInterpolater > 1;

                                        if ((OS2ToPoint2ProjectInterpolater >= 0 && OS2ToPoint2ProjectInterpolater <= 1) || (p2.IsNearXY(crossPointPointOS2) || p3.IsNearXY(crossPointPointOS2) || isCrossPointPointOS2BeforeOS2Point2 || isCrossPointPointOS2AfterOS2Point3)) {
                                            Point vectorS2 = lineOS3.Vector;
                                            Point unitVectorS2 = vectorS2.UnitVectorXY();
                                            // The Valvavan runs from lineOS3.E forward to the hit.
                                            double distance = Point.Valvavan(crossPointPointOS2 - lineOS3.E, unitVectorS2);
                                            if (isCrossPointPointOS2BeforeOS2Point2) {
                                                distance = Point.Valvavan(p2 - crossPointPointOS2, point2UnitVector) + distance;

                                            }
                                            if (isCrossPointPointOS2AfterOS2Point3) {
                                                distance = Point.Valvavan(crossPointPointOS2 - p3, point2UnitVector) + distance;
                                            }
                                            // The same choice of slot and the same ranking
                                            // comparison as for the other's first segment.
                                            if ( (isCrossPointPointOS2BeforeOS2Point2 && ( ! IsFounOnS || distance < distanceNearToS)) || ( isCrossPointPointOS2AfterOS2Point3 && (! IsFounOnE || distance < distanceNearToE)) || ((!isCrossPointPointOS2BeforeOS2Point2 && !isCrossPointPointOS2AfterOS2Point3) && (! IsFounOn || distance < distanceNearTo))) {
                                                Point v1 = p3 - p2;
                                                Point v2 = lineOS3.Vector;

                                                // Here the near-parallel result is kept in
                                                // IsFoundNearParallelE and then used for any of the
                                                // three slots.
                                                IsFoundNearParallelE = System.Math.Abs(Angle.ReviseHalf(v2.AngleXY(v1))) + 0.005 < 5;
                                                if (IsFoundNearParallelE) {
                                                    if (isCrossPointPointOS2BeforeOS2Point2) {
                                                        bool b1 = Point.Valvavan(crossPointPointOS2 - p2, point2UnitVector) < 0;
                                                        bool b2 = Point.Valvavan(crossPointPointOS2 - lineOS3.E, point2UnitVector) < 0;
                                                        IsFoundNearParallelE = b1 == b2;
                                                    } else if (isCrossPointPointOS2AfterOS2Point3) {
                                                        bool b1 = Point.Valvavan(crossPointPointOS2 - p3, point2UnitVector) < 0;
                                                        bool b2 = Point.Valvavan(crossPointPointOS2 - lineOS3.E, point2UnitVector) < 0;
                                                        IsFoundNearParallelE = b1 == b2;
                                                    } else {
                                                        IsFoundNearParallelE = false;
                                                    }

                                                }

                                                // A hit before the own start fills the S slot.
                                                if (isCrossPointPointOS2BeforeOS2Point2) {
                                                    if (isNearParallelS || ! IsFoundNearParallelE) {
                                                        distanceOnParallelZeroS = ( Point.Valvavan(crossPointPointOS2 - p2, point2UnitVector) + OwnLengthSum) / lengthOwn;
                                                        distanceNearToS = distance;

                                                        isNearParallelS = IsFoundNearParallelE;
                                                        IsFounOnS = true;
                                                    }
                                                } else if (isCrossPointPointOS2AfterOS2Point3) {
                                                    if (isNearParallelE || ! IsFoundNearParallelE) {
                                                        distanceOnParallelZeroE = ( Point.Valvavan(crossPointPointOS2 - p2, point2UnitVector) + OwnLengthSum) / lengthOwn;
                                                        distanceNearToE = distance;

                                                        isNearParallelE = IsFoundNearParallelE;
                                                        IsFounOnE = true;
                                                    }
                                                } else {
                                                    distanceOnParallelZero = ( Point.Valvavan(crossPointPointOS2 - p2, point2UnitVector) + OwnLengthSum) / lengthOwn;
                                                    distanceNearTo = distance;

                                                    IsFounOn = true;

                                                }
                                            }
                                        }
                                    }
                                }

                                // Added after both tests, so during the tests OwnLengthSum covers
                                // only the segments before p2.
                                OwnLengthSum = p2.DistanceXY(p3) + OwnLengthSum;
                            }
                            // At most three extension values are added, in the order start, end,
                            // plain.
                            if (IsFounOnS) {
                                inpExList.Add(distanceOnParallelZeroS);
                            }
                            if (IsFounOnE) {
                                inpExList.Add(distanceOnParallelZeroE);
                            }
                            if (IsFounOn) {
                                inpExList.Add(distanceOnParallelZero);
                            }
                        }
                    }
                } else if (figure.GetType() == typeof(Offset.TieArc)) {
                    // Arc partner: crossing points on each own segment are turned into fractions
                    // of the total XY length.
                    double lengthOwn = points.LengthXY(closed);
                    // An open polyline has Count - 1 segments. A closed one has Count segments,
                    // and the last one wraps back to point 0.
                    int toCount = points.Count;
                    if (!closed) {
                        toCount = toCount -1;
                    }
                    double lengthOwnSum = 0;
                    Offset.TieArc tie = (Offset.TieArc)figure;
                    for (int i = 0; i < toCount; i++) {
                        int j = i + 1;
                        if (j == this.points.Count) {
                             j = 0;
                        }
                        Point p3 = this.points[j];
                        Point p1 = this.points[i];


                        // Crossing points of the arc with segment p1-p3.
                        PointArray crossPoints = tie.Arc.GetCrossPointXY(p1, p3);

                        // Segment end points lying near the arc's start or end are added as
                        // crossing points, so a meeting at an arc end is recorded.
                        if (this.points[i].IsNearXY(tie.Arc.S) || this.points[i].IsNearXY(tie.Arc.E)) {
                            crossPoints.Add(this.points[i]);

                        }

                        if (this.points[j].IsNearXY(tie.Arc.S) || this.points[j].IsNearXY(tie.Arc.E)) {
                            crossPoints.Add(this.points[j]);

                        }
                        if (crossPoints !=  null) {

                            foreach (Point cp in crossPoints) {
                                double param = Line.GetProjectInterpolaterXY(this.points[i], this.points[j], cp);

                                // Points outside the segment are dropped unless they are near one
                                // of its end points.
                                if (param < 0 || param > 1) {
                                    if (!this.points[i].IsNearXY(cp) && ( ! this.points[j].IsNearXY(cp)) ){
                                        continue;
                                    }
                                }

                                Point v1 = this.points[j] - this.points[i];
                                Point uv = v1.UnitVectorXY();

                                // For example, a segment starting 4 along a length of 10 with a
                                // hit 1.5 into it gives (1.5 + 4) / 10 = 0.55.
                                double distance = (Point.Valvavan(cp - this.points[i], uv)  + lengthOwnSum )/ lengthOwn;

                                inpOnList.Add(distance);
                            }

                            // Running length of the segments already walked, used by the next
                            // segment's fractions.
                            lengthOwnSum = this.points[j].DistanceXY(this.points[i]) + lengthOwnSum;
                        }
                    }
                    // Only for an open polyline, when the caller asks for end extension: the own
                    // last segment is extended past its end.
                    if ( ! closed && isExtensionEnd && points.Count >= 2) {
                        var lineOwn = new Line(points[points.Count - 2],points[points.Count-1]);
                        double lengthOwnFigure = points.LengthXY(closed);
                        // The extension is tested against the full circle with the arc's center,
                        // normal, vector and radius, so a hit off the arc's span still counts.
                        Circle c = new Circle();
                        c.Center = tie.Arc.Center;
                        c.Normal = tie.Arc.Normal;
                        c.Vector = tie.Arc.Vector;
                        c.Radius = tie.Arc.Radius;
                        var crossPoints =  c.GetCrossPointXY(lineOwn.S, lineOwn.E);
                        bool isFounded = false;
                        double tieDistance = 0;
                        double distanceOnParallelZero = 0;
                        foreach (Point cp in crossPoints) {
                            double param = Line.GetProjectInterpolaterXY(lineOwn.S, lineOwn.E, cp);

                            // Only circle points beyond the segment's end count, and a point at
                            // the end itself is skipped.
                            if (param > 1) {
                                if (!lineOwn.E.IsNearXY(cp)) {

                                    Point unitVector = lineOwn.Vector.UnitVectorXY();
                                    double distance = Point.Valvavan(cp - lineOwn.E, unitVector);
                                    if (!isFounded || distance < tieDistance) {
                                        // The nearest hit is kept. For example, a length of 10 and
                                        // a hit 2 past the end gives (2 + 10) / 10 = 1.2.
                                        distanceOnParallelZero = ( distance + lengthOwnFigure) / lengthOwnFigure;
                                        tieDistance = distance;
                                        isFounded = true;
                                    }
                                }
                            }
                        }

                        // At most one extension value is added for the arc.
                        if (isFounded) {
                            inpExList.Add(distanceOnParallelZero);
                        }
                    }
                } else if (figure.GetType() == typeof(Offset.TieEllipseArc)) {
                    // Ellipse-arc partner: the same segment walk as for the arc, using the ellipse
                    // arc's crossings and end points.
                    double lengthOwn = points.LengthXY(closed);
                    int toCount = points.Count;
                    if (!closed) {
                        toCount = toCount -1;
                    }
                    double lengthOwnSum = 0;
                    Offset.TieEllipseArc tie = (Offset.TieEllipseArc)figure;
                    for (int i = 0; i < toCount; i++) {
                        int j = i + 1;
                        if (j == this.points.Count) {
                            j = 0;
                        }
                        Point p3 = this.points[j];
                        Point p1 = this.points[i];


                        // Crossing points of the ellipse arc with segment p1-p3.
                        PointArray crossPoints = tie.EllipseArc.GetCrossPointXY(p1, p3);

                        // Segment end points near the ellipse arc's start or end are added, as in
                        // the arc branch.
                        if (this.points[i].IsNearXY(tie.EllipseArc.S) || this.points[i].IsNearXY(tie.EllipseArc.E)) {
                            crossPoints.Add(this.points[i]);

                        }

                        if (this.points[j].IsNearXY(tie.EllipseArc.S) || this.points[j].IsNearXY(tie.EllipseArc.E)) {
                            crossPoints.Add(this.points[j]);

                        }
                        if (crossPoints !=  null) {

                            foreach (Point cp in crossPoints) {
                                double param = Line.GetProjectInterpolaterXY(this.points[i], this.points[j], cp);

                                // Points outside the segment are dropped unless near one of its
                                // end points.
                                if (param < 0 || param > 1) {
                                    if (!this.points[i].IsNearXY(cp) && ( ! this.points[j].IsNearXY(cp)) ){
                                        continue;
                                    }
                                }

                                Point v1 = this.points[j] - this.points[i];
                                Point uv = v1.UnitVectorXY();

                                // Same mapping as the arc branch: the position within the segment
                                // plus the length already walked, divided by the total.
                                double distance = (Point.Valvavan(cp - this.points[i], uv)  + lengthOwnSum )/ lengthOwn;

                                inpOnList.Add(distance);
                            }

                            // Adds this segment's length for the next segment's fractions.
                            lengthOwnSum = this.points[j].DistanceXY(this.points[i]) + lengthOwnSum;
                        }
                    }
                    // Extends the own last segment against the full ellipse built from the arc's
                    // center, normal, vector and both radii.
                    if ( ! closed && isExtensionEnd && points.Count >= 2) {
                        var lineOwn = new Line(points[points.Count - 2],points[points.Count-1]);
                        double lengthOwnFigure = points.LengthXY(closed);
                        Ellipse e = new Ellipse();
                        e.Center = tie.EllipseArc.Center;
                        e.Normal = tie.EllipseArc.Normal;
                        e.Vector = tie.EllipseArc.Vector;
                        e.XRadius = tie.EllipseArc.XRadius;
                        e.YRadius = tie.EllipseArc.YRadius;
                        var crossPoints =  e.GetCrossPointXY(lineOwn.S, lineOwn.E);
                        bool isFounded = false;
                        double tieDistance = 0;
                        double distanceOnParallelZero = 0;
                        foreach (Point cp in crossPoints) {
                            // Unlike the arc branch, points are ranked by straight XY distance to
                            // the end and not filtered to lie beyond it. A point behind the end
                            // gives a value of 1 or less.
                            double distance = cp.DistanceXY(lineOwn.E);

                            if (!isFounded || distance < tieDistance) {
                                var unitVector = lineOwn.Vector.UnitVectorXY();
                                double fromE = Point.Valvavan(cp - lineOwn.E, unitVector);
                                // A signed offset from the end is added to the full length. For
                                // example, 1 past the end of a length of 10 gives 1.1.
                                distanceOnParallelZero = ( fromE + lengthOwnFigure) / lengthOwnFigure;
                                tieDistance = distance;
                                isFounded = true;
                            }
                        }

                        // At most one extension value is added for the ellipse arc.
                        if (isFounded) {
                            inpExList.Add(distanceOnParallelZero);
                        }
                    }
                }
                // Keeps this instance reachable for the garbage collector until this point in the
                // method.
                GC.KeepAlive(this);
            }

            #endregion METHODS
        }
    }
}
