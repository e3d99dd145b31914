/*
 * Computes where an electric wire is drawn once each end is shifted sideways by a gap, and turns
 * those shifts back into signed lengths. Each end's offset is a unit normal to the end segment,
 * turned toward the wire's first bend, times a per-viewport manual gap plus, when other wires
 * share the same linked entity, an automatic slot offset from GetAutoOffsetScale. The start and
 * end code mirror each other. The many GetStartGapVector and GetEndGapVector overloads funnel into
 * one worker per side, with the display scale taken from a ShadingDrawingSurface, or else from the
 * viewport. GetLine builds segments from the gap-shifted link points, and CalcManualGapS/E turn a
 * drawn offset back into a scaled length.
 */
namespace ValleLia.Entities.Facility {
    using ValleLia.Databases;
    using ValleLia.Math;
    using ValleLia.Drawing;
    using ValleLia.Shading;
    using System.Collections.Generic;

    public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation {
        /// <summary>
        /// Returns the start gap as a length along the start normal, scaled to the surface when one
        /// is given, and passes that normal back through gapSVector. Points[1] is read without a
        /// count check, so the wire needs at least two points.
        /// </summary>
        public double CalcManualGapS(IDrawingSurface drawingSurface, ref Point gapSVector) {
            double a;
            Point point1 = this.GetStartGapVector(drawingSurface);
            // For a two-point wire with no linkage at the start, when the drawn first segment is
            // parallel in XY to the stored one, the offset becomes Points[0] minus the drawn start
            // point instead of the computed gap vector.
            if (this.Points.Count == 2 && this.GetLinkageEntity(true) == null) {
                Math.Point point2;
                Math.Point point3;
                Math.Line line1 = this.GetLine(drawingSurface, 0);
                point3 = line1.Vector;
                Math.Line line2 = this.GetLine(0);
                point2 = line2.Vector;
                if (point2.IsParallelXY(point3)) {
                    Math.Point a2 = this.Points[0];
                    point1 = -(line1.S - a2);
                }
            }
            // The normal is rebuilt from the stored points, whatever the surface, so point1 is
            // measured against the same direction GetStartGapVector starts from before an auto
            // offset replaces it.
            Math.Point point6 = this.Points[1] - this.Points[0];
            Math.Point point7 = point6.UnitVectorXY();
            gapSVector = point7;
            Math.Point point8 = gapSVector.Vertical();
            gapSVector = point8;
            if (this.Points.Count > 2) {
                Math.Point point9 = this.Points[2] - this.Points[1];
                Math.Point point10 = point9.UnitVector();
                // Orients the normal toward the inside of the first bend, the same way
                // GetStartGapVector does, so the valvavan product gives a signed length along that
                // direction.
                if (gapSVector.ComponentsOfVector(point10) < 0.0) {
                    Math.Point point11 = -gapSVector;
                    gapSVector = point11;
                }
            }
            a = Math.Point.Valvavan(point1, gapSVector);
            if (drawingSurface != null) {
                // For an ordinary surface, where GetViewportScale also uses TransformScale, this
                // undoes the earlier division by the scale: a stored gap of 2 at scale 0.5 gives
                // an offset of length 4, and 4 × 0.5 gives back 2.
                a = (drawingSurface.TransformScale * a);
            }
            System.GC.KeepAlive(this);
            return a;
        }

        /// <summary>
        /// For callers that need only the length; the normal goes to a local that is discarded.
        /// </summary>
        public double CalcManualGapS(IDrawingSurface drawingSurface) {
            Point gapVector;
            gapVector = new Point();
            return this.CalcManualGapS(drawingSurface, ref gapVector);
        }

        /// <summary>
        /// End-side counterpart of CalcManualGapS: the normal comes from the last segment pointing
        /// back toward the previous point, and is flipped toward the second-last segment when there
        /// is a bend.
        /// </summary>
        public double CalcManualGapE(IDrawingSurface drawingSurface, ref Point gapEVector) {
            double a;
            Point point1 = this.GetEndGapVector(drawingSurface);
            // Same two-point fallback as the start side, this time against Points[1] and the drawn
            // end point.
            if (this.Points.Count == 2 && this.GetLinkageEntity(false) == null) {
                Math.Point point2;
                Math.Point point3;
                Math.Line line1 = this.GetLine(drawingSurface, 0);
                point3 = line1.Vector;
                Math.Line line2 = this.GetLine(0);
                point2 = line2.Vector;
                if (point2.IsParallelXY(point3)) {
                    Math.Point point11 = this.Points[1];
                    point1 = -(line1.E - point11);
                }
            }
            Math.Point point6 = this.Points[this.Points.Count - 1];
            Math.Point point7 = this.Points[this.Points.Count - 2] - point6;
            Math.Point point8 = point7.UnitVectorXY();
            gapEVector = point8;
            Math.Point point9 = gapEVector.Vertical();
            gapEVector = point9;
            if (this.Points.Count > 2) {
                Math.Point point10 = this.Points[this.Points.Count - 2];
                Math.Point point12 = this.Points[this.Points.Count - 3] - point10;
                Math.Point point13 = point12.UnitVector();
                if (gapEVector.ComponentsOfVector(point13) < 0.0) {
                    Math.Point point14 = -gapEVector;
                    gapEVector = point14;
                }
            }
            a = Math.Point.Valvavan(point1, gapEVector);
            if (drawingSurface != null) {
                a = (drawingSurface.TransformScale * a);
            }
            System.GC.KeepAlive(this);
            return a;
        }

        public double CalcManualGapE(IDrawingSurface drawingSurface) {
            Point gapVector;
            gapVector = new Point();
            return this.CalcManualGapE(drawingSurface, ref gapVector);
        }

        ///<summary>始点と終点を入れ替えた場合に呼び出す</summary>
        private void ReverseGap() {
            // Keys are kept and each per-viewport value is negated. Start values stay in the start
            // dictionary and end values in the end dictionary; they are not swapped between sides.
            // Backup runs before either dictionary is replaced.
            base.Backup();

            System.Collections.Generic.Dictionary<uint, double> newS = new System.Collections.Generic.Dictionary<uint, double>();
            System.Collections.Generic.Dictionary<uint, double> newE = new System.Collections.Generic.Dictionary<uint, double>();

            foreach (uint key in this.gapSs.Keys) {
                newS.Add(key, -gapSs[key]);
            }

            foreach (uint key in this.gapEs.Keys) {
                newE.Add(key, -gapEs[key]);
            }

            this.gapSs = newS;
            this.gapEs = newE;
        }

        /// <summary>
        /// Start of the first drawn segment, so it already includes the start gap offset and any
        /// Bezier expansion.
        /// </summary>
        public Point GetStartPoint(IDrawingSurface drawingSurface) {
            Line line = this.GetLine(drawingSurface, 0);
            return line.S;
        }

        /// <summary>
        /// End of the last drawn segment, at index GetLineCount() - 1.
        /// </summary>
        public Point GetEndPoint(IDrawingSurface drawingSurface) {
            Line line = this.GetLine(drawingSurface, this.GetLineCount() - 1);
            return line.E;
        }

        private Point GetPoint(IDrawingSurface drawingSurface, int pointNo) {
            if (pointNo < this.GetLineCount()) {
                Line line = this.GetLine(drawingSurface, pointNo);

                return line.S;
            }

            Line lineLast = this.GetLine(drawingSurface, pointNo - 1);
            return lineLast.E;
        }

        /// <summary>
        /// Segment of the stored points, with no gap offsets, after Bezier expansion when IsBezier
        /// is set. Indexes 0 and 1 and the last two go through the bounds-tolerant helper; middle
        /// indexes read the array directly.
        /// </summary>
        public Line GetLine(int lineNo) {
            PointArray linkPoints = this.Points;
            if (this.IsBezier) {
                linkPoints = this.GetBeziersPoints(this.GetBeziers(linkPoints));
            }

            Line line = new Line();

            if (lineNo <= 1) {//始点
                line = this.GetLine(linkPoints, lineNo);
            } else if (lineNo >= this.GetLineCount() - 2) {//終点
                line = this.GetLine(linkPoints, lineNo);
            } else {
                Point p1 = linkPoints[lineNo];
                line.S = p1;
                Point p2 = linkPoints[lineNo + 1];
                line.E = p2;
            }
            System.GC.KeepAlive(this);
            return line;
        }

        /// <summary>
        /// With noGap the link points are built with empty offsets. Otherwise both end offsets come
        /// from the gap workers, and each of them runs its own auto-offset lookup on every call.
        /// </summary>
        public Line GetLine(IDrawingSurface drawingSurface, int lineNo, bool noGap) {
            Point gapStart;
            Point gapEnd;
            if (noGap) {
                gapStart = Point.Empty;
                gapEnd = Point.Empty;
            } else {
                gapStart = this.GetStartGapVector(drawingSurface);
                gapEnd = this.GetEndGapVector(drawingSurface);
            }

            PointArray linkPoints = this.GetLinkPoints(drawingSurface, gapStart, gapEnd);
            if (this.IsBezier) {
                linkPoints = this.GetBeziersPoints(this.GetBeziers(linkPoints));
            }

            Line line = new Line();

            if (lineNo <= 1) {//始点
                line = this.GetLine(linkPoints, lineNo);
            } else if (lineNo >= linkPoints.Count - 3) {//終点
                line = this.GetLine(linkPoints, lineNo);
            } else {
                Point p1 = linkPoints[lineNo];
                line.S = p1;
                Point p2 = linkPoints[lineNo + 1];
                line.E = p2;
            }

            System.GC.KeepAlive(this);
            return line;
        }

        public Line GetLine(IDrawingSurface drawingSurface, int lineNo) {
            return this.GetLine(drawingSurface, lineNo, false);
        }

        /// <summary>
        /// An index at or past the last segment returns the last segment and sets error. Fewer than
        /// two points, or a negative index, gives a zero-length line at points[0] with error set.
        /// For example, 4 points with lineNo 5 gives (points[2], points[3]).
        /// </summary>
        private Line GetLine(PointArray points, int lineNo, ref bool error) {
            error = false;
            Line line;
            Point p1, p2;
            if (points.Count >= 2 && lineNo >= 0) {
                if (lineNo >= points.Count - 1) {
                    error = true;
                    Point p3 = points[points.Count - 1];
                    Point p4 = points[points.Count - 2];
                    Point p5 = p4;
                    line = new Line(p5, p3);
                    System.GC.KeepAlive(this);
                    return line;
                }
                p2 = points[lineNo + 1];
                p1 = points[lineNo];
                line = new Line(p1, p2);
                System.GC.KeepAlive(this);
                return line;
            }
            error = true;
            p2 = points[0];
            p1 = points[0];
            line = new Line(p1, p2);
            System.GC.KeepAlive(this);
            return line;
        }

        /// <summary>
        /// Same lookup with the error flag discarded.
        /// </summary>
        private Line GetLine(PointArray points, int lineNo) {
            bool error = default;
            return this.GetLine(points, lineNo, ref error);
        }

        ///<summary>スケール影響なしの始点側オフセット量</summary>
        private Point GetStartGapVector(IDrawingSurface drawingSurface, bool rev, ref double gapScaleLength,
            ref Point gapVector, double dispScale) {
            // Worker behind every start-gap overload. It returns the full offset: unit direction ×
            // (autoOffset + gap) / viewScale. gapVector gets the unit direction, and
            // gapScaleLength gets only the manual part, gap / viewScale. For example, gap 2 with
            // no auto offset and viewScale 0.5 gives gapScaleLength 4 and a returned vector of
            // length 4.
            double autoOffset, gap;
            Point vector;
            double viewScale;

            FacilityEntity facilityEntity = null;
            Point offsetVector = Point.Empty;
            gapVector = offsetVector;
            gapScaleLength = 0;
            if (this.Points.Count >= 2) {
                // A zero-length first segment has no usable normal, so the offset is empty.
                if (!this.Points[1].IsNearXY(this.Points[0])) {
                    gap = 0;
                    if (drawingSurface != null) {
                        // rev chooses where the manual gap is read: true uses get_StartGap, false
                        // uses the indexer. The end worker swaps the two.
                        if (rev) {
                            gap = this.get_StartGap(drawingSurface.ViewportID);
                        } else {
                            gap = this[drawingSurface.ViewportID];
                        }
                    }
                    // A nonzero dispScale overrides the viewport scale. A value of 0 falls back to
                    // GetViewportScale, which gives 1 when there is no surface.
                    if (dispScale != 0) {
                        viewScale = dispScale;
                    } else {
                        viewScale = this.GetViewportScale(drawingSurface);
                    }

                    vector = (this.Points[1] - this.Points[0]).UnitVectorXY().Vertical();
                    // With a bend, the normal is flipped onto the side the second segment heads
                    // toward. A straight two-point wire keeps the raw normal.
                    if (this.Points.Count > 2) {
                        Math.Point p1 = this.Points[1];
                        Math.Point p2 = this.Points[2];
                        Math.Point p3 = p2 - p1;
                        Math.Point p4 = p3.UnitVector();
                        if (vector.ComponentsOfVector(p4) < 0) {
                            vector = -vector;
                        }
                    }

                    autoOffset = 0;
                    offsetVector = Math.Point.Empty;
                    // On an auto offset, the direction is replaced by the vector from
                    // GetAutoOffsetScale, and the slot number becomes a length: pitch × slot ×
                    // mark ratio, with the ratio looked up using 1 / viewScale. For example, slot
                    // -1, pitch 3 and ratio 1 give -3.
                    if (this.GetAutoOffsetScale(true, drawingSurface, ref autoOffset, ref offsetVector, ref facilityEntity)) {

                        autoOffset = base.WiringMarkSetting.GetElectricWireAutoGapPitch() * autoOffset;
                        string markKey = "ElectricWireAutoGap";
                        double baseScale = base.WiringMarkSetting.GetMarkRatio(markKey, 1.0 / viewScale);
                        autoOffset = baseScale * autoOffset;

                        // Gives gap the same sign as autoOffset, so the manual gap widens the
                        // shift instead of cancelling it: autoOffset -3 with gap 1 gives a total
                        // of -4.
                        if (autoOffset < 0) {
                            gap = -gap;
                        }
                        vector = offsetVector;
                    }

                    gapVector = vector;
                    gapScaleLength = gap / viewScale;
                    Point ret = vector * ((autoOffset + gap) / viewScale);
                    System.GC.KeepAlive(this);
                    return ret;
                }
            }
            Point retEmpty = Point.Empty;
            System.GC.KeepAlive(this);
            return retEmpty;
        }

        /// <summary>
        /// Uses the viewport scale, because dispScale 0 is passed.
        /// </summary>
        private Point GetStartGapVector(IDrawingSurface drawingSurface, bool rev, ref double gapScaleLength, ref Point gapVector) {
            return this.GetStartGapVector(drawingSurface, rev, ref gapScaleLength, ref gapVector, 0.0);
        }

        /// <summary>
        /// Returns the full offset, but sets gapVector to the manual part only (unit direction ×
        /// gapScaleLength), leaving out the auto offset.
        /// </summary>
        private Point GetStartGapVector(IDrawingSurface drawingSurface, bool rev, ref Point gapVector, double dispScale) {
            double gapScaleLength = 0;
            Point gapUnitVector1 = Math.Point.Empty;
            Point tmpRet = this.GetStartGapVector(drawingSurface, rev, ref gapScaleLength, ref gapUnitVector1, dispScale);
            Point gapUnitVector2 = gapUnitVector1 * gapScaleLength;
            gapVector = gapUnitVector2;
            System.GC.KeepAlive(this);

            return tmpRet;
        }
        /// <summary>
        /// A ShadingDrawingSurface supplies BaseScaleOfCG as the display scale. Any other surface
        /// passes 0, so the worker uses GetViewportScale.
        /// </summary>
        private Point GetStartGapVector(IDrawingSurface drawingSurface, bool rev, ref Point gapVector) {
            ValleLia.Drawing.ShadingDrawingSurface sds = drawingSurface as ValleLia.Drawing.ShadingDrawingSurface;
            if (sds != null) {
                return this.GetStartGapVector(drawingSurface, rev, ref gapVector, sds.BaseScaleOfCG);
            }
            return this.GetStartGapVector(drawingSurface, rev, ref gapVector, 0.0);
        }

        /// <summary>
        /// Same scale choice as above, with rev fixed to true.
        /// </summary>
        private Point GetStartGapVector(IDrawingSurface drawingSurface, ref Point gapVector) {
            ValleLia.Drawing.ShadingDrawingSurface sds = drawingSurface as ValleLia.Drawing.ShadingDrawingSurface;
            if (sds != null) {
                return this.GetStartGapVector(drawingSurface, true, ref gapVector, sds.BaseScaleOfCG);
            }
            return this.GetStartGapVector(drawingSurface, true, ref gapVector, 0.0);
        }

        /// <summary>
        /// Returns the full start offset with rev true; the split-out manual vector is discarded.
        /// </summary>
        private Point GetStartGapVector(IDrawingSurface drawingSurface, double dispScale) {
            Point gapUnitVector = Math.Point.Empty;
            System.GC.KeepAlive(this);
            return this.GetStartGapVector(drawingSurface, true, ref gapUnitVector, dispScale);
        }

        /// <summary>
        /// Picks the display scale as the other overloads do, then returns only the full offset.
        /// </summary>
        private Point GetStartGapVector(IDrawingSurface drawingSurface) {
            ValleLia.Drawing.ShadingDrawingSurface sds = drawingSurface as ValleLia.Drawing.ShadingDrawingSurface;
            if (sds != null) {
                return this.GetStartGapVector(drawingSurface, sds.BaseScaleOfCG);
            }
            return this.GetStartGapVector(drawingSurface, 0.0);
        }

        private Point GetEndGapVector(IDrawingSurface drawingSurface, bool rev, ref double gapScaleLength,
            ref Point gapVector, double dispScale) {
            // End-side counterpart of the start worker. The normal comes from the vector from the
            // last point to the second-last point, and rev reads the indexer when true and
            // get_StartGap when false.
            double autoOffset, gap;
            Point vector;
            double viewScale;

            FacilityEntity facilityEntity = null;
            Point offsetVector = Point.Empty;
            gapVector = offsetVector;
            gapScaleLength = 0;
            if (this.Points.Count >= 2) {
                if (!this.Points[this.Points.Count - 2].IsNearXY(this.Points[this.Points.Count - 1])) {
                    gap = 0;
                    if (drawingSurface != null) {
                        if (rev) {
                            gap = this[drawingSurface.ViewportID];
                        } else {
                            gap = this.get_StartGap(drawingSurface.ViewportID);
                        }
                    }

                    if (dispScale != 0) {
                        viewScale = dispScale;
                    } else {
                        viewScale = this.GetViewportScale(drawingSurface);
                    }
                    vector = (this.Points[this.Points.Count - 2] - this.Points[this.Points.Count - 1]).UnitVectorXY().Vertical();
                    if (this.Points.Count > 2) {
                        Math.Point p1 = this.Points[this.Points.Count - 2];
                        Math.Point p2 = this.Points[this.Points.Count - 3];
                        Math.Point p3 = p2 - p1;
                        Math.Point p4 = p3.UnitVector();
                        if (vector.ComponentsOfVector(p4) < 0) {
                            vector = -vector;
                        }
                    } else {
                        //線分電材の場合、終点側は逆向きの補正ベクトルを使用する
                        vector = -vector;
                    }

                    autoOffset = 0;
                    offsetVector = Math.Point.Empty;
                    // The direction GetAutoOffsetScale returns for the end is used as it is, so
                    // the two-point negation above has no effect once an auto offset applies.
                    if (this.GetAutoOffsetScale(false, drawingSurface, ref autoOffset, ref offsetVector, ref facilityEntity)) {

                        autoOffset = base.WiringMarkSetting.GetElectricWireAutoGapPitch() * autoOffset;

                        string markKey = "ElectricWireAutoGap";
                        double baseScale = base.WiringMarkSetting.GetMarkRatio(markKey, 1.0 / viewScale);
                        autoOffset = baseScale * autoOffset;

                        if (autoOffset < 0) {
                            gap = -gap;
                        }

                        vector = offsetVector;
                    }

                    gapVector = vector;
                    gapScaleLength = gap / viewScale;
                    Point ret = vector * ((autoOffset + gap) / viewScale);
                    System.GC.KeepAlive(this);
                    return ret;
                }
            }
            Point retEmpty = Point.Empty;
            System.GC.KeepAlive(this);
            return retEmpty;
        }

        private Point GetEndGapVector(IDrawingSurface drawingSurface, bool rev, ref double gapScaleLength, ref Point gapVector) {
            return this.GetEndGapVector(drawingSurface, rev, ref gapScaleLength, ref gapVector, 0.0);
        }

        /// <summary>
        /// As on the start side, gapVector receives only the manual part, not the auto offset.
        /// </summary>
        private Point GetEndGapVector(IDrawingSurface drawingSurface, bool rev, ref Point gapVector, double dispScale) {
            double gapScaleLength = 0;
            Point gapUnitVector1 = Math.Point.Empty;
            Point tmpRet = this.GetEndGapVector(drawingSurface, rev, ref gapScaleLength, ref gapUnitVector1, dispScale);
            Point gapUnitVector2 = gapUnitVector1 * gapScaleLength;
            gapVector = gapUnitVector2;
            System.GC.KeepAlive(this);

            return tmpRet;
        }

        /// <summary>
        /// ShadingDrawingSurface supplies BaseScaleOfCG; any other surface passes 0.
        /// </summary>
        private Point GetEndGapVector(IDrawingSurface drawingSurface, bool rev, ref Point gapVector) {
            ValleLia.Drawing.ShadingDrawingSurface sds = drawingSurface as ValleLia.Drawing.ShadingDrawingSurface;
            if (sds != null) {
                return this.GetEndGapVector(drawingSurface, rev, ref gapVector, sds.BaseScaleOfCG);
            }
            return this.GetEndGapVector(drawingSurface, rev, ref gapVector, 0.0);
        }

        private Point GetEndGapVector(IDrawingSurface drawingSurface, ref Point gapVector) {
            ValleLia.Drawing.ShadingDrawingSurface sds = drawingSurface as ValleLia.Drawing.ShadingDrawingSurface;
            if (sds != null) {
                return this.GetEndGapVector(drawingSurface, true, ref gapVector, sds.BaseScaleOfCG);
            }
            return this.GetEndGapVector(drawingSurface, true, ref gapVector, 0.0);
        }

        private Point GetEndGapVector(IDrawingSurface drawingSurface, double dispScale) {
            Point gapUnitVector = Math.Point.Empty;
            System.GC.KeepAlive(this);
            return this.GetEndGapVector(drawingSurface, true, ref gapUnitVector, dispScale);
        }

        private Point GetEndGapVector(IDrawingSurface drawingSurface) {
            ValleLia.Drawing.ShadingDrawingSurface sds = drawingSurface as ValleLia.Drawing.ShadingDrawingSurface;
            if (sds != null) {
                return this.GetEndGapVector(drawingSurface, sds.BaseScaleOfCG);
            }
            return this.GetEndGapVector(drawingSurface, 0.0);
        }

        /// <summary>
        /// Offset from the manual gap alone, with no auto-offset slot; the gap arrives already
        /// divided by the viewport scale.
        /// </summary>
        private Point GetManualGapVector(IDrawingSurface drawingSurface, bool start) {
            double gap;
            if (start) {
                gap = this.GetManualStartGap(drawingSurface);
            } else {
                gap = this.GetManualEndGap(drawingSurface);
            }
            // A gap near zero returns an empty vector without reading the edge points.
            if (!ValleLia.Math.Calc.IsNearZero(gap)) {
                PointArray edgePoints = this.GetEdgePoints(start);
                if (edgePoints != null && edgePoints.Count > 1) {
                    // The direction is taken from the edge segment of the requested side.
                    // For a two-point wire the end side is negated, as in GetEndGapVector.
                    Point vector = (edgePoints[1] - edgePoints[0]).UnitVectorXY().Vertical();
                    if (edgePoints.Count > 2) {
                        Math.Point p1 = edgePoints[1];
                        Math.Point p2 = edgePoints[2];
                        Math.Point p3 = p2 - p1;
                        Math.Point p4 = p3.UnitVector();
                        if (vector.ComponentsOfVector(p4) < 0) {
                            vector = -vector;
                        }
                    } else if (start == false) {
                        vector = -vector;
                    }
                    Point ret = vector * gap;
                    System.GC.KeepAlive(this);
                    return ret;
                }
            }
            Point retEmpty = Point.Empty;
            System.GC.KeepAlive(this);
            return retEmpty;
        }

        /// <summary>
        /// Manual start gap for the surface's viewport, divided by the viewport scale. Without a
        /// surface the gap is 0 and the scale is 1, so the result is 0.
        /// </summary>
        private double GetManualStartGap(IDrawingSurface drawingSurface) {
            double gap = 0;
            if (drawingSurface != null) {
                gap = this.get_StartGap(drawingSurface.ViewportID);
            }
            return gap / this.GetViewportScale(drawingSurface);
        }

        /// <summary>
        /// Same as the start gap, except the end value is read through the indexer.
        /// </summary>
        private double GetManualEndGap(IDrawingSurface drawingSurface) {
            double gap = 0;
            if (drawingSurface != null) {
                gap = this[drawingSurface.ViewportID];
            }
            return gap / this.GetViewportScale(drawingSurface);
        }

        /// <summary>
        /// A perspective surface with a base viewport uses that base viewport's TransformScale;
        /// other surfaces use their own TransformScale; no surface gives 1.
        /// </summary>
        private double GetViewportScale(IDrawingSurface drawingSurface) {
            double viewScale = 1;

            if (drawingSurface != null) {
                if (drawingSurface.Type == DrawingSurfaceType.Perspective && drawingSurface.BaseViewport != null) {
                    viewScale = drawingSurface.BaseViewport.TransformScale;
                } else {
                    viewScale = drawingSurface.TransformScale;
                }
            }

            System.GC.KeepAlive(this);
            return viewScale;
        }

        //そのままオフセット幅とオフセット量を取得
        private bool GetAutoOffsetScale(bool start, IDrawingSurface drawingSurface,
            ref double offsetScale, ref Point offsetVector, ref FacilityEntity linkFacilityEntity) {

            // Gives this wire's end a slot among the wires that share its linked entity. Returns
            // true only when this wire is among at least two collected entries. offsetScale is
            // then the slot number and offsetVector the unit vector Cross(edge direction, Normal).
            // For a wire with auto offset disabled, offsetScale is 0 and that vector is signed by
            // the wire's bend side.
            bool ret = false;
            offsetScale = 0;
            offsetVector = Point.Empty;
            linkFacilityEntity = null;
            LinkageItem linkItem = null;

            DbEntity entity = this.GetLinkageEntity(start, ref linkItem);
            if (entity != null && linkItem != null) {
                string key = this.GetLinkageName(!start);
                LinkageItem item = base.GetLinkageItem(key);
                // When the opposite end also has a linkage item, a wire with fewer than three
                // points gets no auto offset.
                if (item != null && this.GetPointCount() < 3) { return false; }

                // Three parallel lists with one entry per wire. width first holds the bend side (1
                // when the next segment heads toward vnoL, -1 otherwise, 0 for a straight end) and
                // later the slot. pntDST holds the edge segment length, and tagID holds the wire
                // ID with its disable flag.
                var width = new List<double>();
                var pntDST = new List<double>();
                var tagID = new List<KeyValuePair<uint, bool>>();

                PointArray myEdge = this.GetEdgePoints(start, drawingSurface);
                if (myEdge != null && myEdge.Count > 1) {
                    // Every wire's bend side is measured against this one vnoL, so all entries
                    // share a single frame.
                    Point vno = (myEdge[1] - myEdge[0]).UnitVector();

                    Point vnoLeft = Point.Cross(vno, this.Normal);
                    Point vnoL = vnoLeft.UnitVector();

                    //始点
                    width.Add(0);
                    Point dst0 = myEdge[0];
                    Point dst1 = myEdge[1];
                    pntDST.Add(dst1.Distance(dst0));

                    bool AutoOffsetDisabled = this.DisableAutoOffsetE;
                    if (start) {
                        AutoOffsetDisabled = this.DisableAutoOffsetS;
                    }
                    tagID.Add(new KeyValuePair<uint, bool>(this.ID, AutoOffsetDisabled));

                    if (myEdge.Count > 2) {
                        Point n0 = myEdge[1];
                        Point n1 = myEdge[2] - n0;
                        Point n2 = n1.UnitVector();

                        if (vnoL.ComponentsOfVector(n2) > 0) {
                            width[width.Count - 1] = 1.0;
                        } else {
                            width[width.Count - 1] = -1.0;
                        }
                    }

                    // Linked wires are looked up by the entity and linkItem.Parameter1.
                    DbEntities dict = this.GetLinkedElectricWireEntities(entity, linkItem.Parameter1);

                    if (dict != null && dict.Count > 0) {
                        foreach (var item2 in dict.Values) {
                            // When the loop reaches this wire, its entry is moved from the front
                            // to the back, so its place follows the collection's order: [me, A]
                            // becomes [A, me].
                            if (item2.ID == this.ID) {
                                width.Add(width[0]);
                                pntDST.Add(pntDST[0]);

                                var tmpID = tagID[0];
                                tagID.Add(tmpID);

                                width.RemoveAt(0);
                                pntDST.RemoveAt(0);
                                tagID.RemoveAt(0);
                                continue;
                            }

                            ElectricWire ew = item2 as ElectricWire;


                            bool side = false;
                            PointArray edge = null;
                            Point offsetVector2 = Point.Empty;
                            if (ew.GetLinkSide(entity, drawingSurface, ref side, ref edge, ref offsetVector2)) {

                                bool isPal = false;
                                // Only wires whose offset direction passes IsParallel with isPal
                                // false are added, and their bend side is taken against this
                                // wire's vnoL.
                                if (vno.IsParallel(offsetVector2, ref isPal) && !isPal) {//平行 ならば

                                    width.Add(0);
                                    dst0 = edge[0];
                                    Point dst2 = edge[1];
                                    pntDST.Add(dst2.Distance(dst0));
                                    AutoOffsetDisabled = ew.DisableAutoOffsetE;
                                    if (side) {
                                        AutoOffsetDisabled = ew.DisableAutoOffsetS;
                                    }
                                    tagID.Add(new KeyValuePair<uint, bool>(ew.ID, AutoOffsetDisabled));

                                    if (edge.Count > 2) {
                                        Point n0 = edge[1];
                                        Point n1 = edge[2] - n0;
                                        Point n2 = n1.UnitVector();

                                        if (vnoL.ComponentsOfVector(n2) > 0) {
                                            width[width.Count - 1] = 1.0;
                                        } else {
                                            width[width.Count - 1] = -1.0;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // A single entry assigns no slot, and the method returns false.
                    if (width.Count > 1) {
                        int cnt = 0;
                        // Exchange sort that retries the same i after every swap (i-- then break).
                        // Larger widths come first; equal widths of 1 sort by ascending pntDST,
                        // and equal widths of 0 or -1 by descending pntDST. For example, widths
                        // [-1, 1, 1] with lengths [5, 8, 3] end as [1, 1, -1] with [3, 8, 5]. cnt
                        // limits the outer passes to Count².
                        for (int i = 0; i < width.Count - 1; i++) {
                            if (cnt >= width.Count * width.Count) {
                                break;
                            }
                            cnt++;

                            for (int j = i + 1; j < width.Count; j++) {
                                if (width[i] == width[j]) {
                                    if (width[i] > 0) {
                                        if (pntDST[i] <= pntDST[j])
                                            continue;
                                    } else {
                                        if (pntDST[i] >= pntDST[j])
                                            continue;
                                    }
                                } else {
                                    if (width[i] >= width[j]) continue;
                                }
                                var cWidth = width[i];
                                width[i] = width[j];
                                width[j] = cWidth;
                                var cPnt = pntDST[i];
                                pntDST[i] = pntDST[j];
                                pntDST[j] = cPnt;
                                var cTag = tagID[i];
                                tagID[i] = tagID[j];
                                tagID[j] = cTag;

                                i--;
                                break;
                            }
                        }

                        // onTrack is set when any wire has auto offset disabled; plus counts the
                        // remaining wires, which are the ones that get slots.
                        bool onTrack = false;
                        int plus = 0;
                        for (int i = 0; i < width.Count; i++) {
                            if (tagID[i].Value == true) {
                                onTrack = true;
                            } else {
                                plus++;
                            }
                        }


                        // Top slot: an odd count centres on 0 (plus 3 gives 1, 0, -1). An even
                        // count with no disabled wire uses half steps (plus 2 gives 0.5, -0.5). An
                        // even count with a disabled wire starts at plus / 2 (plus 2 gives 1, then
                        // -1).
                        var center = (float)plus * 0.5f;
                        if (((int)center * 2) == plus) {
                            if (onTrack == false) {
                                center -= 0.5f;
                            }
                        } else {
                            center = (float)(plus - 1) * 0.5f;
                        }

                        // Slots fall by 1 in sorted order. While a disabled wire exists, slot 0 is
                        // skipped, so plus 3 gives 1, -1, -2.
                        for (int i = 0; i < width.Count; i++) {
                            if (tagID[i].Value == false) {
                                if (onTrack && center == 0) {//中心が上位置に割り込むと振る舞いがおかしくなる
                                    center -= 1f;
                                }

                                width[i] = center;
                                center -= 1f;
                            }
                        }

                        for (int i = 0; i < width.Count; i++) {
                            if (tagID[i].Key == this.ID) {

                                ret = true;
                                if (tagID[i].Value == false) {
                                    offsetVector = vnoL;
                                    offsetScale = width[i];
                                } else {
                                    // A disabled wire's width is still its bend side, which here
                                    // only picks the sign of the direction.
                                    if (width[i] < 0) {
                                        Point v = -vnoL;
                                        offsetVector = v;
                                    } else {
                                        offsetVector = vnoL;
                                    }

                                    offsetScale = 0;
                                }
                                // Set only for this wire's entry; it is null when the linked
                                // entity is not a FacilityEntity.
                                linkFacilityEntity = entity as FacilityEntity;
                            }
                        }
                    }

                }

            }
            System.GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Takes up to three points from the requested end, walking inward, so index 0 is always
        /// the end point and index 1 its neighbour. Link points are used when a surface is given,
        /// and stored points otherwise. A two-point wire yields two points.
        /// </summary>
        private PointArray GetEdgePoints(bool start, IDrawingSurface drawingSurface) {
            PointArray points = this.Points;
            if (drawingSurface != null) {
                points = this.GetLinkPoints(drawingSurface);
            }

            PointArray edgePoints = new PointArray();

            if (start) {
                for (int i = 0; i < points.Count; i++) {
                    if (edgePoints.Count >= 3) break;

                    Point p0 = points[i];
                    edgePoints.Add(p0);
                }
            } else {
                for (int i = points.Count - 1; i >= 0; i--) {
                    if (edgePoints.Count >= 3) break;

                    Point p0 = points[i];
                    edgePoints.Add(p0);
                }
            }

            System.GC.KeepAlive(this);
            return edgePoints;
        }
    }

}
