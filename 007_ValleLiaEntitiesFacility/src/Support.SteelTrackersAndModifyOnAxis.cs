/*
 * Places on-axis drag trackers for several support shapes and writes dragged values back into the
 * support's parameters and BasePoint. The AddModifyLengthTrackersFor… methods compute each handle
 * position from BasePoint, the three axes (Vector, YVector, Normal) and the current parameter
 * values. Each passes a name, a position and an outward direction to
 * CreateModifyNoMenuOnAxisTracker, and adds the tracker to the shared collection only when one is
 * returned. The ModifyOnAxisFor… methods branch on arg.Name, and several compare it against the
 * same names used for the trackers. They clamp the value, store it as a rounded string with
 * SetParameter, and often shift BasePoint so the untouched side keeps its place. Old parameter
 * values are read before any SetParameter call, because the shifts and deltas are worked out from
 * them.
 */
using System;
using System.Linq;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility {
    /// <summary>
    /// <para>
    /// 設備図面用の支持です。
    /// </para>
    /// </summary>
    /// <remarks>
    /// <para>
    /// 設備図面用の支持です。
    /// </para>
    /// </remarks>
    public partial class Support : SteelParts, IModifyOnAxis, IModifyOnPlane, IModifyRectangleEdge, IMeasure, ISupport {

        /// <summary>
        /// Adds up to five trackers: two along YVector, two along Normal, and an optional pass
        /// handle. The two YVector handles sit symmetrically at distance length1 from BasePoint.
        /// The lower handle is X − ⑮ down Normal, and the upper handle sits on BasePoint itself.
        /// Only the upper handle uses Outline mode; every other handle here uses Whole.
        /// </summary>
        private void AddModifyLengthTrackersForSupportSteelHangingBracket2(PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            var lengthX = GetParameterDouble("パラメータＸ");
            var lengthY = GetParameterDouble("パラメータＹ");
            var thickness = GetParameterDouble("パラメータ①");
            double edgeMarginValue = this.GetParameterDouble("パラメータＺ");
            var thickness2 = GetParameterDouble("パラメータ⑮");
            var edgeMarginValue2 = 0.0;
            // ⑮ is subtracted from the side reach only when パラメータＺ is positive. When Z is zero or
            // negative, the margin term stays 0.
            if (edgeMarginValue > 0)
            {
                edgeMarginValue2 = thickness2;
            }
            var yVector = YVector;
            // Example: Y = 100, Z = 20, ⑮ = 5 gives length1 = 20 − 5 + 50 = 65. The right handle
            // then sits 65 along −YVector and the left handle 65 along +YVector.
            var length1 = edgeMarginValue - edgeMarginValue2 + lengthY * 0.5;
            var rightOffset = yVector * length1;
            var rightPointOfUpper = BasePoint - rightOffset;
            var rightDirection = -YVector;
            // Start and current position are both the computed point. A null result means no
            // handle for this name, so the collection is left unchanged.
            var rightPointOfUpperTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPointOfUpper", rightPointOfUpper, rightPointOfUpper, rightDirection);
            if (rightPointOfUpperTracker != null)
            {
                rightPointOfUpperTracker.Mode = TrackerMode.Whole;
                trackers.Add(rightPointOfUpperTracker);
            }

            var leftOffset = YVector * length1;
            var leftPointOfUpper = BasePoint + leftOffset;
            var leftDirection = YVector;
            var leftPointOfUpperTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPointOfUpper", leftPointOfUpper, leftPointOfUpper, leftDirection);
            if (leftPointOfUpperTracker != null)
            {
                leftPointOfUpperTracker.Mode = TrackerMode.Whole;
                trackers.Add(leftPointOfUpperTracker);
            }

            var normal = Normal;
            // The lower handle is X − ⑮ from BasePoint against Normal. Example: X = 300, ⑮ = 5
            // puts it 295 below BasePoint.
            var lowerOffset = normal * (lengthX - thickness2);
            var centerPointOfLower = BasePoint - lowerOffset;
            var lowerDirection = -Normal;
            var centerPointOfLowerTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfLower", centerPointOfLower, centerPointOfLower, lowerDirection);
            if (centerPointOfLowerTracker != null)
            {
                centerPointOfLowerTracker.Mode = TrackerMode.Whole;
                trackers.Add(centerPointOfLowerTracker);
            }

            var centerPointOfUpper = BasePoint;
            var upperDirection = Normal;
            var centerPointOfUpperTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfUpper", centerPointOfUpper, centerPointOfUpper, upperDirection);
            if (centerPointOfUpperTracker != null)
            {
                centerPointOfUpperTracker.Mode = TrackerMode.Outline;
                trackers.Add(centerPointOfUpperTracker);
            }

            // The pass handle appears only when ① is positive. It sits X − ① − ⑮ below BasePoint
            // but points up along +Normal. Example: X = 300, ① = 10, ⑮ = 5 gives 285.
            if (thickness > 0)
            {
                var passNormal = Normal;
                var passOffset = passNormal * (lengthX - thickness - thickness2);
                var centerPointOfPassLower = BasePoint - passOffset;
                var passDirection = Normal;
                var centerPointOfPassLowerTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfPassLower", centerPointOfPassLower, centerPointOfPassLower, passDirection);
                if (centerPointOfPassLowerTracker != null)
                {
                    centerPointOfPassLowerTracker.Mode = TrackerMode.Whole;
                    trackers.Add(centerPointOfPassLowerTracker);
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds six trackers for a shape whose Y span runs from BasePoint toward −YVector.
        /// BasePoint is therefore one end of that span, not its middle. The upper, top and bottom
        /// handles are all placed at the middle of that span.
        /// </summary>
        private void AddModifyLengthTrackersForSupportSteelVerticalBracket(PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            var lengthY = GetParameterDouble("パラメータＹ");
            // Right handle: the far end of the Y span, a full Y away along −YVector.
            var rightOffset = YVector * lengthY;
            var rightPointOfUpper = BasePoint - rightOffset;
            var rightDirection = -YVector;
            var rightPointOfUpperTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPointOfUpper", rightPointOfUpper, rightPointOfUpper, rightDirection);
            if (rightPointOfUpperTracker != null)
            {
                rightPointOfUpperTracker.Mode = TrackerMode.Whole;
                trackers.Add(rightPointOfUpperTracker);
            }

            // Left handle: BasePoint itself, dragged outward along +YVector.
            var leftPointOfUpper = BasePoint;
            var leftDirection = YVector;
            var leftPointOfUpperTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPointOfUpper", leftPointOfUpper, leftPointOfUpper, leftDirection);
            if (leftPointOfUpperTracker != null)
            {
                leftPointOfUpperTracker.Mode = TrackerMode.Whole;
                trackers.Add(leftPointOfUpperTracker);
            }

            var lengthX = GetParameterDouble("パラメータＸ");
            var normal = Normal;
            // Lower handle: a full X below BasePoint along −Normal. Unlike the hanging-bracket
            // variant, no thickness is subtracted.
            var lowerOffset = normal * lengthX;
            var centerLowerPoint = BasePoint - lowerOffset;
            var lowerDirection = -Normal;
            var centerLowerPointTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfLower", centerLowerPoint, centerLowerPoint, lowerDirection);
            if (centerLowerPointTracker != null)
            {
                centerLowerPointTracker.Mode = TrackerMode.Whole;
                trackers.Add(centerLowerPointTracker);
            }

            var upperYVector = YVector;
            var upperFullOffset = upperYVector * lengthY;
            // Upper handle: halfway along the Y span, pulled along +Normal.
            var upperOffset = upperFullOffset * 0.5;
            var centerUpperPoint = BasePoint - upperOffset;
            var upperDirection = Normal;
            var centerPointOfUpper = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfUpper", centerUpperPoint, centerUpperPoint, upperDirection);
            if (centerPointOfUpper != null)
            {
                centerPointOfUpper.Mode = TrackerMode.Whole;
                trackers.Add(centerPointOfUpper);
            }

            var lengthZ = GetParameterDouble("パラメータＺ");
            var topVector = Vector;
            var topFullOffset = topVector * lengthZ;
            var topOffset = topFullOffset * 0.5;
            var topYVector = YVector;
            var topFullYOffset = topYVector * lengthY;
            var topYOffset = topFullYOffset * 0.5;
            // Top and bottom handles sit at the middle of the Y span, ±Z/2 along Vector. Example:
            // Y = 200, Z = 80 puts the top handle at BasePoint − 100·YVector + 40·Vector and the
            // bottom at BasePoint − 100·YVector − 40·Vector.
            var topPointOfUpper = BasePoint - topYOffset + topOffset;
            var upperTracker = Vector;
            var topPointOfUpperTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "TopPointOfUpper", topPointOfUpper, topPointOfUpper, upperTracker);
            if (topPointOfUpperTracker != null)
            {
                topPointOfUpperTracker.Mode = TrackerMode.Whole;
                trackers.Add(topPointOfUpperTracker);
            }

            var bottomVector = Vector;
            var bottomFullOffset = bottomVector * lengthZ;
            var bottomOffset = bottomFullOffset * 0.5;
            var bottomYVector = YVector;
            var bottomFullYOffset = bottomYVector * lengthY;
            var bottomYOffset = bottomFullYOffset * 0.5;
            var bottomPointOfUpper = BasePoint - bottomYOffset - bottomOffset;
            var bottomDirection = -Vector;
            var bottomPointOfUpperTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "BottomPointOfUpper", bottomPointOfUpper, bottomPointOfUpper, bottomDirection);
            if (bottomPointOfUpperTracker != null)
            {
                bottomPointOfUpperTracker.Mode = TrackerMode.Whole;
                trackers.Add(bottomPointOfUpperTracker);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds two end handles at ±Y/2 along YVector. Both are offset by half of ⑯ along the
        /// (possibly flipped) Vector and by half of ⑮ against Normal. Example: Y = 400, ⑮ = 10, ⑯ =
        /// 20 puts LeftPoint at BasePoint − 200·YVector + 10·vector − 5·Normal.
        /// </summary>
        private void AddModifyLengthTrackersForSupportSteelSteel(PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            var lengthY = GetParameterDouble("パラメータＹ");
            var thickness = GetParameterDouble("パラメータ⑮");
            var thickness2 = GetParameterDouble("パラメータ⑯");

            var vector = Vector;
            PartsAlignmentInfo partsAlignment = PartsAlignmentInfo;
            // With ReverseX set, the ⑯ offset goes to the opposite side of Vector. The handles
            // themselves still move along ±YVector.
            if (partsAlignment.ReverseX)
            {
                vector *= -1;
            }

            var leftNormal = Normal;
            var leftNormalOffset = leftNormal * thickness * 0.5;
            var leftVectorOffset = vector * thickness2 * 0.5;
            var leftYVector = YVector;
            var leftYOffset = leftYVector * lengthY * 0.5;
            // LeftPoint is on the −YVector side and drags outward along −YVector.
            var leftPoint = BasePoint - leftYOffset + leftVectorOffset - leftNormalOffset;
            var leftDirection = -YVector;
            var leftTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPoint", leftPoint, leftPoint, leftDirection);
            if (leftTracker != null)
            {
                leftTracker.Mode = TrackerMode.Whole;
                trackers.Add(leftTracker);
            }

            var rightNormal = Normal;
            var rightNormalOffset = rightNormal * thickness * 0.5;
            var rightVectorOffset = vector * thickness2 * 0.5;
            var rightYVector = YVector;
            var rightYOffset = rightYVector * lengthY * 0.5;
            // RightPoint mirrors LeftPoint across BasePoint along YVector, with the same ⑯ and ⑮
            // offsets.
            var rightPoint = BasePoint + rightYOffset + rightVectorOffset - rightNormalOffset;
            var rightDirection = YVector;
            var rightTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPoint", rightPoint, rightPoint, rightDirection);
            if (rightTracker != null)
            {
                rightTracker.Mode = TrackerMode.Whole;
                trackers.Add(rightTracker);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Same two-handle layout as the steel variant, but the Y span runs along Vector. Here ⑯/2
        /// is applied along YVector and ⑮/2 along +Normal, and no ReverseX flip is applied.
        /// </summary>
        private void AddModifyLengthTrackersForSupportSteelVerticalSteelToSlab1(PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            var lengthY = GetParameterDouble("パラメータＹ");
            var thickness = GetParameterDouble("パラメータ⑮");
            var thickness2 = GetParameterDouble("パラメータ⑯");

            var leftNormal = Normal;
            var leftNormalOffset = leftNormal * thickness * 0.5;
            var leftYVector = YVector;
            var leftYOffset = leftYVector * thickness2 * 0.5;
            var leftVector = Vector;
            var leftVectorOffset = leftVector * lengthY * 0.5;
            // Example: Y = 400, ⑮ = 10, ⑯ = 20 gives LeftPoint = BasePoint − 200·Vector +
            // 10·YVector + 5·Normal.
            var leftPoint = BasePoint - leftVectorOffset + leftYOffset + leftNormalOffset;
            var leftDirection = -Vector;
            var leftTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPoint", leftPoint, leftPoint, leftDirection);
            if (leftTracker != null)
            {
                leftTracker.Mode = TrackerMode.Whole;
                trackers.Add(leftTracker);
            }

            var rightNormal = Normal;
            var rightNormalOffset = rightNormal * thickness * 0.5;
            var rightYVector = YVector;
            var rightYOffset = rightYVector * thickness2 * 0.5;
            var rightVector = Vector;
            var rightVectorOffset = rightVector * lengthY * 0.5;
            var rightPoint = BasePoint + rightVectorOffset + rightYOffset + rightNormalOffset;
            var rightDirection = Vector;
            var rightTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPoint", rightPoint, rightPoint, rightDirection);
            if (rightTracker != null)
            {
                rightTracker.Mode = TrackerMode.Whole;
                trackers.Add(rightTracker);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds four outward handles around BasePoint: ±Y/2 along Vector for upper and lower, and
        /// ±X/2 along YVector for right and left. This treats BasePoint as the centre of a Y by X
        /// rectangle.
        /// </summary>
        private void AddModifyLengthTrackersForSupportSteelVerticalSteelToSlab2(PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            var lengthY = GetParameterDouble("パラメータＹ");
            var lengthX = GetParameterDouble("パラメータＸ");

            var upperVector = Vector;
            var upperFullOffset = upperVector * lengthY;
            var upperOffset = upperFullOffset * 0.5;
            // Example: Y = 300 puts the upper handle 150 along −Vector and the lower handle 150
            // along +Vector.
            var centerPointOfUpper = BasePoint - upperOffset;
            var upperDirection = -Vector;
            var centerPointOfUpperTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfUpper", centerPointOfUpper, centerPointOfUpper, upperDirection);
            if (centerPointOfUpperTracker != null)
            {
                centerPointOfUpperTracker.Mode = TrackerMode.Whole;
                trackers.Add(centerPointOfUpperTracker);
            }

            var lowerVector = Vector;
            var lowerFullOffset = lowerVector * lengthY;
            var lowerOffset = lowerFullOffset * 0.5;
            var centerPointOfLower = BasePoint + lowerOffset;
            var lowerDirection = Vector;
            var centerPointOfLowerTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfLower", centerPointOfLower, centerPointOfLower, lowerDirection);
            if (centerPointOfLowerTracker != null)
            {
                centerPointOfLowerTracker.Mode = TrackerMode.Whole;
                trackers.Add(centerPointOfLowerTracker);
            }

            var rightYVector = YVector;
            // Example: X = 120 puts RightPoint 60 along +YVector and LeftPoint 60 along −YVector.
            var rightFullOffset = rightYVector * lengthX;
            var rightOffset = rightFullOffset * 0.5;
            var rightPoint = BasePoint + rightOffset;
            var rightDirection = YVector;
            var rightTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPoint", rightPoint, rightPoint, rightDirection);
            if (rightTracker != null)
            {
                rightTracker.Mode = TrackerMode.Whole;
                trackers.Add(rightTracker);
            }

            var leftYVector = YVector;
            var leftFullOffset = leftYVector * lengthX;
            var leftOffset = leftFullOffset * 0.5;
            var leftPoint = BasePoint - leftOffset;
            var leftDirection = -YVector;
            var leftTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPoint", leftPoint, leftPoint, leftDirection);
            if (leftTracker != null)
            {
                leftTracker.Mode = TrackerMode.Whole;
                trackers.Add(leftTracker);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds four outward handles like the second slab variant. Each reach is extended by a
        /// margin: Z along Vector and ⑯ along YVector.
        /// </summary>
        private void AddModifyLengthTrackersForSupportSteelVerticalSteelForDuctToSlab(PartsID partsID, IDrawingSurface drawingSurface, Trackers trackers)
        {
            var lengthY = GetParameterDouble("パラメータＹ");
            var lengthZ = GetParameterDouble("パラメータＺ");
            var lengthX = GetParameterDouble("パラメータＸ");
            var edgeMarginValue = GetParameterDouble("パラメータ⑯");

            var upperVector = Vector;

            // Example: Y = 100, Z = 30 gives length1 = 80, so the upper and lower handles sit 80
            // either side of BasePoint.
            var length1 = lengthY * 0.5 + lengthZ;
            var upperOffset = upperVector * length1;

            var centerPointOfUpper = BasePoint - upperOffset;
            var upperDirection = -Vector;
            var centerPointOfUpperTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfUpper", centerPointOfUpper, centerPointOfUpper, upperDirection);
            if (centerPointOfUpperTracker != null)
            {
                centerPointOfUpperTracker.Mode = TrackerMode.Whole;
                trackers.Add(centerPointOfUpperTracker);
            }

            var lowerVector = Vector;
            var lowerOffset = lowerVector * length1;
            var centerPointOfLower = BasePoint + lowerOffset;
            var lowerDirection = Vector;
            var centerPointOfLowerTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfLower", centerPointOfLower, centerPointOfLower, lowerDirection);
            if (centerPointOfLowerTracker != null)
            {
                centerPointOfLowerTracker.Mode = TrackerMode.Whole;
                trackers.Add(centerPointOfLowerTracker);
            }

            var rightYVector = YVector;

            // Example: X = 200, ⑯ = 15 gives length2 = 115 for the right and left handles.
            var length2 = lengthX * 0.5 + edgeMarginValue;
            var rightOffset = rightYVector * length2;

            var rightPoint = BasePoint + rightOffset;
            var rightDirection = YVector;
            var rightTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPoint", rightPoint, rightPoint, rightDirection);
            if (rightTracker != null)
            {
                rightTracker.Mode = TrackerMode.Whole;
                trackers.Add(rightTracker);
            }

            var leftYVector = YVector;
            var leftOffset = leftYVector * length2;
            var leftPoint = BasePoint - leftOffset;
            var leftDirection = -YVector;
            var leftTracker = this.CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPoint", leftPoint, leftPoint, leftDirection);

            if (leftTracker != null)
            {
                leftTracker.Mode = TrackerMode.Whole;
                trackers.Add(leftTracker);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Handles a band drag on one length parameter chosen by part kind. BasePoint and EdgePoint
        /// take the new absolute length and store it. Floor bands also carry the change into Y, and
        /// BasePoint additionally moves the base by that change. PassPoint(1) applies only to
        /// standing bands, re-deriving ① from the stored pass point.
        /// </summary>
        private void ModifyOnAxisForHangingBand(ModifyOnAxisArg arg, PartsID partsID)
        {
            string paramName;
            double length;
            double pitch;
            string passPointStr = null;

            if (arg.Name == "BasePoint" || arg.Name == "EdgePoint")
            {
                // Standing band → ①. Any part that is neither a floor band nor an all-screw bolt →
                // Z. Floor bands and all-screw bolts → X.
                paramName = partsID.IsStandingBand() ? "パラメータ①" : !partsID.IsFloorBand() && !partsID.IsAllScrewBolt() ? "パラメータＺ" : "パラメータＸ";
                length = arg.Value;

                // Zero or negative lengths are ignored entirely: no parameter or BasePoint
                // changes.
                if (length > 0)
                {
                    // pitch must be taken before SetParameter overwrites the old value. Example:
                    // old Z = 500, new length 520 gives pitch = 20.
                    pitch = length - GetParameterDouble(paramName);

                    SetParameter(paramName, ValleLia.Math.Calc.Round(length, 2).ToString());

                    // For floor bands, Y grows or shrinks by the same pitch as X. Example: Y = 50
                    // and pitch 20 gives 70.
                    if (partsID.IsFloorBand())
                    {
                        var sparedLengthFix = ValleLia.Math.Calc.Round(GetParameterDouble("パラメータＹ") + pitch, 2);

                        SetParameter("パラメータＹ", sparedLengthFix.ToString());
                    }

                    // Only BasePoint drags move the base; EdgePoint drags change the length in
                    // place.
                    if (arg.Name == "BasePoint")
                    {
                        // Non-standing bands shift along −Normal by pitch. Standing bands reverse
                        // YVector first, so subtracting pVector·pitch moves the base along
                        // +YVector by pitch.
                        var pVector = !partsID.IsStandingBand() ? Normal : YVector;
                        if (partsID.IsStandingBand())
                        {
                            pVector.Reverse();
                        }

                        var pVector2 = pVector * pitch;
                        var basePoint = BasePoint - pVector2;

                        BasePoint = basePoint;
                    }
                }
            }
            else if (arg.Name == "PassPoint(1)" && partsID.IsStandingBand() && arg.Value > 0)
            {
                // Reset so GetParameter fills it afresh. If the parameter is not found, nothing is
                // changed.
                passPointStr = null;
                if (GetParameter("PassPoint(1)", ref passPointStr))
                {
                    var basePoint = BasePoint;
                    var passPoint = ValleLia.Math.Point.Parse(passPointStr);

                    // pitch2 is the vector from BasePoint to the stored pass point. Only its
                    // length is used.
                    var pitch2 = passPoint - basePoint;
                    var length2 = arg.Value;
                    var passingLength = GetParameterDouble("パラメータ①") + length2;
                    // New ① = old ① + dragged value − distance to the pass point. Example: ① =
                    // 300, value 50, distance 120 gives 230.
                    var thickness1 = passingLength - pitch2.Length();
                    var round1 = ValleLia.Math.Calc.Round(thickness1, 2);

                    SetParameter("パラメータ①", round1.ToString());
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Routes steady-rest band drags. CenterHangBandPoint is handled inline; the whole-band and
        /// base drags are passed to the other steady-rest methods. The base drag picks the side
        /// variant when IsHangingBandWithSteadyRestSide is true.
        /// </summary>
        private void ModifyOnAxisForHangingBandWithSteadyRest(ModifyOnAxisArg arg, PartsID partsID)
        {
            string lengthParamName = "パラメータＺ";
            string length1ParamName;
            string length2ParamName;
            // Z is read once up front and used as frameHeight in the CenterHangBandPoint branch.
            var frameHeight = GetParameterDouble(lengthParamName);
            double length;

            length1ParamName = "パラメータ③";
            length2ParamName = "パラメータ②";
            if (arg.Name == "AllHangBandPoint")
            {
                ModifyOnAxisForHangingBandWithSteadyRestLength(arg, partsID);
            }
            else if (arg.Name == "CenterHangBandPoint")
            {
                // arg.Value acts as a delta here. It is added to Z, ② and ③ together, so all three
                // change by the same amount.
                var height2 = GetParameterDouble(length2ParamName);
                var height1 = GetParameterDouble(length1ParamName);
                var length3 = GetParameterDouble("パラメータ①");
                length = arg.Value;
                var length2 = length3 - frameHeight;
                // Clamping the delta to at least ① − Z means the new Z is never below ①. Example:
                // Z = 100, ① = 150, value 20 raises the delta to 50.
                if (length < length2 || ValleLia.Math.Calc.IsNearValue(length, length2))
                {
                    length = length2;
                }

                // Continuing the example with ② = 40 and ③ = 60: Z becomes 150, ② becomes 90 and ③
                // becomes 110, before rounding.
                var sparedLength = ValleLia.Math.Calc.Round(length + frameHeight, 2);
                var sparedHeightFix = ValleLia.Math.Calc.Round(length + height2, 2);
                var sparedLengthFix = ValleLia.Math.Calc.Round(length + height1, 2);

                SetParameter(lengthParamName, sparedLength.ToString());
                SetParameter(length2ParamName, sparedHeightFix.ToString());
                SetParameter(length1ParamName, sparedLengthFix.ToString());
            }
            else if (arg.Name == "BaseHangBandPoint")
            {
                if (partsID.IsHangingBandWithSteadyRestSide())
                {
                    ModifyOnAxisForHangingBandWithSteadyRestBasePointSide(arg, partsID);
                }
                else
                {
                    ModifyOnAxisForHangingBandWithSteadyRestBasePoint(arg, partsID);
                }
            }
        }

        /// <summary>
        /// Applies two-point hanger drags to Z and ①, and for the base drag also to BasePoint.
        /// arg.Value is treated as a delta added to the current values. The clamps keep Z above ①
        /// (or above 0 when ① is negative) and keep ① at or below Z.
        /// </summary>
        private void ModifyOnAxisForHangingBandTwoPointHanger(ModifyOnAxisArg arg, PartsID partsID)
        {
            var lengthZ = GetParameterDouble("パラメータＺ");
            var length = GetParameterDouble("パラメータ①");
            // Z − (Z − ①) works out to ①. Together with the zero floor, the minimum used below is
            // ① or 0, whichever is larger.
            var length2 = lengthZ - (lengthZ - length);

            if (arg.Name == "AllHangerPoint")
            {
                // New Z = current Z + drag delta. Example: Z = 500, delta −350 gives 150.
                var lengthZ2 = arg.Value + lengthZ;

                if (length2 < 0)
                {
                    length2 = 0;
                }

                double minLength;
                if (length < 0)
                {
                    minLength = 0;
                }
                else
                {
                    minLength = length;
                }

                if (minLength < length2)
                {
                    minLength = length2;
                }

                // With ① = 200, the 150 from the example is below the minimum, so it becomes
                // 200.001 before rounding. The 0.001 keeps Z strictly above the minimum.
                if (lengthZ2 < minLength || ValleLia.Math.Calc.IsNearValue(lengthZ2, minLength))
                {
                    lengthZ2 = minLength + 0.001;
                }

                lengthZ2 = ValleLia.Math.Calc.Round(lengthZ2, 2);

                SetParameter("パラメータＺ", lengthZ2.ToString());
            }
            else if (arg.Name == "LeftHangerPoint")
            {
                // ① moves by the delta but is capped at Z. Example: Z = 500, ① = 450, delta 80
                // gives 530, which is cut to 500.
                var value = arg.Value + length;
                if (value > lengthZ || ValleLia.Math.Calc.IsNearValue(value, lengthZ))
                {
                    value = lengthZ;
                }

                var length1 = ValleLia.Math.Calc.Round(value, 2);

                SetParameter("パラメータ①", length1.ToString());
            }
            else if (arg.Name == "RightHangerPoint")
            {
                // Z and ① move together by the same delta, so ①'s offset relative to Z's end is
                // kept.
                var length3 = arg.Value;
                var height = length3 + lengthZ;
                // When the new Z would be zero or negative, Z is set to 0.001. The delta is
                // recomputed so ① moves by exactly the amount Z actually moved. Example: Z = 500,
                // delta 30 gives Z = 530 and ① = ① + 30.
                if (height < 0 || ValleLia.Math.Calc.IsNearZero(height))
                {
                    height = 0.001;
                    length3 = 0.001 - lengthZ;
                }

                var heightFix = ValleLia.Math.Calc.Round(height, 2);
                var length1Fix = ValleLia.Math.Calc.Round(length3 + length, 2);

                SetParameter("パラメータＺ", heightFix.ToString());
                SetParameter("パラメータ①", length1Fix.ToString());
            }
            else if (arg.Name == "BaseHangerPoint")
            {
                // Same Z floor as AllHangerPoint. Here the applied delta also moves BasePoint, so
                // the base follows the height change.
                var value = arg.Value;
                var height = value + lengthZ;

                if (length < 0)
                {
                    length = 0;
                }

                if (length2 < 0)
                {
                    length2 = 0;
                }

                double minLength;
                if (length < length2)
                {
                    minLength = length2;
                }
                else
                {
                    minLength = length;
                }

                // When clamped, value is recomputed from the clamped height. This makes the base
                // shift match the Z change. Example: Z = 500, ① = 200, delta −400 gives height
                // 200.001 and value −299.999.
                if (height < minLength || ValleLia.Math.Calc.IsNearValue(height, minLength))
                {
                    height = minLength + 0.001;
                    value = height - lengthZ;
                }

                var heightFix = ValleLia.Math.Calc.Round(height, 2);

                SetParameter("パラメータＺ", heightFix.ToString());

                var normal = Normal;
                // BasePoint moves by the delta along −Normal. A positive delta moves it down
                // Normal.
                var offset = normal * value;
                var basePoint = BasePoint - offset;

                BasePoint = basePoint;
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies hanger drags. Height drags are delegated to ModifyOnAxisHangerHeight. Left and
        /// right hanger handles adjust ① and X, where a right drag also shifts ⑥ and ⑦ by the same
        /// delta. The side handles set Y, either symmetrically about BasePoint or with the far edge
        /// held still.
        /// </summary>
        private void ModifyOnAxisForHanger(ModifyOnAxisArg arg)
        {
            double length;
            double dimension;
            double height;
            double delta;
            double minimumWidth;
            string propertyNameLengthX = "パラメータＸ";
            string propertyNameLength1 = "パラメータ①";
            string propertyNameDimensionC = "パラメータ⑥";
            string propertyNameDimensionD = "パラメータ⑦";
            double lengthX = this.GetParameterDouble(propertyNameLengthX);

            // Both AllHangerPoint and BaseHangerPoint go through ModifyOnAxisHangerHeight; this
            // method adds no handling of its own for them.
            if (arg.Name == "AllHangerPoint")
            {
                ModifyOnAxisHangerHeight(arg);
            }
            else if (arg.Name == "LeftHangerPoint")
            {
                // ① moves by the delta and is capped at X. Example: X = 400, ① = 380, delta 50
                // gives 430, which is cut to 400.
                var basePointMax = this.GetParameterDouble(propertyNameLength1);
                minimumWidth = arg.Value + basePointMax;

                if (minimumWidth > lengthX || ValleLia.Math.Calc.IsNearValue(minimumWidth, lengthX))
                {
                    minimumWidth = lengthX;
                }
                var length1Fix = ValleLia.Math.Calc.Round(minimumWidth, 2);

                SetParameter(propertyNameLength1, length1Fix.ToString());
            }
            else if (arg.Name == "RightHangerPoint")
            {
                // Old ①, ⑥ and ⑦ are read first, so each can be moved by the same delta as X.
                var basePointMax = this.GetParameterDouble(propertyNameLength1);
                var basePointCenter = this.GetParameterDouble(propertyNameDimensionC);
                var basePointMin = this.GetParameterDouble(propertyNameDimensionD);

                delta = arg.Value;
                var value1 = delta + lengthX;

                // X is kept strictly positive with a floor of 0.001. When that floor applies, the
                // delta is recomputed so ①, ⑥ and ⑦ move by exactly the change X made.
                if (value1 < 0 || ValleLia.Math.Calc.IsNearZero(value1))
                {
                    value1 = 0.001;
                    delta = 0.001 - lengthX;
                }

                value1 = ValleLia.Math.Calc.Round(value1, 2);
                // Example: X = 400, delta 25 with ① = 100, ⑥ = 60, ⑦ = 20 gives X = 425, ① = 125,
                // ⑥ = 85 and ⑦ = 45.
                var length1Fix = ValleLia.Math.Calc.Round(delta + basePointMax, 2);
                var heightRightPointCenter = ValleLia.Math.Calc.Round(delta + basePointCenter, 2);
                var heightPointOfFixtures = ValleLia.Math.Calc.Round(delta + basePointMin, 2);

                SetParameter(propertyNameLengthX, value1.ToString());
                SetParameter(propertyNameLength1, length1Fix.ToString());
                SetParameter(propertyNameDimensionC, heightRightPointCenter.ToString());
                SetParameter(propertyNameDimensionD, heightPointOfFixtures.ToString());
            }
            else if (arg.Name == "BaseHangerPoint")
            {
                ModifyOnAxisHangerHeight(arg);
            }
            else if (arg.Name == "HangerLeftPoint")
            {
                // Here the Y value read into height is the old width, used to find the edge that
                // stays put.
                height = this.GetParameterDouble("パラメータＹ");
                // Centred mode: the drag is a half-width, so Y = 2 × value with a floor of 0.001,
                // and BasePoint is left in place.
                if (arg.basePointIsCenter)
                {
                    length = arg.Value * 2.0;
                    if (length < 0 || ValleLia.Math.Calc.IsNearZero(length))
                    {
                        length = 0.001;
                    }

                    var lengthYFix = ValleLia.Math.Calc.Round(length, 2);

                    SetParameter("パラメータＹ", lengthYFix.ToString());
                }
                else
                {
                    // Edge mode treats BasePoint as the centre. It first finds the +YVector edge,
                    // which is the one kept fixed.
                    var oldYVector = YVector;
                    var oldFullOffset = oldYVector * height;
                    var oldOffset = oldFullOffset * 0.5;

                    var basePoint = BasePoint + oldOffset;

                    minimumWidth = arg.Value;
                    if (minimumWidth < 0 || ValleLia.Math.Calc.IsNearZero(minimumWidth))
                    {
                        minimumWidth = 0.001;
                    }

                    var lengthYFix = ValleLia.Math.Calc.Round(minimumWidth, 2);

                    SetParameter("パラメータＹ", lengthYFix.ToString());

                    // The new centre is half the new width back from the fixed edge. The unrounded
                    // width is used here, while the stored Y is the rounded one. Example: Y 100 →
                    // 140 moves BasePoint by +50 − 70 = −20 along YVector.
                    var newYVector = YVector;
                    var newFullOffset = newYVector * minimumWidth;
                    var newOffset = newFullOffset * 0.5;

                    var basePoint2 = basePoint - newOffset;

                    BasePoint = basePoint2;
                }
            }
            else if (arg.Name == "HangerRightPoint")
            {
                // Mirror of HangerLeftPoint. In edge mode the −YVector edge is held and the new
                // width grows toward +YVector.
                dimension = this.GetParameterDouble("パラメータＹ");

                if (arg.basePointIsCenter)
                {
                    length = arg.Value * 2.0;

                    if (length < 0 || ValleLia.Math.Calc.IsNearZero(length))
                    {
                        length = 0.001;
                    }

                    var lengthYFix = ValleLia.Math.Calc.Round(length, 2);
                    SetParameter("パラメータＹ", lengthYFix.ToString());
                }
                else
                {
                    // Fixed edge at BasePoint − Y/2·YVector. The new centre is that edge plus half
                    // the new width.
                    var oldYVector = YVector;
                    var oldFullOffset = oldYVector * dimension;
                    var oldOffset = oldFullOffset * 0.5;
                    var basePoint = BasePoint - oldOffset;

                    minimumWidth = arg.Value;
                    if (minimumWidth < 0 || ValleLia.Math.Calc.IsNearZero(minimumWidth))
                    {
                        minimumWidth = 0.001;
                    }

                    var lengthYFix = ValleLia.Math.Calc.Round(minimumWidth, 2);

                    SetParameter("パラメータＹ", lengthYFix.ToString());

                    var newYVector = YVector;
                    var newFullOffset = newYVector * minimumWidth;
                    var newOffset = newFullOffset * 0.5;
                    var basePoint2 = basePoint + newOffset;

                    BasePoint = basePoint2;
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies steady-rest drags where arg.Value is the new absolute length, not a delta. It
        /// calls Backup before any change, floors the value at 0.01, and then sets Z, Y or X. For
        /// most handles it also moves BasePoint so only the dragged side changes.
        /// </summary>
        private void ModifyOnAxisForSteadyRestForAirConditioningEquipment(ModifyOnAxisArg arg)
        {
            Backup();
            var lengthX = GetParameterDouble("パラメータＸ");
            var lengthY = GetParameterDouble("パラメータＹ");
            var lengthZ = GetParameterDouble("パラメータＺ");
            var value = arg.Value;
            // Values at or below 0.01, including negatives, are raised to 0.01 before any branch
            // uses them.
            if (value < 0.01 || ValleLia.Math.Calc.IsNearValue(value, 0.01))
            {
                value = 0.01;
            }

            // Moving BasePoint by half the length change toward the dragged side keeps the
            // opposite side in place. Example: Z 200 → 260 gives a halfDelta of 30, so BasePoint
            // moves 30 along YVector.
            if (arg.Name == "TopPointOfLower")
            {
                var direction = YVector;
                // The half change goes through Calc.Round with no digit count, while the stored
                // length uses 2. Both are computed from the same unrounded value.
                var halfDelta = (value - lengthZ) * 0.5;
                var roundedDelta = ValleLia.Math.Calc.Round(halfDelta);
                var offset = direction * roundedDelta;
                var basePoint = BasePoint + offset;

                BasePoint = basePoint;

                var length = ValleLia.Math.Calc.Round(value, 2);

                SetParameter("パラメータＺ", length.ToString());
            }
            else if (arg.Name == "BottomPointOfLower")
            {
                var direction = -YVector;
                var halfDelta = (value - lengthZ) * 0.5;
                var roundedDelta = ValleLia.Math.Calc.Round(halfDelta);
                var offset = direction * roundedDelta;
                var basePoint = BasePoint + offset;

                BasePoint = basePoint;

                var length = ValleLia.Math.Calc.Round(value, 2);
                SetParameter("パラメータＺ", length.ToString());
            }
            else if (arg.Name == "LeftPointOfLower")
            {
                // Left and right handles change Y and shift BasePoint along ∓Vector by half the
                // change. Example: Y 300 → 340 moves the base 20 along −Vector for the left
                // handle.
                var direction = -Vector;
                var halfDelta = (value - lengthY) * 0.5;
                var roundedDelta = ValleLia.Math.Calc.Round(halfDelta);
                var offset = direction * roundedDelta;
                var basePoint = BasePoint + offset;

                BasePoint = basePoint;

                var length = ValleLia.Math.Calc.Round(value, 2);
                SetParameter("パラメータＹ", length.ToString());
            }
            else if (arg.Name == "RightPointOfLower")
            {
                var direction = Vector;
                var halfDelta = (value - lengthY) * 0.5;
                var roundedDelta = ValleLia.Math.Calc.Round(halfDelta);
                var offset = direction * roundedDelta;
                var basePoint = BasePoint + offset;

                BasePoint = basePoint;

                var length = ValleLia.Math.Calc.Round(value, 2);
                SetParameter("パラメータＹ", length.ToString());
            }
            else if (arg.Name == "CenterPointOfUpper")
            {
                // X may not go below ① + ②. Dragging the upper handle changes only X; BasePoint
                // stays where it is.
                var length1 = GetParameterDouble("パラメータ①");
                var length2 = GetParameterDouble("パラメータ②");
                var minLength = length2 + length1;
                // Example: ① = 40, ② = 60 with value 80 raises X to 100.
                if (value < minLength)
                {
                    value = minLength;
                }

                var length = ValleLia.Math.Calc.Round(value, 2);
                SetParameter("パラメータＸ", length.ToString());
            }
            else if (arg.Name == "CenterPointOfLower")
            {
                var length1 = GetParameterDouble("パラメータ①");
                var length2 = GetParameterDouble("パラメータ②");
                var minLength = length2 + length1;
                if (value < minLength)
                {
                    value = minLength;
                }

                // The lower handle keeps the upper side fixed. BasePoint moves along −Normal by
                // the full change in X. Example: X 200 → 250 moves the base 50 along −Normal.
                var delta = value - lengthX;
                var round = ValleLia.Math.Calc.Round(delta);
                var direction = -Normal;
                var offset = direction * round;
                var basePoint = BasePoint + offset;

                BasePoint = basePoint;

                var length = ValleLia.Math.Calc.Round(value, 2);
                SetParameter("パラメータＸ", length.ToString());
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets X or Y from a drag, with the new length first passed through GetAboveMinimumValue
        /// and RoundEntity. Names other than the four upper and lower handles change nothing.
        /// BasePoint moves when the drag is centred, or when the dragged side is the one BasePoint
        /// is measured from.
        /// </summary>
        private void ModifyOnAxisForSupportSteelBracket(ModifyOnAxisArg arg)
        {
            double length;
            var lengthY = this.GetParameterDouble("パラメータＹ");
            var lengthX = this.GetParameterDouble("パラメータＸ");
            // Right and left handles change Y. Among the other names, only CenterPointOfLower and
            // CenterPointOfUpper change X.
            if (!(arg.Name == "RightPointOfUpper") && !(arg.Name == "LeftPointOfUpper"))
            {
                if (arg.Name == "CenterPointOfLower" || arg.Name == "CenterPointOfUpper")
                {
                    // Centred mode: the drag is a half-length, hence value × 2. BasePoint moves by
                    // half the change, (new − old)/2 along Normal.
                    if (arg.basePointIsCenter)
                    {
                        length = ValleLia.Math.Calc.GetAboveMinimumValue(false, lengthX, arg.Value * 2.0);
                        length = ValleLia.Math.Calc.RoundEntity(length);
                        var normal = Normal;
                        var fullOffset = normal * (lengthX - length);
                        var halfOffset = fullOffset * 0.5;
                        var offset = -halfOffset;
                        var basePoint = BasePoint + offset;

                        BasePoint = basePoint;
                    }
                    else
                    {
                        // Edge mode uses the value directly as the new X. Only the upper handle
                        // moves BasePoint, by the full change along Normal, so dragging the lower
                        // handle leaves BasePoint in place.
                        length = ValleLia.Math.Calc.GetAboveMinimumValue(false, lengthX, arg.Value);
                        length = ValleLia.Math.Calc.RoundEntity(length);
                        // Example: X 300 → 340 via CenterPointOfUpper moves BasePoint 40 along
                        // Normal.
                        if (arg.Name == "CenterPointOfUpper")
                        {
                            var normal = Normal;
                            var fullOffset = normal * (lengthX - length);
                            var offset = -fullOffset;
                            var basePoint = BasePoint + offset;

                            BasePoint = basePoint;
                        }
                    }
                    var length2 = length;

                    SetParameter("パラメータＸ", length2.ToString());
                }
            }
            else
            {
                // Centred Y change: the base shifts by half the change along YVector, or along
                // −YVector when IsSupportSteelBracket is false.
                if (arg.basePointIsCenter)
                {
                    length = ValleLia.Math.Calc.GetAboveMinimumValue(false, lengthY, arg.Value * 2.0);
                    length = ValleLia.Math.Calc.RoundEntity(length);
                    // The sign of the axis depends on IsSupportSteelBracket, so the same drag
                    // moves BasePoint in opposite directions for the two kinds.
                    var yVector = IsSupportSteelBracket ? YVector : -YVector;
                    var fullOffset = yVector * (lengthY - length);
                    var halfOffset = fullOffset * 0.5;
                    var offset = -halfOffset;
                    var basePoint = BasePoint + offset;

                    BasePoint = basePoint;
                }
                else
                {
                    length = ValleLia.Math.Calc.GetAboveMinimumValue(false, lengthY, arg.Value);
                    length = ValleLia.Math.Calc.RoundEntity(length);
                    // In edge mode only LeftPointOfUpper moves BasePoint, by the full change along
                    // the chosen Y axis. Example: Y 200 → 230 moves the base 30 along it.
                    if (arg.Name == "LeftPointOfUpper")
                    {
                        var yVector = IsSupportSteelBracket ? YVector : -YVector;
                        var fullOffset = yVector * (lengthY - length);
                        var offset = -fullOffset;
                        var basePoint = BasePoint + offset;

                        BasePoint = basePoint;
                    }
                }

                var length2 = length;
                SetParameter("パラメータＹ", length2.ToString());
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Counter variant of the bracket method, with mirrored base shifts. X edge drags move
        /// BasePoint only for the lower handle, and centred Y drags leave BasePoint unchanged. Edge
        /// Y drags shift it by half the change.
        /// </summary>
        private void ModifyOnAxisForSupportSteelCounter(ModifyOnAxisArg arg)
        {
            double length;
            var lengthX = this.GetParameterDouble("パラメータＸ");
            var lengthY = this.GetParameterDouble("パラメータＹ");

            // As in the bracket method, only the two upper side handles and the two centre handles
            // have any effect.
            if (!(arg.Name == "RightPointOfUpper") && !(arg.Name == "LeftPointOfUpper"))
            {
                if (arg.Name == "CenterPointOfLower" || arg.Name == "CenterPointOfUpper")
                {
                    if (arg.basePointIsCenter)
                    {
                        length = ValleLia.Math.Calc.GetAboveMinimumValue(false, lengthX, arg.Value * 2.0);
                        length = ValleLia.Math.Calc.RoundEntity(length);
                        var normal = Normal;
                        var fullOffset = normal * (lengthX - length);
                        var halfOffset = fullOffset * 0.5;
                        // Centred X change: BasePoint moves by (old − new)/2 along Normal. This is
                        // the opposite direction to the bracket method.
                        var basePoint = BasePoint + halfOffset;

                        BasePoint = basePoint;
                    }
                    else
                    {
                        length = ValleLia.Math.Calc.GetAboveMinimumValue(false, lengthX, arg.Value);
                        length = ValleLia.Math.Calc.RoundEntity(length);
                        // Example: X 300 → 340 via CenterPointOfLower moves BasePoint 40 along
                        // −Normal, because the offset is (old − new)·Normal.
                        if (arg.Name == "CenterPointOfLower")
                        {
                            var normal = Normal;
                            var fullOffset = normal * (lengthX - length);
                            var basePoint = BasePoint + fullOffset;

                            BasePoint = basePoint;
                        }
                    }
                    var length2 = length;

                    SetParameter("パラメータＸ", length2.ToString());
                }
            }
            else
            {
                // Centred Y change sets the length from twice the value but leaves BasePoint where
                // it is.
                if (arg.basePointIsCenter)
                {
                    length = ValleLia.Math.Calc.GetAboveMinimumValue(false, lengthY, arg.Value * 2.0);
                    length = ValleLia.Math.Calc.RoundEntity(length);
                }
                else
                {
                    length = ValleLia.Math.Calc.GetAboveMinimumValue(false, lengthY, arg.Value);
                    length = ValleLia.Math.Calc.RoundEntity(length);
                    // RightPointOfUpper moves BasePoint by half the change along +YVector.
                    // Example: Y 200 → 260 moves it 30 along +YVector.
                    if (arg.Name == "RightPointOfUpper")
                    {
                        var direction = -YVector;
                        var fullOffset = direction * (lengthY - length);
                        var halfOffset = fullOffset * 0.5;
                        var basePoint = BasePoint + halfOffset;

                        BasePoint = basePoint;
                    }
                    else if (arg.Name == "LeftPointOfUpper")
                    {
                        // LeftPointOfUpper moves BasePoint by half the change along −YVector. With
                        // the same example, it moves 30 along −YVector.
                        var direction = YVector;
                        var fullOffset = direction * (lengthY - length);
                        var halfOffset = fullOffset * 0.5;
                        var basePoint = BasePoint + halfOffset;

                        BasePoint = basePoint;
                    }
                }

                var length2 = length;
                SetParameter("パラメータＹ", length2.ToString());
            }
            System.GC.KeepAlive(this);
        }
    }
}
