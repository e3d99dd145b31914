/*
 * Fits joints, conversion joints, weld nodes and reducers onto one straight route segment of a
 * Container's node graph, working inward from the fittings at both ends. AddNotchNode first
 * resolves the segment's size and unfixed-size state. For each side it collects the node list up
 * to the end fitting and that fitting's facing port, then works out the joining allowance and the
 * clear length left between the ports. It looks up part paths per side, creates them through
 * AddNotch_CreateNotch, and chains conversion joints. It then trims overlapping or crossed joints
 * and places weld nodes. Last, it splits the segment and inserts reducers where an end port's size
 * differs from the segment's.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Size = ValleLia.Entities.FacilityItems.Size;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region 継手切断


        /// <summary>
        /// NotchTreeを作成する
        /// </summary>
        /// <param name="targetNode">オブジェクトにした節点</param>
        /// <param name="subset">パーツサブセット</param>
        /// <param name="layerID">レイヤID</param>
        /// <param name="size">サイズ</param>
        /// <param name="addnode">追加する節点</param>
        /// <param name="questionPartsIDs">問いかけ継手ID</param>
        /// <param name="notFindSizeIDs">サイズが見つからない継手ID</param>
        /// <param name="nocthSize">ノッチのサイズ設定</param>
        private void AddNotchNode(ContainerNode targetNode, PartsSubSet subset, uint layerID, Size size, ContainerNode addnode, List<uint> questionPartsIDs, List<uint> notFindSizeIDs, bool nocthSize)
        {
            // Builds or trims the joints at both ends of the straight segment held by targetNode.
            // Index 0 of every two-element array is the Branch(0) side and index 1 is the Parent
            // side. When addnode is not null, only the side whose far-end node is addnode gets new
            // joints, and the later size checks are skipped unless nocthSize is set.
            bool flag;
            // Both flags stay false when no source below supplies them. unfixedSize becomes each
            // side's default in array7. isUpdateView later drops the reducer spacing to zero.
            bool unfixedSize = false;
            bool isUpdateView = false;
            // These are scratch slots. They receive the matching node from
            // GetCanConnectChainedItemForPipeNotch and later hold free-end candidates during the
            // size checks.
            ContainerNode containerNode = null;
            ContainerNode containerNode2 = null;
            flag = false;
            isUpdateView = false;
            // facility stays null on the ID-0 path and when only the WorkID lookup succeeds. The
            // neck check and the module-joint check skip on those paths until facility is looked
            // up again before the size checks.
            FacilityEntity facility = null;
            // A node with ID 0 has no entity yet, so its unfixed-size and single-view state come
            // from the pending common attribute instead of a stored facility.
            if (CommonAttribute != null && targetNode.ID == 0U)
            {
                FacilityCommonAttribute commonAttribute = CommonAttribute;
                unfixedSize = commonAttribute.UnfixedSize;
                // The single-view state counts only in plan mode. Outside it, isUpdateView stays
                // false whatever the attribute holds.
                isUpdateView = (commonAttribute.Single && ValleLia.Application.PlanMode);
            }
            else
            {
                facility = FindFacilityEntity(targetNode);
                if (facility != null)
                {
                    unfixedSize = facility.UnfixedSize;
                    // IsSingle is asked about CurrentViewportID only.
                    isUpdateView = (facility.IsSingle(CurrentViewportID) && ValleLia.Application.PlanMode);
                }
                else
                {
                    // No entity was found under the node's own ID, so the entity it is working on
                    // behalf of (WorkID) is tried next.
                    FacilityEntity facilityEntity = FindFacilityEntity(targetNode.WorkID);
                    if (facilityEntity != null)
                    {
                        unfixedSize = facilityEntity.UnfixedSize;
                        isUpdateView = (facilityEntity.IsSingle(CurrentViewportID) && ValleLia.Application.PlanMode);
                    }
                }
            }
            // Without a size, no joint can be chosen, so the method leaves the route untouched.
            Size size2 = GetSize(targetNode, facility, false);
            // size2 is the segment's own size and the reference every joint lookup and reducer
            // check compares against. When nocthSize is set, it is refreshed in place near the
            // end, so earlier steps and later steps may see different values.
            if (size2.IsEmpty())
            {
                return;
            }
            // A segment whose movement forbids trimming cannot be shortened to make room for
            // joints, so nothing is changed.
            if (!targetNode.Movement.CanTrim())
            {
                return;
            }
            // Both neighbours are needed, because each side is walked from one of them.
            if (targetNode.Parent == null || targetNode.Branch(0) == null)
            {
                return;
            }
            // Each entry is, for one side, the chain of nodes from the segment out to that side's
            // end fitting. Index 0 is targetNode on both sides.
            List<ContainerNode>[] array = new List<ContainerNode>[2];
            // Each list runs from targetNode outward to the main node on that side. The last
            // element is the end fitting and the one before it is the node touching that fitting.
            array[0] = targetNode.GetNodesToMainNodeOfOtherNodeSide(targetNode.Branch(0));
            array[1] = targetNode.GetNodesToMainNodeOfOtherNodeSide(targetNode.Parent);
            // A list of one node means there is no fitting on that side, so no joint can be
            // fitted.
            if (array[0].Count < 2 || array[1].Count < 2)
            {
                return;
            }
            ContainerNode[] array2 = new ContainerNode[2];
            // array2 holds the end fittings, one per side. Later steps replace an entry with a
            // weld node, a reducer node or a branch fitting, so it always names the current
            // outermost fitting.
            array2[0] = array[0][array[0].Count - 1];
            array2[1] = array[1][array[1].Count - 1];
            // A neck segment is handled only when an end that allows part changes is a pipe bend.
            // If both ends allow it, the Parent-side end decides, because it is assigned last.
            if (facility != null && facility.IsNeck())
            {
                FacilityEntity bendFacility = null;
                if (array2[0].Movement.CanChangeParts())
                {
                    bendFacility = FindFacilityEntity(array2[0]);
                }
                if (array2[1].Movement.CanChangeParts())
                {
                    bendFacility = FindFacilityEntity(array2[1]);
                }
                if (bendFacility == null || !bendFacility.IsPipeBend())
                {
                    return;
                }
            }
            // Later steps null these ports, or replace them with stretched, weld, reducer or route
            // ports. Every later test reads the current entry, not the port first found.
            ChainedItem[] array3 = new ChainedItem[2];
            // Gets the connection port of each end fitting that faces this segment. It may be
            // null, and a null port turns off every later step for that side.
            array3[0] = AddNotch_GetChainedItem(subset, array2[0], array[0][array[0].Count - 2]);
            array3[1] = AddNotch_GetChainedItem(subset, array2[1], array[1][array[1].Count - 2]);
            // Order matters here: 0 is packing, 1 is gasket and 2 is weld. The same order is
            // passed on inside gasketPathFlag.
            bool[] array4 = new bool[]
            {
                IsUsePacking(targetNode.PurposeID),
                IsUseGasket(),
                IsUseWeld()
            };
            // Only the length of this line is used here. The segment line is fetched again for the
            // route port near the end.
            Line line = targetNode.Movement.GetLine();
            // num starts as the full segment length. Each port length taken off it below leaves
            // the clear length between the two joints.
            double num = line.Length();
            // When welding is off, weld nodes left over from an earlier fit are removed. The end
            // that is being added is kept.
            if (!array4[2] && !IsModuleRouteNode(targetNode))
            {
                // For each side not being added, DeleteNotchWeldNode is given the segment and that
                // side's end fitting.
                for (int i = 0; i < 2; i++)
                {
                    if (addnode == null || !object.ReferenceEquals(addnode, array2[i]))
                    {
                        DeleteNotchWeldNode(targetNode, array2[i]);
                    }
                }
            }
            // For a side whose port is none of flange, gasket or weld, the first chip node between
            // the segment and the end fitting is removed. It is also dropped from the side list so
            // that later indexing stays aligned.
            for (int j = 0; j < 2; j++)
            {
                ChainedItem chainedItem4 = array3[j];
                if (chainedItem4 != null)
                {
                    if (!chainedItem4.IsFlangeConnectType())
                    {
                        if (!array3[j].IsGasketConnectType())
                        {
                            if (!array3[j].IsWeldConnectType())
                            {
                                // k starts at 1 because index 0 is the segment itself, and it
                                // stops before the last index, which is the end fitting. The chip
                                // is detached from its inner neighbour at k-1.
                                for (int k = 1; k < array[j].Count - 1; k++)
                                {
                                    if (array[j][k].Movement.IsChip())
                                    {
                                        this.RemoveNode(array[j][k - 1], array[j][k]);
                                        array[j].RemoveAt(k);
                                        break;
                                    }
                                }
                                continue;
                            }
                        }
                    }
                }
            }
            // num2 stays 0 unless both ports share one joining type, so ends with mixed types keep
            // no allowance.
            double num2 = 0.0;
            bool[] array5 = new bool[2];
            // flag2 records that the packing width came from the forced setting. It reaches the
            // path lookup as the fifth gasket path flag.
            bool flag2 = false;
            // The allowance num2 applies only when both ends use the same packing, gasket or weld
            // joining. flag records that case.
            if (array3[0] != null && array3[1] != null)
            {
                // A port may count as more than one type. The checks run in the order packing,
                // gasket, weld, so a later match overwrites the num2 set by an earlier one. Only
                // port 0's type and the matching array4 switch decide which allowance applies.
                if ((array3[0].IsPackingConnectType() && array3[1].IsPackingConnectType()) || (array3[0].IsGasketConnectType() && array3[1].IsGasketConnectType()) || (array3[0].IsWeldConnectType() && array3[1].IsWeldConnectType()))
                {
                    flag = true;
                    // Packing width defaults to 3.0. A forced setting overrides it; otherwise the
                    // packing length of the end fitting's purpose is used.
                    if (array3[0].IsPackingConnectType() && array4[0])
                    {
                        num2 = 3.0;
                        flag2 = base.Settings.GetBoolean("Facility.CutlengthM.PackingFoeceWidth", false);
                        if (flag2)
                        {
                            num2 = base.Settings.GetDouble("Facility.CutlengthM.PackingWidth", 3.0);
                        }
                        else
                        {
                            // A purpose that is missing or is not a Purpose keeps the default of
                            // 3.0.
                            var entity = base.FindEntity(array2[0].PurposeID) as Purpose;
                            if (entity != null)
                            {
                                num2 = ((Purpose)entity).PackingLength;
                            }
                        }
                    }
                    // For a gasket, the length of the gasket entity next to the segment on side 0
                    // is used. array[0][1] exists because Count > 2.
                    if (array3[0].IsGasketConnectType() && array[0].Count > 2)
                    {
                        Gasket gasket = FindFacilityEntity(array[0][1]) as Gasket;
                        if (gasket != null)
                        {
                            num2 = gasket.Length;
                        }
                    }
                    // Weld allowance defaults to 2.0 when the static setting is missing.
                    if (array3[0].IsWeldConnectType() && array4[2])
                    {
                        // The weld length is read from the application-wide settings, while the
                        // packing settings above are read from this container's Settings.
                        num2 = ValleLia.Application.Settings.GetDouble("StaticSettings.Facility.WeldLength", 2.0);
                    }
                }
            }
            // array5 marks plain flange ends, meaning flanges without packing. It is later passed
            // on as a notch path flag.
            if (array3[0] != null && array3[0].IsFlangeConnectType() && !array3[0].IsPackingConnectType())
            {
                array5[0] = true;
            }
            if (array3[1] != null && array3[1].IsFlangeConnectType() && !array3[1].IsPackingConnectType())
            {
                array5[1] = true;
            }
            // When addnode is one side's end fitting, the other side's port is dropped so that
            // only the added side gets joints.
            if (object.ReferenceEquals(addnode, array[0][array[0].Count - 1]))
            {
                array3[1] = null;
            }
            if (object.ReferenceEquals(addnode, array[1][array[1].Count - 1]))
            {
                array3[0] = null;
            }
            // An end fitting that cannot change parts keeps its port only when the port runs along
            // the segment. A port that is parallel only in plan is also kept on a non-vertical
            // segment that is allowed to tilt. A zero-length port vector discards the port.
            if (array3[0] != null)
            {
                bool isnearzero = false;
                // Ports of fittings that can change parts skip the direction test and are always
                // kept here.
                if (!array2[0].Movement.CanChangeParts())
                {
                    bool flag4 = array3[0].Vector.IsParallel(targetNode.Movement.Vector, ref isnearzero);
                    if (isnearzero)
                    {
                        array3[0] = null;
                    }
                    else
                    {
                        if (!flag4)
                        {
                            // For example, a port aligned with the segment in plan but at a
                            // different pitch is kept only if the segment may tilt. On a vertical
                            // segment such a port is always dropped.
                            if (array3[0].Vector.IsParallelXY(targetNode.Movement.Vector) && !targetNode.Movement.IsVertical())
                            {
                                if (!targetNode.Movement.CanTilt())
                                {
                                    array3[0] = null;
                                }
                            }
                            else
                            {
                                array3[0] = null;
                            }
                        }
                    }
                }
            }
            if (array3[1] != null)
            {
                bool isnearzero2 = false;
                if (!array2[1].Movement.CanChangeParts())
                {
                    // Side 1 faces the opposite way along the segment, so the segment vector is
                    // negated before the comparison.
                    bool flag5 = array3[1].Vector.IsParallel(-targetNode.Movement.Vector, ref isnearzero2);
                    if (isnearzero2)
                    {
                        array3[1] = null;
                    }
                    else
                    {
                        if (!flag5)
                        {
                            if (array3[1].Vector.IsParallelXY(-targetNode.Movement.Vector) && !targetNode.Movement.IsVertical())
                            {
                                if (!targetNode.Movement.CanTilt())
                                {
                                    array3[1] = null;
                                }
                            }
                            else
                            {
                                array3[1] = null;
                            }
                        }
                    }
                }
            }
            // array6 stays false on a side unless its end fitting is a two-port packing fitting.
            // It is passed on as the sixth gasket path flag.
            bool[] array6 = new bool[2];
            // The unfixed-size state and the spot-parts language for each side start from the
            // segment's own values. The end fitting overrides them below when it exists.
            bool[] array7 = new bool[]
            {
                unfixedSize,
                unfixedSize
            };
            // array8 stays null except for flanges that are design symbols. Each side's entry goes
            // to AddNotch_CreateNotch for that side.
            string[] array8 = new string[2];
            SpotPartsTreeLanguage[] array9 = new SpotPartsTreeLanguage[]
            {
                ValleLia.Application.SpotPartsTreeDefaultLanguage,
                ValleLia.Application.SpotPartsTreeDefaultLanguage
            };
            // facilityEntity2 is overwritten on each pass and means something only inside that
            // pass.
            FacilityEntity facilityEntity2 = null;
            for (int l = 0; l < 2; l++)
            {
                ChainedItem chainedItem5 = array3[l];
                if (chainedItem5 != null)
                {
                    // A port without a Size leaves that side's unfixed-size state and language at
                    // the defaults set above.
                    if (chainedItem5.Size != null)
                    {
                        facilityEntity2 = FindFacilityEntity(array2[l].ID);
                        // The language is set whether or not the entity lookup succeeds.
                        array9[l] = GetChipPartsLanguage(targetNode, array2[l], facilityEntity2);
                        if (facilityEntity2 != null)
                        {
                            array7[l] = facilityEntity2.UnfixedSize;
                            // Only flanges that are design symbols pass on their DesignSymbolName.
                            // Other fittings leave array8 null.
                            if (facilityEntity2.IsDesignSymbol() && facilityEntity2.IsFlange())
                            {
                                array8[l] = facilityEntity2.DesignSymbolName;
                            }
                            if (facilityEntity2.IsPipeBend())
                            {
                                // When a pipe bend is not in the minimum-radius category, its port
                                // length is taken as 90% of the bend's tangent length. If the bend
                                // has no radius of its own, 90% of its largest tangent length is
                                // used instead. For example, a length of 100 gives 90.
                                PipeBend bend = facilityEntity2 as PipeBend;
                                if (!array3[l].Size.IsBendMinRadiusPipeCategory() && bend != null)
                                {
                                    double value = bend.BendLength * 0.9;
                                    array3[l].Length = value;
                                    // With no radius of its own, the length just set is replaced,
                                    // so MaxBendLength decides. For example, a MaxBendLength of
                                    // 200 gives 180.
                                    if (bend.BendRadius <= 0.0)
                                    {
                                        double value2 = bend.MaxBendLength * 0.9;
                                        array3[l].Length = value2;
                                    }
                                }
                            }
                            else
                            {
                                // array6 records whether the opposite port of a two-port packing
                                // fitting is a flare connection.
                                if (array3[l].IsPackingConnectType() && facilityEntity2.ChainedItems != null && facilityEntity2.ChainedItems.Count == 2)
                                {
                                    // In a two-port fitting, the opposite of port 1 is port 2 and
                                    // the opposite of port 2 is port 1. Any other port number
                                    // leaves array6 false.
                                    if (array3[l].No == 1 && facilityEntity2.get_ChainedItem(2) != null)
                                    {
                                        array6[l] = facilityEntity2.get_ChainedItem(2).IsFlareConnectType();
                                    }
                                    else
                                    {
                                        if (array3[l].No == 2 && facilityEntity2.get_ChainedItem(1) != null)
                                        {
                                            array6[l] = facilityEntity2.get_ChainedItem(1).IsFlareConnectType();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // An end fitting with a variable length (a mutation) is stretched so that it meets the
            // other end, less the allowance num2. Only the first match counts, and only when the
            // stretchable port faces this segment.
            if (addnode == null)
            {
                // GetMutationLength fills line2 with the stretch line and num3 with the number of
                // the port that can stretch.
                Line line2 = default(Line);
                short num3 = 0;
                FacilityEntity facilityEntity3 = null;
                for (int m = 0; m < 2; m++)
                {
                    if (facilityEntity3 != null)
                    {
                        break;
                    }
                    // Side 0 is checked first. A port mismatch resets facilityEntity3, so side 1
                    // is tried. A match ends the loop at the top of the next pass.
                    if (GetMutationLength(array2[m], ref facilityEntity3, ref line2, ref num3))
                    {
                        // portNo is the end fitting's port toward the node just inside it, which
                        // is the port facing this segment.
                        int portNo = array2[m].GetPortNo(array[m][array[m].Count - 2]);
                        if ((short)portNo != num3)
                        {
                            facilityEntity3 = null;
                        }
                    }
                }
                if (facilityEntity3 != null)
                {
                    // num4 is the stretched side and num5 is the other side. The default is side 0
                    // stretched; when the entity belongs to side 1 the roles swap.
                    int num4 = 0;
                    short num5 = 1;
                    ContainerNode containerNode6 = array2[1];
                    if (containerNode6 != null)
                    {
                        // The entity is taken as side 1's only when its ID equals side 1's end
                        // fitting node ID. Otherwise side 0 is assumed.
                        uint iD = containerNode6.ID;
                        if (facilityEntity3.ID == iD)
                        {
                            num4 = 1;
                            num5 = 0;
                        }
                    }
                    ChainedItem chainedItem6 = array3[num4];
                    if (chainedItem6 != null)
                    {
                        ChainedItem chainedItem7 = array3[(int)num5];
                        if (chainedItem7 != null)
                        {
                            // The target is the other port moved back by the allowance. When the
                            // other side has no port, the other end fitting's origin is used,
                            // offset against the stretched port's direction.
                            Point vvAdd = chainedItem7.Vector * num2;
                            // For example, with the other port at x = 1000, its vector at (-1, 0,
                            // 0) and an allowance of 3, the stretch target is x = 997.
                            Point point = array3[(int)num5].Point + vvAdd;
                            this.SetMutationLength(facilityEntity3, array3[num4], line2, point, true);
                            // The port is refreshed from the stretched entity so that its new
                            // point and length are used from here on.
                            array3[num4].Copy(facilityEntity3.get_ChainedItem(array3[num4].No));
                        }
                        else
                        {
                            // Here the stretched port's own vector is reversed. With that vector
                            // at (1, 0, 0) and an allowance of 3, the target sits 3 back along -x
                            // from the other fitting's origin.
                            Point vvAdd = -chainedItem6.Vector * num2;
                            Point point = array2[(int)num5].Movement.OrignPoint + vvAdd;
                            this.SetMutationLength(facilityEntity3, array3[num4], line2, point, true);
                            array3[num4].Copy(facilityEntity3.get_ChainedItem(array3[num4].No));
                        }
                    }
                }
            }
            // Clear length left for the straight part. For example, a segment of 500 with ports of
            // 40 and 60 leaves 400.
            for (int n = 0; n < 2; n++)
            {
                ChainedItem chainedItem8 = array3[n];
                if (chainedItem8 != null)
                {
                    // A side with no port subtracts nothing, so the clear length then still
                    // includes that side's whole end.
                    num -= chainedItem8.Length;
                }
            }
            bool flag6 = false;
            ChainedItem chainedItem9 = array3[0];
            // When the two ports are offset sideways and the gap between them points along port
            // 0's direction, the ports overlap, so the clear length is negated.
            if (chainedItem9 != null && array3[1] != null && (flag || (chainedItem9.IsFlangeConnectType() && array3[1].IsFlangeConnectType())))
            {
                // Ports at the same point skip the sign test, so num keeps the value computed
                // above.
                if (!array3[0].Point.IsNear(array3[1].Point))
                {
                    Point vv = array3[1].Project(array3[0].Point);
                    Point direction = array3[1].Point - vv;
                    direction = direction.UnitVector();
                    bool flag7 = false;
                    // The negation needs IsParallel both to return true and to set its near-zero
                    // flag. This is the same flag that discards a port earlier in the method.
                    if (direction.IsParallel(array3[0].Vector, ref flag7) && flag7)
                    {
                        num = -num;
                    }
                }
                // flag6 marks a gap that exactly equals the allowance. When both the allowance and
                // the gap are zero, both sides are treated like plain flanges.
                if (Calc.IsNearZero(num2 - num))
                {
                    // For example, an allowance of 3 and a clear length of 3 set flag6, which the
                    // path lookup receives as its fourth gasket path flag.
                    flag6 = true;
                }
                if (Calc.IsNearZero(num2) && Calc.IsNearZero(num))
                {
                    array5[0] = true;
                    array5[1] = true;
                }
            }
            // array10 is set only by the proxy path lookup. It later selects a size converted from
            // the port's own size instead of the plain route size.
            bool[] array10 = new bool[2];
            // array11 holds each side's joint part IDs. An empty entry stands for an existing node
            // that is kept as it is.
            List<string>[] array11 = new List<string>[2];
            // generateID and connectInfo are computed once and shared by every path and conversion
            // lookup below.
            string generateID = GetRouteFolderFullID(targetNode, null, subset);
            ChainedItem connectInfo = GetConnectInfo(targetNode, subset);
            // array12 starts true per side. The path lookups receive it by ref, and a side left
            // false goes through the conversion-joint chain further down.
            bool[] array12 = new bool[]
            {
                true,
                true
            };
            // Collects, for each side, the part IDs of the joints that should sit between the end
            // fitting and the segment.
            for (int num6 = 0; num6 < 2; num6++)
            {
                array11[num6] = new List<string>();
                // With an added node, only the side whose end fitting is addnode gets a path list.
                // The other side's list stays empty.
                if (addnode == null || object.ReferenceEquals(addnode, array[num6][array[num6].Count - 1]))
                {
                    if (array2[num6].Movement.IsProxy())
                    {
                        // For a proxy end fitting, only side 0 merges nodes.
                        bool mergeNode = num6 == 0;
                        // The proxy lookup may replace the side's port and set array10 and array12
                        // through ref.
                        AddNotch_GetProxyNotchPaths(targetNode, array2[num6], array[num6], array11[num6], size2, mergeNode, ref array10[num6], ref array3[num6], ref array12[num6]);
                    }
                    else
                    {
                        // For a module segment that has not been remade, whose end fitting is not
                        // new or remade, the existing joints are kept. One empty ID is added for
                        // each node between the segment and the end fitting.
                        if (facility != null && facility.IsModule && !targetNode.IsOnRemakeAttribute() && !targetNode.IsOnRemakeSize() && array[num6].Count > 2 && !array[num6][array[num6].Count - 1].IsOnNewEntityFlag() && !array[num6][array[num6].Count - 1].IsOnRemakeAttribute() && !array[num6][array[num6].Count - 1].IsOnRemakeSize())
                        {
                            // For example, a side list of four nodes (segment, two joints, end
                            // fitting) gives two empty entries.
                            for (int num7 = array[num6].Count - 2; num7 > 0; num7--)
                            {
                                array11[num6].Add("");
                            }
                        }
                        else
                        {
                            // A chip end fitting, or a side whose port was dropped, gets no path
                            // list.
                            if (array3[num6] != null && !array2[num6].Movement.IsChip())
                            {
                                // The eight flags are, in order: packing in use, gasket in use,
                                // weld in use, gap equal to the allowance, forced packing width,
                                // flare on the opposite port, plain flange, and side 0.
                                bool[] gasketPathFlag = new bool[]
                                {
                                    array4[0],
                                    array4[1],
                                    array4[2],
                                    flag6,
                                    flag2,
                                    array6[num6],
                                    array5[num6],
                                    num6 != 1
                                };
                                // This lookup may clear array12 for the side, which sends that
                                // side through the conversion chain later.
                                this.AddNotch_GetNodeNotchPaths(targetNode, array2[num6], array[num6], array11[num6], size2, facility, subset, generateID, connectInfo, array9[num6], gasketPathFlag, array3[num6], ref array12[num6]);
                            }
                        }
                    }
                }
            }
            // Snapshots of the ports are taken before AddNotch_CreateNotch changes array3 through
            // ref.
            ChainedItem[] array13 = new ChainedItem[2];
            ChainedItem chainedItem10 = array3[0];
            // The snapshots are new objects, so changes that AddNotch_CreateNotch makes to array3
            // through ref never reach array13.
            ChainedItem chainedItem11 = new ChainedItem();
            chainedItem11.Copy(chainedItem10);
            array13[0] = chainedItem11;
            chainedItem10 = array3[1];
            ChainedItem chainedItem12 = new ChainedItem();
            chainedItem12.Copy(chainedItem10);
            array13[1] = chainedItem12;
            // array14 records proxy end fittings. Together with the shaft flags in array15, it is
            // passed to every joint creation for the side.
            bool[] array14 = new bool[]
            {
                array2[0].Movement.IsProxy(),
                array2[1].Movement.IsProxy()
            };
            bool[] array15 = new bool[array11.Length];
            for (int num8 = 0; num8 < 2; num8++)
            {
                if (array2[num8] != null)
                {
                    FacilityEntity facilityEntity4 = FindFacilityEntity(array2[num8]);
                    if (facilityEntity4 != null)
                    {
                        // A side whose end node has no entity keeps its shaft flag false.
                        array15[num8] = facilityEntity4.IsShaft;
                    }
                }
            }
            // When nothing is left between the ports, the joints of one side are dropped so that
            // an electrical rack fitting is not doubled. When side 0 is such a fitting, side 0's
            // joints are cleared unless side 1 is also one, in which case side 1's joints are
            // cleared. When only side 1 is such a fitting, side 1's joints are cleared.
            if (Calc.IsNearZero(num) && addnode == null)
            {
                if (array3[0] != null && array3[0].IsElRackFittingConnectType())
                {
                    ChainedItem chainedItem13 = array3[1];
                    if (chainedItem13 == null)
                    {
                        array11[0].Clear();
                    }
                    else if (chainedItem13.IsElRackFittingConnectType())
                    {
                        array11[1].Clear();
                    }
                    else
                    {
                        array11[0].Clear();
                    }
                }
                else
                {
                    ChainedItem chainedItem14 = array3[1];
                    if (chainedItem14 != null && chainedItem14.IsElRackFittingConnectType())
                    {
                        // Side 1's list is cleared whether or not side 0 has a port.
                        if (array3[0] != null)
                        {
                            array11[1].Clear();
                        }
                        else
                        {
                            array11[1].Clear();
                        }
                    }
                }
            }
            // A false entry marks a side whose list a duct-folder joint cancelled. The size loop
            // then runs at least one split for that side, even when the sizes already match.
            bool[] flags = new bool[]
            {
                true,
                true
            };
            for (int num9 = 0; num9 < 2; num9++)
            {
                if (addnode == null || object.ReferenceEquals(addnode, array[num9][array[num9].Count - 1]))
                {
                    // num10 indexes the innermost existing node of this side. AddNotch_CreateNotch
                    // moves it, and any nodes from that index back to 1 that remain afterwards are
                    // removed.
                    int num10 = array[num9].Count - 2;
                    // circuit keeps copies of the connect types already seen on this side,
                    // starting with the current port.
                    List<ChainedItem> circuit = new List<ChainedItem>();
                    ChainedItem chainedItem15 = array3[num9];
                    chainedItem10 = new ChainedItem();
                    chainedItem10.Copy(chainedItem15);
                    circuit.Add(chainedItem10);
                    if (array3[num9] != null && array11[num9].Count > 0)
                    {
                        // With nearly no clear length left, the joints are not created when the
                        // opposite end is a free end with no entity (one connection, ID 0).
                        if (num < 0.001)
                        {
                            if (num9 == 0)
                            {
                                if (array[1][array[1].Count - 1] != null)
                                {
                                    ContainerNode containerNode8 = array[1][array[1].Count - 1];
                                    // A free end has one neighbour in total and ID 0.
                                    if (containerNode8.ParentNodeCount + containerNode8.BranchNodeCount == 1 && array[1][array[1].Count - 1].ID == 0U)
                                    {
                                        array11[0].Clear();
                                    }
                                }
                            }
                            else
                            {
                                if (array[0][array[0].Count - 1] != null)
                                {
                                    ContainerNode containerNode9 = array[0][array[0].Count - 1];
                                    if (containerNode9.ParentNodeCount + containerNode9.BranchNodeCount == 1 && array[0][array[0].Count - 1].ID == 0U)
                                    {
                                        array11[num9].Clear();
                                    }
                                }
                            }
                        }
                        // A flange or TDC duct joint from the cube/cylinder/hopper folder cancels
                        // the joints for this side. flags[side] = false then forces a
                        // reducer-style split further down.
                        for (int i2 = 0; i2 < array11[num9].Count; i2++)
                        {
                            // Each ID is parsed as a PartsID so that its kind and folder can be
                            // checked.
                            PartsID partsID3 = new PartsID(array11[num9][i2]);
                            if (partsID3.IsFlangeDuctParts() || partsID3.IsTdcDuctParts())
                            {
                                PartsID ductCubeCylinderHopperFolderPartsID = PartsID.GetDuctCubeCylinderHopperFolderPartsID();
                                if (partsID3.FolderID == ductCubeCylinderHopperFolderPartsID.FolderID)
                                {
                                    flags[num9] = false;
                                    array11[num9].Clear();
                                    break;
                                }
                            }
                        }
                        // These five flags are, in order: the proxy-path flag, unfixed size, shaft
                        // end, proxy end, and side 0.
                        bool[] gasketPathFlag2 = new bool[]
                        {
                            array10[num9],
                            array7[num9],
                            array15[num9],
                            array14[num9],
                            num9 != 1
                        };
                        // num10, the end fitting, the port and num are all passed by ref. The
                        // conversion chain and cleanup for this side work with whatever this
                        // creation leaves.
                        AddNotch_CreateNotch(targetNode, subset, layerID, size, addnode, size2, generateID, array11[num9], ref num10, array[num9], gasketPathFlag2, array13[num9], array8[num9], ref array2[num9], ref array3[num9], ref num, questionPartsIDs, notFindSizeIDs);
                    }
                    // When the path lookup gave no direct joint, conversion joints are chained up
                    // to three times. A connect type that repeats one already tried ends the
                    // chain, which prevents loops. An empty pType counts as a match.
                    if (!array12[num9])
                    {
                        for (int num11 = 0; num11 < 3; num11++)
                        {
                            // flag8 is set when the current port repeats any connect type already
                            // in circuit.
                            bool flag8 = false;
                            int num12 = 0;
                            if (0 < circuit.Count)
                            {
                                do
                                {
                                    // For example, a port with the same connect and insert type
                                    // names as an earlier one matches, even if only one of the two
                                    // names a pType.
                                    if (array3[num9].ConnectTypeName == circuit[num12].ConnectTypeName && array3[num9].InsertTypeName == circuit[num12].InsertTypeName && (array3[num9].pType == circuit[num12].pType || string.IsNullOrEmpty(circuit[num12].pType) || string.IsNullOrEmpty(array3[num9].pType)))
                                    {
                                        flag8 = true;
                                    }
                                    num12++;
                                }
                                while (num12 < circuit.Count);
                                if (flag8)
                                {
                                    break;
                                }
                            }
                            // The port is added to circuit before the lookup, so a conversion that
                            // comes back to this type ends the next pass.
                            ChainedItem chainedItem16 = array3[num9];
                            chainedItem10 = new ChainedItem();
                            chainedItem10.Copy(chainedItem16);
                            circuit.Add(chainedItem10);
                            array11[num9].Clear();
                            // The conversion joint is looked up for the port as it now stands,
                            // which the previous pass may have changed.
                            PartsSubSetPipeJoiningMethod spotParts = subset.GetConversionJoint(array3[num9], size2, generateID);
                            if (spotParts == null)
                            {
                                break;
                            }
                            int num13 = 0;
                            if (0 < spotParts.Joints.Length)
                            {
                                do
                                {
                                    if (!string.IsNullOrEmpty(spotParts.Joints[num13]))
                                    {
                                        // Only entries starting with "GUID" are part IDs. Other
                                        // entries are skipped.
                                        string prefix = "GUID";
                                        if (spotParts.Joints[num13].StartsWith(prefix))
                                        {
                                            string item = spotParts.Joints[num13];
                                            array11[num9].Add(item);
                                        }
                                    }
                                    num13++;
                                }
                                while (num13 < spotParts.Joints.Length);
                            }
                            if (array11[num9].Count <= 0)
                            {
                                break;
                            }
                            // size3 is the size the conversion joint is made for. By default it is
                            // the route size.
                            Size size3 = size2;
                            // When array10 was set for the side, the conversion is sized from the
                            // port converted into the route's size category.
                            if (array10[num9])
                            {
                                size3 = array3[num9].Size.ExchangeSizeCategory(Size.GetRevSizeTable(DocumentSettings), size2.Category);
                                size3.Category = size2.Category;
                            }
                            // The node's work size is swapped only for this call and then
                            // restored. The stack-like work size must be cleared first so that the
                            // temporary value does not remain under the old one.
                            Size workSize = targetNode.GetWorkSize();
                            // The route's work size is held in workSize so that it can be put back
                            // after the call.
                            targetNode.SetWorkSize(size3);
                            // Unlike the first creation for the side, the leading flag is always
                            // false here.
                            bool[] gasketPathFlag3 = new bool[]
                            {
                                false,
                                array7[num9],
                                array15[num9],
                                array14[num9],
                                num9 != 1
                            };
                            // num10 is shared with the first creation, so each conversion joint
                            // continues from the index the previous call left.
                            AddNotch_CreateNotch(targetNode, subset, layerID, size, addnode, size3, generateID, array11[num9], ref num10, array[num9], gasketPathFlag3, array13[num9], array8[num9], ref array2[num9], ref array3[num9], ref num, questionPartsIDs, notFindSizeIDs);
                            targetNode.ClearWorkSize();
                            if (workSize != null)
                            {
                                targetNode.SetWorkSize(workSize);
                            }
                        }
                    }
                    // For example, with num10 = 2, the nodes at indexes 2 and 1 are removed and
                    // the loop stops at 0. A num10 below 1 removes nothing.
                    if (num10 >= 1)
                    {
                        while (num10 < array[num9].Count)
                        {
                            // array2 may already name a joint created above, so removal is
                            // relative to the current end fitting.
                            this.RemoveNode(array2[num9], array[num9][num10]);
                            num10--;
                            if (num10 < 1)
                            {
                                break;
                            }
                        }
                    }
                }
                // Once the clear length is used up, a single-follow move-stop port on side 1 gets
                // no joints of its own.
                if (Calc.IsNearZero(num) || num < 0.0)
                {
                    // This check runs after side 0's pass and before side 1's, so clearing side
                    // 1's list here stops side 1's joint creation.
                    if (num9 == 0)
                    {
                        ChainedItem chainedItem17 = array3[1];
                        if (chainedItem17 != null)
                        {
                            if (chainedItem17.IsMoveStopSingleFollowConnectType())
                            {
                                array11[1].Clear();
                            }
                        }
                    }
                }
            }
            // The node lists are read again because joint creation above changed the topology.
            if (addnode == null)
            {
                // flag9 records that one side was trimmed. It stops the second trim and the male
                // and female conversion below.
                bool flag9 = false;
                List<ContainerNode>[] array16 = new List<ContainerNode>[2];
                // Index 0 of each fresh list is targetNode, which the trims below use as the
                // anchor for removal.
                array16[0] = targetNode.GetNodesToMainNodeOfOtherNodeSide(targetNode.Branch(0));
                array16[1] = targetNode.GetNodesToMainNodeOfOtherNodeSide(targetNode.Parent);
                bool delFlag = false;
                // When the sockets at both ends overlap, one of the segment's neighbour links is
                // removed. delFlag selects which one.
                if (this.IsDeleteOverlapNotchNodeSocket(array16[0], array16[1], true, ref delFlag))
                {
                    if (delFlag)
                    {
                        // delFlag true removes the Parent link, and false removes the Branch(0)
                        // link.
                        this.RemoveNode(targetNode, targetNode.Parent);
                    }
                    else
                    {
                        this.RemoveNode(targetNode, targetNode.Branch(0));
                    }
                }
                else
                {
                    // When a joint already on one side fits the opposite side at the same point,
                    // the joints between them on the opposite side are removed, up to the matching
                    // node. Only one side is trimmed.
                    if (array16[0].Count > 1)
                    {
                        containerNode2 = null;
                        // This is the port of side 0's end fitting that faces the node next to it.
                        ChainedItem chainedItemOfNodeSide = GetChainedItemOfNodeSide(array16[0][array16[0].Count - 1], array16[0][array16[0].Count - 2]);
                        // containerNode2 receives the side 1 node whose port can connect to side
                        // 0's port.
                        ChainedItem canConnectChainedItemForPipeNotch = GetCanConnectChainedItemForPipeNotch(chainedItemOfNodeSide, array16[1], ref containerNode2);
                        if (chainedItemOfNodeSide != null)
                        {
                            if (canConnectChainedItemForPipeNotch != null)
                            {
                                if (chainedItemOfNodeSide.Point.IsNear(canConnectChainedItemForPipeNotch.Point))
                                {
                                    // Nodes from index 1 up to, but not including, the matching
                                    // node are removed from targetNode. The end fitting is never
                                    // reached, because the loop stops before the last index.
                                    for (int num14 = 1; num14 < array16[1].Count - 1; num14++)
                                    {
                                        if (object.ReferenceEquals(array16[1][num14], containerNode2))
                                        {
                                            break;
                                        }
                                        this.RemoveNode(array16[1][0], array16[1][num14]);
                                        flag9 = true;
                                    }
                                }
                            }
                        }
                    }
                    if (!flag9 && array16[1].Count > 1)
                    {
                        containerNode = null;
                        ChainedItem chainedItemOfNodeSide2 = GetChainedItemOfNodeSide(array16[1][array16[1].Count - 1], array16[1][array16[1].Count - 2]);
                        // This mirrors the side 0 trim above, with the roles of the two lists
                        // swapped.
                        ChainedItem canConnectChainedItemForPipeNotch2 = GetCanConnectChainedItemForPipeNotch(chainedItemOfNodeSide2, array16[0], ref containerNode);
                        if (chainedItemOfNodeSide2 != null)
                        {
                            if (canConnectChainedItemForPipeNotch2 != null)
                            {
                                if (chainedItemOfNodeSide2.Point.IsNear(canConnectChainedItemForPipeNotch2.Point))
                                {
                                    for (int num15 = 1; num15 < array16[0].Count - 1; num15++)
                                    {
                                        if (object.ReferenceEquals(array16[0][num15], containerNode))
                                        {
                                            break;
                                        }
                                        this.RemoveNode(array16[0][0], array16[0][num15]);
                                        flag9 = true;
                                    }
                                }
                            }
                        }
                    }
                    // Between a female and a male end ("メス"/"オス") that are still apart, a
                    // conversion joint is added on the male side. Only the first GUID joint found
                    // is created, and the loop then breaks.
                    if (!flag9 && array3[0] != null && array3[1] != null)
                    {
                        // The conversion is tried only when at least one end is not a main node.
                        if (!array2[0].IsMainNode() || !array2[1].IsMainNode())
                        {
                            // Both sides must have had a direct joint, and the two ports must be
                            // able to connect.
                            if (array12[0] && array12[1] && array3[0].canConnect(array3[1]))
                            {
                                if ((array3[0].InsertTypeName == "メス" && array3[1].InsertTypeName == "オス") || (array3[0].InsertTypeName == "オス" && array3[1].InsertTypeName == "メス"))
                                {
                                    if (!array3[0].Point.IsNear(array3[1].Point) && num > 0.0)
                                    {
                                        // num16 is the male side. For example, メス on side 0 and オス
                                        // on side 1 gives 1.
                                        int num16 = 0;
                                        if (array3[1].InsertTypeName == "オス")
                                        {
                                            num16 = 1;
                                        }
                                        array11[num16].Clear();
                                        // The male side's list is replaced by the conversion
                                        // lookup for that side's port.
                                        PartsSubSetPipeJoiningMethod spotParts2 = subset.GetConversionJoint(array3[num16], size2, generateID);
                                        if (spotParts2 != null)
                                        {
                                            for (int num17 = 0; num17 < spotParts2.Joints.Length; num17++)
                                            {
                                                if (!string.IsNullOrEmpty(spotParts2.Joints[num17]))
                                                {
                                                    string prefix2 = "GUID";
                                                    if (spotParts2.Joints[num17].StartsWith(prefix2))
                                                    {
                                                        string item2 = spotParts2.Joints[num17];
                                                        array11[num16].Add(item2);
                                                        if (array11[num16].Count == 1)
                                                        {
                                                            // num18 starts at 0, so creation begins at the first
                                                            // index of that side's list.
                                                            int num18 = 0;
                                                            Size size4 = size2;
                                                            if (array10[num16])
                                                            {
                                                                size4 = array3[num16].Size.ExchangeSizeCategory(Size.GetRevSizeTable(DocumentSettings), size2.Category);
                                                                size4.Category = size2.Category;
                                                            }
                                                            Size workSize2 = targetNode.GetWorkSize();
                                                            targetNode.SetWorkSize(size4);
                                                            bool[] gasketPathFlag4 = new bool[]
                                                            {
                                                                false,
                                                                array7[num16],
                                                                array15[num16],
                                                                array14[num16],
                                                                num16 != 1
                                                            };
                                                            // The side's work size is swapped around this call
                                                            // the same way as in the conversion chain, then
                                                            // restored.
                                                            AddNotch_CreateNotch(targetNode, subset, layerID, size, addnode, size4, generateID, array11[num16], ref num18, array[num16], gasketPathFlag4, array13[num16], array8[num16], ref array2[num16], ref array3[num16], ref num, questionPartsIDs, notFindSizeIDs);
                                                            targetNode.ClearWorkSize();
                                                            if (workSize2 != null)
                                                            {
                                                                targetNode.SetWorkSize(workSize2);
                                                            }
                                                            break;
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
            // When welding is on, weld nodes are placed at each end. num19 is the signed distance
            // between the base points and is negative when they face against the segment. For an
            // added node, the distance is unbounded (MaxValue).
            if (array4[2] && !IsModuleRouteNode(targetNode))
            {
                if (array3[0] != null || array3[1] != null)
                {
                    // A side without a port uses its end fitting's origin as its base point.
                    Point basePoint = array2[0].Movement.OrignPoint;
                    Point basePoint2 = array2[1].Movement.OrignPoint;
                    ChainedItem chainedItem18 = array3[0];
                    if (chainedItem18 != null)
                    {
                        basePoint = chainedItem18.Point;
                    }
                    ChainedItem chainedItem19 = array3[1];
                    if (chainedItem19 != null)
                    {
                        basePoint2 = chainedItem19.Point;
                    }
                    // For example, base points 1000 apart whose difference points against the
                    // segment vector give -1000.
                    double num19 = basePoint.Distance(basePoint2);
                    Point vRf = basePoint2 - basePoint;
                    if (targetNode.Movement.Vector.ComponentsOfVector(vRf) < 0.0)
                    {
                        num19 = -num19;
                    }
                    ContainerNode containerNode10 = null;
                    ChainedItem weldChainedItem = null;
                    for (int num20 = 0; num20 < 2; num20++)
                    {
                        // The side whose end fitting is addnode gets no weld node.
                        if (addnode == null || !object.ReferenceEquals(addnode, array2[num20]))
                        {
                            // concreteBoundaryNode is 1 for a shaft end and 0 otherwise.
                            int concreteBoundaryNode = array15[num20] ? 1 : 0;
                            containerNode10 = null;
                            weldChainedItem = null;
                            if (addnode != null)
                            {
                                // num21 is a local copy, so an added node's weld placement leaves
                                // num19 unchanged.
                                double num21 = double.MaxValue;
                                this.AddNotchWeldNode(targetNode, array2[num20], subset, layerID, size, ref num21, concreteBoundaryNode, ref containerNode10, ref weldChainedItem);
                            }
                            else
                            {
                                // num19 is passed by ref to both sides in turn, so any change from
                                // side 0's call carries into side 1's.
                                this.AddNotchWeldNode(targetNode, array2[num20], subset, layerID, size, ref num19, concreteBoundaryNode, ref containerNode10, ref weldChainedItem);
                            }
                            if (containerNode10 != null && weldChainedItem != null)
                            {
                                // A weld node that was created becomes the new end fitting for the
                                // later size checks.
                                array2[num20] = containerNode10;
                                array3[num20] = weldChainedItem;
                            }
                        }
                    }
                }
            }
            // A set-back entity on either end is removed from the route when the two base points
            // cross, meaning the end points' order is reversed along the segment.
            if (addnode == null)
            {
                ContainerNode containerNode12 = null;
                ContainerNode containerNode13 = null;
                // IsSetBackOffEntity receives these by ref and may replace them.
                FacilityEntity facility2 = FindFacilityEntity(array2[0]);
                FacilityEntity facility3 = FindFacilityEntity(array2[1]);
                if (!array2[0].IsMainNode())
                {
                    ContainerNode containerNode14 = array2[0];
                    if (IsSetBackOffEntity(containerNode14, base.CurrentViewport, ref facility2))
                    {
                        // containerNode12 and containerNode13 are the main nodes of set-back ends.
                        // A null one means that side has no set-back entity.
                        containerNode12 = array2[0].GetMainNode();
                    }
                }
                if (!array2[1].IsMainNode())
                {
                    ContainerNode containerNode14 = array2[1];
                    if (IsSetBackOffEntity(containerNode14, base.CurrentViewport, ref facility3))
                    {
                        containerNode13 = array2[1].GetMainNode();
                    }
                }
                if (containerNode12 != null || containerNode13 != null)
                {
                    // flag10 turns off the crossing check when a base point cannot be measured.
                    bool flag10 = true;
                    Point basePoint3 = array2[0].Movement.OrignPoint;
                    if (containerNode12 == null)
                    {
                        // Without a set-back on this side, the base point is worked out by walking
                        // the cut-length chain from its free end to the first route node and
                        // adding the length of that chain along the segment.
                        List<ContainerNode> nodes_ToCutLengthNode = GetNodes_ToCutLengthNode(targetNode);
                        if (nodes_ToCutLengthNode != null && nodes_ToCutLengthNode.Count > 2)
                        {
                            // For side 0, the chain is reversed when it starts at side 1's
                            // set-back main node.
                            if (object.ReferenceEquals(nodes_ToCutLengthNode[0], containerNode13))
                            {
                                nodes_ToCutLengthNode.Reverse();
                            }
                            // A chain that starts at a free end (one connection) cannot be
                            // measured, so the crossing check is skipped.
                            if (nodes_ToCutLengthNode[0].ParentNodeCount + nodes_ToCutLengthNode[0].BranchNodeCount == 1)
                            {
                                flag10 = false;
                            }
                            else
                            {
                                // list takes the chain from its start up to and including the
                                // first route node.
                                List<ContainerNode> list = new List<ContainerNode>();
                                int num22 = 0;
                                if (0 < nodes_ToCutLengthNode.Count)
                                {
                                    do
                                    {
                                        list.Add(nodes_ToCutLengthNode[num22]);
                                        if (nodes_ToCutLengthNode[num22].IsRoute())
                                        {
                                            break;
                                        }
                                        num22++;
                                    }
                                    while (num22 < nodes_ToCutLengthNode.Count);
                                }
                                // After reversing, the last element is the chain's starting node.
                                // Its origin plus the chain length along the segment vector gives
                                // the base point.
                                list.Reverse();
                                double length = GetLength(list, base.CurrentViewport);
                                Point vv = targetNode.Movement.Vector * length;
                                basePoint3 = list[list.Count - 1].Movement.OrignPoint + vv;
                                // The result is snapped onto the segment line, so both base points
                                // are compared on the same line.
                                basePoint3 = targetNode.Movement.GetOnLinePoint(basePoint3);
                            }
                        }
                    }
                    else
                    {
                        ChainedItem chainedItem20 = array3[0];
                        if (chainedItem20 != null)
                        {
                            basePoint3 = chainedItem20.Point;
                        }
                    }
                    Point basePoint4 = array2[1].Movement.OrignPoint;
                    if (containerNode13 == null)
                    {
                        List<ContainerNode> nodes_ToCutLengthNode = GetNodes_ToCutLengthNode(targetNode);
                        if (nodes_ToCutLengthNode != null && nodes_ToCutLengthNode.Count > 2)
                        {
                            if (object.ReferenceEquals(nodes_ToCutLengthNode[0], containerNode12))
                            {
                                nodes_ToCutLengthNode.Reverse();
                            }
                            if (nodes_ToCutLengthNode[0].ParentNodeCount + nodes_ToCutLengthNode[0].BranchNodeCount == 1)
                            {
                                flag10 = false;
                            }
                            else
                            {
                                List<ContainerNode> list2 = new List<ContainerNode>();
                                int num23 = 0;
                                if (0 < nodes_ToCutLengthNode.Count)
                                {
                                    do
                                    {
                                        list2.Add(nodes_ToCutLengthNode[num23]);
                                        if (nodes_ToCutLengthNode[num23].IsRoute())
                                        {
                                            break;
                                        }
                                        num23++;
                                    }
                                    while (num23 < nodes_ToCutLengthNode.Count);
                                }
                                list2.Reverse();
                                double length2 = GetLength(list2, base.CurrentViewport);
                                Point vv2 = targetNode.Movement.Vector * length2;
                                // Side 1 steps back against the segment vector, the mirror of side
                                // 0.
                                basePoint4 = list2[list2.Count - 1].Movement.OrignPoint - vv2;
                                basePoint4 = targetNode.Movement.GetOnLinePoint(basePoint4);
                            }
                        }
                    }
                    else
                    {
                        ChainedItem chainedItem21 = array3[1];
                        if (chainedItem21 != null)
                        {
                            basePoint4 = chainedItem21.Point;
                        }
                    }
                    if (flag10)
                    {
                        // For example, basePoint3 at 500 along the segment and basePoint4 at 480
                        // give -20, so each set-back entity found is removed.
                        Point vvAdd2 = basePoint4 - basePoint3;
                        if (targetNode.Movement.Vector.ComponentsOfVector(vvAdd2) < 0.0)
                        {
                            if (containerNode12 != null)
                            {
                                this.RemoveNotchForRoute(containerNode12, targetNode);
                            }
                            if (containerNode13 != null)
                            {
                                this.RemoveNotchForRoute(containerNode13, targetNode);
                            }
                        }
                    }
                }
            }
            // Module IDs are given to the new joints before any of the early returns below.
            this.AddModuleIDToNewNotchForAroundModuleID(targetNode);
            // Added nodes without nocthSize, and flexible segments, end here. Every path below
            // this point checks size and inserts reducers.
            if ((addnode != null && !nocthSize) || targetNode.Movement.IsFlexible())
            {
                return;
            }
            // The node's work size is cleared first so that GetSize reads the stored size instead
            // of the temporary one.
            if (nocthSize)
            {
                targetNode.ClearWorkSize();
                Size size5 = GetSize(targetNode, facility, false);
                if (!size5.IsEmpty())
                {
                    // size2 is updated in place, so every later use of it sees the stored size.
                    size2.Copy(size5);
                }
            }
            // This is the port that a joint on the segment itself would present. Its point is the
            // start of the segment line.
            ChainedItem routeChainedItem = new ChainedItem();
            // routeChainedItem is what every end port is compared with. It also becomes a side's
            // port once the joint there has the route's size.
            routeChainedItem.Size.Copy(size2);
            Point vector = targetNode.Movement.Vector;
            routeChainedItem.Vector = vector;
            Point vector2 = targetNode.Movement.Normal;
            routeChainedItem.Normal = vector2;
            Line line3 = targetNode.Movement.GetLine();
            routeChainedItem.Point = line3.S;
            if (facility == null)
            {
                facility = FindFacilityEntity(targetNode);
            }
            // Display primitives skip the free-end and junction-size resizing and go straight to
            // the clear-length checks.
            if (facility != null && !facility.IsDisplayPrimitive())
            {
                Size size6 = null;
                // When only one side has a port and the other end is a free end with no entity, a
                // round segment takes that port's size. The node is marked for remake, and the
                // method returns so that the next pass works with the new size.
                if (array3[0] != null && array3[1] == null)
                {
                    Size size7 = array3[0].Size;
                    if (size7 != null && !size7.IsEmpty())
                    {
                        ContainerNode containerNode15 = array2[1];
                        if (containerNode15 != null)
                        {
                            containerNode = containerNode15;
                            // The opposite end must be a free end for the port size to be taken.
                            if (containerNode.ParentNodeCount + containerNode.BranchNodeCount == 1 && array2[1].ID == 0U)
                            {
                                size6 = array3[0].Size;
                            }
                        }
                    }
                }
                if (array3[1] != null && array3[0] == null)
                {
                    Size size8 = array3[1].Size;
                    if (size8 != null && !size8.IsEmpty())
                    {
                        ContainerNode containerNode15 = array2[0];
                        if (containerNode15 != null)
                        {
                            containerNode = containerNode15;
                            if (containerNode.ParentNodeCount + containerNode.BranchNodeCount == 1 && array2[0].ID == 0U)
                            {
                                size6 = array3[1].Size;
                            }
                        }
                    }
                }
                if (size6 != null && (size6.IsPipeType() || size6.IsCircleDuctType()))
                {
                    // Sizes that are equal in the size table need no change. Otherwise the port
                    // size is converted into the segment's category, stored as the work size, and
                    // the node is flagged for a size remake.
                    if (!size2.IsEquals(size6, Size.GetSizeTable(DocumentSettings)))
                    {
                        size6 = size6.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), size2.Category);
                        size6.Category = size2.Category;
                        targetNode.SetWorkSize(size6);
                        targetNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                        return;
                    }
                }
                // When ClosingFlangeMove returns true, the method ends before any size checks.
                if (this.ClosingFlangeMove(targetNode))
                {
                    return;
                }
                // When both end ports share a pipe size that differs from the segment's junction
                // size in the subset's category, the segment is resized to match them, so that no
                // reducers are added at both ends.
                if (subset != null && routeChainedItem.Size.IsPipeType())
                {
                    ChainedItem chainedItem22 = array3[0];
                    if (chainedItem22 != null)
                    {
                        if (array3[1] != null)
                        {
                            if (chainedItem22.Size.IsPipeType())
                            {
                                if (array3[1].Size.IsPipeType())
                                {
                                    string text = null;
                                    // GetSizeCategory fills text with the subset's size category.
                                    // Without one, the junction check is skipped.
                                    if (subset.GetSizeCategory(ref text))
                                    {
                                        // size6 starts as the route size in that category and then
                                        // goes through subset.FindJunctionSize.
                                        size6 = routeChainedItem.Size.Clone();
                                        size6 = size6.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), text);
                                        size6.Category = text;
                                        subset.FindJunctionSize(size6);
                                        Size size9 = array3[1].Size;
                                        if (array3[0].Size.IsEquals(size9, Size.GetSizeTable(DocumentSettings)) && !array3[0].Size.IsEquals(size6, Size.GetSizeTable(DocumentSettings)))
                                        {
                                            size6 = array3[0].Size.Clone();
                                            size6 = size6.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), text);
                                            size6.Category = text;
                                            subset.FindJunctionSize(size6);
                                            // The segment is resized only if the port size still
                                            // equals its own converted junction size.
                                            if (array3[0].Size.IsEquals(size6, Size.GetSizeTable(DocumentSettings)))
                                            {
                                                targetNode.SetWorkSize(size6);
                                                targetNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // With no clear length left, no reducer fits. A size mismatch is instead flagged on
            // the end fitting as a question for the user, in plan mode only.
            if (ValleLia.Math.Calc.IsNearZero(num))
            {
                if (ValleLia.Application.PlanMode)
                {
                    if (subset == null || !subset.IsSprinklerFlex())
                    {
                        for (int num24 = 0; num24 < 2; num24++)
                        {
                            if (array3[num24] != null && array2[num24] != null)
                            {
                                // Each side needs a route size with a category and a port that
                                // IsCheckSize accepts for its end type.
                                if (!routeChainedItem.Size.IsEmpty() && !string.IsNullOrEmpty(routeChainedItem.Size.Category) && array3[num24].IsCheckSize(array2[num24].Movement.IsJunction()))
                                {
                                    ContainerNode mainNode = array2[num24].GetMainNode();
                                    // Flexible main fittings and main fittings that cannot change
                                    // parts get no question.
                                    if (!mainNode.Movement.IsFlexible() && mainNode.Movement.CanChangeParts())
                                    {
                                        FacilityEntity facilityEntity5 = FindFacilityEntity(mainNode);
                                        if (facilityEntity5 != null)
                                        {
                                            if (!array3[num24].IsLapOver_Full(routeChainedItem, Size.GetSizeTable(DocumentSettings)))
                                            {
                                                // The question marker goes on the main fitting's
                                                // port that faces this segment.
                                                short mainNodePortNoOfNodeSide = (short)mainNode.GetMainNodePortNoOfNodeSide(targetNode);
                                                facilityEntity5.SetQuestionDispChainedItemNo(mainNodePortNoOfNodeSide);
                                            }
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
                if (array2[0] != null && array3[0] != null && array2[1] != null && array3[1] != null)
                {
                    ChainedItem chainedItem23 = array3[0];
                    // num25 is the side whose welded chip may be removed. -1 means neither side.
                    int num25 = -1;
                    // An inner-weld port facing a welded chip on the other side is resolved by
                    // removing that chip when it sits behind the inner-weld port. The branch
                    // fitting behind it becomes the end, and the clear length gains twice the
                    // chip's port length.
                    if (chainedItem23.IsInnerWeldConnectType() && array3[1].IsWeldConnectType() && array2[1].Movement.IsChip())
                    {
                        num25 = 1;
                    }
                    else
                    {
                        ChainedItem chainedItem24 = array3[1];
                        if (chainedItem24.IsInnerWeldConnectType() && array3[0].IsWeldConnectType() && array2[0].Movement.IsChip())
                        {
                            num25 = 0;
                        }
                    }
                    if (num25 >= 0)
                    {
                        // The node beyond the chip toward the branching node becomes the new end
                        // if the test below passes.
                        ContainerNode nodeToBranchingNodeOfOtherNodeSide = array2[num25].GetNodeToBranchingNodeOfOtherNodeSide(targetNode);
                        if (nodeToBranchingNodeOfOtherNodeSide != null)
                        {
                            ChainedItem chainedItem = GetChainedItem(nodeToBranchingNodeOfOtherNodeSide, array2[num25]);
                            if (chainedItem != null)
                            {
                                Point vv3;
                                if (num25 == 1)
                                {
                                    vv3 = chainedItem.Project(array3[0].Point);
                                }
                                else
                                {
                                    vv3 = chainedItem.Project(array3[1].Point);
                                }
                                Point vvAdd3 = vv3 - chainedItem.Point;
                                // A negative component means the other port lies behind that
                                // node's port along its vector.
                                if (chainedItem.Vector.ComponentsOfVector(vvAdd3) < 0.0)
                                {
                                    this.RemoveNode(targetNode, array2[num25]);
                                    // For example, a chip port length of 20 and a num of 100 give
                                    // 140.
                                    num = array3[num25].Length * 2.0 + num;
                                    array2[num25] = nodeToBranchingNodeOfOtherNodeSide;
                                    array3[num25] = chainedItem;
                                }
                            }
                        }
                    }
                }
                string name = "StaticSettings.Facility.SpacingLength";
                // Spacing defaults to 50. A single-view update uses 0.
                double value3 = ValleLia.Application.Settings.GetDouble(name, 50.0);
                if (isUpdateView)
                {
                    value3 = 0.0;
                }
                // containerNode3 is the piece of the segment still being worked on. Each split
                // moves it to the piece away from the end fitting, so a second reducer on the same
                // side splits the remainder.
                ContainerNode containerNode3 = targetNode;
                for (int num26 = 0; num26 < 2; num26++)
                {
                    // For a module segment, only ends that belong to the same module are resized,
                    // and only when a size remake is pending.
                    if (IsModuleRouteNode(targetNode))
                    {
                        if (!IsSameModuleIDNode(targetNode, array2[num26]) || !targetNode.IsOnRemakeSize())
                        {
                            continue;
                        }
                    }
                    // flag11 means the material is the same. When the opposite end is a cut-length
                    // node, the flag is set, which lets resizing go ahead even with a negative
                    // clear length.
                    bool flag11 = false;
                    if (num26 == 0)
                    {
                        ContainerNode containerNode16 = array2[1];
                        if (containerNode16 != null)
                        {
                            if (IsCutLengthNode(base.Database, containerNode16))
                            {
                                flag11 = true;
                            }
                        }
                    }
                    else
                    {
                        if (num26 == 1)
                        {
                            ContainerNode containerNode16 = array2[0];
                            if (containerNode16 != null)
                            {
                                flag11 = (IsCutLengthNode(base.Database, containerNode16) || flag11);
                            }
                        }
                    }
                    if (array3[num26] != null && array2[num26] != null)
                    {
                        // A negative clear length stops resizing on this side unless flag11 was
                        // set.
                        if (num >= 0.0 || flag11)
                        {
                            if (!routeChainedItem.Size.IsEmpty())
                            {
                                if (!string.IsNullOrEmpty(routeChainedItem.Size.Category))
                                {
                                    if (array3[num26].IsCheckSize(array2[num26].Movement.IsJunction()))
                                    {
                                        // From here, flag11 means same material and starts true.
                                        // The pipe-bend and spiral-duct checks may clear it.
                                        flag11 = true;
                                        // flag12 means same destination, and item3 holds the end
                                        // fitting's destination when it differs. flag13 means the
                                        // same unfixed-size state. chainedItem25 is the neck port,
                                        // and flag14 marks a pipe-bend end.
                                        bool flag12 = true;
                                        string item3 = null;
                                        bool flag13 = true;
                                        ChainedItem chainedItem25 = null;
                                        bool flag14 = false;
                                        FacilityEntity facilityEntity5 = FindFacilityEntity(array2[num26]);
                                        if (facilityEntity5 != null)
                                        {
                                            // A pipe bend needs a reducer when there is a neck
                                            // port or the pipe material differs. A different
                                            // destination also forces a split (flag12), and a
                                            // different unfixed-size state forces one as well
                                            // (flag13).
                                            if (facilityEntity5.IsPipeBend())
                                            {
                                                flag14 = true;
                                                PartsID neckID = null;
                                                // A neck port on the segment always makes a material
                                                // split necessary.
                                                chainedItem25 = GetNeckChainedItem(containerNode3, ref neckID);
                                                if (chainedItem25 != null)
                                                {
                                                    flag11 = false;
                                                }
                                                else
                                                {
                                                    flag11 = IsSamePipeMaterial(array2[num26], containerNode3, subset);
                                                }
                                                // The destination is compared only when the segment
                                                // node has an ID or a WorkID.
                                                if (containerNode3.ID != 0U || containerNode3.WorkID != 0U)
                                                {
                                                    FacilityEntity facilityEntity6 = FindFacilityEntity(containerNode3);
                                                    if (facilityEntity6 != null)
                                                    {
                                                        if (facilityEntity6.Destination != facilityEntity5.Destination)
                                                        {
                                                            flag12 = false;
                                                            item3 = facilityEntity5.Destination;
                                                        }
                                                    }
                                                }

                                                // On a shape-flexible segment, or next to one, the
                                                // bend port is moved to the minimum bend length plus
                                                // the collar length. The bend length is capped at
                                                // MaxBendLength.
                                                ContainerNode containerNode4 = containerNode3;
                                                if (containerNode3 == null || !containerNode3.Movement.IsShapeFlexible())
                                                {
                                                    containerNode4 = array2[num26].GetNodeToBranchingNodeOfOtherNodeSide(containerNode3);
                                                    if (containerNode4 == null || !containerNode4.Movement.IsShapeFlexible())
                                                    {
                                                        containerNode4 = null;
                                                    }
                                                }
                                                if (containerNode4 != null)
                                                {
                                                    PipeBend pipeBend = facilityEntity5 as PipeBend;
                                                    if (pipeBend != null)
                                                    {
                                                        // For example, a minimum of 150 with a MaxBendLength
                                                        // of 120 gives 120, and a collar of 30 makes 150.
                                                        // The port is then placed 150 from the bend's base
                                                        // along its vector.
                                                        double num27 = pipeBend.GetMinBendLength();
                                                        if (num27 > pipeBend.MaxBendLength)
                                                        {
                                                            num27 = pipeBend.MaxBendLength;
                                                        }
                                                        num27 = pipeBend.GetNewHopeCollarLength() + num27;
                                                        Point vector3 = array3[num26].Vector * num27;
                                                        Point point2 = pipeBend.BasePoint + vector3;
                                                        array3[num26].Point = point2;
                                                    }
                                                }
                                                if (array7[num26] != unfixedSize)
                                                {
                                                    flag13 = false;
                                                }
                                            }
                                            else
                                            {
                                                if (facilityEntity5.IsWeld())
                                                {
                                                    ContainerNode nodeToBranchingNodeOfOtherNodeSide2 = array2[num26].GetNodeToBranchingNodeOfOtherNodeSide(containerNode3);
                                                    // The weld's port takes the size of the port on the
                                                    // node behind it, so the weld is compared using what
                                                    // lies beyond it.
                                                    ChainedItem chainedItem = GetChainedItem(nodeToBranchingNodeOfOtherNodeSide2, array2[num26]);
                                                    if (chainedItem != null)
                                                    {
                                                        array3[num26].Size.Copy(chainedItem.Size);
                                                    }
                                                }
                                                else
                                                {
                                                    if (facilityEntity5.IsSpiralDuctJoint())
                                                    {
                                                        PartsID neckID = null;
                                                        chainedItem25 = GetNeckChainedItem(containerNode3, ref neckID);
                                                        // A neck port on the segment also clears flag11 for
                                                        // a spiral duct joint.
                                                        flag11 = (chainedItem25 == null && flag11);
                                                    }
                                                }
                                            }
                                        }
                                        // For rectangular ducts, lap-over also requires the two
                                        // ports to be on the same line.
                                        bool flag15 = array3[num26].IsLapOver_Full(routeChainedItem, Size.GetSizeTable(DocumentSettings));
                                        if (flag15 && array3[num26].Size.IsRectDuctType())
                                        {
                                            ChainedItem chainedItem26 = array3[num26];
                                            // A port numbered 0 skips the same-line test.
                                            if (chainedItem26.No > 0)
                                            {
                                                Point point3 = chainedItem26.Project(routeChainedItem.Point);
                                                flag15 = point3.IsNear(routeChainedItem.Point);
                                            }
                                        }
                                        // A mismatch that can be reported as a question on the
                                        // main fitting is treated as resolved, so no reducer is
                                        // inserted.
                                        if (!flag15)
                                        {
                                            // A question is raised only for the same material and
                                            // destination, and only in plan mode.
                                            if (flag11 && flag12 && ValleLia.Application.PlanMode)
                                            {
                                                if (!array2[num26].GetMainNode().Movement.IsFlexible() && array2[num26].GetMainNode().Movement.CanChangeParts())
                                                {
                                                    if (subset == null || !subset.IsSprinklerFlex())
                                                    {
                                                        // When the end is not a main node, the question goes
                                                        // on the main node's entity and its port toward the
                                                        // segment.
                                                        short num28 = array3[num26].No;
                                                        if (!array2[num26].IsMainNode())
                                                        {
                                                            facilityEntity5 = FindFacilityEntity(array2[num26].GetMainNode());
                                                            num28 = (short)array2[num26].GetMainNode().GetMainNodePortNoOfNodeSide(targetNode);
                                                        }
                                                        if (facilityEntity5 != null)
                                                        {
                                                            if (facilityEntity5.SetQuestionDispChainedItemNo(num28))
                                                            {
                                                                flag15 = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (!flag15)
                                        {
                                            // A pipe-bend end whose size still does not match is
                                            // always split as a material change.
                                            if (flag14)
                                            {
                                                flag11 = false;
                                            }
                                        }
                                        ChainedItem chainedItem27 = array3[num26];
                                        ChainedItem chainedItem7 = new ChainedItem();
                                        // chainedItem7 keeps the port as it was before any split.
                                        // It is nulled after the first pass, so only the first
                                        // joint updates the hide-area trim edge with it.
                                        chainedItem7.Copy(chainedItem27);
                                        // Each pass splits the segment at the port and inserts a
                                        // joint or reducer. The state is then reset, and the loop
                                        // runs again only if the new port still differs in size. A
                                        // size the subset cannot supply stops the loop.
                                        while (!flag15 || !flag11 || !flag12 || !flag13 || !flags[num26])
                                        {
                                            Size size10 = new Size();
                                            // size10 starts as the route size and size11 as the
                                            // port size. Both are copies, so the loop changes them
                                            // without touching the stored sizes.
                                            size10.Copy(size2);
                                            Size size11 = new Size();
                                            size11.Copy(array3[num26].Size);
                                            // A rectangular duct port rotated against the segment
                                            // has its width and height swapped before comparison.
                                            if (size11.IsRectDuctType() && !array3[num26].Normal.IsParallel(routeChainedItem.Normal) && size10.IsRectDuctType())
                                            {
                                                size11.SwapWHSize();
                                            }
                                            PartsSubSet partsSubSet2 = null;
                                            // When the route's subset lacks the size, the end
                                            // fitting's subset is tried. If that one lacks it too,
                                            // the segment's subset is restored and the loop stops.
                                            if (flags[num26] && !this.ContainsSizeBySubset(size11, containerNode3, ref subset))
                                            {
                                                // The end fitting's subset is tried only when its ID
                                                // differs from the current one and is not 0.
                                                uint iD2 = array2[num26].PartsSubSetID;
                                                if (subset.ID != iD2)
                                                {
                                                    if (array2[num26].PartsSubSetID != 0U)
                                                    {
                                                        partsSubSet2 = (base.FindEntity(array2[num26].PartsSubSetID) as PartsSubSet);
                                                        // containerNode3 takes the end fitting's subset for
                                                        // this pass. It is reset to the route subset when
                                                        // the size is still missing, or at the end of the
                                                        // pass.
                                                        containerNode3.PartsSubSetID = array2[num26].PartsSubSetID;
                                                    }
                                                }
                                                if (partsSubSet2 == null)
                                                {
                                                    break;
                                                }
                                                if (!this.ContainsSizeBySubset(size11, containerNode3, ref partsSubSet2))
                                                {
                                                    containerNode3.PartsSubSetID = subset.ID;
                                                    break;
                                                }
                                            }
                                            double num29 = value3;
                                            if (routeChainedItem.Size.IsDuctCategory())
                                            {
                                                // Ducts never get spacing.
                                                num29 = 0.0;
                                            }
                                            // A gap shorter than the spacing leaves no room for
                                            // spacing, so the joint is placed tight.
                                            if (num < value3)
                                            {
                                                // For example, with a spacing of 50 and a clear
                                                // length of 30, num29 becomes 0.
                                                num29 = 0.0;
                                            }
                                            // pointNode is where the segment is split. It is the
                                            // port point, or that point projected onto the line
                                            // for rectangular duct and refrigerant pipe.
                                            Point pointNode = array3[num26].Point;
                                            Point point4 = Point.Empty;
                                            if (size10.IsRectDuctType() || size10.IsRefrigerantPipeType())
                                            {
                                                ChainedItem chainedItem33 = array3[num26];
                                                pointNode = containerNode3.Movement.GetOnLinePoint(chainedItem33.Point);
                                                // For refrigerant pipe, the split falls back to the
                                                // segment midpoint when the port is off the line.
                                                // Spacing is dropped when it would run past the
                                                // segment.
                                                if (size10.IsRefrigerantPipeType())
                                                {
                                                    if (!containerNode3.Movement.IsOnLine(pointNode))
                                                    {
                                                        num29 = 0.0;
                                                        Line line5 = containerNode3.Movement.GetLine();
                                                        pointNode = line5.Middle;
                                                    }
                                                    else
                                                    {
                                                        // The extra 0.001 makes a spacing of 0 still test a
                                                        // point just past the split.
                                                        Point vvAdd4 = array3[num26].Vector * (num29 + 0.001);
                                                        Point p2 = pointNode + vvAdd4;
                                                        if (!containerNode3.Movement.IsOnLine(p2))
                                                        {
                                                            num29 = 0.0;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // point4 is the offset from the line back to the
                                                    // port. It is applied to the end piece after the
                                                    // split so that the piece lines up with the port.
                                                    point4 = array3[num26].Point - pointNode;
                                                }
                                            }
                                            containerNode = null;
                                            // DivideNode splits containerNode3 at pointNode and
                                            // returns the new node that sits between the two
                                            // pieces.
                                            ContainerNode containerNode15 = this.DivideNode(containerNode3, pointNode, true, false, ref containerNode);
                                            // Remake flags on the piece being split pass to the
                                            // new node.
                                            if (containerNode3.IsOnRemakeSize())
                                            {
                                                containerNode15.FlagOr = ContainerNode.WorkFlag.RemakeSize;
                                            }
                                            if (containerNode3.IsOnRemakeAttribute())
                                            {
                                                containerNode15.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                                            }
                                            ContainerNode[] array17 = new ContainerNode[2];
                                            array17[0] = containerNode15.Parent;
                                            array17[1] = containerNode15.Branch(0);
                                            // array17[0] is the piece next to the end fitting,
                                            // which gets the end fitting's size. array17[1]
                                            // continues toward the rest of the segment.
                                            if (array2[num26].IsBranchOrParent(containerNode15.Branch(0)))
                                            {
                                                array17[1] = containerNode15.Parent;
                                                array17[0] = containerNode15.Branch(0);
                                            }
                                            // The new node works on behalf of the continuing
                                            // piece, and that piece becomes containerNode3 for the
                                            // next pass.
                                            containerNode15.WorkID = array17[1].ID;
                                            containerNode3 = array17[1];
                                            if (array17[0].WorkSize == null)
                                            {
                                                array17[0].WorkSize = new System.Collections.Generic.Stack<Size>();
                                            }
                                            // The end piece's work-size stack is emptied, so the
                                            // size set below is its only entry.
                                            array17[0].WorkSize.Clear();
                                            // Electric pipe in a different category from the route
                                            // counts as a material change.
                                            if (flag11 && size11.IsElPipeCategory())
                                            {
                                                Size size12 = routeChainedItem.Size;
                                                if (size12 != null && size12.IsElPipeCategory() && size11.Category != routeChainedItem.Size.Category)
                                                {
                                                    flag11 = false;
                                                }
                                            }
                                            FacilityEntity facilityEntity7 = null;
                                            // A piece that differs in material or joint class
                                            // takes over the end fitting's entity, purpose and
                                            // subset, and copies its shape type from the route on
                                            // the other side.
                                            if (!flag11 || !flag12 || !flags[num26])
                                            {
                                                // The end piece works on behalf of the end fitting
                                                // and takes its purpose.
                                                array17[0].WorkID = array2[num26].ID;
                                                array17[0].PurposeID = array2[num26].PurposeID;
                                                facilityEntity7 = FindFacilityEntity(array17[0]);
                                                if (!flag11 || !flags[num26])
                                                {
                                                    array17[0].FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
                                                    // size10 takes the port size, so the category
                                                    // conversion below keeps the port's own category.
                                                    size10.Copy(size11);
                                                    array17[0].PartsSubSetID = array2[num26].PartsSubSetID;
                                                    // The route node on the far side of the end fitting
                                                    // supplies the shape type.
                                                    ContainerNode routeNode_OtherRouteNode = GetRouteNode_OtherRouteNode(array2[num26], array17[0]);
                                                    if (routeNode_OtherRouteNode != null)
                                                    {
                                                        ContainerNode containerNode17 = array17[0];
                                                        if (routeNode_OtherRouteNode.Movement.ShapeType != containerNode17.Movement.ShapeType)
                                                        {
                                                            array17[0].Movement.Set(routeNode_OtherRouteNode.Movement.ShapeType);
                                                            if (array17[0].Movement.IsShapeFlexible())
                                                            {
                                                                containerNode15.PartsSubSetID = array17[0].PartsSubSetID;
                                                                containerNode15.WorkID = array17[0].ID;
                                                                containerNode15.PurposeID = array17[0].PurposeID;
                                                            }
                                                        }
                                                        if (facilityEntity7 != null && array17[1].Movement.IsShapeFlexible() && array17[0].Movement.IsShapeFlexible())
                                                        {
                                                            // When both pieces are shape-flexible, the end
                                                            // piece's entity gets the route part of its subset
                                                            // for size11. Its first two ports are copied before
                                                            // PartsID changes, and the copies are then passed to
                                                            // UpdateChainedItem.
                                                            PartsID routePartsIDBySubset = GetRoutePartsIDBySubset(base.FindEntity(array17[0].PartsSubSetID) as PartsSubSet, size11);
                                                            if (routePartsIDBySubset != (PartsID)null && facilityEntity7.ChainedItem1 != null && facilityEntity7.ChainedItem2 != null)
                                                            {
                                                                ChainedItem chainedItem3 = facilityEntity7.ChainedItem1;
                                                                ChainedItem chainedItem28 = new ChainedItem();
                                                                chainedItem28.Copy(chainedItem3);
                                                                ChainedItem chainedItem29 = chainedItem28;
                                                                chainedItem3 = facilityEntity7.ChainedItem2;
                                                                ChainedItem chainedItem30 = new ChainedItem();
                                                                chainedItem30.Copy(chainedItem3);
                                                                ChainedItem chainedItem31 = chainedItem30;
                                                                facilityEntity7.PartsID = routePartsIDBySubset;
                                                                facilityEntity7.UpdateChainedItem(chainedItem29);
                                                                facilityEntity7.UpdateChainedItem(chainedItem31);
                                                            }
                                                        }
                                                    }
                                                    if (chainedItem25 != null)
                                                    {
                                                        // The continuing piece takes the neck port's size.
                                                        array17[1].SetWorkSize(chainedItem25.Size.Clone());
                                                    }
                                                }
                                                if (facilityEntity7 != null)
                                                {
                                                    // Common attributes are copied from the end
                                                    // fitting's entity, and then the purpose is set
                                                    // again.
                                                    SetCommonAttribute(facilityEntity7, FindFacilityEntity(array2[num26].ID));
                                                    facilityEntity7.PurposeID = array2[num26].PurposeID;
                                                }
                                                if (!flag12)
                                                {
                                                    if (facilityEntity7 != null)
                                                    {
                                                        facilityEntity7.Destination = item3;
                                                    }
                                                }
                                            }
                                            if (facilityEntity7 == null)
                                            {
                                                facilityEntity7 = FindFacilityEntity(array17[0]);
                                            }
                                            if (facilityEntity7 != null)
                                            {
                                                // The piece takes the end side's unfixed-size state.
                                                facilityEntity7.UnfixedSize = array7[num26];
                                            }
                                            size11 = size11.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), size10.Category);
                                            size11.Category = size10.Category;
                                            array17[0].SetWorkSize(size11);
                                            // point4 is Point.Empty except for rectangular duct,
                                            // so other pieces get a zero move.
                                            array17[0].Movement.Move(point4);
                                            array17[0].FlagOr = ContainerNode.WorkFlag.RemakeSize;
                                            array17[1].FlagOr = ContainerNode.WorkFlag.RemakeSize;
                                            // When unfixed states differ, an unstored continuing
                                            // piece with a pending common attribute loses its
                                            // WorkID.
                                            if (!flag13 && array17[1].ID == 0U && CommonAttribute != null)
                                            {
                                                array17[1].WorkID = 0U;
                                            }
                                            // eslabexternalmode is -1 for a vertical piece, 1 for
                                            // a shaft entity, and 0 otherwise.
                                            int eslabexternalmode = -1;
                                            if (!array17[0].IsVerticalVector())
                                            {
                                                if (facilityEntity7 != null)
                                                {
                                                    eslabexternalmode = (facilityEntity7.IsShaft ? 1 : 0);
                                                }
                                                else
                                                {
                                                    eslabexternalmode = 0;
                                                }
                                            }
                                            if (partsSubSet2 != null)
                                            {
                                                // With a borrowed subset, the new node records the
                                                // route's subset ID while the joint is built from
                                                // the borrowed subset.
                                                if (subset != null)
                                                {
                                                    containerNode15.PartsSubSetID = subset.ID;
                                                }
                                                facilityEntity7 = this.CreateJointAndNotch(containerNode15, partsSubSet2, layerID, size, eslabexternalmode, false);
                                            }
                                            else
                                            {
                                                if (!flags[num26])
                                                {
                                                    PartsSubSet partsSubSet3 = base.FindEntity(array17[0].PartsSubSetID) as PartsSubSet;
                                                    // When moving from a duct that is not rectangular
                                                    // metal to a rectangular metal duct, the new node
                                                    // takes the end piece's subset.
                                                    if (subset != null && partsSubSet3 != null && subset.IsDuct() && partsSubSet3.IsDuct() && !subset.IsRectMetalDuct() && partsSubSet3.IsRectMetalDuct())
                                                    {
                                                        containerNode15.PartsSubSetID = partsSubSet3.ID;
                                                    }
                                                }
                                                facilityEntity7 = this.CreateJointAndNotch(containerNode15, subset, layerID, size, eslabexternalmode, false);
                                            }
                                            if (facilityEntity7 != null)
                                            {
                                                // The created joint's unfixed state becomes the
                                                // side's state for the next pass.
                                                array7[num26] = facilityEntity7.UnfixedSize;
                                                ChainedItems chainedItems = facilityEntity7.ChainedItems;
                                                // Each question part is listed only once.
                                                if (questionPartsIDs != null && facilityEntity7.IsQuestionParts() && !questionPartsIDs.Contains(facilityEntity7.ID))
                                                {
                                                    questionPartsIDs.Add(facilityEntity7.ID);
                                                }
                                                if (containerNode15 != null)
                                                {
                                                    // A joint whose ports all share one size is not a
                                                    // reducer, so the route port is used. Only a
                                                    // material or destination change needs the set-back
                                                    // and trim.
                                                    if (chainedItems != null && chainedItems.Count > 0 && chainedItems.IsAllSameSize(Size.GetSizeTable(DocumentSettings)))
                                                    {
                                                        // The route port becomes the side's port, so the
                                                        // lap-over test at the end of the pass matches and
                                                        // the size mismatch no longer keeps the loop going.
                                                        array3[num26] = routeChainedItem;
                                                        if (!flag11 || !flag12)
                                                        {
                                                            // SetBackNode returns the offset to move by. A
                                                            // near-zero offset leaves the joint where it is.
                                                            Point point5 = this.SetBackNode(array17[0], containerNode15, true, null);
                                                            if (!point5.IsNear())
                                                            {
                                                                this.MoveNode(containerNode15, point5);
                                                                List<ContainerNode> aroundNotchNodes = containerNode15.GetAroundNotchNodes();
                                                                if (aroundNotchNodes != null)
                                                                {
                                                                    foreach (ContainerNode containerNode18 in aroundNotchNodes)
                                                                    {
                                                                        this.MoveNode(containerNode18, point5);
                                                                    }
                                                                }
                                                                this.TrimNode(containerNode15);
                                                            }
                                                            if (!flag11)
                                                            {
                                                                PartsSubSet partsSubSet4 = this.FindPartsSubSet(containerNode15.PartsSubSetID);
                                                                if (partsSubSet4 != null)
                                                                {
                                                                    if (partsSubSet4.IsNewhope())
                                                                    {
                                                                        this.SetCommonAttributeforInsulation(facilityEntity7, FindFacilityEntity(array17[1]), null);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A reducer is set back and then moved further by
                                                        // the spacing. The length it takes is removed from
                                                        // the clear length, and the new node becomes this
                                                        // side's end.
                                                        ContainerNode containerNode19 = array17[0];
                                                        // The reducer's set-back uses the current viewport,
                                                        // unlike the same-size joint above.
                                                        Point point6 = this.SetBackNode(containerNode19, containerNode15, true, base.CurrentViewport);
                                                        if (!point6.IsNear())
                                                        {
                                                            // For example, a set-back of (30, 0, 0) with a
                                                            // spacing of 50 becomes (80, 0, 0).
                                                            Point vv = point6.UnitVector() * num29;
                                                            point6 += vv;
                                                        }
                                                        else
                                                        {
                                                            // Without a set-back, the joint moves by the spacing
                                                            // along the port vector alone.
                                                            point6 = array3[num26].Vector * num29;
                                                        }
                                                        // num loses the whole move here, and then the new
                                                        // port's length below.
                                                        num -= point6.Length();
                                                        this.MoveNode(containerNode15, point6);
                                                        array2[num26] = containerNode15;
                                                        List<ContainerNode> aroundNotchNodes2 = containerNode15.GetAroundNotchNodes();
                                                        if (aroundNotchNodes2 != null)
                                                        {
                                                            foreach (ContainerNode current in aroundNotchNodes2)
                                                            {
                                                                if (!point6.IsNear())
                                                                {
                                                                    this.MoveNode(current, point6);
                                                                }
                                                                // A neighbour notch on the continuing piece's side
                                                                // becomes the side's end instead.
                                                                if (array17[1].IsBranchOrParent(current))
                                                                {
                                                                    array2[num26] = current;
                                                                }
                                                            }
                                                        }
                                                        this.TrimNode(containerNode15);
                                                        // The next port is the one on the new end that faces
                                                        // containerNode3.
                                                        ChainedItem chainedItem = GetChainedItem(array2[num26], containerNode3);
                                                        if (chainedItem != null && array3[num26].IsEqualsSize(chainedItem, Size.GetSizeTable(DocumentSettings)))
                                                        {
                                                            // If that port already has the same size, the route
                                                            // port is used, which ends the loop at the next
                                                            // check.
                                                            array3[num26] = routeChainedItem;
                                                        }
                                                        else
                                                        {
                                                            array3[num26] = chainedItem;
                                                        }
                                                        ChainedItem chainedItem32 = array3[num26];
                                                        if (chainedItem32 != null)
                                                        {
                                                            num -= chainedItem32.Length;
                                                        }
                                                        else
                                                        {
                                                            // With no port, the route port is used and no length
                                                            // is taken off num.
                                                            array3[num26] = routeChainedItem;
                                                        }
                                                    }
                                                    // The new joint inherits hide areas from the piece
                                                    // it was cut from, and the trim edge on that side is
                                                    // updated.
                                                    FacilityEntity facilityEntity8 = FindFacilityEntity(array17[0]);
                                                    if (facilityEntity8 != null && facilityEntity8.CanHideAreas() && facilityEntity8.HideAreas != null)
                                                    {
                                                        foreach (uint current2 in facilityEntity8.HideAreas.Keys)
                                                        {
                                                            HideAreaList hideAreaList = facilityEntity8.HideAreas[current2];
                                                            if (hideAreaList != null)
                                                            {
                                                                Point basePoint = facilityEntity7.BasePoint;
                                                                // The joint is hidden in each viewport where the end
                                                                // piece's hide area covers the joint's base point.
                                                                if (hideAreaList.IsHide(basePoint))
                                                                {
                                                                    facilityEntity7.HideViewportIDAdd(current2);
                                                                }
                                                            }
                                                        }
                                                        // Side 0 passes the pre-split port as the first trim
                                                        // edge, and side 1 passes it as the second.
                                                        if (num26 == 0)
                                                        {
                                                            facilityEntity8.UpdateHideAreaTrimEdge(chainedItem7, null);
                                                        }
                                                        else
                                                        {
                                                            facilityEntity8.UpdateHideAreaTrimEdge(null, chainedItem7);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    array3[num26] = routeChainedItem;
                                                }
                                            }
                                            else
                                            {
                                                array3[num26] = routeChainedItem;
                                            }
                                            // On a module route, the module entity is copied to
                                            // the new node and its neighbour notches.
                                            if (this.IsModuleRouteNode(targetNode))
                                            {
                                                facility = FindFacilityEntity(targetNode);
                                                List<ContainerNode> list3 = containerNode15.GetAroundNotchNodes();
                                                list3.Add(containerNode15);
                                                foreach (ContainerNode current3 in list3)
                                                {
                                                    this.CopyModuleEntity(facility, current3);
                                                }
                                            }
                                            flag11 = true;
                                            flag12 = true;
                                            item3 = null;
                                            flag13 = true;
                                            chainedItem7 = null;
                                            // The lap-over test is repeated on the new port. With
                                            // the other flags reset, only a size mismatch or a
                                            // rectangular duct port off the route line keeps the
                                            // loop going.
                                            flag15 = array3[num26].IsLapOver_Full(routeChainedItem, Size.GetSizeTable(DocumentSettings));
                                            if (flag15 && array3[num26].Size.IsRectDuctType())
                                            {
                                                Point point7 = array3[num26].Project(routeChainedItem.Point);
                                                flag15 = point7.IsNear(routeChainedItem.Point);
                                            }
                                            if (partsSubSet2 != null && subset != null)
                                            {
                                                // A borrowed subset is dropped, and the route's
                                                // subset ID is restored on the continuing piece.
                                                containerNode3.PartsSubSetID = subset.ID;
                                            }
                                            // flags is reset so that a cancelled path forces a
                                            // single extra pass only.
                                            flags[num26] = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
