/*
 * Builds the fabrication-export parameter lists for a duct joint, with one method for each fitting
 * shape: elbow, two S-curve variants, hopper, rectangular-to-round hopper, edge flange and edge
 * woven wire. Each method reads the two chained connection items through GetChainedItem(1) and
 * GetChainedItem(2) for their sizes, points, vectors and normals. Where IsFabricateDuctSizeSwap
 * asks for it, width and height are swapped. Shape-specific values come as strings from the
 * GetParameterXxx helpers, which fill a ref argument. Offsets such as O1, O2 and Z come from edge
 * points measured with ComponentsOfVector along a chosen direction. Every entry is a (name, value,
 * comment) tuple, and list order follows the order of the Add calls.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Facility
{
    public partial class DuctJoint : DuctParts, IMeasure, IModifyOnAxis, IDordeNoExport, ISmokeExhaustDiffuser, IIFCExportInsulationThickness
    {
        /// <summary>
        /// Collects the elbow's port sizes, the inner and outer radii, the angle, the straight
        /// lengths S1 and S2, the vertical offset Z, the guide-vane count and the corner values C1
        /// to C4. The straight lengths are computed first because C1 to C4 subtract them.
        /// </summary>
        private List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters_Elbow()
        {
            var valuesForExport = new List<Tuple<string, string, string>>();
            string comment = "";
            var paramNameChain = new string[] { "W1", "H1", "W2", "H2" };
            // The elbow exports raw Size values and never calls IsFabricateDuctSizeSwap, so W and
            // H follow each port's own Value1 and Value2 order.
            var valueChain = new string[] { GetChainedItem(1).Size.Value1.ToString(), GetChainedItem(1).Size.Value2.ToString(), GetChainedItem(2).Size.Value1.ToString(), GetChainedItem(2).Size.Value2.ToString() };
            for (int index = 0; index < paramNameChain.Length; index++)
            {
                valuesForExport.Add(new Tuple<string, string, string>(paramNameChain[index], valueChain[index], comment));
            }
            {
                string value = "";
                // RI and RO are exported as the strings the helper writes, without parsing or
                // rounding.
                GetParameterElbow("CurveRadiusOfInsideAdjust", ref value);
                valuesForExport.Add(new Tuple<string, string, string>("RI", value, comment));
            }
            {
                string value = "";
                GetParameterElbow("CurveRadiusOfOutsideAdjust", ref value);
                valuesForExport.Add(new Tuple<string, string, string>("RO", value, comment));
            }
            double angle;
            {
                // The angle is parsed and rounded rather than passed through, because the numeric
                // value is reused further down to decide whether C1 to C4 are computed.
                string value = null;
                GetParameterElbow("Angle", ref value);
                angle = Calc.Round(StringConvert.ToDouble(value));
                valuesForExport.Add(new Tuple<string, string, string>("A", angle.ToString(), comment));
            }
            double lengthS1, lengthS2;
            // Slots 7 and 8 of data hold the stored straight lengths, and each falls back to 0
            // when the list is too short to contain it.
            if (data.Count > 7)
            {
                lengthS1 = (double)data[7];
            }
            else
            {
                lengthS1 = 0.0;
            }
            if (data.Count > 8)
            {
                lengthS2 = (double)data[8];
            }
            else
            {
                lengthS2 = 0.0;
            }
            // When data[1] is near zero, the stored straight lengths are replaced by values
            // derived from the port geometry. This branch reads data[2], so it relies on data
            // holding at least three entries.
            if (data.Count > 1 && Calc.IsNearZero((double)data[1]))
            {
                // Each port's YVector is flipped where needed so its ComponentsOfVector against
                // the other port's Vector is not negative, which puts both offsets on the same
                // side of the bend.
                Point vectorize1 = GetChainedItem(1).YVector;
                if (vectorize1.ComponentsOfVector(GetChainedItem(2).Vector) < 0.0)
                {
                    vectorize1 *= -1.0;
                }
                Point vectorize2 = GetChainedItem(2).YVector;
                if (vectorize2.ComponentsOfVector(GetChainedItem(1).Vector) < 0.0)
                {
                    vectorize2 *= -1.0;
                }
                // p1 and p2 are points on each port shifted by half of its Value1 along the
                // flipped YVector, so they lie on one edge of the duct.
                double dn1 = GetChainedItem(1).Size.Value1 / 2.0;
                Point vectorize10 = vectorize1 * dn1;
                Point p1 = this.GetChainedItem(1).Point + vectorize10;
                double dn2 = GetChainedItem(2).Size.Value1 / 2.0;
                Point vectorize11 = vectorize2 * dn2;
                Point p2 = GetChainedItem(2).Point + vectorize11;
                double theta = System.Math.Abs(Plane.GetRotateAngle(PartsAlignmentInfo.Normal, GetChainedItem(1).Vector, GetChainedItem(2).Vector));
                double tanHalf = System.Math.Tan(ValleLia.Math.Angle.ToRadian(theta * 0.5));
                // The minimum straight run is data[2] divided by the tangent of half the turn
                // angle. For example, a 90 turn gives a half angle of 45 and a tangent of 1, so
                // minR equals data[2]; a 60 turn gives tan 30 ≈ 0.577, so minR ≈ 1.73 × data[2].
                double minR = System.Math.Abs((double)data[2] / tanHalf);
                var line = new Line();
                var tempLinePoint = p2 + GetChainedItem(2).Vector;
                // GetCrossPoint fills line from the crossing of the two edge lines. Its ends are
                // then pushed out by minR along each port's vector and projected back onto each
                // edge line, so S and E stay on those lines.
                Line.GetCrossPoint(p1, p1 + GetChainedItem(1).Vector, p2, tempLinePoint, ref line);
                line.S += GetChainedItem(1).Vector * minR;
                line.E += GetChainedItem(2).Vector * minR;
                var projectLine = new Line(p1, p1 + GetChainedItem(1).Vector);
                line.S = projectLine.Project(line.S);
                projectLine = new Line(p2, p2 + GetChainedItem(2).Vector);
                line.E = projectLine.Project(line.E);
                // S1 and S2 are each port point's distance past the adjusted end, measured along
                // the port vector and clamped so a negative result exports as 0.
                lengthS1 = System.Math.Max((GetChainedItem(1).Point - line.S).ComponentsOfVector(GetChainedItem(1).Vector), 0.0);
                lengthS2 = System.Math.Max((GetChainedItem(2).Point - line.E).ComponentsOfVector(GetChainedItem(2).Vector), 0.0);
            }
            valuesForExport.Add(new Tuple<string, string, string>("S1", lengthS1.ToString(), comment));
            valuesForExport.Add(new Tuple<string, string, string>("S2", lengthS2.ToString(), comment));
            Point normal;
            // By default the normal of port 1 is used, turned so its ComponentsOfVector with the Z
            // axis is not negative.
            if (GetChainedItem(1).Normal.ComponentsOfVector(Point.ZVector) < 0.0)
            {
                normal = -this.GetChainedItem(1).Normal;
            }
            else
            {
                normal = GetChainedItem(1).Normal;
            }
            // If either port runs along Z, or the joint's own Normal is not parallel to Z, the
            // default is replaced. A horizontal reference, -X or -Y, is picked by whichever of
            // Normal.X or Normal.Y is larger in magnitude, and port 1's normal is turned to agree
            // with that reference.
            if (GetChainedItem(1).Vector.IsParallel(Point.ZVector) || GetChainedItem(2).Vector.IsParallel(Point.ZVector) || !Normal.IsParallel(Point.ZVector))
            {
                if (System.Math.Abs(Normal.X) > System.Math.Abs(Normal.Y))
                {
                    normal = -Point.XVector;
                }
                else
                {
                    normal = -Point.YVector;
                }
                if (GetChainedItem(1).Normal.ComponentsOfVector(normal) < 0.0)
                {
                    normal = -this.GetChainedItem(1).Normal;
                }
                else
                {
                    normal = GetChainedItem(1).Normal;
                }
            }
            // Z is the offset between the two ports' lower edges, each found by stepping half of
            // Value2 back along normal. For example, with both heights 200 and port 2 lying 100
            // further along normal, pL and port 2's edge differ by 100, so Z = 100.
            var vec = normal * GetChainedItem(1).Size.Value2 * 0.5;
            var pL = GetChainedItem(1).Point - vec;
            vec = normal * GetChainedItem(2).Size.Value2 * 0.5;
            double value2 = (GetChainedItem(2).Point - vec - pL).ComponentsOfVector(normal);
            valuesForExport.Add(new Tuple<string, string, string>("Z", Calc.Round(value2).ToString(), comment));
            {
                string value = "";
                GetParameterElbow("GuideVaneCount", ref value);
                // The guide-vane entry is the only one in this method whose third tuple element
                // carries comment text.
                valuesForExport.Add(new Tuple<string, string, string>("GV", value, "羽根枚数"));
            }
            double left1 = 0.0, left2 = 0.0, right1 = 0.0, right2 = 0.0;
            // Corner values are computed only below a 90 angle. At 90 or more, C1 to C4 stay at
            // their initial 0.
            if (angle < 90.0)
            {
                var vec1 = GetChainedItem(1).YVector;
                var vec2 = GetChainedItem(2).YVector;
                // vec1 and vec2 are flipped according to the sign Valvavan returns against the
                // joint's YVector, so both offsets go to the same side.
                if (ValleLia.Math.Point.Valvavan(YVector, GetChainedItem(1).YVector) < 0.0)
                {
                    vec1 = -vec1;
                }
                if (ValleLia.Math.Point.Valvavan(YVector, GetChainedItem(2).YVector) < 0.0)
                {
                    vec2 = -vec2;
                }
                // Both port points are projected onto the plane through BasePoint with the joint's
                // Normal, so the lines below lie in a single plane.
                Point inSection1 = ValleLia.Math.Plane.Project(BasePoint, Normal, GetChainedItem(1).Point);
                Point inSection2 = ValleLia.Math.Plane.Project(BasePoint, Normal, GetChainedItem(2).Point);
                var crossL = new Line(inSection1, BasePoint);
                var crossG = new Line(inSection2, BasePoint);
                // The two centre lines running toward BasePoint are moved by half of each port's
                // Value1, so their crossing ln.S is the corner of that side of the duct.
                crossL.Move(vec1 * GetChainedItem(1).Size.Value1 * 0.5);
                crossG.Move(vec2 * GetChainedItem(2).Size.Value1 * 0.5);
                var ln = new Line();
                crossL.GetCrossPoint(crossG, ref ln);
                // C1 and C2 are the distances from each moved line start to that corner, and C3
                // and C4 are the centre-line distances to BasePoint. From each, the port's
                // straight length is subtracted, so a straight longer than the run gives a
                // negative value.
                left1 = crossL.S.Distance(ln.S) - lengthS1;
                left2 = crossG.S.Distance(ln.S) - lengthS2;
                right1 = inSection1.Distance(BasePoint) - lengthS1;
                right2 = inSection2.Distance(BasePoint) - lengthS2;
            }
            valuesForExport.Add(new Tuple<string, string, string>("C1", left1.ToString(), ""));
            valuesForExport.Add(new Tuple<string, string, string>("C2", left2.ToString(), ""));
            valuesForExport.Add(new Tuple<string, string, string>("C3", right1.ToString(), ""));
            valuesForExport.Add(new Tuple<string, string, string>("C4", right2.ToString(), ""));
            // GC.KeepAlive holds this instance reachable up to this point, after all the
            // GetChainedItem calls have been made.
            GC.KeepAlive(this);
            return valuesForExport;
        }
        /// <summary>
        /// Exports an S-curve as swapped port sizes, edge lengths S1 and S2, total length L, the
        /// middle run L1, the two side offsets O1 and O2, and the cross offset Z.
        /// </summary>
        private List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters_Scurve()
        {
            var valuesForExport = new List<Tuple<string, string, string>>();
            string comment = "";
            var paramNameChain = new string[] { "W1", "H1", "W2", "H2" };
            // A single swap decision covers both ports, and chkNormal comes from the same
            // decision, so offsets are measured across the dimension exported as W.
            bool isSwap = IsFabricateDuctSizeSwap();
            var chkNormal = GetFabricateDuctYVector(isSwap);
            double gd1Value1 = GetChainedItem(1).Size.Value1;
            double gd1Value2 = GetChainedItem(1).Size.Value2;
            double gd2Value1 = GetChainedItem(2).Size.Value1;
            double gd2Value2 = GetChainedItem(2).Size.Value2;
            if (isSwap)
            {
                Calc.Swap(ref gd1Value1, ref gd1Value2);
                Calc.Swap(ref gd2Value1, ref gd2Value2);
            }
            var valueChain = new string[] { gd1Value1.ToString(), gd1Value2.ToString(), gd2Value1.ToString(), gd2Value2.ToString() };
            for (int index = 0; index < paramNameChain.Length; index++)
            {
                valuesForExport.Add(new Tuple<string, string, string>(paramNameChain[index], valueChain[index], comment));
            }
            string edgeLength1 = "";
            string edgeLength2 = "";
            {
                // edgeLength1 and edgeLength2 are kept outside their blocks because L1 is computed
                // from them below.
                GetParameterScurve("EdgeLength1", ref edgeLength1);
                valuesForExport.Add(new Tuple<string, string, string>("S1", edgeLength1, comment));
            }
            {
                GetParameterScurve("EdgeLength2", ref edgeLength2);
                valuesForExport.Add(new Tuple<string, string, string>("S2", edgeLength2, comment));
            }
            {
                string value = "";
                GetParameterScurve("Length", ref value);
                valuesForExport.Add(new Tuple<string, string, string>("L", value, comment));
                // L1 is the length left between the two edges. For example, L = 500 with S1 = 50
                // and S2 = 80 gives L1 = 370, which is then rounded.
                double len1 = StringConvert.ToDouble(value) - StringConvert.ToDouble(edgeLength1) - StringConvert.ToDouble(edgeLength2);
                valuesForExport.Add(new Tuple<string, string, string>("L1", Calc.Round(len1).ToString(), comment));
            }
            // baseNormal keeps the unflipped direction, so the sign of Z does not depend on the
            // flip that follows.
            var baseNormal = chkNormal;
            // chkNormal is reversed when ComponentsOfVector of port 1 minus port 2 on it is zero
            // or positive, so O1 and O2 are always measured toward the side where port 2 lies.
            if ((GetChainedItem(1).Point - GetChainedItem(2).Point).ComponentsOfVector(chkNormal) >= 0.0)
            {
                chkNormal = -chkNormal;
            }
            // O1 compares the edges on the +chkNormal side, each half of its port's Value1 from
            // the port point. O2 does the same on the opposite side, measured along -chkNormal.
            var inSection1 = GetChainedItem(1).Point + (chkNormal * gd1Value1 * 0.5);
            var inSection2 = GetChainedItem(2).Point + (chkNormal * gd2Value1 * 0.5);
            double diff = (inSection2 - inSection1).ComponentsOfVector(chkNormal);
            valuesForExport.Add(new Tuple<string, string, string>("O1", Calc.Round(diff).ToString(), comment));
            inSection1 = GetChainedItem(1).Point - (chkNormal * gd1Value1 * 0.5);
            inSection2 = GetChainedItem(2).Point - (chkNormal * gd2Value1 * 0.5);
            diff = (inSection1 - inSection2).ComponentsOfVector(-chkNormal);
            valuesForExport.Add(new Tuple<string, string, string>("O2", Calc.Round(diff).ToString(), comment));
            // The Z direction is the cross product of port 1's vector and baseNormal, so it is
            // perpendicular to both the flow and the offset direction. Z measures the shift
            // between the edges lying half of Value2 back from each port point.
            var chk = Point.Cross(GetChainedItem(1).Vector, baseNormal);
            var vec = chk * gd1Value2 * 0.5;
            var pL = GetChainedItem(1).Point - vec;
            vec = chk * gd2Value2 * 0.5;
            double value2 = (GetChainedItem(2).Point - vec - pL).ComponentsOfVector(chk);
            valuesForExport.Add(new Tuple<string, string, string>("Z", Calc.Round(value2).ToString(), comment));
            GC.KeepAlive(this);
            return valuesForExport;
        }
        /// <summary>
        /// Builds the same entries, in the same order, as the first S-curve method, using
        /// GetParameterScurve2 as the parameter source. The difference is that L1 is exported
        /// without rounding.
        /// </summary>
        private List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters_Scurve2()
        {
            var valuesForExport = new List<Tuple<string, string, string>>();
            string comment = "";
            var paramNameChain = new string[] { "W1", "H1", "W2", "H2" };
            bool isSwap = IsFabricateDuctSizeSwap();
            var chkNormal = GetFabricateDuctYVector(isSwap);
            double gd1Value1 = GetChainedItem(1).Size.Value1;
            double gd1Value2 = GetChainedItem(1).Size.Value2;
            double gd2Value1 = GetChainedItem(2).Size.Value1;
            double gd2Value2 = GetChainedItem(2).Size.Value2;
            if (isSwap)
            {
                Calc.Swap(ref gd1Value1, ref gd1Value2);
                Calc.Swap(ref gd2Value1, ref gd2Value2);
            }
            var valueChain = new string[] { gd1Value1.ToString(), gd1Value2.ToString(), gd2Value1.ToString(), gd2Value2.ToString() };
            for (int index = 0; index < paramNameChain.Length; index++)
            {
                valuesForExport.Add(new Tuple<string, string, string>(paramNameChain[index], valueChain[index], comment));
            }

            string edgeLength1 = "";
            string edgeLength2 = "";
            {

                GetParameterScurve2("EdgeLength1", ref edgeLength1);
                valuesForExport.Add(new Tuple<string, string, string>("S1", edgeLength1, comment));
            }
            {
                GetParameterScurve2("EdgeLength2", ref edgeLength2);
                valuesForExport.Add(new Tuple<string, string, string>("S2", edgeLength2, comment));
            }
            {

                string value = "";
                GetParameterScurve2("Length", ref value);
                valuesForExport.Add(new Tuple<string, string, string>("L", value, comment));
                double len1 = StringConvert.ToDouble(value) - StringConvert.ToDouble(edgeLength1) - StringConvert.ToDouble(edgeLength2);
                valuesForExport.Add(new Tuple<string, string, string>("L1", len1.ToString(), comment));

            }

            var baseNormal = chkNormal;
            // Same flip rule as the first S-curve: chkNormal points toward port 2's side before O1
            // and O2 are measured.
            if ((GetChainedItem(1).Point - GetChainedItem(2).Point).ComponentsOfVector(chkNormal) >= 0.0)
            {

                chkNormal = -chkNormal;

            }
            var inSection1 = GetChainedItem(1).Point + (chkNormal * gd1Value1 * 0.5);
            var inSection2 = GetChainedItem(2).Point + (chkNormal * gd2Value1 * 0.5);
            double diff = (inSection2 - inSection1).ComponentsOfVector(chkNormal);

            valuesForExport.Add(new Tuple<string, string, string>("O1", Calc.Round(diff).ToString(), comment));
            inSection1 = GetChainedItem(1).Point - (chkNormal * gd1Value1 * 0.5);
            inSection2 = GetChainedItem(2).Point - (chkNormal * gd2Value1 * 0.5);
            diff = (inSection1 - inSection2).ComponentsOfVector(-chkNormal);
            valuesForExport.Add(new Tuple<string, string, string>("O2", Calc.Round(diff).ToString(), comment));
            var chk = Point.Cross(GetChainedItem(1).Vector, baseNormal);
            var vec = chk * gd1Value2 * 0.5;
            var pL = GetChainedItem(1).Point - vec;
            vec = chk * gd2Value2 * 0.5;
            double value2 = (GetChainedItem(2).Point - vec - pL).ComponentsOfVector(chk);
            valuesForExport.Add(new Tuple<string, string, string>("Z", Calc.Round(value2).ToString(), comment));
            GC.KeepAlive(this);
            return valuesForExport;

        }
        /// <summary>
        /// Exports a hopper with the same entries as the S-curve, but chkNormal is not flipped, and
        /// the swap rule depends on whether the two ports share an orientation.
        /// </summary>
        private List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters_Hopper()
        {
            var valuesForExport = new List<Tuple<string, string, string>>();
            string comment = "";
            var paramNameChain = new string[] { "W1", "H1", "W2", "H2" };
            bool isSwap = IsFabricateDuctSizeSwap();
            var chkNormal = GetFabricateDuctYVector(isSwap);
            double gd1Value1 = GetChainedItem(1).Size.Value1;
            double gd1Value2 = GetChainedItem(1).Size.Value2;
            double gd2Value1 = GetChainedItem(2).Size.Value1;
            double gd2Value2 = GetChainedItem(2).Size.Value2;

            // When the port normals are not parallel, each port's width and height are swapped by
            // its own check through IsFabricateDuctSizeSwap(ChainedItem1) and
            // IsFabricateDuctSizeSwap(ChainedItem2). Otherwise, the joint-wide decision swaps both
            // ports together.
            if (!GetChainedItem(1).Normal.IsParallel(GetChainedItem(2).Normal))
            {

                if (IsFabricateDuctSizeSwap(ChainedItem1))
                {
                    Calc.Swap(ref gd1Value1, ref gd1Value2);
                }
                if (IsFabricateDuctSizeSwap(ChainedItem2))
                {
                    Calc.Swap(ref gd2Value1, ref gd2Value2);
                }
            }
            else
            {
                if (isSwap)
                {
                    Calc.Swap(ref gd1Value1, ref gd1Value2);
                    Calc.Swap(ref gd2Value1, ref gd2Value2);
                }
            }
            var valueChain = new string[] { gd1Value1.ToString(), gd1Value2.ToString(), gd2Value1.ToString(), gd2Value2.ToString() };
            for (int index = 0; index < paramNameChain.Length; index++)
            {
                valuesForExport.Add(new Tuple<string, string, string>(paramNameChain[index], valueChain[index], comment));
            }
            string edgeLength1 = "";
            string edgeLength2 = "";
            {

                GetParameterHopper("EdgeLength1", ref edgeLength1);
                valuesForExport.Add(new Tuple<string, string, string>("S1", edgeLength1, comment));
            }
            {

                GetParameterHopper("EdgeLength2", ref edgeLength2);
                valuesForExport.Add(new Tuple<string, string, string>("S2", edgeLength2, comment));
            }
            {
                string value = "";
                GetParameterHopper("Length", ref value);
                valuesForExport.Add(new Tuple<string, string, string>("L", value, comment));
                // L1 = Length - EdgeLength1 - EdgeLength2, rounded. For example, 600 - 100 - 100
                // gives 400.
                double len1 = StringConvert.ToDouble(value) - StringConvert.ToDouble(edgeLength1) - StringConvert.ToDouble(edgeLength2);
                valuesForExport.Add(new Tuple<string, string, string>("L1", Calc.Round(len1).ToString(), comment));
            }
            {
                // O1 here is port 1's edge minus port 2's edge, the reverse of the S-curve order.
                // Because chkNormal is not flipped, its sign follows the direction
                // GetFabricateDuctYVector returns.
                var inSection1 = GetChainedItem(1).Point + (chkNormal * gd1Value1 * 0.5);
                var inSection2 = GetChainedItem(2).Point + (chkNormal * gd2Value1 * 0.5);
                double diff = (inSection1 - inSection2).ComponentsOfVector(chkNormal);
                valuesForExport.Add(new Tuple<string, string, string>("O1", Calc.Round(diff).ToString(), comment));
                inSection1 = GetChainedItem(1).Point - (chkNormal * gd1Value1 * 0.5);
                inSection2 = GetChainedItem(2).Point - (chkNormal * gd2Value1 * 0.5);
                diff = (inSection1 - inSection2).ComponentsOfVector(-chkNormal);
                valuesForExport.Add(new Tuple<string, string, string>("O2", Calc.Round(diff).ToString(), comment));
                // Z uses the possibly swapped Value2 sizes and the cross product of port 1's
                // vector with the unflipped chkNormal.
                var chk = Point.Cross(GetChainedItem(1).Vector, chkNormal);
                var vec = chk * gd1Value2 * 0.5;
                var pL = GetChainedItem(1).Point - vec;
                vec = chk * gd2Value2 * 0.5;
                double value2 = (GetChainedItem(2).Point - vec - pL).ComponentsOfVector(chk);
                valuesForExport.Add(new Tuple<string, string, string>("Z", Calc.Round(value2).ToString(), comment));

            }
            GC.KeepAlive(this);

            return valuesForExport;

        }
        /// <summary>
        /// Exports a rectangular-to-round hopper. The rectangular port gives W1 and H1, the round
        /// port gives D2 from its Value1, and the method adds three edge lengths, L, L1, the
        /// offsets O1 and O2, and Z.
        /// </summary>
        private List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters_CubeCylinderHopper()
        {
            var valuesForExport = new List<Tuple<string, string, string>>();
            string comment = "";
            var paramNameChain = new string[] { "W1", "H1", "D2" };
            var valueChain = new string[3];
            double first1;
            double second1;
            double dnV;
            // The rectangular port is identified by testing only port 1. If port 1 is not
            // rectangular, port 2 is assumed to be the rectangular one.
            if (GetChainedItem(1).Size.IsRectDuctType())
            {
                first1 = GetChainedItem(1).Size.Value1;
                second1 = GetChainedItem(1).Size.Value2;
                dnV = GetChainedItem(2).Size.Value1;
            }
            else
            {
                first1 = GetChainedItem(2).Size.Value1;
                second1 = GetChainedItem(2).Size.Value2;
                dnV = GetChainedItem(1).Size.Value1;
            }
            bool isSwap = IsFabricateDuctSizeSwap();
            var chkNormal = GetFabricateDuctYVector(isSwap);
            if (isSwap)
            {
                // Only the rectangular W1 and H1 are swapped. The round diameter is left as it is.
                Calc.Swap(ref first1, ref second1);
            }
            valueChain[0] = first1.ToString();
            valueChain[1] = second1.ToString();
            valueChain[2] = dnV.ToString();
            for (int index = 0; index < paramNameChain.Length; index++)
            {
                valuesForExport.Add(new Tuple<string, string, string>(paramNameChain[index], valueChain[index], comment));
            }
            string edgeLength1 = "";
            string edgeLength2 = "";
            {

                GetParameterCubeCylinderHopper("EdgeLength1", ref edgeLength1);
                valuesForExport.Add(new Tuple<string, string, string>("S1", edgeLength1, comment));
            }
            {

                GetParameterCubeCylinderHopper("EdgeLength2", ref edgeLength2);
                valuesForExport.Add(new Tuple<string, string, string>("S2", edgeLength2, comment));
            }
            {
                string value = "";
                // The third edge length is read with the literal key shown and exported as S3. It
                // is not included in the L1 subtraction.
                GetParameterCubeCylinderHopper("差込み代②", ref value);
                valuesForExport.Add(new Tuple<string, string, string>("S3", value, comment));
            }
            {
                string value = "";
                GetParameterCubeCylinderHopper("Length", ref value);
                valuesForExport.Add(new Tuple<string, string, string>("L", value, comment));
                double len1 = StringConvert.ToDouble(value) - StringConvert.ToDouble(edgeLength1) - StringConvert.ToDouble(edgeLength2);
                // L1 subtracts only S1 and S2 from L and is exported without rounding. For
                // example, 400 - 50 - 50 gives 300.
                valuesForExport.Add(new Tuple<string, string, string>("L1", len1.ToString(), comment));
            }
            bool isRectFirst = GetChainedItem(1).Size.IsRectDuctType();
            var rectPoint = isRectFirst ? GetChainedItem(1).Point : GetChainedItem(2).Point;
            var roundPoint = isRectFirst ? GetChainedItem(2).Point : GetChainedItem(1).Point;
            // O1 and O2 measure each rectangular edge, half of W1 from the rectangle's centre,
            // against the round port's centre point rather than its edge. For example, with
            // aligned centres and W1 = 300, both values are 150.
            double diff = (rectPoint + (chkNormal * first1 * 0.5) - roundPoint).ComponentsOfVector(chkNormal);
            valuesForExport.Add(new Tuple<string, string, string>("O1", Calc.Round(diff).ToString(), comment));
            diff = (rectPoint - (chkNormal * first1 * 0.5) - roundPoint).ComponentsOfVector(-chkNormal);
            valuesForExport.Add(new Tuple<string, string, string>("O2", Calc.Round(diff).ToString(), comment));

            // Z is the shift between the two port centre points along the cross product of port
            // 1's vector and chkNormal, with no half-size offsets.
            var chk = Point.Cross(GetChainedItem(1).Vector, chkNormal);
            double value2 = (GetChainedItem(2).Point - GetChainedItem(1).Point).ComponentsOfVector(chk);
            valuesForExport.Add(new Tuple<string, string, string>("Z", Calc.Round(value2).ToString(), comment));

            GC.KeepAlive(this);
            return valuesForExport;



        }
        /// <summary>
        /// Exports only port 1's width and height as W and H, swapped when IsFabricateDuctSizeSwap
        /// asks for it. Port 2 is not read.
        /// </summary>
        private List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters_EdgeFlange()
        {
            var valuesForExport = new List<Tuple<string, string, string>>();
            string comment = "";
            double v1, v2;
            bool isSwap = IsFabricateDuctSizeSwap();
            v1 = GetChainedItem(1).Size.Value1;
            v2 = GetChainedItem(1).Size.Value2;
            if (isSwap)
            {
                Calc.Swap(ref v1, ref v2);
            }
            double value1;
            {
                value1 = v1;
                valuesForExport.Add(new Tuple<string, string, string>("W", value1.ToString(), comment));
            }
            double value2;
            {
                value2 = v2;
                valuesForExport.Add(new Tuple<string, string, string>("H", value2.ToString(), comment));
            }
            GC.KeepAlive(this);
            return valuesForExport;
        }
        /// <summary>
        /// Produces the same W and H pair as the edge-flange method from port 1's size, using the
        /// same swap rule, and adds no further entries.
        /// </summary>
        private List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters_EdgeWovenWire()
        {
            var valuesForExport = new List<Tuple<string, string, string>>();
            string comment = "";
            double v1, v2;
            bool isSwap = IsFabricateDuctSizeSwap();
            v1 = GetChainedItem(1).Size.Value1;
            v2 = GetChainedItem(1).Size.Value2;
            if (isSwap)
            {
                Calc.Swap(ref v1, ref v2);
            }
            double value1;
            {
                value1 = v1;
                valuesForExport.Add(new Tuple<string, string, string>("W", value1.ToString(), comment));
            }
            double value2;
            {
                value2 = v2;
                valuesForExport.Add(new Tuple<string, string, string>("H", value2.ToString(), comment));
            }
            GC.KeepAlive(this);
            return valuesForExport;

        }
    }
}
