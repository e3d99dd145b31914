/*
 * Works out pressure-loss entries for a duct joint during a static pressure calculation and
 * adjusts how the joint is drawn and treated. GetStaticPressureResults first lets the base class
 * fill the results, then looks at the node's shape: elbow, tee, S-pipe, cross or B. For each shape
 * it reads loss-coefficient tables from Application.CalculationTables, keyed by shape, angle,
 * velocity, air-volume or area ratios, and adds one result. The other overrides decide drawing
 * behaviour: symbol sizing, moving end arcs in the search lines for loose flanges or mutation
 * lengths, and whether destination options or T16 apply. They read the joint's chained items, its
 * PartsID/EntityType and the application settings.
 */
using System;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using EllipseArc = ValleLia.Primitives.EllipseArc;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Joint : FacilityEntity, IDordeNoExport, IYFabricateListUpForValveJoint
    {
        /// <summary>
        /// Adds at most one joint result to results, built by CreatePressureResult for node, and
        /// returns true on every path. Tees and crosses pick their port pair from beforeNode and
        /// nextNode and take the flow direction from the neighbours on ports 3/4 and from
        /// reverseFlow. If no table or no usable ratio is found, no coefficient is written here,
        /// and the result keeps whatever CreatePressureResult gave it.
        /// </summary>
        public override bool GetStaticPressureResults(ContainerNode node, ContainerNode beforeNode, ContainerNode nextNode, bool reverseFlow, StaticPressureResults results)
        {
            // The base call runs first so results already hold the base entries. Only after that
            // is ObjectType overwritten and this joint's own entry appended.
            base.GetStaticPressureResults(node, beforeNode, nextNode, reverseFlow, results);
            results.ObjectType = StaticPressureResults.ObjectTypes.Joint;
            string keyTmp = "StaticSettings.Facility.Calculation.UseCircleSize";
            // This setting, on by default, is passed into every GetAirVelocity call below. It
            // therefore affects all velocity and air-volume ratios used for the tee and cross
            // lookups.
            bool blnOrigin = Application.Settings.GetBoolean(keyTmp, true);
            string temp;

            // For question parts, the method returns straight after the base call and the
            // ObjectType assignment, so no joint result is added.
            if (IsQuestionParts())
            {
                return true;
            }
            else if (node.IsShapeL())
            {
                StaticPressureResult p = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
                // An elbow is reported at a single spot: its start and end rubber points are both
                // the node's origin point.
                p.RubberS = node?.Movement.OrignPoint ?? default;
                p.RubberE = node?.Movement.OrignPoint ?? default;

                p.ResultType = StaticPressureResult.ResultTypes.Joint;
                p.ObjectName = "円形ベンド";
                p.D = StringConvert.ToDouble(PartsItemID);
                SetRemarkAtElbowForStaticPressure(node, p);

                // The table key is put together from pieces. It starts as "SpiralElbow", or
                // "VentPipeElbow" for PipeDuctJoint entities. For a spiral shrimp bend whose
                // ShapeType is "L-90" or "L-45", "Shrimp90" or "Shrimp45" is appended. Example: a
                // PipeDuctJoint shrimp bend with ShapeType "L-45" looks up
                // "VentPipeElbowShrimp45". Any other angle keeps the plain key.
                keyTmp = "SpiralElbow";
                temp = "Facility.Joint.PipeDuctJoint";
                if (EntityType == temp)
                {
                    keyTmp = "VentPipeElbow";
                }
                if (PartsID.IsSpiralShrimpBend())
                {
                    temp = "L-90";
                    if (node.ShapeType == temp)
                    {
                        keyTmp += "Shrimp90";
                    }
                    else
                    {
                        temp = "L-45";
                        if (node.ShapeType == temp)
                        {
                            keyTmp += "Shrimp45";
                        }
                    }
                }
                double remaksPrefix = 0;
                // GetTableByShapeKey also writes into remaksPrefix through the ref parameter. That
                // value becomes the first lookup argument for the two-argument table path further
                // down.
                PressureLossCoefficientTable t = Application.CalculationTables
                    .PressureLossCoefficients.GetTableByShapeKey(keyTmp, ref remaksPrefix);
                if (t != null)
                {
                    // Sets the bend's size factor from SeparateType: "LL" gives 1.5, "LLL" gives
                    // 2.0, and anything else, including null, gives 1.0. The factor is the lookup
                    // input for both table kinds and scales the radius remark.
                    double dblSingleSize = 1.0;
                    temp = "LL";
                    if (SeparateType == temp)
                    {
                        dblSingleSize = 1.5;
                    }
                    else
                    {
                        temp = "LLL";
                        if (SeparateType == temp)
                        {
                            dblSingleSize = 2.0;
                        }
                    }

                    double value = 0;
                    temp = "CircleElbow_Zeta_Prime";
                    // The circular-elbow table is a two-step product. First the zeta value is
                    // looked up at the size factor. Then it is multiplied by the K_Theta value for
                    // the bend angle. If the first lookup fails, the later multiplication works on
                    // whatever Coefficient already held.
                    if (t.Name == temp)
                    {
                        if (t.GetNearValue(dblSingleSize, ref value))
                        {
                            p.Coefficient = value;
                        }

                        temp = "CircleElbow_K_Theta";
                        t = Application.CalculationTables.PressureLossCoefficients[temp];
                        if (t != null)
                        {
                            string elbow = "90.0";

                            if (!string.IsNullOrEmpty(node.ShapeType))
                            {
                                // The angle comes from ShapeType with the "L-" prefix removed, so
                                // "L-45" becomes "45". An empty or null ShapeType keeps the
                                // default "90.0".
                                elbow = node.ShapeType.Replace("L-", "");
                            }

                            double angle = StringConvert.ToDouble(elbow);
                            if (angle == 0)
                            {
                                angle = 90;
                            }

                            if (t.GetNearValue(angle, ref value))
                            {
                                p.Coefficient *= value;
                            }
                        }
                    }
                    else
                    {
                        // The radius remark is the inside size of chained item 1 times the size
                        // factor. Example: inside 200 with "LL" gives "R=300". When chained item 1
                        // is missing, the remark set by SetRemarkAtElbowForStaticPressure is left
                        // as it is.
                        if (get_ChainedItem(1) != null)
                        {
                            double dblWidthInside = get_ChainedItem(1).Size.Inside;
                            p.Remark = "R=" + (dblWidthInside * dblSingleSize);
                        }

                        if (t.GetNearValue(remaksPrefix, dblSingleSize, ref value))
                        {
                            p.Coefficient = value;
                        }

                        ValueList rem = Application.ValueLists["CalculationLossCoefficientsRemarks"];
                        // If the shape key has a table allocation, the remark gets that
                        // allocation's display name from the remarks value list, then a space, in
                        // front of it. Example: name "N" and remark "R=300" give "N R=300".
                        string alloc = Application.CalculationTables.PressureLossCoefficients.TableAllocation[keyTmp];
                        if (!string.IsNullOrEmpty(alloc))
                        {
                            string alloc2 = " ";
                            p.Remark = rem.get_NameOfValue(alloc) + alloc2 + p.Remark;
                        }
                    }
                }
                results.Add(p);
            }
            else if (node.IsShapeT())
            {
                PressureLossCoefficientTable t;
                StaticPressureResult h = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
                h.RubberS = node?.Movement.OrignPoint ?? default;
                h.RubberE = node?.Movement.OrignPoint ?? default;

                h.ResultType = StaticPressureResult.ResultTypes.Joint;
                //流れの方向取得
                bool boolFlow = false;
                // Flow direction for a tee: boolFlow becomes true, meaning the merge branch, only
                // when the port-3 side has a node and that node is not the parent of this node.
                // With no neighbour on port 3, the tee is treated as dividing.
                ContainerNode nodePort3 = node.GetNodeOfPortNoSide(3);
                if (nodePort3 != null && !nodePort3.IsParent(node))
                {
                    boolFlow = true;
                }
                //方向を反転
                if (reverseFlow)
                {
                    // Reversing the flow swaps divide and merge. Example: a tee with a child on
                    // port 3 would merge, but with reverseFlow it is handled as dividing.
                    boolFlow = !boolFlow;
                }
                //ポート番号取得
                const short CHAINNO1 = 1;
                const short CHAINNO2 = 2;
                // p_1 is the inflow port and p_2 the outflow port, both found from the
                // neighbouring nodes. They fall back to ports 1 and 2 when beforeNode or nextNode
                // is null.
                short p_1 = CHAINNO1;
                short p_2 = CHAINNO2;
                if (node != null)
                {
                    if (beforeNode != null)
                    {
                        p_1 = (short)node.GetPortNo(beforeNode);
                    }
                    if (nextNode != null)
                    {
                        p_2 = (short)node.GetPortNo(nextNode);
                    }
                }

                if (!boolFlow) //分岐
                {
                    h.ObjectName = "円形分岐";
                    // When dividing and leaving through port 3, this is the branch path. Its
                    // coefficient comes from the ratio of the port-3 velocity to the inflow
                    // velocity. Example: 6 m/s over 10 m/s gives a lookup at 0.6. A "T-90" tee
                    // uses the 90° table; every other ShapeType uses the 45° table.
                    if (p_2 == 3)
                    {
                        h.ObjectName += "(分流)";
                        double v1 = GetAirVelocity(node, p_1, blnOrigin);
                        double v2 = GetAirVelocity(node, (short)3, blnOrigin);
                        temp = "T-90";
                        if (node.ShapeType == temp)
                        {
                            temp = "CircleT_DivB";
                            t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                            // A zero inflow velocity skips the lookup, so there is no division by
                            // zero and no coefficient is set.
                            if (t != null && v1 != 0)
                            {
                                double value = 0;
                                if (t.GetNearValue(v2 / v1, ref value))
                                {
                                    h.Coefficient = value;
                                }
                            }
                        }
                        else
                        {
                            temp = "CircleT45_DivB";
                            t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                            if (t != null && v1 != 0)
                            {
                                double value = 0;
                                if (t.GetNearValue(v2 / v1, ref value))
                                {
                                    h.Coefficient = value;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Dividing straight through, from p_1 to p_2, uses the straight-divide
                        // table at v2/v1 whatever the tee angle.
                        h.ObjectName += "(直通)";
                        double v1 = GetAirVelocity(node, p_1, blnOrigin);
                        double v2 = GetAirVelocity(node, p_2, blnOrigin);

                        temp = "CircleT_DivS";
                        t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                        if (t != null && v1 != 0)
                        {
                            double value = 0;
                            if (t.GetNearValue(v2 / v1, ref value))
                            {
                                h.Coefficient = value;
                            }
                        }
                    }
                }
                else //合流
                {
                    h.ObjectName = "円形合流";
                    // When merging and entering through port 3, this is the branch inflow. a1 is
                    // the air volume at the outflow port p_2 and a2 the air volume at port 3. The
                    // result's velocity and air volume are taken from the outflow side.
                    if (p_1 == 3)
                    {
                        h.ObjectName += "(合流)";
                        double a1 = 0, a2 = 0;
                        double v = GetAirVelocity(node, p_2, blnOrigin, ref a1);
                        GetAirVelocity(node, (short)3, blnOrigin, ref a2);
                        h.Velocity = v;
                        h.AirVolume = a1;

                        ChainedItem c2 = get_ChainedItem(p_2);
                        ChainedItem c3 = get_ChainedItem(3);
                        if (c2 != null && c3 != null)
                        {
                            double s2 = c2.Size.Area;
                            double s3 = c3.Size.Area;
                            temp = "T-90";
                            if (node.ShapeType == temp)
                            {
                                temp = "CircleT90_MixB";
                                PressureLossCoefficientTable t1 = Application.CalculationTables.get_PressureLossCoefficient(temp);
                                // The lookup is skipped unless both chained items exist and
                                // neither a1 nor the outflow area is zero.
                                if (t1 != null && a1 != 0 && s2 != 0)
                                {
                                    double value = 0;
                                    // A branch merge is a two-key lookup: the air-volume ratio
                                    // a2/a1, then the area ratio of port 3 to the outflow port.
                                    // Example: a1 = 1000, a2 = 400 and areas 0.02/0.05 look up
                                    // (0.4, 0.4).
                                    if (t1.GetNearValue(a2 / a1, s3 / s2, ref value))
                                    {
                                        h.Coefficient = value;
                                    }
                                }
                            }
                            else
                            {
                                temp = "CircleT45_MixB";
                                t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                                if (t != null && a1 != 0 && s2 != 0)
                                {
                                    double value = 0;
                                    if (t.GetNearValue(a2 / a1, s3 / s2, ref value))
                                    {
                                        h.Coefficient = value;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // When merging straight through, a "T-90" tee only needs the air-volume
                        // ratio a2/a1. It is read with the threshold-by-rounding lookup. Other
                        // angles also use the area ratio.
                        h.ObjectName += "(直通)";
                        double a1 = 0, a2 = 0;
                        double v = GetAirVelocity(node, p_2, blnOrigin, ref a1);
                        GetAirVelocity(node, (short)3, blnOrigin, ref a2);
                        h.Velocity = v;
                        h.AirVolume = a1;
                        temp = "T-90";
                        if (node.ShapeType == temp)
                        {
                            temp = "CircleT90_MixS";
                            PressureLossCoefficientTable t1 = Application.CalculationTables.get_PressureLossCoefficient(temp);
                            if (t1 != null && a1 != 0)
                            {
                                double value = 0;
                                if (t1.GetNearValueThresholdByRounding(a2 / a1, ref value))
                                {
                                    h.Coefficient = value;
                                }
                            }
                        }
                        else
                        {
                            ChainedItem c2 = get_ChainedItem(p_2);
                            ChainedItem c3 = get_ChainedItem(3);
                            if (c2 != null && c3 != null)
                            {
                                double s1 = c2.Size.Area;
                                double s3 = c3.Size.Area;

                                temp = "CircleT45_MixS";
                                t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                                if (t != null && a1 != 0 && s1 != 0)
                                {
                                    double value = 0;
                                    if (t.GetNearValue(a2 / a1, s3 / s1, ref value))
                                    {
                                        h.Coefficient = value;
                                    }
                                }
                            }
                        }
                    }
                }
                h.D = StringConvert.ToDouble(PartsItemID);
                results.Add(h);
            }
            else if (node.IsShapeS())  //Ｓ管
            {
                // An S-pipe's two ends are the chained items on the ports that face beforeNode and
                // nextNode. If either is missing, nothing is added.
                int io = node.GetPortNo(beforeNode);
                int oi = node.GetPortNo(nextNode);
                ChainedItem c1 = get_ChainedItem((short)io);
                ChainedItem c2 = get_ChainedItem((short)oi);
                if (c1 != null && c2 != null)
                {
                    double s1 = c1.Size.Value1;
                    double s2 = c2.Size.Value1;
                    // Unequal first size values mean the S-pipe is a reducer or enlarger. Equal
                    // sizes mean a pure offset, which is handled further down.
                    if (s1 != s2)
                    {
                        StaticPressureResult p = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
                        PointArray points = GetStaticPressureResultRubberPointsForShapeTypeS(node, beforeNode, nextNode);
                        if (points.Count >= 2)
                        {
                            p.RubberS = points[0];
                            p.RubberE = points[1];
                        }
                        p.ResultType = StaticPressureResult.ResultTypes.Joint;
                        p.D = s2;
                        // The taper angle comes from half the size difference over the combined
                        // length of both ends. Example: sizes 200 and 150 with lengths summing to
                        // 100 give 2·atan2(25, 100) ≈ 0.49 rad (about 28°) before Angle.ToDegree.
                        double l = c2.Length + c1.Length;
                        double a = 2 * System.Math.Atan2((System.Math.Abs(s1 - s2) / 2), l);
                        a = Angle.ToDegree(a);
                        double s_i = c1.Size.Area;
                        double s_o = c2.Size.Area;
                        PressureLossCoefficientTable t;
                        // Going from larger to smaller uses the contraction table; otherwise the
                        // expansion table is used. Both are read at (inlet area / outlet area,
                        // angle). D is the outlet size.
                        if (s1 > s2)
                        {
                            p.ObjectName = "円形漸縮小";
                            temp = "CircleSizeDown";
                            t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                        }
                        else
                        {
                            p.ObjectName = "円形漸拡大";
                            temp = "CircleSizeUp";
                            t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                        }

                        // A zero outlet area skips the lookup, which avoids dividing by zero.
                        if (s_o != 0 && t != null)
                        {
                            double value = 0;
                            if (t.GetNearValue(s_i / s_o, a, ref value))
                            {
                                p.Coefficient = value;
                            }
                        }
                        results.Add(p);
                    }
                    else
                    {
                        // An equal-size S-pipe only gets a result when its end points are apart
                        // and the line joining them is not parallel to end 1's direction. An
                        // in-line straight piece adds nothing.
                        if (!c1.Point.IsNear(c2.Point))
                        {
                            Point v2 = c1.Point - c2.Point;
                            v2 = v2.UnitVector();
                            if (!v2.IsParallel(c1.Vector))
                            {
                                StaticPressureResult p = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
                                p.ResultType = StaticPressureResult.ResultTypes.Joint;
                                p.ObjectName = "Ｓ管";
                                p.D = c1.Size.Value1;
                                double kk = 1;

                                // The single-bend coefficient comes from the spiral bend table for
                                // spiral sheet parts, or from the circular bend table at 1 for
                                // other parts. temp is then switched to the matching
                                // continuous-bend table name, which is used after the offset
                                // calculation.
                                if (PartsID.IsSpiralPartsSheet())
                                {
                                    temp = "SpiralBend";
                                    PressureLossCoefficientTable t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                                    if (t != null)
                                    {
                                        p.Coefficient = t.Value;
                                    }
                                    temp = "SpiralContinuousBend";
                                }
                                else
                                {
                                    temp = "CircleBend";
                                    PressureLossCoefficientTable t0 = Application.CalculationTables.get_PressureLossCoefficient(temp);
                                    if (t0 != null)
                                    {
                                        double value = 0;
                                        if (t0.GetNearValue(1, ref value))
                                        {
                                            p.Coefficient = value;
                                        }
                                    }
                                    temp = "CircleContinuousBend";
                                }

                                Point v3 = YVector;

                                Point v1 = c1.Point - c2.Point;
                                // vx is the size of the end-to-end offset along YVector. d1 is
                                // vx/(√3/2). L is d1 minus the end lengths left over after vx·√3.
                                // Example: vx = 100 and end lengths summing to 200 give d1 ≈
                                // 115.47 and L ≈ 115.47 − (200 − 173.21) ≈ 88.68.
                                double vx = System.Math.Abs(v1.ComponentsOfVector(v3));

                                double d1 = (vx / (System.Math.Sqrt(3) / 2));
                                double L = d1 - (c2.Length + c1.Length - vx / (1 / System.Math.Sqrt(3)));

                                PressureLossCoefficientTable t2 = Application.CalculationTables.get_PressureLossCoefficient(temp);
                                // The continuous-bend factor is read at 30 and L/D, and multiplies
                                // the single-bend coefficient. If the table is missing, D is zero
                                // or the lookup fails, kk stays 1 and the coefficient is
                                // unchanged.
                                if (t2 != null && p.D != 0)
                                {
                                    double value = 0;
                                    if (t2.GetNearValue(30, L / p.D, ref value))
                                    {
                                        kk = value;
                                    }
                                }

                                p.Coefficient *= kk;

                                results.Add(p);
                            }
                        }
                    }
                }
            }
            else if (node.IsShapeX())
            {
                PressureLossCoefficientTable t;
                StaticPressureResult h = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
                h.RubberS = node?.Movement.OrignPoint ?? default;
                h.RubberE = node?.Movement.OrignPoint ?? default;

                h.ResultType = StaticPressureResult.ResultTypes.Joint;
                //流れの方向取得
                bool boolFlow = false;
                ContainerNode nodePort3 = node.GetNodeOfPortNoSide(3);
                ContainerNode nodePort4 = node.GetNodeOfPortNoSide(4);
                // A cross counts as merging only when both port 3 and port 4 have a neighbour that
                // is not the parent. If either side is empty or is the parent, the cross is
                // treated as dividing, before any reverseFlow flip.
                if (nodePort3 != null && !nodePort3.IsParent(node) && nodePort4 != null && !nodePort4.IsParent(node))
                {
                    boolFlow = true;
                }
                //方向を反転
                if (reverseFlow)
                {
                    boolFlow = !boolFlow;
                }
                //ポート番号取得
                const short CHAINNO1 = 1;
                const short CHAINNO2 = 2;
                short p_1 = CHAINNO1;
                short p_2 = CHAINNO2;
                if (node != null)
                {
                    if (beforeNode != null)
                    {
                        p_1 = (short)node.GetPortNo(beforeNode);
                    }
                    if (nextNode != null)
                    {
                        p_2 = (short)node.GetPortNo(nextNode);
                    }
                }

                if (!boolFlow) //分岐
                {
                    h.ObjectName = "円形分岐(クロス)";
                    // Any outflow port above 2, so 3 or 4, is the branch-divide case. Its
                    // coefficient is looked up from the velocity ratio, as for a tee.
                    if (p_2 > 2)
                    {
                        h.ObjectName += "(分流)";
                        double v1 = GetAirVelocity(node, p_1, blnOrigin);
                        double v2 = GetAirVelocity(node, p_2, blnOrigin);
                        temp = "T-90";
                        if (node.ShapeType == temp)
                        {
                            temp = "CircleT_DivB";
                            t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                            if (t != null && v1 != 0)
                            {
                                double value = 0;
                                if (t.GetNearValue(v2 / v1, ref value))
                                {
                                    h.Coefficient = value;
                                }
                            }
                        }
                        else
                        {
                            temp = "CircleT45_DivB";
                            t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                            if (t != null && v1 != 0)
                            {
                                double value = 0;
                                if (t.GetNearValue(v2 / v1, ref value))
                                {
                                    h.Coefficient = value;
                                }
                            }
                        }
                    }
                    else
                    {
                        h.ObjectName += "(直通)";
                        double v1 = GetAirVelocity(node, p_1, blnOrigin);
                        double v2 = GetAirVelocity(node, p_2, blnOrigin);

                        temp = "CircleT_DivS";
                        t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                        if (t != null && v1 != 0)
                        {
                            double value = 0;
                            if (t.GetNearValue(v2 / v1, ref value))
                            {
                                h.Coefficient = value;
                            }
                        }
                    }
                }
                else //合流
                {
                    h.ObjectName = "円形合流(クロス)";
                    // For a cross, entering through port 3 or 4 is the branch merge. a2 is read
                    // from the actual inflow port p_1, and the area ratio uses the inflow item's
                    // area over the outflow item's area.
                    if (p_1 > 2)
                    {
                        h.ObjectName += "(合流)";
                        double a1 = 0, a2 = 0;
                        double v = GetAirVelocity(node, p_2, blnOrigin, ref a1);
                        GetAirVelocity(node, p_1, blnOrigin, ref a2);
                        h.Velocity = v;
                        h.AirVolume = a1;

                        ChainedItem c2 = get_ChainedItem(p_2);
                        ChainedItem c1 = get_ChainedItem(p_1);
                        if (c2 != null && c1 != null)
                        {
                            double s2 = c2.Size.Area;
                            double s1 = c1.Size.Area;
                            temp = "T-90";
                            if (node.ShapeType == temp)
                            {
                                temp = "CircleT90_MixB";
                                PressureLossCoefficientTable t1 = Application.CalculationTables.get_PressureLossCoefficient(temp);
                                if (t1 != null && a1 != 0 && s2 != 0)
                                {
                                    double value = 0;
                                    if (t1.GetNearValue(a2 / a1, s1 / s2, ref value))
                                    {
                                        h.Coefficient = value;
                                    }
                                }
                            }
                            else
                            {
                                temp = "CircleT45_MixB";
                                t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                                if (t != null && a1 != 0 && s2 != 0)
                                {
                                    double value = 0;
                                    if (t.GetNearValue(a2 / a1, s1 / s2, ref value))
                                    {
                                        h.Coefficient = value;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Straight merge through a cross: "T-90" uses only the air-volume ratio.
                        // Other angles also need both chained items and a non-zero outflow area.
                        h.ObjectName += "(直通)";
                        double a1 = 0, a2 = 0;
                        double v = GetAirVelocity(node, p_2, blnOrigin, ref a1);
                        GetAirVelocity(node, p_1, blnOrigin, ref a2);
                        h.Velocity = v;
                        h.AirVolume = a1;
                        temp = "T-90";
                        if (node.ShapeType == temp)
                        {
                            temp = "CircleT90_MixS";
                            PressureLossCoefficientTable t1 = Application.CalculationTables.get_PressureLossCoefficient(temp);
                            if (t1 != null && a1 != 0)
                            {
                                double value = 0;
                                if (t1.GetNearValueThresholdByRounding(a2 / a1, ref value))
                                {
                                    h.Coefficient = value;
                                }
                            }
                        }
                        else
                        {
                            ChainedItem c2 = get_ChainedItem(p_2);
                            ChainedItem c1 = get_ChainedItem(p_1);
                            if (c2 != null && c1 != null)
                            {
                                double s2 = c2.Size.Area;
                                double s1 = c1.Size.Area;

                                temp = "CircleT45_MixS";
                                t = Application.CalculationTables.get_PressureLossCoefficient(temp);
                                if (t != null && a1 != 0 && s2 != 0)
                                {
                                    double value = 0;
                                    if (t.GetNearValue(a2 / a1, s1 / s2, ref value))
                                    {
                                        h.Coefficient = value;
                                    }
                                }
                            }
                        }
                    }
                }
                h.D = StringConvert.ToDouble(PartsItemID);
                results.Add(h);
            }
            else if(node.IsShapeB())
            {
                // overwrite base.RubberS and RubberE
                Point p = BasePoint;
                if (get_ChainedItem(1) != null)
                {
                    p = get_ChainedItem(1).CenterPoint;
                }
                results.SetRubberPointForNoResult(p, p);
            }

            GC.KeepAlive(this);
            return true;
        }

        public override FabricateDuctUnit GetFabricateDuctUnit()
        {
            // Each call returns a new fabrication unit built around this joint.
            return new FabricateDuctUnitOfJoint(this);
        }

        public override bool IsAutoInterpolateMark()
        {
            // Marks are interpolated automatically only when the joint has a symbol parts item.
            return GetSymbolPartsItem() != null;
        }

        public override bool IsRemoveAreaByExchangeBarb(IDrawingSurface drawingSurface)
        {
            // Pipes are always removed. For other joints the view's Z axis is taken back through
            // the surface's reverse transform, and IsFleeJointElbow decides using that direction.
            if (IsPipe()) return true;

            Point zVector = Point.ZVector * (drawingSurface.TransformReverseMatrix);
            if (IsFleeJointElbow(zVector))
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>作図面上の選択可能モードか判断して返す</summary>
        /// <returns></returns>
        public override bool IsDestinationOptionsEnable()
        {
            // Destination options need three things: the application option,
            // EnablePropertyDestination, and at most one chained item that is not ConnectEnd.
            // Example: a tee with two open ends returns false; with one open end it returns true.
            if (!Application.Info.PolykanOption)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!EnablePropertyDestination)
            {
                return false;
            }

            int cnt = 0;

            foreach (ChainedItem c in ChainedItems.Values)
            {
                if (!c.ConnectEnd)
                {
                    cnt++;
                }
            }
            if (cnt > 1)
            {
                return false;
            }
            return true;
        }
        public override PrimitiveList SearchLines
        {
            get
            {
                // The base search lines are adjusted in place and then returned. A null or empty
                // list is returned as it is.
                PrimitiveList primitives = base.SearchLines;

                if (primitives != null && primitives.Count > 0)
                {
                    // Loose flanges: every base primitive whose key starts with "Expansion_" and
                    // whose type is exactly Cylinder is aligned with this part. Search-line arcs
                    // near its upper face get moved onto the cylinder's new upper face, after its
                    // depth has been set to the loose-flange tube thickness.
                    if (IsLooseFlange())
                    {
                        var baseItems = base.GetPrimitives();
                        foreach (string key in baseItems.Keys)
                        {
                            if (key.StartsWith("Expansion_"))
                            {
                                Primitive p = baseItems[key];
                                // The tube thickness is read once for each matching key, before
                                // the cylinder is aligned.
                                double t = GetLooseFlangeTubeThickness();

                                if (p.GetType() == typeof(Cylinder))
                                {
                                    var cy = (Cylinder)p;
                                    if (cy != null)
                                    {
                                        p.SetPartsAlignmentInfo(base.PartsAlignmentInfo.RotateMatrix, base.PartsAlignmentInfo.Scale, base.PartsAlignmentInfo.ScaleX, base.PartsAlignmentInfo.ScaleY, base.PartsAlignmentInfo.ScaleZ, base.PartsAlignmentInfo.ReverseX, base.PartsAlignmentInfo.ReverseY, base.PartsAlignmentInfo.ReverseZ, base.PartsAlignmentInfo.Point);
                                        // The upper face centre is captured before the depth
                                        // changes. Arcs are matched against this original face,
                                        // while each move uses the face after the change.
                                        var shape2 = cy.ShapeOfUpper;

                                        foreach (Primitive p2 in primitives)
                                        {
                                            if (p2.GetType() == typeof(EllipseArc))
                                            {
                                                EllipseArc el = (EllipseArc)p2;

                                                if (shape2.Center.IsNear(el.Shape.Center))
                                                {
                                                    cy.Depth = t;
                                                    var shape3 = cy.ShapeOfUpper;

                                                    Point pv2 = shape3.Center - el.Shape.Center;
                                                    el.Move(pv2);
                                                }
                                            }
                                        }

                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        var baseItems = base.GetPrimitives();

                        foreach (string key in baseItems.Keys)
                        {
                            if (key.StartsWith("Move_"))
                            {

                                // ポートNo取得
                                short c2 = GetMutationChainNo(key);

                                if (c2 != 0)
                                {
                                    // チェーンアイテムの取得
                                    if (get_ChainedItem(c2) != null)
                                    {                 // 移動量取得
                                        double dblMutationLength = GetMutationLength(c2);

                                        // Mutation lengths below 0.001 are treated as no movement.
                                        if (dblMutationLength >= 0.001)
                                        {
                                            //移動量ベクトル取得
                                            Point moveVector = -get_ChainedItem(c2).Vector * dblMutationLength;

                                            Primitive p = baseItems[key];
                                            if (p.GetType() == typeof(Cylinder))
                                            {
                                                var cy = (Cylinder)p;
                                                if (cy != null)
                                                {
                                                    p.SetPartsAlignmentInfo(base.PartsAlignmentInfo.RotateMatrix, base.PartsAlignmentInfo.Scale, base.PartsAlignmentInfo.ScaleX, base.PartsAlignmentInfo.ScaleY, base.PartsAlignmentInfo.ScaleZ, base.PartsAlignmentInfo.ReverseX, base.PartsAlignmentInfo.ReverseY, base.PartsAlignmentInfo.ReverseZ, base.PartsAlignmentInfo.Point);

                                                    foreach (Primitive p2 in primitives)
                                                    {
                                                        if (p2.GetType() == typeof(EllipseArc))
                                                        {
                                                            EllipseArc el = (EllipseArc)p2;

                                                            if (el != null)
                                                            {
                                                                // Arcs are matched by exact equality with either the
                                                                // lower or the upper face centre of the aligned
                                                                // cylinder. Unlike the loose-flange path, an arc
                                                                // with even a tiny offset is not moved.
                                                                if (cy.ShapeOfLower.Center == el.Shape.Center || cy.ShapeOfUpper.Center == el.Shape.Center)
                                                                {
                                                                    el.Move(moveVector);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return primitives;
            }
        }

        public override void InitializeData()
        {
            base.InitializeData();

            // The reset runs after base initialisation, so the "SetMutationLength" property ends
            // up in its reset state whatever the base set.
            ResetPropertyValue("SetMutationLength");
        }

        public override bool IsUseT16()
        {
            // T16 is used only for ducts that are neither PipeDuctJoint entities nor air-volume
            // measurement ports.
            if(!IsDuct())
            {
                return false;
            }

            string temp = "Facility.Joint.PipeDuctJoint";
            if (EntityType == temp || IsAirVolumeMeasurementPort())
            {
                return false;
            }
            return true;
        }
        public override double GetSingleSize(IDrawingSurface drawingSurface)
        {
            // Without a drawing surface, or for non-duct joints, sizing falls back to the base
            // calculation.
            if (drawingSurface == null)
            {
                return base.GetSingleSize(drawingSurface);
            }

            if (IsDuct() == false)
            {
                return base.GetSingleSize(drawingSurface);
            }

            double dblSize = SingleScale;
            // The size is SingleScale times the viewport's single scale, then times the view's
            // symbol ratio. Example: 1.0 × 2 × 0.5 gives 1.0.
            dblSize = get_SingleScale(drawingSurface.ViewportID) * dblSize;

            return GetSymbolRatioByViewScale(drawingSurface) * dblSize;
        }

    }
}
