/*
 * Builds the corner points of an H-shaped beam section at both ends of a clipped beam, in two
 * forms: one enlarged by ResistCoverThickness and one without it. It also builds the copies of
 * those outlines that follow each end's haunch. GetHTypePoints trims the base line against cuts
 * and haunches and asks GetHTypeEndSection for six reference points per end. It turns each set
 * into a 12-point outline, once with the cover and once without. Ends without a haunch add points
 * to a shared adjustable list, which GetResistCoverHaunchPoints reads back through
 * ReplaceSectionPoints in the same right-then-left order. AddHaunchPoints then moves every outline
 * point by that end's haunch data.
 */
namespace ValleLia.Entities.Architecture {
    public partial class ABeam : ArchitectureEntity, ValleLia.Entities.IMove, ValleLia.Entities.IRotate, ValleLia.Entities.IScale, ValleLia.Entities.IReverse, ValleLia.Entities.ICreatePrimitiveList, ValleLia.Entities.IMeasure, ValleLia.Entities.IModifyOnAxis, ValleLia.Entities.IModifyAngle, IModifyTilt, ValleLia.Entities.IRoute, ValleLia.Entities.IRouteInfomation, ValleLia.Entities.IFrameRoute, ValleLia.Entities.IFrameArcRoute, ValleLia.Entities.IBaseFloorName, ValleLia.Entities.IBeamPenetrationAreaTarget, ValleLia.Entities.IBeamNumber, ValleLia.Entities.IBeamUnderDistance, ValleLia.Entities.IFireCompartmentArchitecture {
        // Indices of the section points that are replaced by adjustable points when an end has no haunch.
        private static readonly int[] ResistCoverSectionIndices = { 0, 1, 10, 11, 12, 13, 22, 23 };
        // Side of the breadth offset for each of the twelve points of a section outline (-1 outer, 1 inner, 0 none).
        private static readonly int[] ResistCoverBreadthSides = { -1, -1, 0, 0, -1, -1, 1, 1, 0, 0, 1, 1 };

        /// <summary>
        /// Result holds four 12-point blocks (right end with cover, right end bare, left end with
        /// cover, left end bare) followed by the haunch points. Whether each end's haunch meets the
        /// clip line is written through the two pointers, which must be writable.
        /// </summary>
        public unsafe ValleLia.Math.PointArray GetHTypePoints(ValleLia.Drawing.ViewportClipBox.ClipLineResult clipLineResult, bool* containsLeftHaunch, bool* containsRightHaunch) {
            ValleLia.Math.Line clipLine = clipLineResult.Line;
            ValleLia.Math.Line baseLine = GetClipBaseLine();
            // Both lines are moved half of BackOfBeamWithOffsetOfBack along Normal before the cut
            // and haunch tests, so the tests run on the shifted lines.
            clipLine.S += Normal * BackOfBeamWithOffsetOfBack * 0.5;
            clipLine.E += Normal * BackOfBeamWithOffsetOfBack * 0.5;
            baseLine.S += Normal * BackOfBeamWithOffsetOfBack * 0.5;
            baseLine.E += Normal * BackOfBeamWithOffsetOfBack * 0.5;

            ValleLia.Math.Line leftCut = default(ValleLia.Math.Line);
            ValleLia.Math.Line rightCut = default(ValleLia.Math.Line);
            ValleLia.Math.Line leftHaunch = default(ValleLia.Math.Line);
            ValleLia.Math.Line rightHaunch = default(ValleLia.Math.Line);
            bool containsLeftCut = ContainsCut(true, clipLine, ref leftCut);
            bool containsRightCut = ContainsCut(false, clipLine, ref rightCut);
            *containsLeftHaunch = ContainsHaunch(true, clipLine, ref leftHaunch);
            *containsRightHaunch = ContainsHaunch(false, clipLine, ref rightHaunch);

            bool endClipped = false;
            bool startClipped = false;
            // Where the clip line misses a haunch line, that end of the base line takes the
            // clipped end and is flagged, so the haunch shift near the end of the method touches
            // only that end.
            if (!clipLine.IsCrossOverLine(leftHaunch)) {
                baseLine.E = clipLine.E;
                endClipped = true;
            }
            if (!clipLine.IsCrossOverLine(rightHaunch)) {
                baseLine.S = clipLine.S;
                startClipped = true;
            }
            clipLine = baseLine;

            bool endOnLeft = false;
            bool startOnRight = false;
            // Cuts are applied only when the clip changed the start or end. endOnLeft is read
            // before E is overwritten.
            if (!clipLineResult.IsNotChangeSE()) {
                if (containsLeftCut) {
                    endOnLeft = clipLine.E.IsNear(LeftPointOfUpper);
                    clipLine.E = leftCut.E;
                    ValleLia.Math.Point cutVector = leftCut.Vector;
                    // The start is pulled to the cut start only when its component along the cut
                    // vector is at least -0.001; the tolerance keeps a start lying on the cut from
                    // failing on rounding.
                    if (cutVector.ComponentsOfVector(clipLine.S - leftCut.S) >= -0.001) {
                        clipLine.S = leftCut.S;
                    }
                }
                if (containsRightCut) {
                    startOnRight = clipLine.S.IsNear(RightPointOfUpper);
                    clipLine.S = rightCut.S;
                    ValleLia.Math.Point cutVector = -rightCut.Vector;
                    if (cutVector.ComponentsOfVector(clipLine.E - rightCut.E) >= -0.001) {
                        clipLine.E = rightCut.E;
                    }
                }
            }

            ValleLia.Math.Point rightTop;
            ValleLia.Math.Point rightBottom;
            // With a level or straight haunch the stored corner points are used. Otherwise corners
            // are built half BreadthOfBeam either side of the upper point along YVector; a breadth
            // of 300 places them 150 each way.
            if (LevelHaunchLength2 > 0d || HaunchStraightLength2 > 0d) {
                rightTop = RightTopPointOfUpper;
                rightBottom = RightBottomPointOfUpper;
            } else {
                rightTop = RightPointOfUpper + YVector * BreadthOfBeam * 0.5;
                rightBottom = RightPointOfUpper - YVector * BreadthOfBeam * 0.5;
            }
            ValleLia.Math.Point leftTop;
            ValleLia.Math.Point leftBottom;
            if (LevelHaunchLength1 > 0d || HaunchStraightLength1 > 0d) {
                leftTop = LeftTopPointOfUpper;
                leftBottom = LeftBottomPointOfUpper;
            } else {
                leftTop = LeftPointOfUpper + YVector * BreadthOfBeam * 0.5;
                leftBottom = LeftPointOfUpper - YVector * BreadthOfBeam * 0.5;
            }

            ValleLia.Math.PointArray adjustablePoints = new ValleLia.Math.PointArray();
            ValleLia.Math.PointArray result = new ValleLia.Math.PointArray();
            for (int pass = 0; pass < 4; pass++) {
                int cover = (pass == 0 || pass == 2) ? ResistCoverThickness : 0;
                ValleLia.Math.Point direction;
                double scale;
                // The right section is always computed and then replaced on passes 2 and 3, so
                // direction and scale match the end being drawn.
                ValleLia.Math.Point[] section = GetHTypeEndSection(false, clipLineResult, clipLine, containsRightCut, startOnRight, *containsRightHaunch, rightTop, rightBottom, out direction, out scale);
                if (pass > 1) {
                    section = GetHTypeEndSection(true, clipLineResult, clipLine, containsLeftCut, endOnLeft, *containsLeftHaunch, leftTop, leftBottom, out direction, out scale);
                }

                double thickness = cover;
                double doubleCover = cover * 2;
                // The cover is added along direction times scale, which keeps its thickness on a
                // skewed end, and along Normal on the flange faces. The lower flange's inner faces
                // add FlangeThickness plus twice the cover, because its outer face already moved
                // by one cover.
                ValleLia.Math.Point flangeOffset = Normal * (FlangeThickness + thickness);
                double webOffset = WebThickness * 0.5 + scale * thickness;

                ValleLia.Math.Point top = section[0] + direction * thickness * scale;
                ValleLia.Math.Point topFlangeInner = top - flangeOffset;
                ValleLia.Math.Point upperWebTop = section[1] - flangeOffset;
                upperWebTop += direction * webOffset;
                ValleLia.Math.Point lowerWebTop = section[3] + flangeOffset;
                lowerWebTop += direction * webOffset;
                ValleLia.Math.Point topOfLower = section[2] + (direction * scale - Normal) * thickness;
                ValleLia.Math.Point topOfLowerInner = topOfLower + Normal * (FlangeThickness + doubleCover);
                ValleLia.Math.Point bottomOfLower = section[4] - (direction * scale + Normal) * thickness;
                ValleLia.Math.Point bottomOfLowerInner = bottomOfLower + Normal * (FlangeThickness + doubleCover);
                ValleLia.Math.Point lowerWebBottom = section[3] + flangeOffset;
                lowerWebBottom -= direction * webOffset;
                ValleLia.Math.Point bottom = section[5] - direction * thickness * scale;
                ValleLia.Math.Point bottomFlangeInner = bottom - flangeOffset;
                ValleLia.Math.Point upperWebBottom = section[1] - flangeOffset;
                upperWebBottom -= direction * webOffset;

                // This point order traces the H outline, and AddHaunchPoints and
                // ReplaceSectionPoints depend on these positions.
                result.Add(top);
                result.Add(topFlangeInner);
                result.Add(upperWebTop);
                result.Add(lowerWebTop);
                result.Add(topOfLowerInner);
                result.Add(topOfLower);
                result.Add(bottomOfLower);
                result.Add(bottomOfLowerInner);
                result.Add(lowerWebBottom);
                result.Add(upperWebBottom);
                result.Add(bottomFlangeInner);
                result.Add(bottom);

                // An end with no haunch adds four points on each of its two passes, right end
                // first. GetResistCoverHaunchPoints reads them at offset 0 or 8 to match that
                // order.
                if (pass < 2 && LevelHaunchLength2 <= 0d && HaunchStraightLength2 <= 0d) {
                    AddAdjustablePoints(adjustablePoints, rightTop, rightBottom, direction, thickness, scale);
                } else if (pass > 1 && LevelHaunchLength1 <= 0d && HaunchStraightLength1 <= 0d) {
                    AddAdjustablePoints(adjustablePoints, leftTop, leftBottom, direction, thickness, scale);
                }
            }
            result.Add(GetResistCoverHaunchPoints(result, adjustablePoints));

            // When a clipped end lies inside a haunch longer than the remaining line, that end's
            // 24 points move back along the beam and its slope. Example: HaunchLength1 500, clip
            // length 300 and OffsetOfBack 0 give slope 0 and a 200 shift along -Vector for points
            // 24–47. Only the first 48 points are moved.
            if (clipLine.Length() - 0.001 > 0d) {
                double slope = System.Math.Atan2(OffsetOfBack, Length);
                if (endClipped && leftHaunch.Length() > clipLine.Length()) {
                    double shift = HaunchLength1 - System.Math.Cos(slope) * clipLine.Length();
                    for (int i = 24; i < 48; i++) {
                        result[i] = result[i] - Vector * shift - Normal * (System.Math.Tan(slope) * shift);
                    }
                }
                if (startClipped && rightHaunch.Length() > clipLine.Length()) {
                    double shift = HaunchLength2 - System.Math.Cos(slope) * clipLine.Length();
                    for (int i = 0; i < 24; i++) {
                        result[i] = result[i] + Vector * shift + Normal * (System.Math.Tan(slope) * shift);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns six points in the order used by GetSectionAt. It also outputs the outline
        /// direction and a scale that widens the cover on a skewed end.
        /// </summary>
        private ValleLia.Math.Point[] GetHTypeEndSection(bool isLeft, ValleLia.Drawing.ViewportClipBox.ClipLineResult clipLineResult, ValleLia.Math.Line clipLine, bool containsCut, bool isOnEnd, bool containsHaunch, ValleLia.Math.Point top, ValleLia.Math.Point bottom, out ValleLia.Math.Point direction, out double scale) {
            double cutAngle = isLeft ? CutAngle1 : CutAngle2;
            if (OffsetOfBack != 0d) {
                cutAngle = 0d;
            }
            double angle = ValleLia.Math.Angle.ReviseHalf(cutAngle);
            direction = YVector;
            direction.RotateZ(angle);
            // angle becomes 90 minus the revised cut angle. A 30° cut gives 60° and a scale of
            // about 1.155, while a square end gives 90° and a scale of 1. The zero test keeps
            // scale at 1 rather than dividing by a zero sine.
            angle = 180d - (angle + 90d);
            scale = 1d;
            if (ValleLia.Math.Angle.ToRadian(angle) != 0d) {
                scale = 1d / System.Math.Sin(ValleLia.Math.Angle.ToRadian(angle));
            }

            ValleLia.Math.Point upper = isLeft ? LeftPointOfUpper : RightPointOfUpper;
            ValleLia.Math.Point topOfLower = isLeft ? LeftTopPointOfLower : RightTopPointOfLower;
            ValleLia.Math.Point lower = isLeft ? LeftPointOfLower : RightPointOfLower;
            ValleLia.Math.Point bottomOfLower = isLeft ? LeftBottomPointOfLower : RightBottomPointOfLower;
            ValleLia.Math.Point clipPoint = isLeft ? clipLine.E : clipLine.S;
            ValleLia.Math.Point toClipPoint = (clipPoint - upper).UnitVector();
            int clippedSide = isLeft ? 2 : 1;

            // The SW test matches 2 for the left end, 1 for the right, or 3 for either. If this
            // uncut end was clipped away from its end point, a skewed end without a haunch becomes
            // a square section at the clip point. Otherwise the six end points are shifted by the
            // offset from the upper point to the clip point, keeping their shape.
            if (!containsCut && !isOnEnd && (clipLineResult.SW == clippedSide || clipLineResult.SW == 3)) {
                double distance = upper.Distance(clipPoint);
                if (!ValleLia.Math.Calc.IsNearZero(angle) && !containsHaunch) {
                    direction = YVector;
                    return GetSectionAt(clipPoint);
                }
                ValleLia.Math.Point shift = toClipPoint * distance;
                return new ValleLia.Math.Point[] { top + shift, upper + shift, topOfLower + shift, lower + shift, bottomOfLower + shift, bottom + shift };
            }

            // If the clip line misses the upper line between the two ends, a square section at the
            // clip point is used.
            if (!clipLine.IsCrossOverLine(new ValleLia.Math.Line(LeftPointOfUpper, RightPointOfUpper))) {
                direction = YVector;
                return GetSectionAt(clipPoint);
            }
            return new ValleLia.Math.Point[] { top, upper, topOfLower, lower, bottomOfLower, bottom };
        }

        /// <summary>
        /// Upper center is at point, lower center is BackOfBeam along -Normal, and each has corners
        /// half BreadthOfBeam either side along YVector.
        /// </summary>
        private ValleLia.Math.Point[] GetSectionAt(ValleLia.Math.Point point) {
            ValleLia.Math.Point lower = point - Normal * BackOfBeam;
            return new ValleLia.Math.Point[] {
                point + YVector * BreadthOfBeam * 0.5,
                point,
                lower + YVector * BreadthOfBeam * 0.5,
                lower,
                lower - YVector * BreadthOfBeam * 0.5,
                point - YVector * BreadthOfBeam * 0.5
            };
        }

        /// <summary>
        /// The four points stand in for outline positions 0, 1, 10 and 11 (the flange tips and
        /// their inner faces), built from the end's breadth corners.
        /// </summary>
        private void AddAdjustablePoints(ValleLia.Math.PointArray adjustablePoints, ValleLia.Math.Point top, ValleLia.Math.Point bottom, ValleLia.Math.Point direction, double thickness, double scale) {
            ValleLia.Math.Point coveredTop = top + direction * thickness * scale;
            adjustablePoints.Add(coveredTop);
            adjustablePoints.Add(coveredTop - Normal * (FlangeThickness + thickness));
            ValleLia.Math.Point coveredBottom = bottom - direction * thickness * scale;
            adjustablePoints.Add(coveredBottom - Normal * (FlangeThickness + thickness));
            adjustablePoints.Add(coveredBottom);
        }

        /// <summary>
        /// Returns 96 points: the right end's 24 points shifted by HaunchStraightLength2 along
        /// -Vector and the slope, their haunch copies, and then the same two blocks for the left
        /// end. points needs at least 48 entries.
        /// </summary>
        public ValleLia.Math.PointArray GetResistCoverHaunchPoints(ValleLia.Math.PointArray points, ValleLia.Math.PointArray adjustablePoints) {
            double slope = System.Math.Atan2(OffsetOfBack, Length);
            ValleLia.Math.PointArray result = new ValleLia.Math.PointArray();

            for (int i = 0; i < 24; i++) {
                result.Add(points[i]);
                result[i] = result[i] - (Vector * HaunchStraightLength2 + Normal * HaunchStraightLength2 * System.Math.Tan(slope));
            }
            ValleLia.Math.Point[] rightBases = new ValleLia.Math.Point[24];
            for (int i = 0; i < 24; i++) {
                rightBases[i] = result[i];
            }
            // Only the base copy gets the adjustable flange tips; the shifted points already in
            // result stay as they were.
            if (LevelHaunchLength2 <= 0d && HaunchStraightLength2 <= 0d) {
                ReplaceSectionPoints(rightBases, adjustablePoints, 0);
            }
            // The lengths are measured beyond the straight part and negated for the right end. The
            // breadth offsets apply only to the LevelHaunch style: Breadth2 400, BreadthOfBeam 300
            // and OffsetOfBreadth2 20 give 70 outer and 30 inner.
            double rightLevelLength = LevelHaunchLength2 - HaunchStraightLength2;
            double rightHaunchLength = HaunchLength2 - HaunchStraightLength2;
            double rightOuterBreadth = HaunchStyle2 == HaunchStyle.LevelHaunch ? OffsetOfBreadth2 + (Breadth2 - BreadthOfBeam) * 0.5 : 0d;
            double rightInnerBreadth = HaunchStyle2 == HaunchStyle.LevelHaunch ? (Breadth2 - BreadthOfBeam) * 0.5 - OffsetOfBreadth2 : 0d;
            double rightLevelBack = -System.Math.Tan(slope) * rightLevelLength;
            double rightHaunchBack = -System.Math.Tan(slope) * rightHaunchLength + (Back2WithOffsetOfBack - BackOfBeamWithOffsetOfBack);
            AddHaunchPoints(result, rightBases, -rightLevelLength, -rightHaunchLength, rightOuterBreadth, rightInnerBreadth, rightLevelBack, rightHaunchBack);

            for (int i = 24; i < 48; i++) {
                result.Add(points[i]);
                result[i + 24] = result[i + 24] + (Vector * HaunchStraightLength1 + Normal * HaunchStraightLength1 * System.Math.Tan(slope));
            }
            ValleLia.Math.Point[] leftBases = new ValleLia.Math.Point[24];
            for (int i = 0; i < 24; i++) {
                leftBases[i] = result[i + 48];
            }
            if (LevelHaunchLength1 <= 0d && HaunchStraightLength1 <= 0d) {
                // When the right end also had no haunch, offset 8 skips its adjustable points,
                // because they were added first.
                int offset = 0;
                if (LevelHaunchLength2 <= 0d && HaunchStraightLength2 <= 0d) {
                    offset = 8;
                }
                ReplaceSectionPoints(leftBases, adjustablePoints, offset);
            }
            double leftLevelLength = LevelHaunchLength1 - HaunchStraightLength1;
            double leftHaunchLength = HaunchLength1 - HaunchStraightLength1;
            double leftOuterBreadth = HaunchStyle1 == HaunchStyle.LevelHaunch ? OffsetOfBreadth1 + (Breadth1 - BreadthOfBeam) * 0.5 : 0d;
            double leftInnerBreadth = HaunchStyle1 == HaunchStyle.LevelHaunch ? (Breadth1 - BreadthOfBeam) * 0.5 - OffsetOfBreadth1 : 0d;
            double leftLevelBack = System.Math.Tan(slope) * leftLevelLength;
            double leftHaunchBack = System.Math.Tan(slope) * leftHaunchLength + (Back1WithOffsetOfBack - BackOfBeamWithOffsetOfBack);
            AddHaunchPoints(result, leftBases, leftLevelLength, leftHaunchLength, leftOuterBreadth, leftInnerBreadth, leftLevelBack, leftHaunchBack);

            return result;
        }

        private static void ReplaceSectionPoints(ValleLia.Math.Point[] bases, ValleLia.Math.PointArray adjustablePoints, int offset) {
            for (int i = 0; i < ResistCoverSectionIndices.Length; i++) {
                bases[ResistCoverSectionIndices[i]] = adjustablePoints[offset + i];
            }
        }

        /// <summary>
        /// Positions 3–8 of each 12-point outline move by the haunch length and depth, and the
        /// other positions by the level ones. ResistCoverBreadthSides picks which breadth offset,
        /// if any, each position takes.
        /// </summary>
        private void AddHaunchPoints(ValleLia.Math.PointArray result, ValleLia.Math.Point[] bases, double levelLength, double haunchLength, double outerBreadth, double innerBreadth, double levelBack, double haunchBack) {
            for (int i = 0; i < bases.Length; i++) {
                int index = i % 12;
                bool onHaunch = index >= 3 && index <= 8;
                ValleLia.Math.Point point = bases[i] + Vector * (onHaunch ? haunchLength : levelLength);
                int breadthSide = ResistCoverBreadthSides[index];
                if (breadthSide < 0) {
                    point = point - YVector * outerBreadth;
                } else if (breadthSide > 0) {
                    point = point + YVector * innerBreadth;
                }
                result.Add(point + Normal * (onHaunch ? haunchBack : levelBack));
            }
        }
    }
}
