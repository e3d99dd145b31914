/*
 * Builds the list of property IDs shown for a duct joint part, and the resource-folder and pick-up
 * strings used to look up its fabrication data. GetPropertyIDs starts from the base class list and
 * adds size and flange IDs chosen by the part's shape predicates. It then walks an else-if chain
 * in which the first matching joint kind adds its own IDs, adds height or floor IDs, and finally
 * merges in the IDs of external parts. GetExpSelGroup and GetExpSelItem build backslash-separated
 * strings from the part ID, appending either the elbow's turn angle between its first two chained
 * items or the bump hopper variant held in Data[6]; GetExpSelItem also appends each chained item's
 * size values. All three read the same state: the Data array, the chained items and the shape
 * predicates.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ダクトパーツクラス
    /// </summary>
    public partial class DuctJoint : DuctParts, IMeasure, IModifyOnAxis, IDordeNoExport, ISmokeExhaustDiffuser, IIFCExportInsulationThickness
    {
        #region プロパティID取得処理 -------------------------------------------------
        /// <summary>
        /// プロパティのプロパティIDを取得
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // The base list is extended in place, and some IDs added early are removed again later
            // (Route.Duct_W/H for cube-cylinder bump hoppers and for terminals showing a centre
            // line), so the order of the blocks below matters.
            StringCollection names = base.GetPropertyIDs(arg);

            /* ル ー ト   ------------------------------ */
            // ダクトのサイズ
            if (IsCircleElbow() || IsCircleBranch() || IsCircleHopper() || IsCardboardCollar())
            {
                // Circular shapes get one diameter ID. Every other shape gets width and height,
                // including the cube-cylinder bump hopper, which removes them again further down.
                names.Add("Route.Duct_Phi");
            }
            else
            {
                // 長方形ダクト
                names.Add("Route.Duct_W");
                names.Add("Route.Duct_H");
            }


            // ダクトのフランジサイズ
            if (!IsCardboardDuct())
            {
                // Cardboard ducts get no flange IDs at all. Edge flanges and woven-wire edges get
                // Flange_h but not Flange_w; for example, an edge-flange part has Route.Duct_W,
                // Route.Duct_H and Duct.Flange_h at this point.
                if (IsEdgeFlange() == false && IsEdgeWovenWire() == false)
                    names.Add("Duct.Flange_w");
                names.Add("Duct.Flange_h");
            }

            // Only the first kind in this chain whose predicate is true adds its IDs, so a part
            // matching several predicates is described by the earliest one; a new kind must be
            // placed with that in mind.
            if (IsElbow())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Duct.ElbowType_M");
                names.Add("Duct.CurvatureAdjust_R");
                names.Add("Duct.CurveRadiusOfInsideAdjust_R");
                // Data[0] holds the elbow type code as a string. The outside-radius ID is listed
                // only for the RR, SR and LR codes. The cast needs Data[0] to be a string or null,
                // and null matches none of the codes.
                string type = (string)Data[0];
                if (type == "RR" || type == "SR" || type == "LR")
                {
                    names.Add("Duct.CurveRadiusOfOutsideAdjust_R");
                }
                names.Add("Duct.GuideVaneCount");
                names.Add("Duct.DisplayMark");
                names.Add("Duct.MarkTextSize");
                names.Add("Duct.MarkTextColor");
                names.Add("Duct.Angle");
                names.Add("Duct.EdgeLength1Adjust_L1");
                names.Add("Duct.EdgeLength2Adjust_L2");
            }
            else if (IsBranch())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Route.Duct_W3");
                names.Add("Route.Duct_H3");
                names.Add("Duct.Length_L");
                names.Add("Duct.Distribution");
                names.Add("Duct.DistributeSize1_S2");
                names.Add("Duct.DistributeSize_S3");
                names.Add("Duct.BranchAngle");
                names.Add("Duct.CurveRadiusOfInside_RI3");
                names.Add("Duct.LengthX_X3");
                names.Add("Duct.LengthY_Y3");
            }
            else if (IsBranch2())
            {
                // This kind uses combined IDs such as Route.Duct_W_W1 instead of separate W1, W2
                // and W3 entries.
                names.Add("Route.Duct_W_W1");
                names.Add("Route.Duct_H_H1");
                names.Add("Route.Duct_W3_W2");
                names.Add("Route.Duct_H3_H2");
                names.Add("Duct.ElbowType2_M");
                names.Add("Duct.Length_L");
                // The Data[0] type code decides the extra geometry IDs: RR adds an inside radius,
                // SR adds the CX/CY lengths, and any other code adds neither.
                string type2 = (string)Data[0];
                if (type2 == "RR")
                {
                    names.Add("Duct.CurveRadiusOfInside_R2");
                }
                else if (type2 == "SR")
                {
                    names.Add("Duct.LengthCX");
                    names.Add("Duct.LengthCY");
                }
                names.Add("Duct.LengthX_X2");
                names.Add("Duct.LengthY_Y2");
            }
            else if (IsBranch3())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Route.Duct_W3");
                names.Add("Route.Duct_H3");
                names.Add("Duct.Length_L");
                names.Add("Duct.Distribution");
                names.Add("Duct.DistributeSize1_S2");
                names.Add("Duct.DistributeSize_S3");
                names.Add("Duct.CurveRadiusOfInside_RI3");
                names.Add("Duct.LengthX_X3");
                names.Add("Duct.LengthZ_Z3");
            }
            else if (IsSeparater())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Route.Duct_W3");
                names.Add("Route.Duct_H3");
                names.Add("Duct.ElbowType2_M");
                names.Add("Duct.CurveRadiusOfInside1_RI3");
                names.Add("Duct.CurveRadiusOfInside2_RI2");
                // The outside-radius IDs appear when either Data[4] or Data[6] is positive. Both
                // slots must hold boxed doubles, because unboxing null or another type throws.
                // With Data[4] = 0 and Data[6] = 150, both IDs are added.
                if ((double)Data[4] > 0 || (double)Data[6] > 0)
                {
                    names.Add("Duct.CurveRadiusOfOutside1");
                    names.Add("Duct.CurveRadiusOfOutside2");
                }
                names.Add("Duct.Distribution");
                names.Add("Duct.DistributeSize1_S2");
                names.Add("Duct.DistributeSize2_S3");
                names.Add("Duct.Angle1");
                names.Add("Duct.Angle2");
                names.Add("Duct.LengthX1_X3");
                names.Add("Duct.LengthY1_Y3");
                names.Add("Duct.LengthX2_X2");
                names.Add("Duct.LengthY2_Y2");
            }
            else if (IsSeparater2())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Route.Duct_W3");
                names.Add("Route.Duct_H3");
                names.Add("Duct.CurveRadiusOfInside1_RI2");
                names.Add("Duct.CurveRadiusOfInside2_RI3");
                // The rule is the same as for the first separator kind, but it reads Data[3] and
                // Data[5], so the same Data slot holds different values in different joint kinds.
                if ((double)Data[3] > 0 ||
                    (double)Data[5] > 0)
                {
                    names.Add("Duct.CurveRadiusOfOutside1");
                    names.Add("Duct.CurveRadiusOfOutside2");
                }
                names.Add("Duct.Distribution");
                names.Add("Duct.DistributeSize1_S2");
                names.Add("Duct.DistributeSize2_S3");
                names.Add("Duct.Angle1");
                names.Add("Duct.Angle2");
                names.Add("Duct.LengthX1_X2");
                names.Add("Duct.LengthY1_Y2");
                names.Add("Duct.LengthX2_X3");
                names.Add("Duct.LengthZ2_Z3");
                names.Add("Duct.WidthDistribution");
            }
            else if (IsSeparater3())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Route.Duct_W3");
                names.Add("Route.Duct_H3");
                names.Add("Duct.ElbowType2_M");
                names.Add("Duct.Length_L");
                // Inside radii are listed only when the Data[0] code is RR or SR.
                string type3 = (string)Data[0];
                if (type3 == "RR" || type3 == "SR")
                {
                    names.Add("Duct.CurveRadiusOfInside1_R3");
                    names.Add("Duct.CurveRadiusOfInside2_R2");
                }
                names.Add("Duct.LengthY2_Y2");
                names.Add("Duct.LengthY1_Y3");
            }
            else if (IsSeparater4())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Route.Duct_W3");
                names.Add("Route.Duct_H3");
                names.Add("Duct.Length1_L2");
                names.Add("Duct.Length2_L3");
                names.Add("Duct.Distribution");
                names.Add("Duct.DistributeSize1_S2");
                names.Add("Duct.DistributeSize_S3");
                names.Add("Duct.WidthDistribution");
            }
            else if (IsSplitter())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Route.Duct_W3");
                names.Add("Route.Duct_H3");
                names.Add("Route.Duct_W4");
                names.Add("Route.Duct_H4");
                names.Add("Duct.CurveRadiusOfInside1_RI3");
                names.Add("Duct.CurveRadiusOfInside2_RI4");
                names.Add("Duct.Length_L");
                names.Add("Duct.Distribution");
                names.Add("Duct.DistributeSize1_S3");
                names.Add("Duct.DistributeSize2_S4");
                names.Add("Duct.DistributeSize3_S2");
                names.Add("Duct.Angle1");
                names.Add("Duct.Angle2");
                names.Add("Duct.LengthX1_X3");
                names.Add("Duct.LengthY1_Y3");
                names.Add("Duct.LengthX2_X4");
                names.Add("Duct.LengthY2_Y4");
            }
            else if (IsSplitter2())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Route.Duct_W3");
                names.Add("Route.Duct_H3");
                names.Add("Route.Duct_W4");
                names.Add("Route.Duct_H4");
                names.Add("Duct.Curvature");
                names.Add("Duct.Curvature1");
                names.Add("Duct.Curvature2");
                names.Add("Duct.Curvature3");
                names.Add("Duct.Distribution");
                names.Add("Duct.DistributeSize1");
                names.Add("Duct.DistributeSize2");
                names.Add("Duct.Angle1");
                names.Add("Duct.Angle2");
            }
            else if (IsBumpHopper())
            {
                names.Add("Duct.BumpHopperType");
                names.Add("Duct.Length_L1");
                names.Add("Duct.ShortPipeLength_L3");
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_MainW_W2");
                names.Add("Route.Duct_MainH_H2");
            }
            else if (IsCubeCylinderBumpHopper())
            {
                names.Add("Duct.Length_L1");
                names.Add("Route.Duct_Phi");
                names.Add("Route.Duct_Phi_D");
                names.Add("Route.Duct_MainW");
                names.Add("Route.Duct_MainH");
                // Removes the width and height added at the top, because this kind is described by
                // diameters and main-duct sizes. StringCollection.Remove does nothing when the ID
                // is absent.
                names.Remove("Route.Duct_W");
                names.Remove("Route.Duct_H");
                // Each end is checked on its own: chained item 1 drives the ① ID and item 2 drives
                // the ② ID. The ID is added only when that end exists, its size is in the spiral
                // duct category and its InsertTypeName equals the literal compared below.
                if (GetChainedItem(1) != null && GetChainedItem(1).Size != null && GetChainedItem(1).Size.IsSpiralDuctCategory())
                {
                    string strInsertType1 = "オス";
                    // The Contains check keeps the ID from being listed twice when the base list
                    // has already added it.
                    if (GetChainedItem(1).InsertTypeName == strInsertType1 &&
                        !names.Contains("Parts.ParameterWithUnit_差込み代①[mm]"))
                    {
                        names.Add("Parts.ParameterWithUnit_差込み代①[mm]");
                    }
                }
                if (GetChainedItem(2) != null && GetChainedItem(2).Size != null && GetChainedItem(2).Size.IsSpiralDuctCategory())
                {
                    string strInsertType2 = "オス";
                    if (GetChainedItem(2).InsertTypeName == strInsertType2 &&
                        !names.Contains("Parts.ParameterWithUnit_差込み代②[mm]"))
                    {
                        names.Add("Parts.ParameterWithUnit_差込み代②[mm]");
                    }
                }
            }
            else if (IsCubeCylinderHopper())
            {
                names.Add("Duct.Length_L");
                names.Add("Duct.LimitAngle");
                names.Add("Route.Duct_Phi_D2");
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Duct.StraightLength1_L1");
                names.Add("Duct.StraightLength2_L2");
                // Unlike the bump hopper above, this kind only checks that the chained item
                // exists, not its size category, before comparing its insert type.
                if (GetChainedItem(1) != null)
                {
                    string strInsertType1 = "オス";
                    if (GetChainedItem(1).InsertTypeName == strInsertType1 &&
                        !names.Contains("Parts.ParameterWithUnit_差込み代①[mm]"))
                    {
                        names.Add("Parts.ParameterWithUnit_差込み代①[mm]");
                    }
                }
                if (GetChainedItem(2) != null)
                {
                    string strInsertType2 = "オス";
                    if (GetChainedItem(2).InsertTypeName == strInsertType2 &&
                        !names.Contains("Parts.ParameterWithUnit_差込み代②[mm]"))
                    {
                        names.Add("Parts.ParameterWithUnit_差込み代②[mm]");
                    }
                }
            }
            else if (IsHopper())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Duct.Length_L");
                names.Add("Duct.LimitAngle");
                names.Add("Duct.DisplayMark");
                names.Add("Duct.MarkTextSize");
                names.Add("Duct.MarkTextColor");
                names.Add("Duct.StraightLength1_L1");
                names.Add("Duct.StraightLength2_L2");
            }
            else if (IsScurve())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Duct.Length_L");
                names.Add("Duct.Curvature");
                names.Add("Duct.CurvatureMax");
                names.Add("Duct.StraightLength1_L1");
                names.Add("Duct.StraightLength2_L2");
                names.Add("Duct.DisplayMark");
                names.Add("Duct.MarkTextSize");
                names.Add("Duct.MarkTextColor");
            }
            else if (IsScurve2())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Duct.Length_L");
                names.Add("Duct.StraightLength1_L1");
                names.Add("Duct.StraightLength2_L2");
                names.Add("Duct.DisplayMark");
                names.Add("Duct.MarkTextSize");
                names.Add("Duct.MarkTextColor");
            }
            else if (IsEdgeFlange())
            {
                //端末共通
                if (IsShowCenterLine())
                {
                    // When the centre line is shown, the terminal is listed by diameter: the W/H
                    // IDs added at the top are swapped for Route.Duct_Phi.
                    names.Remove("Route.Duct_W");
                    names.Remove("Route.Duct_H");
                    names.Add("Route.Duct_Phi");
                }
                names.Add("Duct.EdgeFlangeDistance");
                names.Add("Duct.EdgeFlangeDistanceScale");
                names.Add("SingleMark.EdgeFlangeSingleDistance");
                names.Add("SingleMark.EdgeFlangeSingleDistanceScale");
            }
            else if (IsEdgeWovenWire())
            {
                //端末共通
                if (IsShowCenterLine())
                {
                    names.Remove("Route.Duct_W");
                    names.Remove("Route.Duct_H");
                    names.Add("Route.Duct_Phi");
                }

                names.Add("Parts.StaticPressureEdgeWovenWireType");
                // The current viewport decides which wire pattern ID is offered: a single view
                // gets the single pattern, anything else gets the double pattern.
                if (IsSingle(CurrentViewportID))
                    names.Add("Duct.WireSinglePattern");
                else
                    names.Add("Duct.WireDoublePattern");

                // Only chained item 1 is checked here, so a woven-wire edge can get at most the ①
                // insertion ID.
                if (GetChainedItem(1) != null)
                {
                    string strInsertType = "オス";
                    if (GetChainedItem(1).InsertTypeName == strInsertType &&
                        !names.Contains("Parts.ParameterWithUnit_差込み代①[mm]"))
                    {
                        names.Add("Parts.ParameterWithUnit_差込み代①[mm]");
                    }
                }
                names.Add("Duct.EdgeFlangeDistance");
                names.Add("Duct.EdgeFlangeDistanceScale");
                names.Add("SingleMark.EdgeFlangeSingleDistance");
                names.Add("SingleMark.EdgeFlangeSingleDistanceScale");

                // The smoke-exhaust area IDs are listed only while that feature is enabled for
                // this part.
                if (IsEnabledSmokeExhaustArea)
                {
                    names.Add("Calculation.SmokeExhaustAreaIDForProperty");
                    names.Add("Calculation.AdjacentSmokeExhaustAreaNames");
                }
            }
            else if (IsCircleElbow())
            {
                // Circle elbows already have Route.Duct_Phi from the size step, so only their
                // geometry IDs are added here.
                names.Add("Duct.CurvatureAdjust");
                names.Add("Duct.Angle");
                names.Add("Duct.EdgeLength1_L1");
                names.Add("Duct.EdgeLength2_L2");
            }
            else if (IsCircleBranch())
            {
                names.Add("Route.Duct_D1");
                names.Add("Route.Duct_D2");
                names.Add("Duct.Length_L");
                names.Add("Duct.StraightLength1_L1");
                names.Add("Duct.StraightLength2_L2");
                names.Add("Duct.Angle");
            }
            else if (IsCircleHopper())
            {
                names.Add("Route.Duct_D1");
                names.Add("Route.Duct_D2");
                names.Add("Duct.Length_L");
                names.Add("Duct.StraightLength1_L1");
                names.Add("Duct.StraightLength2_L2");
            }
            else if (IsCardboardRectBranch())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Duct.CardboardRectLengthX");
                names.Add("Duct.CardboardRectLengthY");
            }
            else if (IsCardboardRectElbow())
            {
                names.Add("Duct.CardboardLength_L1");
                names.Add("Duct.CardboardStraightLength_L2");
            }
            else if (IsCardboardRectSCurve())
            {
                names.Add("Duct.Length_L");
                names.Add("Duct.CardboardStraightLength_L1");
                names.Add("Duct.CardboardAngle");
                names.Add("Duct.DisplayMark");
                names.Add("Duct.MarkTextSize");
                names.Add("Duct.MarkTextColor");
            }
            else if (IsCardboardRectHopper())
            {
                names.Add("Route.Duct_W1");
                names.Add("Route.Duct_H1");
                names.Add("Route.Duct_W2");
                names.Add("Route.Duct_H2");
                names.Add("Duct.Length_L");
                names.Add("Duct.CardboardStraightLength_L1");
                names.Add("Duct.DisplayMark");
                names.Add("Duct.MarkTextSize");
                names.Add("Duct.MarkTextColor");
            }
            else if (IsCardboardRectPolygonHopper())
            {
                // Polygon hoppers add only this second diameter, on top of the W/H IDs from the
                // size step.
                names.Add("Route.Duct_Phi_D2");
            }

            // Circle elbows, circle branches and cardboard collars get no height or floor IDs.
            if (!IsCircleElbow() && !IsCircleBranch() && !IsCardboardCollar())
            {
                // A circle hopper gets floor names and vertical heights only when it is vertical.
                // A horizontal circle hopper gets no height IDs, not even the top/bottom pair from
                // the last branch below.
                if (IsCircleHopper())
                {
                    if (IsVerticalParts())
                    {
                        names.Add("Route.BaseFloorName1_Flow");
                        names.Add("Route.BaseFloorName2_Flow");

                        if (IsVerticalParts())
                        {
                            names.Add("Route.VerticalHeight1_Flow");
                            names.Add("Route.VerticalHeight2_Flow");
                        }
                    }
                }
                else
                {
                    // These kinds list their heights per end, 1 and 2. Vertical parts get vertical
                    // heights; other parts get centre, top and bottom heights for both ends.
                    if (IsElbow() || IsHopper() || IsScurve() || IsScurve2() ||
                        IsCardboardRectElbow() || IsCardboardRectHopper() || IsCardboardRectSCurve() )
                    {
                        names.Add("Route.BaseFloorName1_Flow");
                        names.Add("Route.BaseFloorName2_Flow");

                        if (IsVerticalParts())
                        {
                            names.Add("Route.VerticalHeight1_Flow");
                            names.Add("Route.VerticalHeight2_Flow");
                        }
                        else
                        {
                            names.Add("Route.Height1_Flow");
                            names.Add("Route.Height2_Flow");
                            names.Add("Route.TopHeight1_Flow");
                            names.Add("Route.TopHeight2_Flow");
                            names.Add("Route.BottomHeight1_Flow");
                            names.Add("Route.BottomHeight2_Flow");
                            // Insulation-adjusted heights are added only for a non-zero insulation
                            // thickness, and Calc.IsNearZero treats tiny values as zero. For
                            // example, 0 mm adds none of them and 25 mm adds all six.
                            if (!Calc.IsNearZero(InsulationThickness))
                            {
                                names.Add("Route.TopHeightWithInsulation");
                                names.Add("Route.BottomHeightWithInsulation");
                                names.Add("Route.TopHeight1WithInsulation_Flow");
                                names.Add("Route.TopHeight2WithInsulation_Flow");
                                names.Add("Route.BottomHeight1WithInsulation_Flow");
                                names.Add("Route.BottomHeight2WithInsulation_Flow");
                            }
                        }
                    }
                    else if (IsCubeCylinderHopper() && IsVerticalParts())
                    {
                        // A vertical cube-cylinder hopper gets only the two vertical heights. A
                        // non-vertical one falls through to the single top/bottom pair below.
                        names.Add("Route.VerticalHeight1_Flow");
                        names.Add("Route.VerticalHeight2_Flow");
                    }
                    else
                    {
                        // All remaining kinds, including branches, separators, splitters and
                        // terminals, get one top and one bottom height, plus the insulation
                        // variants when the thickness is non-zero.
                        names.Add("Route.TopHeight");
                        names.Add("Route.BottomHeight");
                        if (!Calc.IsNearZero(InsulationThickness))
                        {
                            names.Add("Route.TopHeightWithInsulation");
                            names.Add("Route.BottomHeightWithInsulation");
                        }
                    }
                }
            }

            // GC.KeepAlive keeps this object reachable up to this point, so it cannot be finalized
            // while the calls above are still running.
            GC.KeepAlive(this);
            // The collected IDs are merged with those of external parts, and the merged collection
            // is what callers receive.
            return UnionExternalPartsPropertyIDs(names);
        }

        #endregion

        #region リソースフォルダ指定文字列取得 ---------------------------------------
        /// <summary>
        /// リソースフォルダ内のバージョンフォルダ指定文字列を取得
        /// </summary>
		/// <returns></returns>
        public override string GetExpSelGroup()
        {
            // パーツ取得
            string valueBranchAngle = PartsID.FolderFullID;

            // エルボ・エルボリテーナー・エルボアングル調整・小径エルボの場合
            if (IsElbow())
            {
                // 取得
                ChainedItem c1 = GetChainedItem(1);
                // The first two chained items are the elbow's ends, and the angle is appended only
                // when both exist; otherwise the plain folder ID is returned. c1's vector is
                // negated before the angle is taken, so dropping that sign would change the folder
                // chosen. The number is appended in its default string form, for example
                // FolderFullID\90 for an angle of 90.
                ChainedItem c2 = GetChainedItem(2);

                // c1, c2がNULLでなければ
                if (c1 != null && c2 != null)
                {
                    // 入射角度変化
                    valueBranchAngle += "\\" + ValleLia.Math.Point.Angle(-c1.Vector, c2.Vector);
                }
            }
            // バンプ性(RectFabricationElementInfoでは、1つの型式が複数パーツ使用する場合にディレクトリを分けて指定)
            else if (IsBumpHopper())
            {
                // For bump hoppers, Data[6] selects a variant subfolder. When it is null the
                // OneSide folder is used, giving FolderFullID\OneSide.
                if (Data[6] == null)
                {
                    valueBranchAngle += "\\OneSide";
                }
                else
                {
                    // When Data[6] is not null it must be a string, or the cast throws.
                    valueBranchAngle += "\\" + (string)Data[6];
                }
            }

            // Keeps this object reachable until the string is complete, as in GetPropertyIDs.
            GC.KeepAlive(this);
            // Kinds other than elbows and bump hoppers get FolderFullID unchanged.
            return valueBranchAngle;
        }
        #endregion

        #region リソースフォルダ内の拾い対象文字列取得 --------------------------------
        /// <summary>
        /// 拾い対象文字列を取得
        /// </summary>
        /// <returns></returns>
        public override string GetExpSelItem()
        {
            // パーツの拾い対象文字列を取得
            string valueBranchAngle = PartsID.FullID;

            // エルボ・エルボリテーナー・エルボアングル調整・小径エルボの場合
            if (IsElbow())
            {
                // 取得
                ChainedItem c1 = GetChainedItem(1);
                // Same elbow angle rule as GetExpSelGroup, but applied to FullID, so the group
                // string and item string for one elbow carry the same angle suffix.
                ChainedItem c2 = GetChainedItem(2);

                // c1, c2がNULLでなければ
                if (c1 != null && c2 != null)
                {
                    // 入射角度変化
                    valueBranchAngle += "\\" + ValleLia.Math.Point.Angle(-c1.Vector, c2.Vector);
                }
            }
            // バンプ性
            else if (IsBumpHopper())
            {
                // Same bump-hopper variant rule as the group string, with OneSide used when
                // Data[6] is null.
                if (Data[6] == null)
                {
                    valueBranchAngle += "\\OneSide";
                }
                else
                {
                    valueBranchAngle += "\\" + (string)Data[6];
                }
            }

            // 強度区分による拾い対象文字列を取得
            foreach (ChainedItem chained in this.ChainedItems.Dictionary.Values)
            {
                // Every non-null chained item adds its size, in the order the dictionary
                // enumerates them, so the size suffix follows that enumeration order rather than
                // any order chosen here.
                if (chained != null)
                {
                    // サイズが長方形であれば
                    if (chained.Size.IsRectDuctType())
                    {
                        // Rectangular sizes add two values and other sizes add one. For example, a
                        // rectangular end with Value1 = 400 and Value2 = 300 followed by a round
                        // end with Value1 = 200 appends \400\300\200 after any angle or variant
                        // suffix.
                        valueBranchAngle += "\\" + chained.Size.Value1;
                        valueBranchAngle += "\\" + chained.Size.Value2;
                    }
                    else
                    {
                        // A non-rectangular size contributes only Value1.
                        valueBranchAngle += "\\" + chained.Size.Value1;
                    }
                }
            }
            // Keeps this object reachable until all chained items have been read.
            GC.KeepAlive(this);
            // The result combines the part's FullID, the optional angle or variant suffix, and the
            // size values of every chained item.
            return valueBranchAngle;
        }
        #endregion
    }
}
