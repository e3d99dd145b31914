/*
 * Works out how far a route node must be set back so that the parts fitted at both ends of its
 * route fit the space between them, and writes a chosen length back onto a variable-length
 * fitting. A caller passes a target node and the node being moved. SetBackNode collects the nodes
 * toward the main node on the branch side and on the parent side, can trim those lists at
 * cut-length nodes, and fixes the sign rev and whether deleting is allowed. The list-based
 * SetBackNode then measures each side with GetLength, adjusts for connection types, compares the
 * sum with the projected gap and returns a vector along the target's movement direction. The
 * mutation helpers read a connector's length range as a line and store a length inside that range
 * as the "MutationLength" parameter.
 */
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;
using System.Collections.Generic;

#nullable enable

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Stores the branch fitting's length as the "MutationLength" parameter of
        /// mutationFacilityEntity. Returns true only when checkPoint projects onto an end of
        /// mutationLine or onto the line itself. With a null entity nothing is stored and the
        /// result is false.
        /// </summary>
        /// <summary>
        /// 変形（長さが変わる）継手の変形する接続口と、その変化の範囲（中心からの最小・最大の長さ）。
        /// 範囲は部品の「変形最小値」「変形最大値」（接続口ごとの番号付きが先、なければ共通の値）。
        /// </summary>
        /// <returns>node の要素が変形継手で、範囲を持つ接続口があるとき true</returns>
        private bool GetMutationLength(ContainerNode node, ref FacilityEntity mutationEntity, ref ChainedItem mutationItem, ref double minLength, ref double maxLength)
        {
            // Both outputs are cleared first, so every false return leaves a null entity and item;
            // minLength and maxLength are only written on success.
            mutationEntity = null;
            mutationItem = null;
            // A node with ID 0 is treated the same as no node.
            if (node == null || node.ID == 0)
            {
                return false;
            }
            FacilityEntity entity = FindFacilityEntity(node);
            if (entity == null || !entity.IsMutationElbow() || entity.ChainedItems == null)
            {
                return false;
            }
            // Connector numbers 1 through 19 are tried in order, and the first connector that has
            // both bounds wins; later connectors are never looked at. ChainNumbers is indexed with
            // no - 1, so connector 1 uses its first suffix.
            for (short no = 1; no < 20; no++)
            {
                ChainedItem item = entity.get_ChainedItem(no);
                if (item == null)
                {
                    continue;
                }
                // The numbered property is preferred and the shared one is the fallback. For
                // example, if connector 2 has no numbered maximum but the part has a shared
                // maximum, the shared value is used for that connector.
                string max = entity.GetPropertyValue(FacilityEntity.MutationMax + FacilityEntity.ChainNumbers[no - 1]);
                if (string.IsNullOrEmpty(max))
                {
                    max = entity.GetPropertyValue(FacilityEntity.MutationMax);
                }
                string min = entity.GetPropertyValue(FacilityEntity.MutationMin + FacilityEntity.ChainNumbers[no - 1]);
                if (string.IsNullOrEmpty(min))
                {
                    min = entity.GetPropertyValue(FacilityEntity.MutationMin);
                }
                // Both bounds must be present. A connector with only one of them is skipped, and
                // the search moves on to the next number.
                if (!string.IsNullOrEmpty(max) && !string.IsNullOrEmpty(min))
                {
                    mutationEntity = entity;
                    mutationItem = item;
                    minLength = StringConvert.ToDouble(min);
                    maxLength = StringConvert.ToDouble(max);
                    // GC.KeepAlive(this) keeps this container reachable up to this point; the same
                    // call comes before the returns throughout the file.
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 変形継手の変化の範囲を、接続口の軸上の線（最小の位置から最大の位置まで）と接続口の番号で返す。
        /// </summary>
        private bool GetMutationLength(ContainerNode node, ref FacilityEntity mutationEntity, ref Line mutationLine, ref short mutationItemNo)
        {
            ChainedItem item = null;
            double minLength = 0.0;
            double maxLength = 0.0;
            // All checks are left to the five-argument overload; on false, mutationLine and
            // mutationItemNo keep whatever the caller passed.
            if (!GetMutationLength(node, ref mutationEntity, ref item, ref minLength, ref maxLength))
            {
                return false;
            }
            // The line runs from the minimum position to the maximum position along the connector
            // axis. For example, CenterPoint (0,0,0), Vector (1,0,0), min 50 and max 150 give a
            // line from (50,0,0) to (150,0,0).
            mutationLine = new Line(item.CenterPoint + item.Vector * minLength, item.CenterPoint + item.Vector * maxLength);
            mutationItemNo = item.No;
            return true;
        }

        /// <summary>
        /// ルートから端の部材までのノード列（list[0] がルート、末尾が端の部材）で、部材がルートに沿って
        /// 占める長さ: 端の部材の原点（くさびの交点・反転ルート要素の中点を含む展開した原点）から、
        /// ルートに面する接続口までの、部材の接続口の向きに沿った長さ。
        /// chainedItem は端の部材のルート側の接続口、endItem はルートに接する接続口（間にフランジなどが
        /// なければ chainedItem と同じ）。重なり・反転の長さはここでは 0 で、原点に含めた反転ルート要素の
        /// 長さを二重に足さないよう routeFlag は true を返す。
        /// </summary>
        /// <returns>占める長さ（baseLength + overlapLength + reverseLength）</returns>
        private double GetLength(List<ContainerNode> list, Viewport viewport, ref double baseLength, ref double overlapLength, ref double reverseLength, ref bool reverseFlag, ref ChainedItem? chainedItem, ref ChainedItem? endItem, ref double facilityReverseLength, ref bool routeFlag)
        {
            // Every output is reset before any check. routeFlag is set to true, and overlapLength
            // and reverseLength stay zero in this method.
            baseLength = 0.0;
            overlapLength = 0.0;
            reverseLength = 0.0;
            facilityReverseLength = 0.0;
            reverseFlag = false;
            routeFlag = true;
            chainedItem = null;
            endItem = null;
            // A list needs at least a route node and an end part; a shorter list returns 0 with
            // the outputs already reset.
            if (list == null || list.Count < 2)
            {
                return 0.0;
            }
            int last = list.Count - 1;
            ContainerNode endNode = list[last];
            // chainedItem is the end node's connector that faces the node just before it in the
            // list, so its Vector fixes the measuring direction.
            chainedItem = GetChainedItem(endNode, list[last - 1]);
            if (chainedItem == null)
            {
                GC.KeepAlive(this);
                return 0.0;
            }
            // With more than two nodes, endItem is the second node's connector facing the root.
            // With exactly two nodes the end part touches the root itself, so the same connector
            // serves as both.
            endItem = (list.Count > 2) ? GetChainedItem(list[1], list[0]) : chainedItem;
            if (endItem == null)
            {
                endItem = chainedItem;
            }
            Point origin = GetExpandOrignPoint(endNode);
            // Only the component along chainedItem.Vector counts, and the absolute value drops its
            // sign. For example, with Vector (1,0,0), origin (0,0,0) and endItem.Point (120,30,0),
            // baseLength is 120.
            baseLength = System.Math.Abs((endItem.Point - origin).ComponentsOfVector(chainedItem.Vector));
            GC.KeepAlive(this);
            // Because the overlap and reverse parts are zero here, the returned total equals
            // baseLength.
            return baseLength + overlapLength + reverseLength;
        }

        /// <summary>
        /// Shortcut for callers that need only the total; every detail output is thrown away.
        /// </summary>
        private double GetLength(List<ContainerNode> list, Viewport viewport)
        {
            double baseLength = 0.0;
            double overlapLength = 0.0;
            double reverseLength = 0.0;
            bool reverseFlag = false;
            ChainedItem? chainedItem = null;
            ChainedItem? endItem = null;
            double facilityReverseLength = 0.0;
            bool routeFlag = false;
            return GetLength(list, viewport, ref baseLength, ref overlapLength, ref reverseLength, ref reverseFlag, ref chainedItem, ref endItem, ref facilityReverseLength, ref routeFlag);
        }

        /// <summary>
        /// mutationItem is dereferenced whenever mutationFacilityEntity is non-null, so callers
        /// must pass a connector with any non-null entity.
        /// </summary>
        private bool SetMutationLength(FacilityEntity? mutationFacilityEntity, ChainedItem mutationItem, Line mutationLine, Point checkPoint, bool checkFlag)
        {
            bool result = false;
            if (mutationFacilityEntity != null)
            {
                // The check point and both ends of the range are projected with the connector's
                // Project, so all comparisons happen on the connector's own axis.
                Point point = mutationItem.Project(checkPoint);
                Point projectedEnd = mutationItem.Project(mutationLine.E);
                Point projectedStart = mutationItem.Project(mutationLine.S);
                Line line = new Line(projectedStart, projectedEnd);
                double mutationLength;
                // This branch handles a point outside the range: the length is clamped to one end
                // and result stays false.
                if (!point.IsNear(line.S) && !point.IsNear(line.E) && !line.IsOnLine(point))
                {
                    if (!checkFlag)
                    {
                        // Without checkFlag, the start of the range (the minimum end) is always
                        // chosen.
                        mutationLength = (line.S - mutationItem.CenterPoint).Length();
                    }
                    else
                    {
                        Point direction = (point - line.S).UnitVector();
                        // With checkFlag, the side is picked by the sign of the connector Vector's
                        // component along the direction from the start to the point: a positive
                        // sign keeps the start and anything else takes the end.
                        if (mutationItem.Vector.ComponentsOfVector(direction) > 0.0)
                        {
                            mutationLength = (line.S - mutationItem.CenterPoint).Length();
                        }
                        else
                        {
                            mutationLength = (line.E - mutationItem.CenterPoint).Length();
                        }
                    }
                }
                else
                {
                    // A point on the range or at one of its ends gives its exact distance from
                    // CenterPoint. For example, with a range from 50 to 150 and a projection at
                    // 100, the length is 100 and the method returns true.
                    mutationLength = (point - mutationItem.CenterPoint).Length();
                    result = true;
                }
                // For the "オス" insert type, the connector's InsertLength is added on top. For
                // example, 100 plus an insert of 30 stores 130.
                if (mutationItem.InsertTypeName == "オス")
                {
                    mutationLength = mutationItem.InsertLength + mutationLength;
                }
                double parameterValue = mutationLength;
                string parameterName = "MutationLength";
                // The value is stored as text using double.ToString(), which formats with the
                // current culture.
                mutationFacilityEntity.SetParameter(parameterName, parameterValue.ToString());
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns a vector along targetNode.Movement.Vector whose sign comes from rev. When the
        /// parts need less than the gap, the return stays Empty and the correction goes out through
        /// betweenMoveVector instead. list0 and list1 each start at a route node and end at the
        /// part being measured.
        /// </summary>
        private Point SetBackNode(ContainerNode targetNode, List<ContainerNode> list0, List<ContainerNode> list1, double rev, bool canDelete, bool orignal, bool setBackOff, Viewport viewport, ref Point betweenMoveVector)
        {
            Point result = Point.Empty;
            double baseLength0 = 0.0;
            double overlapLength0 = 0.0;
            double reverseLength0 = 0.0;
            bool reverseFlag0 = false;
            double facilityReverseLength0 = 0.0;
            bool routeFlag0 = false;
            double baseLength1 = 0.0;
            double overlapLength1 = 0.0;
            double reverseLength1 = 0.0;
            bool reverseFlag1 = false;
            double facilityReverseLength1 = 0.0;
            bool routeFlag1 = false;
            ChainedItem? chainedItem0 = null;
            ChainedItem? chainedItem1 = null;
            ChainedItem? endItem0 = null;
            ChainedItem? endItem1 = null;
            FacilityEntity? moduleEntity = null;
            // betweenMoveVector is reset first, so every early return reports no gap correction.
            betweenMoveVector = Point.Empty;
            if (targetNode == null)
            {
                GC.KeepAlive(this);
                return result;
            }
            // Each side needs a root and an end node; otherwise nothing is computed and Empty is
            // returned.
            if (list0 != null && list1 != null && list0.Count >= 2 && list1.Count >= 2)
            {
                // The lower vector line of list0's first node is the axis that the gap is measured
                // on.
                Line lowerVectorLine = list0[0].Movement.GetLowerVectorLine();
                Line betweenLine = default(Line);
                FacilityEntity? facilityEntity0 = FindFacilityEntity(list0[list0.Count - 1]);
                FacilityEntity? facilityEntity1 = FindFacilityEntity(list1[list1.Count - 1]);
                if (setBackOff)
                {
                    // If either end is a set-back-off part, nothing moves. The ref calls may also
                    // replace facilityEntity0 and facilityEntity1 before they are used below.
                    if (IsSetBackOffEntity(list0[list0.Count - 1], viewport, ref facilityEntity0) || IsSetBackOffEntity(list1[list1.Count - 1], viewport, ref facilityEntity1))
                    {
                        GC.KeepAlive(this);
                        return result;
                    }
                }
                // The gap's start is the expanded origin of list0's end part. If that check fails,
                // it falls back to the end of list0[0]'s movement line on list0[1]'s side: S when
                // IsParentSide holds, else E.
                if (!GetExpandOrignPointAndSingleCheck(list0[list0.Count - 1], facilityEntity0, viewport, ref betweenLine.S))
                {
                    if (list0[0].IsParentSide(list0[1]))
                    {
                        betweenLine.S = list0[0].Movement.GetLine().S;
                    }
                    else
                    {
                        betweenLine.S = list0[0].Movement.GetLine().E;
                    }
                }
                // The gap's end is found the same way from list1.
                if (!GetExpandOrignPointAndSingleCheck(list1[list1.Count - 1], facilityEntity1, viewport, ref betweenLine.E))
                {
                    if (list1[0].IsParentSide(list1[1]))
                    {
                        betweenLine.E = list1[0].Movement.GetLine().S;
                    }
                    else
                    {
                        betweenLine.E = list1[0].Movement.GetLine().E;
                    }
                }
                // Both ends are projected onto the axis, so only their spacing along it counts.
                // For example, ends at (0,0,0) and (500,40,0) on an X axis give betweenLength 500.
                betweenLine.S = lowerVectorLine.Project(betweenLine.S);
                betweenLine.E = lowerVectorLine.Project(betweenLine.E);
                double betweenLength = betweenLine.Length();
                // The gap counts as reversed when it runs opposite to the target's movement
                // vector, or when it has almost no length.
                bool reversed = (ValleLia.Entities.FacilityItems.Movement.IsParallel(targetNode.Movement.Vector, betweenLine.Vector)
                    && targetNode.Movement.Vector.ComponentsOfVector(betweenLine.Vector) < 0.0)
                    || Calc.IsNearZero(betweenLength);
                if (reversed)
                {
                    // Shortcut for a reversed gap: when deleting is allowed, this is not an
                    // orignal run, both lists start at the same node and neither second node has
                    // shape "S(H)", the whole gap times rev is returned without measuring the
                    // parts.
                    if (canDelete && !orignal && list0.Count > 1 && list1.Count > 1 && object.ReferenceEquals(list0[0], list1[0]) && list0[1].Movement.ShapeType != "S(H)" && list1[1].Movement.ShapeType != "S(H)")
                    {
                        result = targetNode.Movement.Vector * System.Math.Abs(betweenLength);
                        result.op_MultiplicationAssignment(rev);
                        GC.KeepAlive(this);
                        return result;
                    }
                    // Otherwise a reversed gap is made negative, so the difference computed below
                    // comes out more negative.
                    betweenLength = -betweenLength;
                }
                double insertLength0 = 0.0;
                double insertLength1 = 0.0;
                chainedItem0 = null;
                chainedItem1 = null;
                endItem0 = null;
                endItem1 = null;
                bool connected = false;
                // GetLength fills each side's base, overlap and reverse lengths, flags and
                // connectors; these per-side values are then adjusted step by step.
                double totalLength0 = GetLength(list0, viewport, ref baseLength0, ref overlapLength0, ref reverseLength0, ref reverseFlag0, ref chainedItem0, ref endItem0, ref facilityReverseLength0, ref routeFlag0);
                double totalLength1 = GetLength(list1, viewport, ref baseLength1, ref overlapLength1, ref reverseLength1, ref reverseFlag1, ref chainedItem1, ref endItem1, ref facilityReverseLength1, ref routeFlag1);
                // When both ends are proxies and each chained IsModuleNode check leaves
                // moduleEntity on a flange, both part lengths are zeroed, so only the gap decides
                // the move.
                if (list0[list0.Count - 1].Movement.IsProxy() && list1[list1.Count - 1].Movement.IsProxy())
                {
                    moduleEntity = null;
                    if (!IsModuleNode(list0[list0.Count - 2], ref moduleEntity) && moduleEntity != null && moduleEntity.IsFlange() && IsModuleNode(list0[list0.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(list0[list0.Count - 2]), ref moduleEntity) && moduleEntity != null && moduleEntity.IsFlange() && !IsModuleNode(list1[list1.Count - 2], ref moduleEntity) && moduleEntity != null && moduleEntity.IsFlange() && IsModuleNode(list1[list1.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(list1[list1.Count - 2]), ref moduleEntity) && moduleEntity != null && moduleEntity.IsFlange())
                    {
                        totalLength0 = 0.0;
                        totalLength1 = 0.0;
                    }
                }
                // Duct detection looks at list1's end part first, then list0's end part, and only
                // if both are missing at list0's root part.
                bool isDuct = false;
                if (facilityEntity1 != null)
                {
                    if (facilityEntity1.IsDuct())
                    {
                        isDuct = true;
                    }
                }
                else if (facilityEntity0 != null)
                {
                    if (facilityEntity0.IsDuct())
                    {
                        isDuct = true;
                    }
                }
                else
                {
                    FacilityEntity? ductEntity = FindFacilityEntity(list0[0]);
                    if (ductEntity != null && ductEntity.IsDuct())
                    {
                        isDuct = true;
                    }
                }
                // At most one side gets its facility reverse length added, and list0 is checked
                // first. The addition is skipped for a duct whose opposite end node is a joint.
                if (!Calc.IsNearZero(facilityReverseLength0))
                {
                    if (!isDuct || !list1[list1.Count - 1].IsJoint())
                    {
                        totalLength0 = facilityReverseLength0 + totalLength0;
                    }
                }
                else if (!Calc.IsNearZero(facilityReverseLength1))
                {
                    if (!isDuct || !list0[list0.Count - 1].IsJoint())
                    {
                        totalLength1 = facilityReverseLength1 + totalLength1;
                    }
                }
                // For connectors that join directly and are not bend types, a total with nothing
                // beyond its base is replaced by the connector's Length, both bases become the
                // connector lengths, and the sides count as connected.
                if (chainedItem0 != null && chainedItem1 != null && chainedItem0.canConnect(chainedItem1) && !chainedItem0.IsBendConnectType() && !chainedItem1.IsBendConnectType())
                {
                    if (totalLength0 == baseLength0)
                    {
                        totalLength0 = chainedItem0.Length;
                    }
                    if (totalLength1 == baseLength1)
                    {
                        totalLength1 = chainedItem1.Length;
                    }
                    baseLength0 = chainedItem0.Length;
                    baseLength1 = chainedItem1.Length;
                    connected = true;
                }
                else
                {
                    // Otherwise the code looks on the other side for a connector that list0's
                    // connector can join at a pipe notch, trying list1 first and then the mirror
                    // case.
                    ChainedItem? canConnectChainedItemForPipeNotch = GetCanConnectChainedItemForPipeNotch(chainedItem0, list1);
                    if (canConnectChainedItemForPipeNotch != null && endItem1 != null)
                    {
                        // That side's total is shortened by the distance from its old end
                        // connector to the notch connector. For example, a total of 300 with the
                        // notch 40 away gives 260, and the base becomes the same 260.
                        totalLength1 = totalLength1 - endItem1.Point.Distance(canConnectChainedItemForPipeNotch.Point);
                        endItem1 = canConnectChainedItemForPipeNotch;
                        baseLength1 = totalLength1;
                    }
                    else
                    {
                        canConnectChainedItemForPipeNotch = GetCanConnectChainedItemForPipeNotch(chainedItem1, list0);
                        if (canConnectChainedItemForPipeNotch != null && endItem0 != null)
                        {
                            totalLength0 = totalLength0 - endItem0.Point.Distance(canConnectChainedItemForPipeNotch.Point);
                            endItem0 = canConnectChainedItemForPipeNotch;
                            baseLength0 = totalLength0;
                        }
                    }
                }
                // Spiral duct rule: when the connectors can't join directly and one of them has
                // the "オス" insert type, the straight run between them must reach the configured
                // minimum, which is 200 unless the settings give another value.
                FacilityEntity? spiralEntity = FindFacilityEntity(list0[0]);
                if ((spiralEntity != null && spiralEntity.IsSpiralDuct())
                || (IsSpiralDuctNode(list0[0]) && list0[0].CreateRemakeFlag()))
                {
                    if (chainedItem0 != null && chainedItem1 != null && !chainedItem0.canConnect(chainedItem1) && (chainedItem0.InsertTypeName == "オス" || chainedItem1.InsertTypeName == "オス"))
                    {
                        double minimumLength = base.DrawingSettings.GetDouble("StaticSettings.Facility.SpiralDuctMinimumLength", 200.0);
                        // The straight run is each total minus its connector length. For example,
                        // totals 150 and 120 with connector lengths 100 each give 70; with a
                        // minimum of 200, totalLength0 grows by 130 to 280.
                        double straightLength = totalLength1 - chainedItem1.Length + (totalLength0 - chainedItem0.Length);
                        if (straightLength < minimumLength)
                        {
                            totalLength0 = minimumLength - straightLength + totalLength0;
                        }
                    }
                }
                if (endItem0 != null && endItem1 != null)
                {
                    // When a weld connector meets an inner-weld connector, the welding side drops
                    // its overlap and reverse lengths. The insert length of the receiving side is
                    // recorded so it can be absorbed in the difference later.
                    if (chainedItem0 != null && chainedItem0.IsWeldConnectType() && endItem1.IsInnerWeldConnectType())
                    {
                        totalLength0 = totalLength0 - (overlapLength0 + reverseLength0);
                        overlapLength0 = 0.0;
                        reverseLength0 = 0.0;
                        insertLength1 = endItem1.InsertLength;
                        FacilityEntity? insertEntity1 = FindFacilityEntity(list1[0]);
                        if (insertEntity1 != null)
                        {
                            // A value from the root part's entity for this root and next node
                            // replaces the connector's own InsertLength.
                            insertLength1 = insertEntity1.GetInsertLength(list1[0], list1[1]);
                        }
                    }
                    else if (chainedItem1 != null && chainedItem1.IsWeldConnectType() && endItem0.IsInnerWeldConnectType())
                    {
                        totalLength1 = totalLength1 - (overlapLength1 + reverseLength1);
                        overlapLength1 = 0.0;
                        reverseLength1 = 0.0;
                        insertLength0 = endItem0.InsertLength;
                        FacilityEntity? insertEntity0 = FindFacilityEntity(list0[0]);
                        if (insertEntity0 != null)
                        {
                            insertLength0 = insertEntity0.GetInsertLength(list0[0], list0[1]);
                        }
                    }
                }
                // A side whose routeFlag is false adds the length of the reverse route element to
                // its total, its base and the gap, so the comparison stays balanced.
                if (!routeFlag0)
                {
                    double reverseRouteEntityLength = GetReverseRouteEntityLength(list0);
                    totalLength0 = reverseRouteEntityLength + totalLength0;
                    baseLength0 = reverseRouteEntityLength + baseLength0;
                    betweenLength = reverseRouteEntityLength + betweenLength;
                }
                if (!routeFlag1)
                {
                    double reverseRouteEntityLength2 = GetReverseRouteEntityLength(list1);
                    totalLength1 = reverseRouteEntityLength2 + totalLength1;
                    baseLength1 = reverseRouteEntityLength2 + baseLength1;
                    betweenLength = reverseRouteEntityLength2 + betweenLength;
                }
                // When only one side is reversed, the overlaps differ and one of them is zero,
                // both overlaps are removed if neither total equals its plain sum of base, overlap
                // and reverse.
                if (reverseFlag0 != reverseFlag1 && overlapLength0 != overlapLength1)
                {
                    if (overlapLength0 == 0.0 || overlapLength1 == 0.0)
                    {
                        if (!Calc.IsNearValue(totalLength0, baseLength0 + overlapLength0 + reverseLength0) && !Calc.IsNearValue(totalLength1, baseLength1 + overlapLength1 + reverseLength1))
                        {
                            totalLength0 -= overlapLength0;
                            overlapLength0 = 0.0;
                            totalLength1 -= overlapLength1;
                            overlapLength1 = 0.0;
                        }
                    }
                }
                // A side with a reverse length, no reverse flag, no overlap and a total equal to
                // its plain sum has that reverse length counted as overlap instead. The other side
                // is then rebalanced the same way, and its reverse flag is cleared.
                if (!Calc.IsNearZero(reverseLength0) && !reverseFlag0 && Calc.IsNearValue(totalLength0, baseLength0 + overlapLength0 + reverseLength0) && Calc.IsNearZero(overlapLength0))
                {
                    overlapLength0 = reverseLength0;
                    reverseFlag1 = false;
                    baseLength1 = totalLength1 - reverseLength1;
                    overlapLength1 = reverseLength1;
                }
                else if (!Calc.IsNearZero(reverseLength1) && !reverseFlag1 && Calc.IsNearValue(totalLength1, baseLength1 + overlapLength1 + reverseLength1) && Calc.IsNearZero(overlapLength1))
                {
                    overlapLength1 = reverseLength1;
                    reverseFlag0 = false;
                    baseLength0 = totalLength0 - reverseLength0;
                    overlapLength0 = reverseLength0;
                }
                bool overlapNotch = false;
                // When a side carries nothing beyond its base, an overlap notch socket can still
                // supply an overlap. It is taken from list0's connectors if overlapNotch is set,
                // otherwise from list1's.
                if (!(totalLength0 > baseLength0) || !(totalLength1 > baseLength1))
                {
                    if (IsDeleteOverlapNotchNodeSocket(list0, list1, false, ref overlapNotch))
                    {
                        bool overlapFound = false;
                        if (overlapNotch && chainedItem0 != null && endItem0 != null)
                        {
                            overlapLength0 = chainedItem0.Project(endItem0.Point).Distance(chainedItem0.Point);
                            overlapFound = true;
                        }
                        else if (chainedItem1 != null && endItem1 != null)
                        {
                            overlapLength0 = chainedItem1.Project(endItem1.Point).Distance(chainedItem1.Point);
                            overlapFound = true;
                        }
                        if (overlapFound)
                        {
                            // Both sides get the same overlap, and each base becomes its total
                            // minus that overlap.
                            overlapLength1 = overlapLength0;
                            baseLength0 = totalLength0 - overlapLength0;
                            baseLength1 = totalLength1 - overlapLength0;
                        }
                    }
                }
                // Both sides going past their bases counts as connected. A flange connector facing
                // a reversed side takes on the reverse flag too, so the two flags match later.
                if (totalLength0 > baseLength0 && totalLength1 > baseLength1)
                {
                    connected = true;
                    if (reverseFlag1)
                    {
                        if (!reverseFlag0 && chainedItem0 != null && chainedItem0.IsFlangeConnectType())
                        {
                            reverseFlag0 = true;
                        }
                    }
                    else if (reverseFlag0 && chainedItem1 != null && chainedItem1.IsFlangeConnectType())
                    {
                        reverseFlag1 = true;
                    }
                }
                if (chainedItem0 != null)
                {
                    // From here on, totals are measured along the target's movement vector. For
                    // example, with unit vectors, a total of 100 along a connector at 60 degrees
                    // to that vector becomes 50.
                    totalLength0 = System.Math.Abs((chainedItem0.Vector * totalLength0).ComponentsOfVector(targetNode.Movement.Vector));
                }
                if (chainedItem1 != null)
                {
                    totalLength1 = System.Math.Abs((chainedItem1.Vector * totalLength1).ComponentsOfVector(targetNode.Movement.Vector));
                }
                double sumLength = totalLength1 + totalLength0;
                // A negative difference means the parts need more room than the gap gives, so the
                // target must move.
                double difference = betweenLength - sumLength;
                if (difference < 0.0 && !Calc.IsNearZero(difference))
                {
                    // If CanDeleteWedgeNode holds, no move is computed and Empty is returned.
                    if (!CanDeleteWedgeNode(list0, list1))
                    {
                        // An overlap larger than 67 percent of the parts' length, with deleting
                        // allowed, returns the whole gap reversed. For example, parts of 300 in a
                        // gap of 50 give a difference of -250; since 250 is more than 201, the
                        // result is -(vector × 50 × rev).
                        if (canDelete && !orignal && list0.Count > 0 && list1.Count > 0 && System.Math.Abs(difference) > sumLength * 0.67)
                        {
                            result = targetNode.Movement.Vector * System.Math.Abs(betweenLength);
                            result.op_MultiplicationAssignment(rev);
                            Point negated = -result;
                            GC.KeepAlive(this);
                            return negated;
                        }
                        if (!Calc.IsNearZero(insertLength0) && !orignal)
                        {
                            if (chainedItem0 != null)
                            {
                                insertLength0 = System.Math.Abs((chainedItem0.Vector * insertLength0).ComponentsOfVector(targetNode.Movement.Vector));
                            }
                            // An insert length is taken up only when the overlap is at least that
                            // long. For example, a difference of -80 with an insert of 30 becomes
                            // -50, while a difference of -20 stays as it is.
                            if (Calc.IsNearValue(System.Math.Abs(difference), insertLength0) || System.Math.Abs(difference) > insertLength0)
                            {
                                difference = insertLength0 + difference;
                            }
                        }
                        if (!Calc.IsNearZero(insertLength1) && !orignal)
                        {
                            if (chainedItem1 != null)
                            {
                                insertLength1 = System.Math.Abs((chainedItem1.Vector * insertLength1).ComponentsOfVector(targetNode.Movement.Vector));
                            }
                            if (Calc.IsNearValue(System.Math.Abs(difference), insertLength1) || System.Math.Abs(difference) > insertLength1)
                            {
                                difference = insertLength1 + difference;
                            }
                        }
                        // For connected sides that are not an orignal run, the difference is
                        // worked out again from the projected bases. The overlap is added once
                        // when the reverse flags agree, and a positive result flips rev.
                        if (connected && !orignal)
                        {
                            if (chainedItem0 != null)
                            {
                                baseLength0 = System.Math.Abs((chainedItem0.Vector * baseLength0).ComponentsOfVector(targetNode.Movement.Vector));
                            }
                            if (chainedItem1 != null)
                            {
                                baseLength1 = System.Math.Abs((chainedItem1.Vector * baseLength1).ComponentsOfVector(targetNode.Movement.Vector));
                            }
                            if (reverseFlag0 != reverseFlag1)
                            {
                                difference = betweenLength - (baseLength1 + baseLength0);
                            }
                            else
                            {
                                if (chainedItem0 != null)
                                {
                                    overlapLength0 = System.Math.Abs((chainedItem0.Vector * overlapLength0).ComponentsOfVector(targetNode.Movement.Vector));
                                }
                                difference = betweenLength - (baseLength1 + baseLength0 + overlapLength0);
                            }
                            if (difference > 0.0)
                            {
                                rev *= -1.0;
                            }
                        }
                        // A difference near zero leaves result Empty; otherwise result is the
                        // target vector scaled by the difference's size, with rev giving its sign.
                        if (!Calc.IsNearZero(difference))
                        {
                            result = targetNode.Movement.Vector * System.Math.Abs(difference);
                            result.op_MultiplicationAssignment(rev);
                        }
                    }
                }
                else if (!CanDeleteWedgeNode(list0, list1))
                {
                    if (!Calc.IsNearZero(insertLength0) && !orignal)
                    {
                        if (chainedItem0 != null)
                        {
                            insertLength0 = System.Math.Abs((chainedItem0.Vector * insertLength0).ComponentsOfVector(targetNode.Movement.Vector));
                        }
                        // Unlike the overlap branch, insert lengths are added here without any
                        // threshold.
                        difference = insertLength0 + difference;
                    }
                    if (!Calc.IsNearZero(insertLength1) && !orignal)
                    {
                        if (chainedItem1 != null)
                        {
                            insertLength1 = System.Math.Abs((chainedItem1.Vector * insertLength1).ComponentsOfVector(targetNode.Movement.Vector));
                        }
                        difference = insertLength1 + difference;
                    }
                    if (connected && !orignal)
                    {
                        if (chainedItem0 != null)
                        {
                            baseLength0 = System.Math.Abs((chainedItem0.Vector * baseLength0).ComponentsOfVector(targetNode.Movement.Vector));
                        }
                        if (chainedItem1 != null)
                        {
                            baseLength1 = System.Math.Abs((chainedItem1.Vector * baseLength1).ComponentsOfVector(targetNode.Movement.Vector));
                        }
                        if (reverseFlag0 != reverseFlag1)
                        {
                            difference = betweenLength - (baseLength1 + baseLength0);
                        }
                        else
                        {
                            if (chainedItem0 != null)
                            {
                                overlapLength0 = System.Math.Abs((chainedItem0.Vector * overlapLength0).ComponentsOfVector(targetNode.Movement.Vector));
                            }
                            difference = betweenLength - (baseLength1 + baseLength0 + overlapLength0);
                        }
                    }
                    // The vector is negated after applying rev, so it points the opposite way from
                    // a move computed in the overlap branch for the same rev.
                    betweenMoveVector = targetNode.Movement.Vector * System.Math.Abs(difference);
                    betweenMoveVector.op_MultiplicationAssignment(rev);
                    Point point = -betweenMoveVector;
                    betweenMoveVector = point;
                }
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Gathers the two node lists around targetNode and the direction sign, then hands them to
        /// the list-based overload. otherNode is set only when autoDelete leads to a CanConnectNode
        /// check.
        /// </summary>
        private Point SetBackNode(ContainerNode targetNode, ContainerNode moveNode, ref ContainerNode? otherNode, bool orignal, bool autoDelete, bool setBackOff, Viewport viewport, ref Point betweenMoveVector)
        {
            otherNode = null;
            // Nothing is computed when moveNode is a wedge node or when the target's movement
            // can't be trimmed.
            if (targetNode != null && moveNode != null && !moveNode.IsWedgeNode() && targetNode.Movement.CanTrim())
            {
                if (targetNode.IsWedgeParentRouteNode(moveNode))
                {
                    Point empty = Point.Empty;
                    GC.KeepAlive(this);
                    return empty;
                }
                // branchNodes runs from the target through its first branch toward the main node,
                // and parentNodes runs through its parent; each needs at least two nodes.
                List<ContainerNode> branchNodes = targetNode.GetNodesToMainNodeOfOtherNodeSide(targetNode.get_Branch(0));
                List<ContainerNode> parentNodes = targetNode.GetNodesToMainNodeOfOtherNodeSide(targetNode.Parent);
                if (branchNodes.Count >= 2 && parentNodes.Count >= 2)
                {
                    double rev = 1.0;
                    // rev is -1 when moveNode lies on the branch side and 1 otherwise; the whole
                    // list is scanned, so any match sets it.
                    for (int i = 0; i < branchNodes.Count; i++)
                    {
                        if (object.ReferenceEquals(branchNodes[i], moveNode))
                        {
                            rev = -1.0;
                        }
                    }
                    PartsSubSet? partsSubSet = null;
                    // Rectangular or circular duct, El bus duct and El rack nodes use the duct cut
                    // rules below. partsSubSet is passed as null.
                    bool isDuctNode = IsRectDuctOrCircleDuctNode(targetNode, partsSubSet) || IsElBusDuctNode(targetNode, partsSubSet) || IsElRackNode(targetNode, partsSubSet);
                    int branchCutMode = 0;
                    // Cut modes: 0 leaves the list as it is, 1 cuts to the next cut-length node,
                    // and 2 cuts from the straight node to the joint. A side is cut only when
                    // moveNode is on the other side. Because branchCutMode is still 0, the ternary
                    // keeps 0, so a first node with three or more connections leaves the list
                    // uncut.
                    if (!isDuctNode)
                    {
                        if (rev == 1.0)
                        {
                            int index = branchNodes.Count - 1;
                            if (IsCutLengthNode(base.Database, branchNodes[index], false, true))
                            {
                                ContainerNode firstNode = branchNodes[0];
                                if (firstNode.ParentNodeCount + firstNode.BranchNodeCount >= 3)
                                {
                                    branchCutMode = ((branchCutMode <= 2) ? branchCutMode : 2);
                                }
                                else
                                {
                                    branchCutMode = 2;
                                }
                            }
                        }
                    }
                    else if (rev == 1.0)
                    {
                        int index = branchNodes.Count - 1;
                        if (IsCutLengthNode(base.Database, branchNodes[index], true, true))
                        {
                            ContainerNode firstNode2 = branchNodes[0];
                            if (firstNode2.ParentNodeCount + firstNode2.BranchNodeCount < 3)
                            {
                                branchCutMode = 1;
                            }
                        }
                    }
                    // The parent side follows the same rules, but is used only when moveNode is on
                    // the branch side.
                    int parentCutMode = 0;
                    if (!isDuctNode)
                    {
                        if (rev == -1.0)
                        {
                            int index = parentNodes.Count - 1;
                            if (IsCutLengthNode(base.Database, parentNodes[index], false, true))
                            {
                                ContainerNode firstNode3 = parentNodes[0];
                                if (firstNode3.ParentNodeCount + firstNode3.BranchNodeCount >= 3)
                                {
                                    parentCutMode = ((parentCutMode <= 2) ? parentCutMode : 2);
                                }
                                else
                                {
                                    parentCutMode = 2;
                                }
                            }
                        }
                    }
                    else if (rev == -1.0)
                    {
                        int index = parentNodes.Count - 1;
                        if (IsCutLengthNode(base.Database, parentNodes[index], true, true))
                        {
                            ContainerNode firstNode4 = parentNodes[0];
                            if (firstNode4.ParentNodeCount + firstNode4.BranchNodeCount < 3)
                            {
                                parentCutMode = 1;
                            }
                        }
                    }
                    if (branchCutMode != 0)
                    {
                        List<ContainerNode>? cutNodes;
                        if (branchCutMode == 1)
                        {
                            int index = branchNodes.Count - 2;
                            int index2 = branchNodes.Count - 1;
                            cutNodes = GetNextNodes_ToCutLengthNode(branchNodes[index2], branchNodes[index]);
                        }
                        else
                        {
                            int index = branchNodes.Count - 2;
                            int index2 = branchNodes.Count - 1;
                            cutNodes = branchNodes[index2].GetNodes_StraightNodeToJointSSNodeOfOtherNodeSide(branchNodes[index]);
                        }
                        // A cut that finds no nodes cancels the whole set-back.
                        if (cutNodes == null)
                        {
                            Point empty2 = Point.Empty;
                            GC.KeepAlive(this);
                            return empty2;
                        }
                        // The list is rebuilt from the cut nodes. It starts at the first route
                        // node with more than two connections, then takes nodes up to and
                        // including a main node, or stops just before the next route node.
                        branchNodes.Clear();
                        for (int j = 0; j < cutNodes.Count; j++)
                        {
                            if (branchNodes.Count == 0 && cutNodes[j].Movement.IsRoute() && cutNodes[j].ParentNodeCount + cutNodes[j].BranchNodeCount > 2)
                            {
                                branchNodes.Add(cutNodes[j]);
                            }
                            else
                            {
                                if (branchNodes.Count > 0)
                                {
                                    if (object.ReferenceEquals(cutNodes[j], cutNodes[j].GetMainNode()))
                                    {
                                        branchNodes.Add(cutNodes[j]);
                                        break;
                                    }
                                    if (cutNodes[j].Movement.IsRoute())
                                    {
                                        break;
                                    }
                                    branchNodes.Add(cutNodes[j]);
                                }
                            }
                        }
                        // If no start was found, the list becomes the tail of the cut nodes back
                        // to and including the nearest route node. For example, cut nodes [R, a,
                        // b] with only R a route give [R, a, b].
                        if (branchNodes.Count == 0)
                        {
                            for (int k = cutNodes.Count - 1; k >= 0; k += -1)
                            {
                                branchNodes.Insert(0, cutNodes[k]);
                                if (cutNodes[k].Movement.IsRoute())
                                {
                                    break;
                                }
                            }
                        }
                        // The rebuilt list still needs a route node and an end part.
                        if (branchNodes.Count < 2)
                        {
                            Point empty3 = Point.Empty;
                            GC.KeepAlive(this);
                            return empty3;
                        }
                    }
                    if (parentCutMode != 0)
                    {
                        List<ContainerNode>? parentCutNodes;
                        if (parentCutMode == 1)
                        {
                            int index = parentNodes.Count - 2;
                            int index2 = parentNodes.Count - 1;
                            parentCutNodes = GetNextNodes_ToCutLengthNode(parentNodes[index2], parentNodes[index]);
                        }
                        else
                        {
                            int index = parentNodes.Count - 2;
                            int index2 = parentNodes.Count - 1;
                            parentCutNodes = parentNodes[index2].GetNodes_StraightNodeToJointSSNodeOfOtherNodeSide(parentNodes[index]);
                        }
                        // The parent list is rebuilt by the same rules as the branch list; a
                        // missing or empty cut result returns Empty.
                        if (parentCutNodes != null && parentCutNodes.Count != 0)
                        {
                            if (parentCutNodes.Count > 0)
                            {
                                parentNodes.Clear();
                                for (int l = 0; l < parentCutNodes.Count; l++)
                                {
                                    if (parentNodes.Count == 0 && parentCutNodes[l].Movement.IsRoute())
                                    {
                                        ContainerNode routeNode = parentCutNodes[l];
                                        if (routeNode.ParentNodeCount + routeNode.BranchNodeCount > 2)
                                        {
                                            parentNodes.Add(parentCutNodes[l]);
                                            continue;
                                        }
                                    }
                                    if (parentNodes.Count > 0)
                                    {
                                        if (object.ReferenceEquals(parentCutNodes[l], parentCutNodes[l].GetMainNode()))
                                        {
                                            parentNodes.Add(parentCutNodes[l]);
                                            break;
                                        }
                                        if (parentCutNodes[l].Movement.IsRoute())
                                        {
                                            break;
                                        }
                                        parentNodes.Add(parentCutNodes[l]);
                                    }
                                }
                                if (parentNodes.Count == 0)
                                {
                                    for (int m = parentCutNodes.Count - 1; m >= 0; m += -1)
                                    {
                                        parentNodes.Insert(0, parentCutNodes[m]);
                                        if (parentCutNodes[m].Movement.IsRoute())
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (parentNodes.Count < 2)
                                {
                                    Point empty4 = Point.Empty;
                                    GC.KeepAlive(this);
                                    return empty4;
                                }
                            }
                        }
                        else
                        {
                            Point empty5 = Point.Empty;
                            GC.KeepAlive(this);
                            return empty5;
                        }
                    }
                    // Deleting is allowed only if autoDelete is set, neither end is a module route
                    // node, and CanConnectNode agrees. otherNode becomes the end of the side
                    // opposite moveNode.
                    bool canDelete = autoDelete;
                    if (autoDelete)
                    {
                        if (!IsModuleNodeAndRouteNode(branchNodes[branchNodes.Count - 1]) && !IsModuleNodeAndRouteNode(parentNodes[parentNodes.Count - 1]))
                        {
                            if (rev < 0.0)
                            {
                                canDelete = CanConnectNode(branchNodes, parentNodes);
                                otherNode = parentNodes[parentNodes.Count - 1];
                            }
                            else
                            {
                                canDelete = CanConnectNode(parentNodes, branchNodes);
                                otherNode = branchNodes[branchNodes.Count - 1];
                            }
                        }
                        else
                        {
                            canDelete = false;
                        }
                    }
                    // The branch list is always passed as list0 and the parent list as list1; rev
                    // carries which of them holds moveNode.
                    Point result = SetBackNode(targetNode, branchNodes, parentNodes, rev, canDelete, orignal, setBackOff, viewport, ref betweenMoveVector);
                    GC.KeepAlive(this);
                    return result;
                }
                Point empty6 = Point.Empty;
                GC.KeepAlive(this);
                return empty6;
            }
            Point empty7 = Point.Empty;
            GC.KeepAlive(this);
            return empty7;
        }

        /// <summary>
        /// Same call, with the gap correction discarded.
        /// </summary>
        private Point SetBackNode(ContainerNode targetNode, ContainerNode moveNode, ref ContainerNode? otherNode, bool orignal, bool autoDelete, bool setBackOff, Viewport viewport)
        {
            Point empty = new Point(0.0, 0.0, 0.0);
            Point result = this.SetBackNode(targetNode, moveNode, ref otherNode, orignal, autoDelete, setBackOff, viewport, ref empty);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Defaults: orignal, autoDelete and setBackOff all true.
        /// </summary>
        private Point SetBackNode(ContainerNode targetNode, ContainerNode moveNode, ref ContainerNode? otherNode, Viewport viewport)
        {
            return this.SetBackNode(targetNode, moveNode, ref otherNode, true, true, true, viewport);
        }

        /// <summary>
        /// Uses autoDelete and setBackOff, with no interest in otherNode.
        /// </summary>
        private Point SetBackNode(ContainerNode targetNode, ContainerNode moveNode, bool orignal, Viewport viewport)
        {
            ContainerNode? containerNode = null;
            return this.SetBackNode(targetNode, moveNode, ref containerNode, orignal, true, true, viewport);
        }

        /// <summary>
        /// Measures in CurrentViewport.
        /// </summary>
        private Point SetBackNode(ContainerNode targetNode, ContainerNode moveNode, bool orignal)
        {
            return this.SetBackNode(targetNode, moveNode, orignal, CurrentViewport);
        }

        /// <summary>
        /// Same defaults as the otherNode overload, with otherNode discarded.
        /// </summary>
        private Point SetBackNode(ContainerNode targetNode, ContainerNode moveNode, Viewport viewport)
        {
            ContainerNode? containerNode = null;
            return this.SetBackNode(targetNode, moveNode, ref containerNode, true, true, true, viewport);
        }

        /// <summary>
        /// Tries every route node next to moveNode and returns the single non-negligible move it
        /// finds. When canMove is set, an immovable node gives Empty.
        /// </summary>
        private Point SetBackNode(ContainerNode moveNode, bool canMove, Viewport viewport)
        {
            ContainerNode? containerNode = null;
            if (moveNode == null)
            {
                Point empty = Point.Empty;
                GC.KeepAlive(this);
                return empty;
            }
            if (canMove && !moveNode.Movement.CanMove())
            {
                Point empty2 = Point.Empty;
                GC.KeepAlive(this);
                return empty2;
            }
            Point result = new Point(0.0, 0.0, 0.0);
            // Each neighbor is checked with orignal and autoDelete off and setBackOff on, so
            // nothing is deleted and set-back-off parts are respected.
            for (int i = 0; i < moveNode.ParentNodeCount + moveNode.BranchNodeCount; i++)
            {
                ContainerNode? routeNode = moveNode.GetRouteNode(i);
                if (routeNode != null)
                {
                    containerNode = null;
                    Point moveVector = this.SetBackNode(routeNode, moveNode, ref containerNode, false, false, true, viewport);
                    // The first non-negligible vector is kept. A second one, even an equal one,
                    // makes the move ambiguous, and Empty is returned.
                    if (!moveVector.IsNear())
                    {
                        if (result.IsNear())
                        {
                            result = moveVector;
                        }
                        else
                        {
                            Point empty3 = Point.Empty;
                            GC.KeepAlive(this);
                            return empty3;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }
    }
}
