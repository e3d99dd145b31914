/*
 * Exposes an H-section steel member's drawing style, geometry and end-cut settings as named values
 * in a SettingsProvider, and answers shape and closeness questions about the member. GetParameter
 * writes the fields under keys built from targetName, a dot and the field name, and SetParameter
 * reads the same keys back through ref into the same fields, so the two key lists must stay
 * identical for a round trip to restore the member. The parametric variants write only a chosen
 * subset. The style accessors read and write fields directly, and IsNear compares two members
 * field by field.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
    public partial class SteelOfHType : Primitive
    {
        /// <summary>
        /// With targetName "H1", the first key is "H1.PenColor". Every key written here is read
        /// back under the same name by SetParameter below.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue(targetName + ".PenColor", (short)PenColor);
            parameter.SetValue(targetName + ".PenWidth", (short)PenWidth);
            parameter.SetValue(targetName + ".PenPattern", (short)PenPattern);
            parameter.SetValue(targetName + ".HatchStyle", (short)HatchStyle);
            parameter.SetValue(targetName + ".HatchPitch", (float)HatchPitch);
            parameter.SetValue(targetName + ".HatchWidth", (short)HatchWidth);
            parameter.SetValue(targetName + ".CGColor", (uint)CGColor);

            parameter.SetValue(targetName + ".BasePoint", BasePoint);
            parameter.SetValue(targetName + ".Normal", Normal);
            parameter.SetValue(targetName + ".Vector", Vector);
            parameter.SetValue(targetName + ".HeightA", HeightA);
            parameter.SetValue(targetName + ".HeightB", HeightB);
            parameter.SetValue(targetName + ".ThicknessA", ThicknessA);
            parameter.SetValue(targetName + ".ThicknessB", ThicknessB);
            parameter.SetValue(targetName + ".Depth", Depth);
            parameter.SetValue(targetName + ".HaveBrokenLine", HaveBrokenLine);

            parameter.SetValue(targetName + ".CutTypeOfLower", (CutTypeFlag)CutTypeOfLower);
            parameter.SetValue(targetName + ".CutAngleOfLower", CutAngleOfLower);
            parameter.SetValue(targetName + ".CutTopOfLower", CutTopOfLower);
            parameter.SetValue(targetName + ".CutCenterOfLower", CutCenterOfLower);
            parameter.SetValue(targetName + ".CutBottomOfLower", CutBottomOfLower);
            parameter.SetValue(targetName + ".CutTypeOfUpper", (CutTypeFlag)CutTypeOfUpper);
            parameter.SetValue(targetName + ".CutAngleOfUpper", CutAngleOfUpper);
            parameter.SetValue(targetName + ".CutTopOfUpper", CutTopOfUpper);
            parameter.SetValue(targetName + ".CutCenterOfUpper", CutCenterOfUpper);
            parameter.SetValue(targetName + ".CutBottomOfUpper", CutBottomOfUpper);
        }
        /// <summary>
        /// Each GetValue call writes straight into its field through ref. Renaming a key here
        /// without renaming it in GetParameter breaks the round trip for that field only.
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + ".PenColor", ref PenColor);
            parameter.GetValue(targetName + ".PenWidth", ref PenWidth);
            parameter.GetValue(targetName + ".PenPattern", ref PenPattern);
            parameter.GetValue(targetName + ".HatchStyle", ref HatchStyle);
            parameter.GetValue(targetName + ".HatchPitch", ref HatchPitch);
            parameter.GetValue(targetName + ".HatchWidth", ref HatchWidth);
            parameter.GetValue(targetName + ".CGColor", ref CGColor);

            parameter.GetValue(targetName + ".BasePoint", ref BasePoint);
            parameter.GetValue(targetName + ".Normal", ref Normal);
            parameter.GetValue(targetName + ".Vector", ref Vector);
            parameter.GetValue(targetName + ".HeightA", ref HeightA);
            parameter.GetValue(targetName + ".HeightB", ref HeightB);
            parameter.GetValue(targetName + ".ThicknessA", ref ThicknessA);
            parameter.GetValue(targetName + ".ThicknessB", ref ThicknessB);
            parameter.GetValue(targetName + ".Depth", ref Depth);
            parameter.GetValue(targetName + ".HaveBrokenLine", ref HaveBrokenLine);

            parameter.GetValue(targetName + ".CutTypeOfLower", ref CutTypeOfLower);
            parameter.GetValue(targetName + ".CutAngleOfLower", ref CutAngleOfLower);
            parameter.GetValue(targetName + ".CutTopOfLower", ref CutTopOfLower);
            parameter.GetValue(targetName + ".CutCenterOfLower", ref CutCenterOfLower);
            parameter.GetValue(targetName + ".CutBottomOfLower", ref CutBottomOfLower);
            parameter.GetValue(targetName + ".CutTypeOfUpper", ref CutTypeOfUpper);
            parameter.GetValue(targetName + ".CutAngleOfUpper", ref CutAngleOfUpper);
            parameter.GetValue(targetName + ".CutTopOfUpper", ref CutTopOfUpper);
            parameter.GetValue(targetName + ".CutCenterOfUpper", ref CutCenterOfUpper);
            parameter.GetValue(targetName + ".CutBottomOfUpper", ref CutBottomOfUpper);
        }


        /// <summary>
        /// The base point is the only value offered as the parametric point.
        /// </summary>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue(targetName + ".BasePoint", BasePoint);
        }


        /// <summary>
        /// The three local directions are listed in X, Y, Z order as Vector, YVector and Normal.
        /// The axis that GetNearAxis reports decides which single dimension is written: X writes
        /// HeightB, Y writes HeightA and Z writes Depth.
        /// </summary>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
            Math.Point[] selectVectors = new Math.Point[] {Vector, YVector, Normal};
            // A result outside X, Y and Z falls through every case, and nothing is written.
            switch (GetNearAxis(axis, vectorBaseAxis, selectVectors))
            {
                case Primitive.ParameterAxis.X:
                    parameter.SetValue(targetName + ".HeightB", HeightB);
                    break;

                case Primitive.ParameterAxis.Y:
                    parameter.SetValue(targetName + ".HeightA", HeightA);
                    break;

                case Primitive.ParameterAxis.Z:
                    parameter.SetValue(targetName + ".Depth", Depth);
                    break;
            }

        }


        // 線色を取得する
        public override short GetPenColor()
        {
            return (PenColor);
        }

        // 線幅を取得する
        public override short GetPenWidth()
        {
            return (PenWidth);
        }

        // 線種を取得する
        public override short GetPenPattern()
        {
            return (PenPattern);
        }

        // ハッチスタイルを取得する
        public override short GetHatchStyle()
        {
            return (HatchStyle);
        }

        // ハッチピッチを取得する
        public override float GetHatchPitch()
        {
            return (HatchPitch);
        }

        // ハッチ線幅を取得する
        public override short GetHatchWidth()
        {
            return (HatchWidth);
        }

        // 補助線色を取得する
        public override uint GetCGColor()
        {
            return (CGColor);
        }

        // 線色を設定する
        public override void SetPenColor(short penColor)
        {
            // These setters store the value exactly as given, with no range check, so the caller
            // is responsible for a valid pen, hatch or colour value.
            PenColor = penColor;
        }

        // 線幅を設定する
        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }

        // 線種を設定する
        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }

        // ハッチスタイルを設定する
        public override void SetHatchStyle(short hatchStyle)
        {
            HatchStyle = hatchStyle;
        }

        // ハッチピッチを設定する
        public override void SetHatchPitch(float hatchPitch)
        {
            HatchPitch = hatchPitch;
        }

        // ハッチ線幅を設定する
        public override void SetHatchWidth(short hatchWidth)
        {
            HatchWidth = hatchWidth;
        }

        // 補助線色を設定する
        public override void SetCGColor(uint cgColor)
        {
            CGColor = cgColor;
        }

        /// <summary>
        /// Returns true only when all eight cut values, four at each end, are exactly zero. The cut
        /// type fields are not examined, so an end typed Individual whose values are all zero still
        /// counts as a swept shape.
        /// </summary>
        public override bool IsIfcSweptShape()
        {
            return CutAngleOfLower == 0 && CutTopOfLower == 0 && CutCenterOfLower == 0 && CutBottomOfLower == 0
                && CutAngleOfUpper == 0 && CutTopOfUpper == 0 && CutCenterOfUpper == 0 && CutBottomOfUpper == 0 ? true : false;
        }
        /// <summary>
        /// Returns true when any of the five dimensions is below 0.1. For example, ThicknessA of
        /// 0.05 gives true, and a negative value also counts. This test does not look at the cuts,
        /// so a member can satisfy both this predicate and IsIfcSweptShape.
        /// </summary>
        public override bool IsIfcSurfaceModelShape()
        {
            return ((this.HeightA < 0.1) || (this.HeightB < 0.1) || (this.ThicknessA < 0.1) || (this.ThicknessB < 0.1) || (this.Depth < 0.1));
        }
        public override Math.Point GetBasePoint()
        {
            return (BasePoint);
        }


        /// <summary>
        /// The "as" cast yields null for null input or for any other primitive type, and the method
        /// then returns false. The position, directions and five dimensions use the caller's
        /// epsilon. Style fields and HaveBrokenLine are never compared, so two members that differ
        /// only in colour or broken-line setting still match.
        /// </summary>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            var p = primitive as SteelOfHType;
            if (p == null) return (false);

            if (!(BasePoint.IsNear(p.BasePoint, epsilon))) return (false);
            if (!(Normal.IsNear(p.Normal, epsilon))) return (false);
            if (!(Vector.IsNear(p.Vector, epsilon))) return (false);
            if (Calc.IsNearValue(HeightA, p.HeightA, epsilon) == false) return false;
            if (Calc.IsNearValue(HeightB, p.HeightB, epsilon) == false) return false;
            if (Calc.IsNearValue(ThicknessA, p.ThicknessA, epsilon) == false) return false;
            if (Calc.IsNearValue(ThicknessB, p.ThicknessB, epsilon) == false) return false;
            if (Calc.IsNearValue(Depth, p.Depth, epsilon) == false) return false;

            //CutType
            if (CutTypeOfLower != p.CutTypeOfLower) return false;
            else
            {
                // Cut values are compared only when both ends share a type other than None. With
                // None, any leftover cut values are ignored. The cut comparisons use the
                // two-argument Calc.IsNearValue rather than the caller's epsilon.
                if (CutTypeOfLower != CutTypeFlag.None)
                {
                    // For the Individual type, the angle is skipped and only the bottom, center
                    // and top values must match. For every other non-None type, the angle is
                    // checked as well.
                    if (CutTypeOfLower != CutTypeFlag.Individual)
                        if (Calc.IsNearValue(CutAngleOfLower, p.CutAngleOfLower) == false) return (false);

                    if (Calc.IsNearValue(CutBottomOfLower, p.CutBottomOfLower) == false) return (false);
                    if (Calc.IsNearValue(CutCenterOfLower, p.CutCenterOfLower) == false) return (false);
                    if (Calc.IsNearValue(CutTopOfLower, p.CutTopOfLower) == false) return (false);
                }
            }

            //CutType
            if (CutTypeOfUpper != p.CutTypeOfUpper) return false;
            else
            {
                // The upper end follows the same rules as the lower end: a type mismatch fails,
                // None skips the values, and Individual skips the angle.
                if (CutTypeOfUpper != CutTypeFlag.None)
                {
                    if (CutTypeOfUpper != CutTypeFlag.Individual)
                        if (Calc.IsNearValue(CutAngleOfUpper, p.CutAngleOfUpper) == false) return (false);

                    if (Calc.IsNearValue(CutBottomOfUpper, p.CutBottomOfUpper) == false) return (false);
                    if (Calc.IsNearValue(CutCenterOfUpper, p.CutCenterOfUpper) == false) return (false);
                    if (Calc.IsNearValue(CutTopOfUpper, p.CutTopOfUpper) == false) return (false);
                }
            }

            // This is reached only after every compared field has matched within its tolerance.
            return (true);
        }

    }
}
