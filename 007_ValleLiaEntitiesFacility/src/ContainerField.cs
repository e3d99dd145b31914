/*
 * Answers geometric questions about routes in the container's node graph: extra lengths at S-shape
 * and notch ends, which route an edge or box can pop into, creation arguments and shared
 * attributes, joint shape names, parts-tree language, snapping, XY distances and joining methods.
 * Most queries start at a ContainerNode, step to neighbouring main nodes with
 * GetMainNodeOfParentSide and GetMainNodeOfBranchSide, and read sizes, chained items and port
 * vectors from the matching FacilityEntity or PartsSubSet. The pop-in and snap searches compare in
 * viewport XY and map the result back onto the 3D route line.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {

        #region コンテナ操作

        /// <summary>
        /// ルートエンティティのサイズから追加長さを求めます。
        /// </summary>
        public static double GetAddLengthbySoptAndNotch(ContainerNode edgeNode, FacilityEntity routeEnt, ValleLia.Drawing.Viewport viewport)
        {
            FacilityItems.ChainedItem mainNodeItem;

            ContainerNode routeNode = GetNode_OhterNonDisplayEdgeRoute(edgeNode, routeEnt);

            // Falls back to the edge node itself when the lookup returns null, so the shape tests
            // below always have a node to check.
            if (routeNode == null)
            {
                routeNode = edgeNode;
            }

            // && binds tighter than ||, so this reads as: a non-zero node that is an S shape which
            // cannot turn, or a notch; or, for a module route entity, a node with ID 0 or an S
            // shape. Any other case yields 0.
            if (routeNode.ID != 0 
                && ((!routeNode.Movement.CanTurn() && routeNode.IsShapeS())
                    || routeNode.Movement.IsNotch())
                || (routeEnt.IsModule && (routeNode.ID == 0 || routeNode.IsShapeS())))
            {
                // The extra length comes from chained item 1 of the route entity; without that
                // item or its Size the result is 0.
                if (routeEnt != null && routeEnt.get_ChainedItem(1) != null)
                {
                    mainNodeItem = routeEnt.get_ChainedItem(1);
                    if (mainNodeItem != null && mainNodeItem.Size != null)
                    {
                        if (mainNodeItem.Size.IsPipeType())
                        {
                            // Pipe sizes use Value1 alone, e.g. Value1 = 100 gives 300.
                            return mainNodeItem.Size.Value1 * 3;
                        }

                        double tempX;
                        double tempY;

                        // Each of the item's three axes is scored by the absolute size of its
                        // component along the viewport's base-plane normal, which shows which axis
                        // faces the viewer.
                        Point vY = mainNodeItem.YVector;
                        tempX = System.Math.Abs(viewport.BasePlaneNormal.ComponentsOfVector(mainNodeItem.Vector));
                        tempY = System.Math.Abs(viewport.BasePlaneNormal.ComponentsOfVector(mainNodeItem.Normal));
                        double tempVY = System.Math.Abs(viewport.BasePlaneNormal.ComponentsOfVector(vY));

                        // Width is used only when Normal is strictly the most aligned axis,
                        // otherwise Height; e.g. components 0, 1, 0 for Vector, Normal and YVector
                        // give Width * 3, while a tie between Normal and another axis falls to
                        // Height.
                        if (tempY > tempX && tempY > tempVY)
                        {
                            return mainNodeItem.Size.Width * 3;
                        }
                        else
                        {
                            return mainNodeItem.Size.Height * 3;
                        }
                    }
                }

                return 0.0;
            }

            // Nodes that fail the shape test need no extra length.
            return 0.0;
        }

        /// <summary>
        /// ルートエンティティの繰り出し要素となり得るコンテナを全て取得します。
        /// </summary>
        public List<uint> GetPopInContainerOnRouteEntity(List<ContainerNode> edgeNodes, Databases.DbEntities addEntites)
        {
            // Scans every node and returns on the first route node that an edge node's origin
            // falls on; the result is the route chain for that one node, never a union over
            // several.
            var allNodes = nodes.GetAllNodes();

            for (int nodeIndex = 0; nodeIndex < allNodes.Count; nodeIndex++)
            {
                ContainerNode positiveDistanceNode = null;
                ContainerNode node = allNodes[nodeIndex];
                // Route nodes already present in addEntites are not candidates.
                if (node.IsRoute() && !addEntites.Contains(node.ID))
                {
                    bool isFound = false;
                    int i = 0;
                    // The if plus do-while walks the edge nodes in order and leaves i at the
                    // matching edge node when it breaks; edgeNodes[i] is reused after the loop.
                    if (i < edgeNodes.Count)
                    {
                        do
                        {
                            Point returnPoint = new Point();
                            Point originPoint = edgeNodes[i].Movement.OrignPoint;
                            // The returned rate places the edge origin along the node's line: 0 at
                            // one end, 1 at the other, values between inside; values outside 0..1
                            // mean the origin is off this segment.
                            double distanceRate = GetOnLineInterpolaterByPopIn(originPoint, node, null, ref returnPoint);
                            if (distanceRate >= 0.0 && distanceRate <= 1.0)
                            {
                                positiveDistanceNode = null;
                                // At rate 0 the origin sits on the parent-side end, which counts
                                // only if the main node there can change parts; that node is then
                                // passed to GetRouteNodes.
                                if (distanceRate == 0.0)
                                {
                                    positiveDistanceNode = node.GetMainNodeOfParentSide();
                                    if (positiveDistanceNode != null && positiveDistanceNode.Movement.CanChangeParts())
                                    {
                                        isFound = true;
                                        break;
                                    }
                                }
                                else if (distanceRate == 1.0)
                                {
                                    // At rate 1 the same rule is applied to the main node on the
                                    // branch side.
                                    positiveDistanceNode = node.GetMainNodeOfBranchSide();
                                    if (positiveDistanceNode != null && positiveDistanceNode.Movement.CanChangeParts())
                                    {
                                        isFound = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    // A strictly interior rate, e.g. 0.5, is accepted at once and
                                    // leaves positiveDistanceNode null.
                                    isFound = true;
                                    break;
                                }
                            }
                            i++;
                        }
                        while (i < edgeNodes.Count);
                    }

                    if (!isFound)
                    {
                        continue;
                    }

                    // i still indexes the edge node that matched, because the search loop leaves
                    // by break only in the found case.
                    Point edgeOriginPoint = edgeNodes[i].GetVectorOfNodeSide(edgeNodes[i].get_Node(0));
                    List<ContainerNode> routeNodes = GetRouteNodes(node, positiveDistanceNode, edgeOriginPoint);
                    List<uint> popInNodes = new List<uint>();
                    foreach (ContainerNode popUpNode in routeNodes)
                    {
                        // Nodes with ID 0 are left out of the returned IDs.
                        if (popUpNode.ID != 0)
                        {
                            popInNodes.Add(popUpNode.ID);
                        }
                    }
                    // GC.KeepAlive keeps this container reachable up to this point of the call.
                    GC.KeepAlive(this);
                    return popInNodes;
                }
            }
            // Empty list when no route node matched any edge node, including when edgeNodes is
            // empty.
            return new List<uint>();
        }

        /// <summary>
        /// ルートエンティティの繰り出し要素となる位置にあるコンテナを取得します。
        /// </summary>
        public uint GetPopInContainerNearRouteEntity(uint id, Databases.DbEntities addEntites, ValleLia.Drawing.Viewport viewport, string purposeType, Box box, Point edgeVector, ref double boxOffsetLength, ref Point minOnLinePoint, ref Point minOnLineVector, ref Point minSubPoint, ref PartsSubSet minPartsSubSet, ref bool minIsElbow, ref double minLength)
        {
            // minLength -1 and minID 0 mean no candidate yet; a return value of 0 means nothing
            // was found.
            minLength = -1.0;
            minIsElbow = false;
            ContainerNode node;
            List<ContainerNode> containerNodes;
            // The caller's boxOffsetLength is kept unless a candidate replaces it, and is written
            // back at the end.
            double minOffsetLength = boxOffsetLength;
            uint minPartsSubsetID = 0;
            Matrix m = Matrix.Identity;

            // Outside 3D views, points are taken into view space so the projections below are done
            // in the drawing's XY plane; in 3D m stays identity.
            if (viewport.BaseAxis != Math.View.Axis.ThreeDimensions)
            {
                m = viewport.TransformMatrix;
            }

            uint minID = 0;

            containerNodes = new List<ValleLia.Entities.Facility.ContainerNode>();

            // With a positive id whose node exists, the first pass checks only that node and, if
            // it yields nothing, a second pass checks all nodes. Otherwise i starts at 1 and only
            // the all-nodes pass runs.
            if (id > 0)
            {
                node = GetNode(id);
            }
            else
            {
                node = null;
            }

            int i;
            if (node != null)
            {
                containerNodes.Add(node);
                i = 0;
            }
            else
            {
                containerNodes = nodes.GetAllNodes();
                i = 1;
            }

            while (containerNodes != null && containerNodes.Count > 0)
            {
                foreach (ContainerNode listNode in containerNodes)
                {
                    ContainerNode n = listNode;

                    // Candidates must be routes not already in addEntites, have a FacilityEntity,
                    // carry exactly purposeType, and be either drawn in this viewport or in create
                    // status.
                    if (!n.IsRoute() || addEntites.Contains(n.ID))
                    {
                        continue;
                    }

                    FacilityEntity roteEntity = FindFacilityEntity(n);
                    if (roteEntity == null)
                    {
                        continue;
                    }

                    Purpose purpose = roteEntity.GetPurpose();
                    if (purpose == null || String.IsNullOrEmpty(purpose.PurposeType) || purpose.PurposeType != purposeType)
                    {
                        continue;
                    }

                    if (viewport.DrawEntities[roteEntity.ID] == null && roteEntity.IsStatusCreate == false)
                    {
                        continue;
                    }

                    Point p = new Point();
                    Line nLine = n.Movement.GetLine();
                    bool attachesNoZeroLength = false;

                    ContainerNode pn = n.GetMainNodeOfParentSide();
                    // pNo 0 looks at the parent-side main node and pNo 1 at the branch-side one;
                    // only main nodes with exactly one connection are considered.
                    for (int pNo = 0; pNo < 2; pNo++)
                    {
                        if (pn != null && pn.ParentNodeCount + pn.BranchNodeCount == 1)
                        {
                            // A notch end trims the line: chained item 2 of the notch entity is
                            // projected onto the line and becomes S on the parent side or E on the
                            // branch side.
                            if (pn.Movement.IsNotch())
                            {
                                FacilityEntity sltEntity = FindFacilityEntity(pn);
                                if (sltEntity != null)
                                {
                                    FacilityItems.ChainedItem t6 = sltEntity.get_ChainedItem(2);
                                    if (t6 != null)
                                    {
                                        if (pNo == 0)
                                        {
                                            Point s = nLine.Project(t6.Point);
                                            nLine.S = s;
                                        }
                                        else
                                        {
                                            Point ed = nLine.Project(t6.Point);
                                            nLine.E = ed;
                                        }
                                    }
                                }
                            }
                            else if (pn.ID == 0)
                            {
                                // For an end main node with ID 0: when the flag is false it is set
                                // from IsZeroLength; when already true it stays true only if the
                                // line is not zero length. The flag only matters for the tie-break
                                // on equal lengths below.
                                if (attachesNoZeroLength == false)
                                {
                                    attachesNoZeroLength = nLine.IsZeroLength();
                                }
                                else if (attachesNoZeroLength == true)
                                {
                                    attachesNoZeroLength = nLine.IsZeroLength() == false ? attachesNoZeroLength : false;
                                }
                            }
                        }

                        pn = n.GetMainNodeOfBranchSide();
                    }

                    // tLine is the same line in view coordinates; its projection parameter is
                    // applied back to nLine with Lerp so the found point stays on the 3D line.
                    Point nSPoint = nLine.S * m;
                    Point nEPoint = nLine.E * m;
                    Line tLine = new Line(nSPoint, nEPoint);

                    // If the line collapses to a point in view XY, as when seen end-on, the box
                    // centre is projected in 3D instead.
                    if (tLine.S.IsNearXY(tLine.E))
                    {
                        p = nLine.Project(box.Center);
                    }
                    else
                    {
                        Point bc = box.Center * m;
                        p = nLine.Lerp(tLine.GetProjectInterpolaterXY(bc));
                    }

                    // tempLength -1 marks this candidate as not yet hit; checkRouteEnds stays true
                    // unless a hit on the line interior is found.
                    double tempLength = -1.0;
                    double tempOffsetLength = boxOffsetLength;
                    Point zeroPoint = new Point();
                    Point onLinePoint = new Point();
                    bool isElbow = false;
                    bool checkRouteEnds = true;

                    // The interior tests run only when the nearest line point lies inside the box.
                    if (box.Contains(p))
                    {
                        // X Y軸以外で判定
                        if (nLine.Vector.IsParallel(Point.ZVector) && !edgeVector.IsParallel(Point.ZVector))
                        {
                            // For a route along Z against a non-Z edge direction, the route's
                            // start is projected onto the ray from the box centre along
                            // edgeVector; only a foot at the centre or ahead of it counts.
                            Point endPoint = box.Center + edgeVector;
                            Line aa = new Line(box.Center, endPoint);
                            Point aaPoint = aa.Lerp(aa.GetProjectInterpolaterXY(nLine.S));
                            if (aaPoint.IsNear(box.Center) || (aaPoint - box.Center).ComponentsOfVector(edgeVector) > 0.0)
                            {
                                // temps is that forward distance; the point edgeVector * temps
                                // from the centre is mapped onto the route line and becomes the
                                // hit, with temps as the new offset.
                                double temps = aaPoint.Distance(box.Center);
                                Point cc = edgeVector * temps;
                                Point ccPoint = box.Center + cc;
                                if (tLine.S.IsNearXY(tLine.E))
                                {
                                    zeroPoint = nLine.Project(ccPoint);
                                }
                                else
                                {
                                    Point bcPoint = ccPoint * m;
                                    zeroPoint = nLine.Lerp(tLine.GetProjectInterpolaterXY(bcPoint));
                                }
                                if (nLine.IsOnLine(zeroPoint))
                                {
                                    onLinePoint = zeroPoint;
                                    tempLength = zeroPoint.Distance(box.Center);
                                    tempOffsetLength = temps;
                                    // Set from tempLength < 0.0, so the route ends are checked
                                    // only if this length is negative.
                                    checkRouteEnds = tempLength < 0.0;
                                }
                            }
                        }
                        else
                        {
                            // Otherwise the box centre is shifted by boxOffsetLength along
                            // edgeVector and that point is mapped onto the route line.
                            Point c = edgeVector * tempOffsetLength;
                            Point cPoint = box.Center + c;
                            if (tLine.S.IsNearXY(tLine.E))
                            {
                                zeroPoint = nLine.Project(cPoint);
                            }
                            else
                            {
                                Point bcPoint = cPoint * m;
                                zeroPoint = nLine.Lerp(tLine.GetProjectInterpolaterXY(bcPoint));
                            }

                            if (nLine.IsOnLine(zeroPoint))
                            {
                                Point zeroVector = box.Center - zeroPoint;

                                // When the centre-to-hit vector runs along the route itself, this
                                // route is not used; the straight chain up to a branching node is
                                // searched instead for a route that continues past a dead-end node
                                // on that line.
                                if (nLine.Vector.IsParallel(zeroVector))
                                {
                                    tempOffsetLength = 0.0;
                                    ContainerNode sltNode = null;
                                    List<ContainerNode> c_nodes = n.GetNodes_StraightNodeToBranchingNode();

                                    if (c_nodes != null && c_nodes.Count > 1)
                                    {
                                        bool isEdgeFound = false;
                                        // Two tries: c_nodes[0] is tested as a non-route node with
                                        // one connection lying on the centre-to-hit line, then the
                                        // list is reversed to test the other end.
                                        for (int j = 0; j < 2; j++)
                                        {
                                            if (c_nodes[0].IsRoute() == false && c_nodes[0].ParentNodeCount + c_nodes[0].BranchNodeCount == 1 && Line.IsOnLine(box.Center, zeroPoint, c_nodes[0].Movement.OrignPoint))
                                            {
                                                isEdgeFound = true;
                                                break;
                                            }

                                            c_nodes.Reverse();
                                        }

                                        if (isEdgeFound)
                                        {
                                            // From that end, the first route node in the chain is
                                            // taken; without one the candidate is skipped.
                                            for (int c_num = 1; c_num < c_nodes.Count; c_num++)
                                            {
                                                if (c_nodes[c_num].IsRoute())
                                                {
                                                    sltNode = c_nodes[c_num];
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (sltNode == null)
                                    {
                                        continue;
                                    }

                                    // n, nLine and tLine now describe the replacement route and
                                    // zeroPoint is reset to the earlier projection p; tempLength
                                    // stays -1, so the end check below decides the hit.
                                    n = sltNode;
                                    zeroPoint = p;
                                    nLine = sltNode.Movement.GetLine();
                                    Point len = nLine.E * m;
                                    Point spt = nLine.S * m;
                                    Line qLine = new Line(spt, len);
                                    tLine = qLine;
                                }
                                else
                                {
                                    // A hit on the line interior: the distance from the box centre
                                    // to the hit point is the candidate's length.
                                    onLinePoint = zeroPoint;
                                    tempLength = zeroPoint.Distance(box.Center);
                                    checkRouteEnds = tempLength < 0.0;
                                }
                            }
                        }
                    }

                    // End check: each route end whose neighbouring main node has one connection
                    // and can change parts, and whose end point lies inside the box, is tried,
                    // parent side (S) first, then branch side (E).
                    if (checkRouteEnds)
                    {
                        isElbow = true;
                        pn = n.GetMainNodeOfParentSide();

                        Point root = nLine.S;
                        Point z = tLine.S;
                        Point tempHitPoint = new Point();
                        bool isHit = false;
                        int root1;

                        for (root1 = 0; root1 < 2; root1++)
                        {
                            if (pn != null && pn.ParentNodeCount + pn.BranchNodeCount == 1)
                            {
                                bool isContains;
                                isContains = pn.Movement.CanChangeParts();
                                if (isContains && box.Contains(root))
                                {
                                    Point dd = -pn.GetVectorOfNodeSide(n);
                                    // The end qualifies only if zeroPoint is at it or on the
                                    // positive side of the reversed side vector dd from it.
                                    if (zeroPoint.IsNear(root) || (zeroPoint - root).ComponentsOfVector(dd) > 0.0)
                                    {
                                        onLinePoint = root;
                                        // The end is projected onto the ray from the box centre
                                        // along edgeVector in view XY; a foot at the centre or
                                        // ahead along edgeVector is a hit and stops the loop with
                                        // root at that end.
                                        Point ff = box.Center + edgeVector;
                                        Line gg = new Line(box.Center, ff);
                                        Point hh = gg.E * m;
                                        Point ii = gg.S * m;
                                        Line jj = new Line(ii, hh);
                                        // If the ray degenerates in view XY, the projection is
                                        // done in 3D and root moves to zeroPoint.
                                        if (jj.S.IsNearXY(jj.E))
                                        {
                                            root = zeroPoint;
                                            tempHitPoint = gg.Project(zeroPoint);
                                        }
                                        else
                                        {
                                            tempHitPoint = gg.Lerp(jj.GetProjectInterpolaterXY(z));
                                        }

                                        if (tempHitPoint.IsNear(box.Center))
                                        {
                                            isHit = true;
                                            break;
                                        }

                                        Point ll = tempHitPoint - box.Center;
                                        if (ll.ComponentsOfVector(edgeVector) > 0.0)
                                        {
                                            isHit = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            pn = n.GetMainNodeOfBranchSide();
                            root = nLine.E;
                            z = tLine.E;
                        }

                        // On a hit the length is the distance from the box centre to root, and the
                        // offset is 0 when the projected point coincides with it, else that
                        // point's distance from the centre.
                        if (isHit)
                        {
                            zeroPoint = root;
                            tempLength = box.Center.Distance(root);

                            if (tempHitPoint.IsNear(zeroPoint))
                            {
                                tempOffsetLength = 0.0;
                            }
                            else
                            {
                                tempOffsetLength = tempHitPoint.Distance(box.Center);
                            }
                        }

                        // No interior hit and no end hit leaves -1, so the node is dropped.
                        if (tempLength < 0.0)
                        {
                            continue;
                        }
                    }

                    // A later candidate replaces the best only if strictly shorter, or if its
                    // length is near-equal and attachesNoZeroLength is set; e.g. best 10 and new
                    // 10 with the flag false keeps the earlier node.
                    if (minID != 0)
                    {
                        double tempLen = minLength;

                        if (tempLength >= tempLen)
                        {
                            if (ValleLia.Math.Calc.IsNearValue(tempLength, tempLen) == false || attachesNoZeroLength == false)
                            {
                                continue;
                            }
                        }
                    }

                    // The best candidate's hit point, point on the route, route vector, offset,
                    // parts subset and elbow flag are recorded together so the ref outputs
                    // describe the same node.
                    minLength = tempLength;
                    minID = n.ID;
                    minOnLinePoint = zeroPoint;
                    minSubPoint = onLinePoint;
                    Point lineVector = n.Movement.Vector;
                    minOnLineVector = lineVector;
                    minOffsetLength = tempOffsetLength;
                    minPartsSubsetID = n.PartsSubSetID;
                    minIsElbow = isElbow;
                }

                // After the single-node pass, a hit ends the search; otherwise all nodes are
                // loaded for a second pass. The loop runs at most two passes.
                containerNodes = null;

                if (i == 0)
                {
                    if (minID != 0)
                    {
                        break;
                    }

                    containerNodes = nodes.GetAllNodes();
                }

                i++;
                if (i >= 2) break;
            }

            boxOffsetLength = minOffsetLength;
            // The parts subset is looked up from the best node's PartsSubSetID and is null if that
            // entity is not a PartsSubSet.
            minPartsSubSet = FindEntity(minPartsSubsetID) as PartsSubSet;

            return minID;
        }

        #endregion

        #region 共通属性

        /// <summary>
        /// 指定したエンティティの共通属性を取得します。
        /// </summary>
        public FacilityCommonAttribute GetFacilityCommonAttribute(FacilityEntity targetEntity)
        {
            // Null when there is no entity or the container has no node with its ID.
            if (targetEntity == null)
            {
                return null;
            }

            ContainerNode item = GetNode(targetEntity.ID);
            if (item == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            // Purpose and parts subset come from the container node; layer, pen, paint and the
            // other display fields come from the entity, and AttributeCopyID records the source
            // entity's ID.
            FacilityCommonAttribute tempCommonAttribute = new FacilityCommonAttribute();
            tempCommonAttribute.PurposeID = item.PurposeID;
            tempCommonAttribute.PartsSubSetID = item.PartsSubSetID;
            tempCommonAttribute.LayerID = targetEntity.LayerID;
            tempCommonAttribute.PenColor = targetEntity.PenColor;
            tempCommonAttribute.PenPattern = targetEntity.PenPattern;
            tempCommonAttribute.PenWidth = targetEntity.PenWidth;
            tempCommonAttribute.Paint = targetEntity.Paint;
            tempCommonAttribute.Single = targetEntity.Single;
            tempCommonAttribute.BaseFloorName = targetEntity.BaseFloorName;
            tempCommonAttribute.UnfixedSize = targetEntity.UnfixedSize;
            tempCommonAttribute.AttributeCopyID = targetEntity.ID;

            GC.KeepAlive(this);
            return tempCommonAttribute;
        }

        /// <summary>
        /// 指定したエンティティに合わせたコンテナ作成引数を取得します。
        /// </summary>
        public CreateContainerArg GetCreateContainerArg(FacilityEntity targetRouteEntity, FacilityEntity connectRouteEntity)
        {
            // Built only when the target route has chained item 1 with a Size; otherwise null.
            if (targetRouteEntity != null && targetRouteEntity.get_ChainedItem(1) != null && targetRouteEntity.get_ChainedItem(1).Size != null)
            {
                CreateContainerArg temp = new CreateContainerArg();
                // Size.Clone() is used instead of the entity's own Size reference.
                temp.Size = targetRouteEntity.get_ChainedItem(1).Size.Clone();
                temp.UseSaddle = false;
                if (connectRouteEntity != null)
                {
                    // Saddles, top included, are used only when a connecting route is given and is
                    // a rectangular metal duct; alignments are 0 and Direction is true.
                    temp.UseSaddle = connectRouteEntity.IsRectMetalDuct();
                }
                temp.TopUseSaddle = temp.UseSaddle;
                temp.AlignmentV = 0;
                temp.AlignmentH = 0;
                temp.Direction = true;

                GC.KeepAlive(this);
                return temp;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 指定したエンティティに合わせたコンテナ作成引数を取得します。
        /// </summary>
        public CreateContainerArg GetCreateContainerArg(FacilityEntity targetRouteEntity)
        {
            // Same as the two-argument form with no connecting route, so UseSaddle is false.
            return GetCreateContainerArg(targetRouteEntity, null);
        }

        #endregion

        #region 継ぎ手

        /// <summary>
        /// シェイプ名を取得します。
        /// </summary>
        public static string GetShapeType(List<FacilityItems.ChainedItem> itemList)
        {
            // The shape name is chosen by the number of chained items, one to four; a null list or
            // any other count returns the empty string.
            string shapeType = "";

            if (itemList != null)
            {
                // pZero is passed as a zero point; for two to four items it goes by ref and
                // whatever Movement writes into it is not used here.
                Point pZero = new Point();

                switch (itemList.Count)
                {
                    case 1:
                        shapeType = Movement.GetPartsShapeName1(itemList[0].CenterPoint, itemList[0].Vector, pZero);
                        break;

                    case 2:
                        // Items keep list order: item 0 is passed first, each with its centre
                        // point and vector.
                        Point p2 = itemList[1].CenterPoint;
                        Point p1 = itemList[0].CenterPoint;
                        Point vp2 = itemList[1].Vector;
                        Point vp1 = itemList[0].Vector;
                        shapeType = Movement.GetPartsShapeName2(p1, vp1, p2, vp2, ref pZero);
                        break;

                    case 3:
                        Point p3 = itemList[2].CenterPoint;
                        Point pc = itemList[1].CenterPoint;
                        Point p1t = itemList[0].CenterPoint;
                        Point vp3 = itemList[2].Vector;
                        Point vpc = itemList[1].Vector;
                        Point vp1t = itemList[0].Vector;
                        shapeType = Movement.GetPartsShapeName3(p1t, vp1t, pc, vpc, p3, vp3, ref pZero);
                        break;

                    case 4:
                        Point p4 = itemList[3].CenterPoint;
                        Point p3t = itemList[2].CenterPoint;
                        Point pc2 = itemList[1].CenterPoint;
                        Point p1tt = itemList[0].CenterPoint;
                        Point vp4 = itemList[3].Vector;
                        Point vp3t = itemList[2].Vector;
                        Point vpc2 = itemList[1].Vector;
                        Point vp1tt = itemList[0].Vector;
                        shapeType = Movement.GetPartsShapeName4(p1tt, vp1tt, pc2, vpc2, p3t, vp3t, p4, vp4, ref pZero);
                        break;
                }
            }

            return shapeType;
        }

        /// <summary>
        /// 部材の分岐ツリー定義の言語を取得します。
        /// </summary>
        public Tools.SpotPartsTreeLanguage GetChipPartsLanguage(ContainerNode routeNode, ContainerNode mainNode, FacilityEntity mainEntity)
        {
            FacilityEntity sltEntity;
            // Order of choice: the parts language of the main node's entity when that node can
            // change parts, then the joint language of the route's parts subset, then the
            // application default.
            if (mainNode != null && mainNode.Movement.CanChangeParts())
            {
                sltEntity = mainEntity;
                // mainEntity is reused only when its ID matches mainNode; otherwise the entity is
                // looked up.
                if (mainEntity == null || mainNode.ID != mainEntity.ID)
                {
                    sltEntity = FindFacilityEntity(mainNode);
                }

                if (sltEntity != null)
                {
                    Tools.SpotPartsTreeLanguage l = sltEntity.PartsID.GetPartsLanguage();
                    GC.KeepAlive(this);
                    return l;
                }
            }

            if (routeNode != null)
            {
                PartsSubSet partsSubSet = FindPartsSubSet(routeNode.PartsSubSetID);
                if (partsSubSet != null)
                {
                    Tools.SpotPartsTreeLanguage l = partsSubSet.GetJointLanguage();
                    GC.KeepAlive(this);
                    return l;
                }
            }

            Tools.SpotPartsTreeLanguage ll = Application.SpotPartsTreeDefaultLanguage;
            GC.KeepAlive(this);
            return ll;
        }

        #endregion

        #region スナップ

        /// <summary>
        /// 指定した座標に最も近いルートノードを取得します。
        /// </summary>
        public ContainerNode GetNearPointRouteNode(List<ContainerNode> routeNodes, ValleLia.Drawing.Viewport viewport, Point point)
        {
            // All tests run in paper coordinates: the target point and each route's ends are
            // converted with the viewport first.
            Point toPoint = GetToPaperPoint(point, viewport);
            ContainerNode inRouteNodes = null;
            ContainerNode nearRouteNode;
            nearRouteNode = null;
            double length, nearLength;
            bool isProjectOnLine = true;
            nearLength = 0.0;
            foreach (ContainerNode routeNode in routeNodes)
            {
                ValleLia.Math.Line rLine = routeNode.Movement.GetLine();

                Point sp = GetToPaperPoint(rLine.S, viewport);
                Point ep = GetToPaperPoint(rLine.E, viewport);
                rLine.S = sp;
                rLine.E = ep;

                // Routes that shrink to zero length in paper XY are skipped.
                if (rLine.IsZeroLengthXY())
                {
                    continue;
                }

                // length is measured to the nearest point of the segment, not of the infinite
                // line.
                Point q = rLine.ProjectXYOnSegment(toPoint);
                length = q.DistanceXY(toPoint);

                // A route the point lies on wins at once and ends the scan.
                if (rLine.IsOnLineXY(toPoint))
                {
                    inRouteNodes = routeNode;
                    break;
                }

                // Otherwise the nearest route is tracked, and isProjectOnLine records whether the
                // perpendicular foot on its infinite line falls on the segment. Equal distances
                // keep the earlier route.
                if (nearRouteNode == null)
                {
                    nearLength = length;
                    nearRouteNode = routeNode;
                    Point t = rLine.ProjectXY(toPoint);
                    isProjectOnLine = rLine.IsOnLineXY(t);
                    continue;
                }

                if (nearLength > length)
                {
                    nearLength = length;
                    nearRouteNode = routeNode;
                    Point t = rLine.ProjectXY(toPoint);
                    isProjectOnLine = rLine.IsOnLineXY(t);
                }
            }

            // With no route under the point, the nearest route is returned only if the point
            // projects inside it; e.g. a point beyond a segment's end yields null. An empty list
            // also yields null.
            if (inRouteNodes == null)
            {
                if (isProjectOnLine)
                {
                    inRouteNodes = nearRouteNode;
                }

            }

            GC.KeepAlive(this);
            return inRouteNodes;
        }

        #endregion

        #region スナップ内部

        /// <summary>
        /// ルートから停止ルートまでのXY距離を求めます。
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool GetDistanceXYRouteToRoute(ContainerNode beforRouteNode, ContainerNode node, ContainerNode stopRouteNode, Point onStopRouteNodePoint, ContainerNodeCollection loopNodes, ref double length)
        {
            // A junction node stops the walk with false.
            if (node.IsJunction())
            {
                GC.KeepAlive(this);
                return false;
            }
            ContainerNode nextRouteNode;

            // Depth-first search over the routes attached to node, skipping the route just left
            // and any already in loopNodes; loopNodes is shared through the recursion, so routes
            // seen on failed branches stay excluded.
            for (int rNo = 0; rNo < node.ParentNodeCount + node.BranchNodeCount; rNo++)
            {
                nextRouteNode = node.GetRouteNode(rNo);
                if (nextRouteNode != null && beforRouteNode != nextRouteNode && !loopNodes.Contains(nextRouteNode))
                {
                    loopNodes.Add(nextRouteNode);

                    // Reaching the stop route, the length is the XY distance from its end on
                    // node's side to onStopRouteNodePoint.
                    if (stopRouteNode == nextRouteNode)
                    {
                        Point p = stopRouteNode.GetRoutePointOfNodeSide(node);
                        length = p.DistanceXY(onStopRouteNodePoint);

                        return true;
                    }

                    // Otherwise the walk continues through the main node at the far end of
                    // nextRouteNode, and on success that route's full XY length is added; e.g. an
                    // intermediate route of 5 and 2 on the stop route give 7.
                    if (nextRouteNode.IsRouteParentSide(node))
                    {
                        if (GetDistanceXYRouteToRoute(nextRouteNode, nextRouteNode.GetMainNodeOfBranchSide(), stopRouteNode, onStopRouteNodePoint, loopNodes, ref length))
                        {
                            ValleLia.Math.Line temp = nextRouteNode.Movement.GetLine();

                            double temp_length = length;
                            length = temp.LengthXY() + temp_length;
                            return true;

                        }
                    }
                    else
                    {
                        if (GetDistanceXYRouteToRoute(nextRouteNode, nextRouteNode.GetMainNodeOfParentSide(), stopRouteNode, onStopRouteNodePoint, loopNodes, ref length))
                        {
                            ValleLia.Math.Line temp = nextRouteNode.Movement.GetLine();

                            double temp_length = length;
                            length = temp.LengthXY() + temp_length;
                            return true;

                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        #endregion

        #region ルートダクト接続

        /// <summary>
        /// 指定したパイプのルートに接続する部材の接合方法を取得します。
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool GetPartsSubSetPipeJoiningMethod([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isParent, Databases.DbEntity entity, ref PartsSubSetPipeJoiningMethod jMethod)
        {
            // jMethod is null unless a joining method is found; a true result does not guarantee
            // one.
            jMethod = null;

            // Only entities whose runtime type is exactly Pipe are handled; subclasses return
            // false.
            if (entity != null && entity.GetType() == typeof(Pipe))
            {
                List<ValleLia.Entities.Facility.ContainerNode> sltNodes = GetBendRouteNodes(entity);

                if (sltNodes != null && sltNodes.Count > 0)
                {
                    ValleLia.Entities.Facility.ContainerNode node = sltNodes[0];
                    ValleLia.Entities.Facility.ContainerNode node2 = sltNodes[sltNodes.Count - 1];
                    List<ValleLia.Entities.Facility.ContainerNode> routes;
                    // For the parent side, the first or last bend node whose Parent lies outside
                    // the bend set is the exit, else false; the branch side does the same with
                    // get_Branch(0).
                    if (isParent)
                    {
                        ContainerNode selectNode = null;
                        if (!sltNodes.Contains(node.Parent))
                        {
                            selectNode = node;
                        }
                        else if (!sltNodes.Contains(node2.Parent))
                        {
                            selectNode = node2;
                        }

                        if (selectNode == null)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        routes = selectNode.GetNodesToMainNodeOfParentSide();
                    }
                    else
                    {
                        ContainerNode breanchNode = null;
                        if (!sltNodes.Contains(node.get_Branch(0)))
                        {
                            breanchNode = node;
                        }
                        else if (!sltNodes.Contains(node2.get_Branch(0)))
                        {
                            breanchNode = node2;
                        }

                        if (breanchNode == null)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }

                        routes = breanchNode.GetNodesToMainNodeOfBranchSide();
                    }

                    // The walk toward the main node must give at least two nodes, and the first
                    // node's parts subset must have pipes.
                    if (routes != null && routes.Count >= 2)
                    {
                        PartsSubSet g = FindEntity(routes[0].PartsSubSetID) as PartsSubSet;
                        if (g != null && g.Pipes.Count != 0)
                        {
                            // From index 1, the first node that is not a chip is used, or index 1
                            // directly when the list has only two nodes; its port toward the
                            // previous node selects the chained item. E.g. [r0, chip, elbow] skips
                            // the chip and uses the elbow's port toward it.
                            int subBendCount = 1;

                            if (1 < routes.Count)
                            {
                                do
                                {
                                    if (!routes[subBendCount].Movement.IsChip() || routes.Count - 1 <= 1)
                                    {
                                        short chipJointNo = (short)routes[subBendCount].GetPortNo(routes[subBendCount - 1]);
                                        var chainedItem = GetChainedItem(routes[subBendCount].ID, chipJointNo);
                                        if (chainedItem != null)
                                        {
                                            jMethod = g.GetJoiningMethodWithParts(chainedItem, null);
                                        }
                                        break;
                                    }

                                    subBendCount++;
                                }
                                while (subBendCount < routes.Count);
                            }

                            // True once the pipe parts subset exists, even when no chained item
                            // was found and jMethod stayed null.
                            GC.KeepAlive(this);
                            return true;
                        }

                        GC.KeepAlive(this);
                        return false;
                    }

                    GC.KeepAlive(this);
                    return false;
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        #endregion

        #region ごちゃまぜできる

        /// <summary>
        /// 指定した分岐ルートエンティティから親側のルートノードを取得します。
        /// </summary>
        public ContainerNode GetNodeBranchRouteToParentRoute(FacilityEntity branchRouteEntity)
        {
            // Null for a null entity or one without a node in the container.
            if (branchRouteEntity == null)
            {
                return null;
            }

            ContainerNode item = GetNode(branchRouteEntity.ID);
            if (item != null)
            {
                // The angled pipe-branch case is tried first; the parent and branch chain walks
                // run only when it gives nothing.
                ContainerNode mainNode = GetNodePipeBranchRouteToParentRoute(item);
                if (mainNode != null)
                {
                    return mainNode;
                }

                List<ContainerNode> tempRouteNode;
                ContainerNode temp2 = item;

                tempRouteNode = new List<ValleLia.Entities.Facility.ContainerNode>();

                // Walks up the Parent chain collecting main nodes that are not routes until a
                // parent is a route; that route is appended and returned only if the list's first
                // entry is a T, X or B shape.
                while (temp2.Parent != null)
                {
                    if (object.ReferenceEquals(temp2, temp2.GetMainNode()) == true)
                    {
                        if (temp2.Movement.IsRoute() != true)
                        {
                            tempRouteNode.Add(temp2);
                        }
                    }

                    if (temp2.Parent.Movement.IsRoute() == true)
                    {
                        tempRouteNode.Add(temp2.Parent);

                        if (tempRouteNode[0].IsShapeT() == true || tempRouteNode[0].IsShapeX() == true || tempRouteNode[0].IsShapeB() == true)
                        {
                            ContainerNode exitNode = tempRouteNode[tempRouteNode.Count - 1];

                            GC.KeepAlive(this);
                            return exitNode;
                        }

                        break;
                    }

                    // Stops at the root or when a parent points back to this node, so a two-node
                    // cycle ends the walk.
                    if (temp2.Parent.Parent == null || object.ReferenceEquals(temp2.Parent.Parent, temp2) == true)
                    {
                        break;
                    }

                    temp2 = temp2.Parent;
                }

                // The same walk is repeated along get_Branch(0), starting again from the original
                // node with an emptied list.
                temp2 = item;

                tempRouteNode.Clear();

                while (temp2.get_Branch(0) != null)
                {
                    if (object.ReferenceEquals(temp2, temp2.GetMainNode()) == true)
                    {
                        if (temp2.Movement.IsRoute() != true)
                        {
                            tempRouteNode.Add(temp2);
                        }
                    }

                    if (temp2.get_Branch(0).Movement.IsRoute() == true)
                    {
                        tempRouteNode.Add(temp2.get_Branch(0));

                        if (tempRouteNode[0].IsShapeT() == true || tempRouteNode[0].IsShapeX() == true || tempRouteNode[0].IsShapeB() == true)
                        {
                            ContainerNode exitNode = tempRouteNode[tempRouteNode.Count - 1];

                            GC.KeepAlive(this);
                            return exitNode;
                        }

                        break;
                    }

                    if (temp2.get_Branch(0).get_Branch(0) == null || object.ReferenceEquals(temp2.get_Branch(0).get_Branch(0), temp2) == true)
                    {
                        break;
                    }

                    temp2 = temp2.get_Branch(0);
                }
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 分岐ルートノードが接続するパイプ部材から親側のルートノードを取得します。
        /// </summary>
        public ContainerNode GetNodePipeBranchRouteToParentRoute(ContainerNode branchRouteNode)
        {
            if (branchRouteNode == null)
            {
                return null;
            }

            FacilityEntity tempEntity;
            ValleLia.Entities.FacilityItems.ChainedItem tempChainedItem;
            ValleLia.Entities.FacilityItems.ChainedItem tempChainedItem2;
            ContainerNode branchNode = null;
            // Checks the parent-side main node first, then the branch-side one, stopping at the
            // first result or a null main node.
            ContainerNode mainNode = branchRouteNode.GetMainNodeOfParentSide();
            for (int l = 0; l < 2; l++)
            {
                if (mainNode == null)
                {
                    break;
                }

                tempEntity = FindFacilityEntity(mainNode);
                // Applies only when that main node is a pipe parts cell, the branch route joins at
                // a port above 2, and the branch route can tilt.
                if (tempEntity != null && tempEntity.IsPipe_PartsCell())
                {
                    int portNo = mainNode.GetMainNodePortNoOfNodeSide(branchRouteNode);
                    if (portNo > 2 && branchRouteNode.CanTilt())
                    {
                        tempChainedItem = tempEntity.GetChainedItem((short)1);
                        tempChainedItem2 = tempEntity.GetChainedItem((short)2);
                        ValleLia.Entities.FacilityItems.ChainedItem tempChainedItem3 = tempEntity.GetChainedItem((short)portNo);
                        // Ports 1 and 2 must be parallel and perpendicular to the entity normal,
                        // and the branch port perpendicular to the normal but neither parallel nor
                        // perpendicular to port 1, i.e. an angled branch such as 45 degrees in the
                        // pipe's plane.
                        if (tempChainedItem != null && tempChainedItem2 != null && tempChainedItem3 != null && tempEntity.Normal.IsVertical(tempChainedItem.Vector) == true &&
                            tempEntity.Normal.IsVertical(tempChainedItem3.Vector) == true && tempChainedItem.Vector.IsParallel(tempChainedItem2.Vector) == true &&
                            tempChainedItem.Vector.IsParallel(tempChainedItem3.Vector) == false && tempChainedItem.Vector.IsVertical(tempChainedItem3.Vector) == false)
                        {
                            branchNode = null;
                            // The route on port 1's side is taken if port 1 is not a connect end,
                            // else port 2's; if both are connect ends the search moves to the
                            // other main node.
                            if (tempChainedItem.ConnectEnd == false)
                            {
                                branchNode = mainNode.GetRouteNodeOfPortNoSide(1);
                            }
                            else if (tempChainedItem2.ConnectEnd == false)
                            {
                                branchNode = mainNode.GetRouteNodeOfPortNoSide(2);
                            }

                            if (branchNode != null)
                            {
                                break;
                            }
                        }
                    }
                }

                mainNode = branchRouteNode.GetMainNodeOfBranchSide();
            }

            GC.KeepAlive(this);
            // Null when neither main node gives a route.
            return branchNode;
        }

        #endregion

    }
}
