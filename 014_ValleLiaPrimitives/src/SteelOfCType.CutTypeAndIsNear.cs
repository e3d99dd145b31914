using ValleLia.Math;
using System;

namespace ValleLia.Primitives
{
    /// <summary>
    /// Defines a steel shape as a C-shaped prism with four possible cuts at its corners.
    /// </summary>
    public partial class SteelOfCType : Primitive
    {

        #region Type definitions

        /// <summary>
        /// Describes the way of cutting our steel shape at top and bottom.
        /// </summary>
        public enum CutTypeFlag
        {
            /// <summary>
            /// No cut whatsoever.
            /// </summary>
            None       = 0x00000000,
            /// <summary>
            /// An individually, configured cut over the full flange shall be applied.
            /// </summary>
            Individual = 0x00000001,
            /// <summary>
            /// Limited on the left.
            /// </summary>
            Left       = 0x00000002,
            /// <summary>
            /// Limited on the right.
            /// </summary>
            Right      = 0x00000003,
            /// <summary>
            /// Limited on top.
            /// </summary>
            Top        = 0x00000004,
            /// <summary>
            /// Limited at the bottom.
            /// </summary>
            Bottom     = 0x00000005,
            /// <summary>
            /// The A side (山側) and B side (谷側) cuts that 010's entity keeps apart from Top and
            /// Bottom; the outline has no slant of its own for them.
            /// </summary>
            Upper      = 0x00000006,
            Lower      = 0x00000007,
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tells whether or not another primitive is geometrically near.
        /// </summary>
        /// <param name="primitive">
        /// The other primitive to check.
        /// </param>
        /// <param name="epsilon">
        /// The accepted tolerance regarding geometrical 'near-ness'.
        /// </param>
        /// <returns>
        /// true if both primtives are near.
        /// </returns>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            // Only another SteelOfCType can match; any other primitive type, and null, fail the
            // `as` cast and return false instead of throwing.
            SteelOfCType steelOfCType = primitive as SteelOfCType;
            if (null == steelOfCType)
            {
                return false;
            }
            // Each check below returns at the first mismatch, so later fields are read only once
            // all earlier ones lie within epsilon.
            if (!BasePoint.IsNear(steelOfCType.BasePoint, epsilon))
            {
                return false;
            }
            if (!Normal.IsNear(steelOfCType.Normal, epsilon))
            {
                return false;
            }
            if (!Vector.IsNear(steelOfCType.Vector, epsilon))
            {
                return false;
            }
            // All scalar dimensions share the one epsilon. With epsilon 0.01, heights of 200.000
            // and 200.005 match, while 200.000 and 200.02 do not.
            if (!Calc.IsNearValue(HeightA, steelOfCType.HeightA, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(HeightB, steelOfCType.HeightB, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(ThicknessA, steelOfCType.ThicknessA, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(ThicknessB, steelOfCType.ThicknessB, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(Depth, steelOfCType.Depth, epsilon))
            {
                return false;
            }

            // Lets check the lower cutting rule:
            CutTypeFlag cutTypeOfLower = CutTypeOfLower;
            // The cut types must be identical, not just near. A None cut and any real cut never
            // match, even when their stored cut values happen to agree.
            if (cutTypeOfLower != steelOfCType.CutTypeOfLower)
            {
                return false;
            }

            // The cut type decides which stored values count; values the type does not use are
            // ignored, so two beams may differ there and still match.
            switch (cutTypeOfLower)
            {
                case CutTypeFlag.None:
                    break;

                // An individual cut compares only bottom, center and top; its angle is left out of
                // the comparison.
                case CutTypeFlag.Individual:
                    {
                        if (!Calc.IsNearValue(CutBottomOfLower, steelOfCType.CutBottomOfLower, epsilon))
                        {
                            return false;
                        }
                        if (!Calc.IsNearValue(CutCenterOfLower, steelOfCType.CutCenterOfLower, epsilon))
                        {
                            return false;
                        }
                        if (!Calc.IsNearValue(CutTopOfLower, steelOfCType.CutTopOfLower, epsilon))
                        {
                            return false;
                        }
                    }
                    break;

                // Left, Right, Top and Bottom all land here, along with any undeclared enum value,
                // and each compares the angle in addition to bottom, center and top.
                default:
                    {
                        // The angle is held to the same epsilon as the lengths, so the tolerance
                        // is applied in whatever unit the angle is stored in.
                        if (!Calc.IsNearValue(CutAngleOfLower, steelOfCType.CutAngleOfLower, epsilon))
                        {
                            return false;
                        }
                        if (!Calc.IsNearValue(CutBottomOfLower, steelOfCType.CutBottomOfLower, epsilon))
                        {
                            return false;
                        }
                        if (!Calc.IsNearValue(CutCenterOfLower, steelOfCType.CutCenterOfLower, epsilon))
                        {
                            return false;
                        }
                        if (!Calc.IsNearValue(CutTopOfLower, steelOfCType.CutTopOfLower, epsilon))
                        {
                            return false;
                        }
                    }
                    break;
            }

            // Lets check the upper cutting rule:
            CutTypeFlag cutTypeOfUpper = CutTypeOfUpper;
            // The upper flange follows exactly the same rules as the lower one; any change to one
            // switch has to be made to the other as well, or the comparison stops being symmetric
            // between flanges.
            if (cutTypeOfUpper != steelOfCType.CutTypeOfUpper)
            {
                return false;
            }
            switch (cutTypeOfUpper)
            {
                case CutTypeFlag.None:
                    break;

                case CutTypeFlag.Individual:
                    {
                        if (!Calc.IsNearValue(CutBottomOfUpper, steelOfCType.CutBottomOfUpper, epsilon))
                        {
                            return false;
                        }
                        if (!Calc.IsNearValue(CutCenterOfUpper, steelOfCType.CutCenterOfUpper, epsilon))
                        {
                            return false;
                        }
                        if (!Calc.IsNearValue(CutTopOfUpper, steelOfCType.CutTopOfUpper, epsilon))
                        {
                            return false;
                        }
                    }
                    break;

                default:
                    {
                        if (!Calc.IsNearValue(CutAngleOfUpper, steelOfCType.CutAngleOfUpper, epsilon))
                        {
                            return false;
                        }
                        if (!Calc.IsNearValue(CutBottomOfUpper, steelOfCType.CutBottomOfUpper, epsilon))
                        {
                            return false;
                        }
                        if (!Calc.IsNearValue(CutCenterOfUpper, steelOfCType.CutCenterOfUpper, epsilon))
                        {
                            return false;
                        }
                        if (!Calc.IsNearValue(CutTopOfUpper, steelOfCType.CutTopOfUpper, epsilon))
                        {
                            return false;
                        }
                    }
                    break;
            }
            // Reaching this point means the type, position, orientation, all dimensions and both
            // cut configurations agree within epsilon.
            return true;
        }

        #endregion
    }
}
