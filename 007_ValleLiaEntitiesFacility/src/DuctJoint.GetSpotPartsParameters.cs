/*
 * Builds a SettingsProvider of parameters for a duct joint by finding which fitting kind the joint
 * is and copying that kind's stored parameters into it under output keys. A T16 flag is written
 * first when it applies. After that, a single else-if chain picks at most one fitting kind, so
 * only that kind's keys are read. Most values pass through unchanged as strings, but some are
 * renamed, swapped between width and height or between the two straight lengths, or taken from
 * geometry. Besides the parameter reads, Branch3 and Separater2 use items, the cube-cylinder
 * hopper and edge kinds use ChainedItem, and the bump hopper uses IsSizeSwap.
 */
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>ダクトの継ぎ手のクラス</summary>
    public partial class DuctJoint : DuctParts, IMeasure, IModifyOnAxis, IDordeNoExport, ISmokeExhaustDiffuser, 
        IIFCExportInsulationThickness
    {
        /// <summary>
        /// Returns a new provider on each call. A key appears only when GetParameter reports its
        /// parameter as found, so callers must treat every key as optional. If the joint matches
        /// none of the kinds below and IsUseT16 is false, the returned provider is empty.
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters()
        {
            SettingsProvider p = new SettingsProvider();
            string v = null;
            // v is one scratch buffer shared by every GetParameter call below. It is written to p
            // only inside an if whose GetParameter call returned true, so a value left from an
            // earlier read is never written under a later key.
            v = "";

            // The T16 check stands apart from the chain below, so the T16 flag can be written
            // alongside any one kind's parameters. It is stored with SetBool, while every other
            // value in this method is stored as a string.
            if (IsUseT16())
            {
                string key = "T16";
                p.SetBool(key, T16);
            }
            // Only the first predicate in this chain that matches contributes keys, so a joint
            // matching more than one predicate gets only the earliest block's parameters, and
            // reordering the checks changes the output.
            if (IsElbow())
            {
                // Dimensions are read under FixedSizePropertyKey followed by the dimension name
                // but written under the bare name. For example, the read key FixedSizePropertyKey
                // + "Duct_W1" becomes the output key "Duct_W1".
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_H2", v);
                // The stored name and the output name differ here: the CurvatureAdjust parameter
                // is published as Curvature. The circle elbow case further down repeats this
                // mapping.
                if (GetParameter("CurvatureAdjust", ref v))
                    p.SetString("Curvature", v);
                if (GetParameter("CurveRadiusOfInside", ref v))
                    p.SetString("CurveRadiusOfInside", v);
                if (GetParameter("CurveRadiusOfOutside", ref v))
                    p.SetString("CurveRadiusOfOutside", v);
                if (GetParameter("CurveRadiusOfInsideAdjust", ref v))
                    p.SetString("CurveRadiusOfInsideAdjust", v);
                if (GetParameter("CurveRadiusOfOutsideAdjust", ref v))
                    p.SetString("CurveRadiusOfOutsideAdjust", v);
                // The elbow keeps ElbowType under its own name, while several later kinds publish
                // their ElbowType2 parameter under this same ElbowType key.
                if (GetParameter("ElbowType", ref v))
                    p.SetString("ElbowType", v);
                if (GetParameter("EdgeLength1", ref v))
                    p.SetString("EdgeLength1", v);
                if (GetParameter("EdgeLength2", ref v))
                    p.SetString("EdgeLength2", v);
                if (GetParameter("GuideVaneCount", ref v))
                    p.SetString("GuideVaneCount", v);
                if (GetParameter("DisplayMark", ref v))
                    p.SetString("DisplayMark", v);
                if (GetParameter("MarkTextSize", ref v))
                    p.SetString("MarkTextSize", v);
                if (GetParameter("MarkTextColor", ref v))
                    p.SetString("MarkTextColor", v);
                // Haiti is passed through under its own name, like the mark settings before it.
                if (GetParameter("Haiti", ref v))
                    p.SetString("Haiti", v);
            }
            else if (IsBranch())
            {
                // Branch keeps all three ends' widths and heights under matching keys and adds
                // length, distribution and curve-radius settings.
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W3", ref v))
                    p.SetString("Duct_W3", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H3", ref v))
                    p.SetString("Duct_H3", v);
                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
                if (GetParameter("DistributeSize", ref v))
                    p.SetString("DistributeSize", v);
                if (GetParameter("Distribution", ref v))
                    p.SetString("Distribution", v);
                // Branch publishes a single CurveRadiusOfInside, while the separator and splitter
                // kinds use numbered radii.
                if (GetParameter("CurveRadiusOfInside", ref v))
                    p.SetString("CurveRadiusOfInside", v);
                if (GetParameter("LengthX", ref v))
                    p.SetString("LengthX", v);
                if (GetParameter("LengthY", ref v))
                    p.SetString("LengthY", v);
            }
            else if(IsBranch2())
            {
                // Branch2 publishes only two ends. The third end's stored dimensions, W3 and H3,
                // come out as Duct_W2 and Duct_H2, and the stored W2 and H2 are not read at all.
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W3", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H3", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
                if (GetParameter("CurveRadiusOfInside", ref v))
                    p.SetString("CurveRadiusOfInside", v);
                if (GetParameter("LengthX", ref v))
                    p.SetString("LengthX", v);
                if (GetParameter("LengthY", ref v))
                    p.SetString("LengthY", v);
                if (GetParameter("LengthCX", ref v))
                    p.SetString("LengthCX", v);
                if (GetParameter("LengthCY", ref v))
                    p.SetString("LengthCY", v);
                // ElbowType2 is published under the ElbowType key, so consumers see one name
                // whichever stored parameter fed it.
                if (GetParameter("ElbowType2", ref v))
                    p.SetString("ElbowType", v);
            }
            else if (IsBranch3())
            {
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W3", ref v))
                    p.SetString("Duct_W3", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H3", ref v))
                    p.SetString("Duct_H3", v);
                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
                if (GetParameter("DistributeSize", ref v))
                    p.SetString("DistributeSize", v);
                if (GetParameter("Distribution", ref v))
                    p.SetString("Distribution", v);
                if (GetParameter("CurveRadiusOfInside", ref v))
                    p.SetString("CurveRadiusOfInside", v);
                if (GetParameter("LengthX", ref v))
                    p.SetString("LengthX", v);
                // Branch3 reads LengthZ where Branch and Branch2 read LengthY.
                if (GetParameter("LengthZ", ref v))
                    p.SetString("LengthZ", v);

                // Beyond the stored values, Branch3 sets a flag from geometry. The test is skipped
                // entirely when items[3] is null, leaving the flag key absent.
                if (items[3] != null)
                {
                    Point normal = base.Normal;
                    Point basepoint = this.BasePoint;
                    // The offset from the joint's BasePoint to items[3].Point is measured against
                    // the joint's Normal through ComponentsOfVector, and only the sign of the
                    // result matters.
                    Point vector = items[3].Point - basepoint;
                    double w = vector.ComponentsOfVector(normal);
                    // The test is strict. For example, w = -3.0 writes 枝角度 = "1", while w = 0 or w
                    // = 2.0 leaves the key absent rather than writing another value.
                    if (w < 0)
                    {
                        p.SetString("枝角度", "1");
                    }
                }
            }
            else if (IsSeparater())
            {
                // Separater publishes three ends' dimensions, two curve radii and two X/Y length
                // pairs.
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W3", ref v))
                    p.SetString("Duct_W3", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H3", ref v))
                    p.SetString("Duct_H3", v);
                if (GetParameter("CurveRadiusOfInside1", ref v))
                    p.SetString("CurveRadiusOfInside1", v);
                if (GetParameter("CurveRadiusOfInside2", ref v))
                    p.SetString("CurveRadiusOfInside2", v);
                if (GetParameter("LengthX1", ref v))
                    p.SetString("LengthX1", v);
                if (GetParameter("LengthY1", ref v))
                    p.SetString("LengthY1", v);
                if (GetParameter("LengthX2", ref v))
                    p.SetString("LengthX2", v);
                if (GetParameter("LengthY2", ref v))
                    p.SetString("LengthY2", v);
                // Two renames happen here: ElbowType2 becomes ElbowType, and DistributeSize2
                // becomes DistributeSize, while Distribution keeps its name.
                if (GetParameter("ElbowType2", ref v))
                    p.SetString("ElbowType", v);
                if (GetParameter("DistributeSize2", ref v))
                    p.SetString("DistributeSize", v);
                if (GetParameter("Distribution", ref v))
                    p.SetString("Distribution", v);
            }
            else if (IsSeparater2())
            {
                // Separater2 repeats Separater's dimension reads but uses LengthZ2 for the second
                // pair. It publishes DistributeSize1, not DistributeSize2, as DistributeSize, and
                // it adds WidthDistribution.
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W3", ref v))
                    p.SetString("Duct_W3", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H3", ref v))
                    p.SetString("Duct_H3", v);
                if (GetParameter("CurveRadiusOfInside1", ref v))
                    p.SetString("CurveRadiusOfInside1", v);
                if (GetParameter("CurveRadiusOfInside2", ref v))
                    p.SetString("CurveRadiusOfInside2", v);
                if (GetParameter("LengthX1", ref v))
                    p.SetString("LengthX1", v);
                if (GetParameter("LengthY1", ref v))
                    p.SetString("LengthY1", v);
                if (GetParameter("LengthX2", ref v))
                    p.SetString("LengthX2", v);
                if (GetParameter("LengthZ2", ref v))
                    p.SetString("LengthZ2", v);
                if (GetParameter("DistributeSize1", ref v))
                    p.SetString("DistributeSize", v);
                if (GetParameter("Distribution", ref v))
                    p.SetString("Distribution", v);
                if (GetParameter("WidthDistribution", ref v))
                    p.SetString("WidthDistribution", v);
                // Here the flag comes from a direction rather than a point offset. The joint's
                // YVector is measured against items[2].Vector, and, as in Branch3, only a negative
                // result writes 枝角度 = "1". A null items[2] skips the test.
                if (items[2] != null)
                {
                    Point ypos = base.YVector;
                    Point normal = items[2].Vector;
                    double w = ypos.ComponentsOfVector(normal);
                    if (w < 0)
                    {
                        p.SetString("枝角度", "1");
                    }
                }
            }
            else if (IsSeparater3())
            {
                // Separater3 uses a single Length with two Y lengths and two curve radii, and
                // ElbowType2 again maps to ElbowType.
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W3", ref v))
                    p.SetString("Duct_W3", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H3", ref v))
                    p.SetString("Duct_H3", v);
                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
                if (GetParameter("LengthY1", ref v))
                    p.SetString("LengthY1", v);
                if (GetParameter("LengthY2", ref v))
                    p.SetString("LengthY2", v);
                if (GetParameter("CurveRadiusOfInside1", ref v))
                    p.SetString("CurveRadiusOfInside1", v);
                if (GetParameter("CurveRadiusOfInside2", ref v))
                    p.SetString("CurveRadiusOfInside2", v);
                if (GetParameter("ElbowType2", ref v))
                    p.SetString("ElbowType", v);
            }
            else if (IsSeparater4())
            {
                // Separater4 carries two separate lengths, Length1 and Length2, instead of X/Y
                // pairs, and publishes WidthDistribution like Separater2.
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W3", ref v))
                    p.SetString("Duct_W3", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H3", ref v))
                    p.SetString("Duct_H3", v);
                if (GetParameter("Length1", ref v))
                    p.SetString("Length1", v);
                if (GetParameter("Length2", ref v))
                    p.SetString("Length2", v);
                if (GetParameter("DistributeSize", ref v))
                    p.SetString("DistributeSize", v);
                if (GetParameter("Distribution", ref v))
                    p.SetString("Distribution", v);
                if (GetParameter("WidthDistribution", ref v))
                    p.SetString("WidthDistribution", v);
            }
            else if (IsSplitter())
            {
                // Splitter is the only kind that reads a fourth end (W4, H4). Unlike Separater and
                // Separater2, it keeps DistributeSize1 and DistributeSize2 under their own names.
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W3", ref v))
                    p.SetString("Duct_W3", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W4", ref v))
                    p.SetString("Duct_W4", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H3", ref v))
                    p.SetString("Duct_H3", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H4", ref v))
                    p.SetString("Duct_H4", v);
                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
                if (GetParameter("CurveRadiusOfInside1", ref v))
                    p.SetString("CurveRadiusOfInside1", v);
                if (GetParameter("CurveRadiusOfInside2", ref v))
                    p.SetString("CurveRadiusOfInside2", v);
                if (GetParameter("LengthX1", ref v))
                    p.SetString("LengthX1", v);
                if (GetParameter("LengthY1", ref v))
                    p.SetString("LengthY1", v);
                if (GetParameter("LengthX2", ref v))
                    p.SetString("LengthX2", v);
                if (GetParameter("LengthY2", ref v))
                    p.SetString("LengthY2", v);
                if (GetParameter("DistributeSize1", ref v))
                    p.SetString("DistributeSize1", v);
                if (GetParameter("DistributeSize2", ref v))
                    p.SetString("DistributeSize2", v);
                if (GetParameter("Distribution", ref v))
                    p.SetString("Distribution", v);
            }
            else if (IsScurve())
            {
                // Scurve swaps width and height on output. Stored H1 and H2 are published as
                // Duct_W1 and Duct_W2, and stored W1 and W2 as Duct_H1 and Duct_H2. For example, a
                // stored W1 of "300" and H1 of "200" come out as Duct_W1 = "200" and Duct_H1 =
                // "300".
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
                if (GetParameter("StraightLength1", ref v))
                    p.SetString("StraightLength1", v);
                if (GetParameter("StraightLength2", ref v))
                    p.SetString("StraightLength2", v);
                if (GetParameter("DisplayMark", ref v))
                    p.SetString("DisplayMark", v);
                if (GetParameter("MarkTextSize", ref v))
                    p.SetString("MarkTextSize", v);
                if (GetParameter("MarkTextColor", ref v))
                    p.SetString("MarkTextColor", v);
                // StraightNormalOnPlane is read only in this Scurve block.
                if (GetParameter("StraightNormalOnPlane", ref v))
                    p.SetString("StraightNormalOnPlane", v);
            }
            else if (IsScurve2())
            {
                // Unlike Scurve, Scurve2 keeps width and height unswapped. It publishes
                // StraightLength1 and StraightLength2 under the shorter keys Length1 and Length2.
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
                if (GetParameter("StraightLength1", ref v))
                    p.SetString("Length1", v);
                if (GetParameter("StraightLength2", ref v))
                    p.SetString("Length2", v);
            }
            else if (IsHopper())
            {
                // 形状 is written before any read and whatever the reads return, so this hopper's
                // provider always carries Rect even when no dimension is found.
                p.SetString("形状", "Rect");
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
                if (GetParameter("StraightLength1", ref v))
                    p.SetString("StraightLength1", v);
                if (GetParameter("StraightLength2", ref v))
                    p.SetString("StraightLength2", v);
                if (GetParameter("DisplayMark", ref v))
                    p.SetString("DisplayMark", v);
                if (GetParameter("MarkTextSize", ref v))
                    p.SetString("MarkTextSize", v);
                if (GetParameter("MarkTextColor", ref v))
                    p.SetString("MarkTextColor", v);
            }
            else if (IsCubeCylinderHopper())
            {
                // The cube-cylinder hopper sets 形状 to RectCircle and publishes one rectangular end
                // (W, H) and one round end (Phi), both without numbers.
                p.SetString("形状", "RectCircle");
                if (GetParameter(FixedSizePropertyKey + "Duct_W", ref v))
                    p.SetString("Duct_W", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H", ref v))
                    p.SetString("Duct_H", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_Phi", ref v))
                    p.SetString("Duct_Phi", v);
                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
                // ChainedItem is copied to a local so that the null check and the size check both
                // use the same value.
                var chainedItem = ChainedItem;
                // When a chained item exists and its size is not a rectangular duct type, the
                // straight lengths are published crosswise: StraightLength1 is written as
                // StraightLength2, and the reverse. A null ChainedItem falls to the else branch.
                if (chainedItem != null && !chainedItem.Size.IsRectDuctType())
                {
                    if (GetParameter("StraightLength1", ref v))
                        p.SetString("StraightLength2", v);
                    if (GetParameter("StraightLength2", ref v))
                        p.SetString("StraightLength1", v);
                }
                else
                {
                    // Without a round chained item, the straight lengths keep their stored names.
                    if (GetParameter("StraightLength1", ref v))
                        p.SetString("StraightLength1", v);
                    if (GetParameter("StraightLength2", ref v))
                        p.SetString("StraightLength2", v);
                }

            }
            else if (IsBumpHopper())
            {
                // The bump hopper also writes 形状 = Rect up front. It publishes the W/H end as
                // Duct_W1/Duct_H1 and the MainW/MainH end as Duct_W2/Duct_H2.
                p.SetString("形状", "Rect");
                // When IsSizeSwap is true, each end's width and height trade places: stored H
                // feeds Duct_W1, stored W feeds Duct_H1, and likewise MainH and MainW for the
                // second end.
                if (IsSizeSwap())
                {
                    if (GetParameter(FixedSizePropertyKey + "Duct_H", ref v))
                        p.SetString("Duct_W1", v);
                    if (GetParameter(FixedSizePropertyKey + "Duct_W", ref v))
                        p.SetString("Duct_H1", v);
                    if (GetParameter(FixedSizePropertyKey + "Duct_MainH", ref v))
                        p.SetString("Duct_W2", v);
                    if (GetParameter(FixedSizePropertyKey + "Duct_MainW", ref v))
                        p.SetString("Duct_H2", v);
                }
                else
                {
                    // Without the swap, stored W/H and MainW/MainH map straight onto the numbered
                    // keys.
                    if (GetParameter(FixedSizePropertyKey + "Duct_W", ref v))
                        p.SetString("Duct_W1", v);
                    if (GetParameter(FixedSizePropertyKey + "Duct_H", ref v))
                        p.SetString("Duct_H1", v);
                    if (GetParameter(FixedSizePropertyKey + "Duct_MainW", ref v))
                        p.SetString("Duct_W2", v);
                    if (GetParameter(FixedSizePropertyKey + "Duct_MainH", ref v))
                        p.SetString("Duct_H2", v);
                }

                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
                // Tumor and ShortPipeLength pass through under their own names, and Tumor is also
                // read by the cube-cylinder bump hopper.
                if (GetParameter("Tumor", ref v))
                    p.SetString("Tumor", v);
                if (GetParameter("ShortPipeLength", ref v))
                    p.SetString("ShortPipeLength", v);
                // The else pairs with the inner if, so BumpHopperType is written only when the
                // parameter is found. The stored text becomes a bool string: exactly "OneSide"
                // gives "True", and any other found value gives "False".
                if (GetParameter("BumpHopperType", ref v))
                    if (v == "OneSide")
                        p.SetString("BumpHopperType", (true).ToString());
                    else
                        p.SetString("BumpHopperType", (false).ToString());
            }
            else if (IsCubeCylinderBumpHopper())
            {
                // The cube-cylinder bump hopper publishes its main rectangular end under the
                // unnumbered keys Duct_W and Duct_H and its round end as Duct_Phi. It has no
                // size-swap or straight-length handling.
                p.SetString("形状", "RectCircle");
                if (GetParameter(FixedSizePropertyKey + "Duct_Phi", ref v))
                    p.SetString("Duct_Phi", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_MainW", ref v))
                    p.SetString("Duct_W", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_MainH", ref v))
                    p.SetString("Duct_H", v);
                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
                if (GetParameter("Tumor", ref v))
                    p.SetString("Tumor", v);
            }
            else if (IsEdgeFlange())
            {
                // The end shape follows the chained item: a rectangular-type chained item gives
                // Rect with width and height, while anything else, a null ChainedItem included,
                // gives Circle with only Duct_Phi.
                var chainedItem = ChainedItem;
                if (chainedItem != null && chainedItem.Size.IsRectDuctType())
                {
                    p.SetString("形状", "Rect");
                    if (GetParameter(FixedSizePropertyKey + "Duct_W", ref v))
                        p.SetString("Duct_W", v);
                    if (GetParameter(FixedSizePropertyKey + "Duct_H", ref v))
                        p.SetString("Duct_H", v);
                }
                else
                {
                    p.SetString("形状", "Circle");
                    if (GetParameter(FixedSizePropertyKey + "Duct_Phi", ref v))
                        p.SetString("Duct_Phi", v);
                }
            }
            else if (IsEdgeWovenWire())
            {
                // The shape choice here uses the same rule as the edge flange above.
                var chainedItem = ChainedItem;
                if (chainedItem != null && chainedItem.Size.IsRectDuctType())
                {
                    p.SetString("形状", "Rect");
                    if (GetParameter(FixedSizePropertyKey + "Duct_W", ref v))
                        p.SetString("Duct_W", v);
                    if (GetParameter(FixedSizePropertyKey + "Duct_H", ref v))
                        p.SetString("Duct_H", v);
                }
                else
                {
                    p.SetString("形状", "Circle");
                    if (GetParameter(FixedSizePropertyKey + "Duct_Phi", ref v))
                        p.SetString("Duct_Phi", v);
                }
                // The woven-wire type is read after the shape block, so it is published for
                // rectangular and round ends alike.
                if (GetParameter("StaticPressureEdgeWovenWireType", ref v))
                    p.SetString("StaticPressureEdgeWovenWireType", v);
            }
            else if (this.IsCircleElbow())
            {
                // The circle elbow publishes a single diameter and, as in the rectangular elbow,
                // maps CurvatureAdjust to the Curvature key.
                if (GetParameter(FixedSizePropertyKey + "Duct_D1", ref v))
                    p.SetString("Duct_D1", v);
                if (GetParameter("EdgeLength1", ref v))
                    p.SetString("EdgeLength1", v);
                if (GetParameter("EdgeLength2", ref v))
                    p.SetString("EdgeLength2", v);
                if (GetParameter("CurvatureAdjust", ref v))
                    p.SetString("Curvature", v);
            }
            else if (this.IsCircleBranch())
            {
                // The circle branch publishes two diameters, both straight lengths, the overall
                // length and Angle, all under their stored names.
                if (GetParameter(FixedSizePropertyKey + "Duct_D1", ref v))
                    p.SetString("Duct_D1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_D2", ref v))
                    p.SetString("Duct_D2", v);
                if (GetParameter("StraightLength1", ref v))
                    p.SetString("StraightLength1", v);
                if (GetParameter("StraightLength2", ref v))
                    p.SetString("StraightLength2", v);
                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
                if (GetParameter("Angle", ref v))
                    p.SetString("Angle", v);
            }
            else if (this.IsCircleHopper())
            {
                // The circle hopper reads its diameter and straight length one end at a time, and
                // each goes under its stored name.
                if (GetParameter(FixedSizePropertyKey + "Duct_D1", ref v))
                    p.SetString("Duct_D1", v);
                if (GetParameter("StraightLength1", ref v))
                    p.SetString("StraightLength1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_D2", ref v))
                    p.SetString("Duct_D2", v);
                if (GetParameter("StraightLength2", ref v))
                    p.SetString("StraightLength2", v);
                if (GetParameter("Length", ref v))
                    p.SetString("Length", v);
            }
            else if (this.IsCardboardRectBranch())
            {
                // The cardboard branch reads its lengths from CardboardRectLengthX and
                // CardboardRectLengthY and publishes them under the LengthX and LengthY keys that
                // the other branch kinds use.
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter("CardboardRectLengthX", ref v))
                    p.SetString("LengthX", v);
                if (GetParameter("CardboardRectLengthY", ref v))
                    p.SetString("LengthY", v);
            }
            else if (this.IsCardboardRectEdgeFlange())
            {
                // The cardboard edge flange publishes only width and height and writes no 形状 key,
                // unlike the edge flange case above.
                if (GetParameter(FixedSizePropertyKey + "Duct_W", ref v))
                    p.SetString("Duct_W", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H", ref v))
                    p.SetString("Duct_H", v);
            }
            else if (this.IsCardboardRectElbow())
            {
                if (GetParameter(FixedSizePropertyKey + "Duct_W", ref v))
                    p.SetString("Duct_W", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H", ref v))
                    p.SetString("Duct_H", v);
                // The cardboard elbow maps CardboardLength_L1 and CardboardStraightLength_L2 onto
                // the StraightLength1 and StraightLength2 keys.
                if (GetParameter("CardboardLength_L1", ref v))
                    p.SetString("StraightLength1", v);
                if (GetParameter("CardboardStraightLength_L2", ref v))
                    p.SetString("StraightLength2", v);
            }
            else if (this.IsCardboardRectSCurve())
            {
                // The cardboard S-curve swaps width and height as Scurve does. Unlike most kinds,
                // it reads every parameter, Length, the offsets and the angle included, under the
                // FixedSizePropertyKey prefix, and it publishes Length as CardboardLength.
                if (GetParameter(FixedSizePropertyKey + "Duct_H", ref v))
                    p.SetString("Duct_W", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W", ref v))
                    p.SetString("Duct_H", v);
                if (GetParameter(FixedSizePropertyKey + "Length", ref v))
                    p.SetString("CardboardLength", v);
                if (GetParameter(FixedSizePropertyKey + "CardboardStraightLength_L1", ref v))
                    p.SetString("StraightLength1", v);
                if (GetParameter(FixedSizePropertyKey + "OffsetY_Ctrl", ref v))
                    p.SetString("OffsetY_Ctrl", v);
                if (GetParameter(FixedSizePropertyKey + "OffsetZ_Ctrl", ref v))
                    p.SetString("OffsetZ_Ctrl", v);
                if (GetParameter(FixedSizePropertyKey + "CardboardAngle", ref v))
                    p.SetString("CardboardAngle", v);
            }
            else if (this.IsCardboardRectHopper())
            {
                // The cardboard hopper likewise prefixes its Length and StraightLength reads with
                // FixedSizePropertyKey but publishes them under their plain names.
                if (GetParameter(FixedSizePropertyKey + "Duct_W1", ref v))
                    p.SetString("Duct_W1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H1", ref v))
                    p.SetString("Duct_H1", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_W2", ref v))
                    p.SetString("Duct_W2", v);
                if (GetParameter(FixedSizePropertyKey + "Duct_H2", ref v))
                    p.SetString("Duct_H2", v);
                if (GetParameter(FixedSizePropertyKey + "Length", ref v))
                    p.SetString("Length", v);
                if (GetParameter(FixedSizePropertyKey + "StraightLength", ref v))
                    p.SetString("StraightLength", v);
            }

            // GC.KeepAlive keeps this instance reachable by the garbage collector until this
            // point, after all the reads above have run. It does not change p.
            GC.KeepAlive(this);
            return p;
        }

    }

}
