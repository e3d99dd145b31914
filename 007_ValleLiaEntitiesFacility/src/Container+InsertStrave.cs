/*
 * Prepares the insertion of a facility entity (the add entity) into the container's node graph at
 * a picked spot, and then writes the per-node work data that the insertion uses.
 * AddSpot_GetNodeAndTargetEntityCheck is the entry path. AddSpot_GetNode resolves the node by id
 * and reports the shape type and notch path through ref strings. AddSpot_IsTargetEntity gates
 * insertion on insertability and material. AddSpot_RotateSTypeMatchConnectionMethod may turn an
 * S-shaped add entity end for end. AddSpot_FindNodeFromPositionAndShape picks, moves or divides
 * the node under the pick point and filters it by shape. AddSpot_SetNodeWorkData then stamps shape
 * type, parts path, angle, chained items or duct parameters onto the chosen node. Several steps
 * change the graph or the add entity in place (DeleteEntity, DivideNode, MoveNode/TrimNode,
 * CreateNode/InsertOfNodeSide, Rotate), so a failed check partway through can leave those earlier
 * changes in effect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Schema;

using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility {
    #region Container
    //====================================================================================
    // Container
    // class.
    //====================================================================================
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute {

        // ContainerNode AddSpot_GetNodeAndTargetEntityCheck()
        // return ContainerNode
        private ContainerNode AddSpot_GetNodeAndTargetEntityCheck(
            IDrawingSurface drawingSurface,
            uint id,
            FacilityEntity addEntity,
            Point point,
            ref FacilityEntity facilityEntity,
            ref string addShapeType,
            ref string notchPath,
            ref bool addRoute)
        {
            // Returns null for an unknown id, a null add entity, an empty parts shape type, or a
            // followable node with no route neighbour. It also fills addShapeType and notchPath,
            // which the position search below reads.
            ContainerNode node = AddSpot_GetNode(id, addEntity, ref addShapeType, ref notchPath);
            if (node == null) {
                return(null);
            }

            FacilityEntity parentFcilityEntity = FindFacilityEntity(node);
            // The ref output is assigned before the null test, so a caller that gets a null node
            // can still see a null owner when no owning entity was found.
            facilityEntity = parentFcilityEntity;

            if (parentFcilityEntity == null) {
                return(null);
            }

            if (!AddSpot_IsTargetEntity(drawingSurface, addEntity, parentFcilityEntity, node)) {
                return(null);
            }
            // From here on every step works on the node returned by the exchange, not on the node
            // that was looked up by id.
            node = AddSpotExchangeRouteNode(node, point, addEntity);

            // May rotate the add entity 180° in place. This runs before the position search, which
            // reads the add entity's vectors and chained item points.
            AddSpot_RotateSTypeMatchConnectionMethod(addEntity, facilityEntity, node);

            // routeSize stays null unless the owner is a route. AddSpot_ShapeCheckForFindNextNode
            // treats a null size as "not a rectangular duct" and drops the neighbour candidate for
            // connecting ducts.
            Size routeSize = null;
            if (facilityEntity.IsRoute()) {
                routeSize = new Size();
                routeSize.Copy(facilityEntity.Size);
            }
            node = AddSpot_FindNodeFromPositionAndShape(
                drawingSurface,
                addEntity,
                facilityEntity,
                node,
                point,
                addShapeType,
                notchPath,
                routeSize,
                ref addRoute);

            // The result must be a concrete node. A node whose movement is still a route is
            // rejected, as is a failed search.
            if ((node == null) || (node.Movement.IsRoute())) {
                return(null);
            }

            return(node);
        }

        // ContainerNode AddSpot_GetNode()
        // return ContainerNode
        private ContainerNode AddSpot_GetNode(
            uint id,
            FacilityEntity addEntity,
            ref string addShapeType,
            ref string notchPath)
        {
            string data = null;
            // Reset on every call, so only the single-connection S notch branch below can hand a
            // non-empty notch path back to the caller.
            notchPath = "";

            ContainerNode node = GetNode(id);
            if (node == null) {
                // node is null here, so an unknown id returns null.
                return(node);
            }

            if (addEntity == null) {
                return(null);
            }

            string shapeType = addEntity.PartsShapeType;
            // The shape type is reported to the caller even when it is empty, just before the
            // empty case returns null.
            addShapeType = shapeType;

            if (string.IsNullOrEmpty(shapeType)) {
                return(null);
            }

            FacilityEntity entity = FindFacilityEntity(node);

            // Matches an S-shaped notch node with exactly one connection (parents plus branches)
            // that has an owning entity.
            if ((node.ShapeType == "S") &&
                (node.Movement.IsNotch()) &&
                ((node.ParentNodeCount + node.BranchNodeCount) == 1) &&
                (entity != null)) {

                data = null;
                // When the add entity has no "動作タイプ" system data, or that data is not "Notch",
                // notchPath becomes the owner's parts folder id. It is later appended to the work
                // path.
                if (!(addEntity.GetPartsSystemData("動作タイプ", ref data)) ||
                    (data != "Notch")) {
                    notchPath = entity.PartsID.FolderFullID;
                }
            } else {
                // A one-connection node whose shape type starts with "B" has its entity deleted,
                // and its first neighbour is returned. This skips the follow handling below.
                if (((node.ParentNodeCount + node.BranchNodeCount) == 1) &&
                    (node.ShapeType.StartsWith("B"))) {

                    DeleteEntity(node);
                    node = node.get_Node(0);
                    return(node);
                }

                // A followable node that AddSpotIsFollowChange does not change is replaced by its
                // first neighbour whose movement is a route.
                if ((node.Movement.CanFollow()) &&
                    !(AddSpotIsFollowChange(node, addEntity))) {

                    int count = 0;
                    ContainerNode workNode = null;
                    // Scans neighbour indices 0 up to parents plus branches minus one. For
                    // example, with three connections and a route only at index 2, workNode ends
                    // as get_Node(2). If no route is found, workNode ends null and node is kept.
                    for (;;) {
                        if (count >= node.ParentNodeCount + node.BranchNodeCount) {
                            workNode = null;
                            break;
                        }
                        workNode = node.get_Node(count);
                        if ((workNode != null) &&
                            (workNode.Movement.IsRoute())) {
                            break;
                        }
                        count += 1;
                    }

                    if (workNode != null) {
                        node = workNode;
                    }

                    // If no route neighbour was found, node is still followable and the lookup
                    // fails.
                    if (node.Movement.CanFollow()) {
                        return(null);
                    }
                }
            }

            return(node);
        }

        // Boolean AddSpot_IsTargetEntity()
        // return Boolean
        private Boolean AddSpot_IsTargetEntity(
            IDrawingSurface drawingSurface,
            FacilityEntity addEntity,
            FacilityEntity facilityEntity,
            ContainerNode node)
        {
            Point normalPoint;
            Point normalPoint2;
            Point normalPoint3;
            Point normalPoint4;

            // チェック
            if ((!(addEntity.IsPossibleInsert())) &&
                (typeof(Chamber) != addEntity.GetType())) {
                // The first gate applies when the add entity is not insertable and its runtime
                // type is not exactly Chamber (a subclass does not match). In that case it passes
                // only if it is a pipe cell whose normal points along Z, or a poly header.
                Boolean cellOnZ = false;
                if (addEntity.IsPipe_Cell() == true) {
                    normalPoint2 = Point.ZVector;
                    normalPoint3 = addEntity.Normal;
                    cellOnZ = normalPoint3.IsSameDirection(normalPoint2);
                }
                if ((cellOnZ == false) &&
                    (addEntity.IsPolyHeader() == false)) {
                    return(false);
                }
            }

            // チェック
            if (!(facilityEntity.IsPossibleInsert()) &&
                !(node.Movement.IsRoute()) &&
                !(facilityEntity.IsQuestionParts())) {
                // The second gate applies when the owner is not insertable, the node is not a
                // route and the owner is not question parts. In that case both the owner and the
                // add entity must be pipe cells with normals along Z; otherwise the insertion is
                // refused.
                Boolean bothCellOnZ = false;
                if (facilityEntity.IsPipe_Cell() == true) {
                    normalPoint = Point.ZVector;
                    normalPoint4 = facilityEntity.Normal;
                    if (normalPoint4.IsSameDirection(normalPoint) != false) {
                        if (addEntity.IsPipe_Cell() == true) {
                            normalPoint = Point.ZVector;
                            normalPoint3 = addEntity.Normal;
                            bothCellOnZ = normalPoint3.IsSameDirection(normalPoint);
                        }
                    }
                }
                if (bothCellOnZ == false) {
                    return(false);
                }
            }

            // チェック
            if (Application.PlanMode == true) {
                // In plan mode, an owner that is a design symbol able to extend its chained items
                // cannot take an insertion.
                if ((facilityEntity.CanExtendChainedItem(drawingSurface) == true) &&
                    (facilityEntity.IsDesignSymbol() == true)) {
                    return(false);
                }
            }

            // チェック
            if (!(addEntity.EqualsMaterial(facilityEntity)) && 
                !(addEntity.EqualsMaterial(
                    FindPartsSubSet(node, null)))) {
                // The material must match either the owner or the parts subset found for the node.
                // Only when all four gates pass does the method return true.
                return(false);
            }

            return(true);
        }

        // void AddSpot_RotateSTypeMatchConnectionMethod()
        // return void
        private void AddSpot_RotateSTypeMatchConnectionMethod(
            FacilityEntity addEntity,
            FacilityEntity facilityEntity,
            ContainerNode node)
        {
            ChainedItem chainedItem;
            ContainerNode parentNode;
            RotateArg argRotate;
            short tagNo;
            string addShapeType = addEntity.PartsShapeType;

            // Ｓ形ダクトに対して、繋ごうとするダクトが接続方式がマッチングしていない
            // 場合マッチング方式にする
            // 条件１：Ｓ形ダクト
            // 条件２：配管形状未決定
            // 条件３：追加ダクトの継ぎ手数は２付近
            // 条件４：親ノードと追加ダクトのグループ番号を比較する
            // 一致しない場合、親ノード <=> 追加ダクトの入口出口を整える。

            if ((facilityEntity.IsRouteZeroLength()) &&
                (string.IsNullOrEmpty(addShapeType) == false) &&
                (addShapeType.StartsWith("S") == true)) {

                // Chained items 1 and 2 are taken as the add entity's two ends. The rotation is
                // only considered when both exist and the node has exactly two connections.
                ChainedItem addSlip_0 = addEntity.get_ChainedItem(1);
                ChainedItem addSlip_1 = addEntity.get_ChainedItem(2);
                if ((addSlip_0 != null) &&
                    (addSlip_1 != null) &&
                    (node.ParentNodeCount + node.BranchNodeCount == 2)) {

                    // Uses the main node behind the first neighbour. If its ID is 0, it falls back
                    // to the second neighbour.
                    parentNode = node.get_Node(0).GetMainNode();
                    if (parentNode.ID == 0) {
                        parentNode = node.get_Node(1).GetMainNode();
                    }
                    FacilityEntity parentFacility = FindFacilityEntity(parentNode);
                    if (parentFacility != null) {
                        // The parent's port number toward this node selects which of the parent's
                        // chained items faces the add entity.
                        short parentNo = (short) parentNode.GetPortNo(node);
                        chainedItem = parentFacility.get_ChainedItem(parentNo);
                        if (chainedItem != null) {
                            // tagNo picks the add entity end assumed to face the parent, using the
                            // component of its vector along the parent item's vector with a ±0.001
                            // tolerance. When the two are perpendicular, the Y vector component
                            // decides instead. For example, a component of -0.7 along the vector
                            // gives end 2, and a component of 0.0 with a Y component of 0.5 keeps
                            // end 1.
                            tagNo = 1;
                            if ((addEntity.Vector.ComponentsOfVector(chainedItem.Vector) >= -0.001) &&
                                (addEntity.Vector.ComponentsOfVector(chainedItem.Vector) <= 0.001)) {
                                if ((addEntity.Vector.ComponentsOfVector(chainedItem.YVector) < -0.001)) {
                                    tagNo = 2;
                                }
                            } else {
                                if ((addEntity.Vector.ComponentsOfVector(chainedItem.Vector) < -0.001)) {
                                    tagNo = 2;
                                }
                            }
                            // If the chosen end cannot connect but the other end can, the add
                            // entity is rotated 180° about its normal through its base point,
                            // which swaps the ends. If neither end connects, nothing changes.
                            if (chainedItem.canConnect(
                                    (tagNo == 1) ? (addSlip_0) : (addSlip_1)) == false) {
                                if (tagNo == 1) {
                                    tagNo = 2;
                                } else {
                                    tagNo = 1;
                                }
                                if (chainedItem.canConnect(
                                        (tagNo == 1) ? (addSlip_0) : (addSlip_1)) == true) {

                                    argRotate = new RotateArg();
                                    argRotate.BasePoint = addEntity.BasePoint;
                                    argRotate.RotateMatrix = Matrix.RotationV(
                                        addEntity.Normal, 180);
                                    addEntity.Rotate(argRotate);
                                }
                            }
                        }
                    }
                }
            }
        }

        // ContainerNode AddSpot_FindNodeFromPositionAndShape()
        // return ContainerNode
        private ContainerNode AddSpot_FindNodeFromPositionAndShape(
            IDrawingSurface drawingSurface,
            FacilityEntity addEntity,
            FacilityEntity facilityEntity,
            ContainerNode fentNode,
            Point point,
            string addShapeType,
            string notchPath,
            Size routeSize,
            ref Boolean addRoute)
        {
            Boolean checkData;
            Boolean checkUpper = true;
            Point normalPoint;
            Point normalPoint2;
            Line line;
            Point point2;
            Point pointWork;
            ContainerNode routeNode;
            ContainerNode parentNode;
            ContainerNode node = null;
            ContainerNode nextRouteNode = null;
            // routeNode starts as the given node and is returned unchanged when no neighbour or
            // division replaces it.
            routeNode = fentNode;

            // 線上にノードの存在するか、探索する
            if (fentNode.Movement.CanDivide() == false) {
                // A node whose movement cannot be divided skips the geometric search and goes
                // straight to the shape filter.
                return(AddSpot_ShapeCheckForFindNode(addEntity, facilityEntity, 
                    fentNode, addShapeType, notchPath));
            }

            line = new Line();
            // The search line comes from the owner. Without one, no node can be located.
            if (facilityEntity.GetExpandSearchLine(fentNode, ref line) == false) {
                return(null);
            }

            normalPoint = point;
            Line workLine = line;
            // Replaces normalPoint with the pick point projected onto the line, and workLine with
            // the line transformed into view space.
            AddSpot_GetPositionXYForFindNode(
                drawingSurface,
                addEntity,
                facilityEntity,
                ref normalPoint,
                ref workLine);

            point2 = normalPoint;

            // PlanMode 終端シンボルが空いているか
            ContainerNode workRouteNode = null;
            // In plan mode, when the owner is single in this viewport, a free terminal symbol at
            // the line start takes priority over everything below.
            if ((Application.PlanMode == true) &&
                (facilityEntity.IsSingle(drawingSurface.ViewportID) == true)) {

                workRouteNode = AddSpot_PlanModeForFindNode(
                    drawingSurface, fentNode, point2, workLine);
            }

            if (workRouteNode != null) {
                workRouteNode = AddSpotExchangeRouteNode(workRouteNode, point, addEntity);
                // Flags for the caller that the node was reached through a route, then applies the
                // normal shape filter.
                addRoute = true;
                return(AddSpot_ShapeCheckForFindNode(
                    addEntity, facilityEntity, workRouteNode, addShapeType, notchPath));
            }

            // When the pick lies on the lower end and the parent is an ID-0 changeable node, the
            // parent is tried. If it is accepted (the check returns false), it becomes the
            // candidate and the upper end is not tried. If it is rejected, the upper end is still
            // skipped unless the search line has zero length.
            if ((fentNode.Movement.IsOnLowerPoint(point2) == true) &&
                (fentNode.Parent != null) &&
                (fentNode.Parent.ID == 0) &&
                (fentNode.Parent.Movement.CanChangeParts() == true)) {
                nextRouteNode = fentNode.Parent;
                checkData = AddSpot_ShapeCheckForFindNextNode(
                    addEntity,
                    ref nextRouteNode,
                    addShapeType,
                    routeSize);
                if (checkData == false) {
                    routeNode = nextRouteNode;
                    checkUpper = false;
                } else if (line.IsZeroLength() == false) {
                    checkUpper = false;
                }
            }

            if ((checkUpper == true) &&
                (fentNode.Movement.IsOnUpperPoint(point2) == true) &&
                (fentNode.get_Branch(0) != null) &&
                (fentNode.get_Branch(0).ID == 0) &&
                (fentNode.get_Branch(0).Movement.CanChangeParts() == true)) {

                // The upper end is handled the same way with the first branch. An accepted branch
                // replaces the candidate.
                node = fentNode.get_Branch(0);
                if (AddSpot_ShapeCheckForFindNextNode(
                    addEntity,
                    ref node,
                    addShapeType,
                    routeSize) == false) {
                    routeNode = node;
                }
            }

            // 親を配線経路分割可能で、一致する場合は一致する配線経路を作る、
            // そうでない場合は配線経路が見つからなかったとする。
            if ((routeNode != null) &&
                (routeNode.Movement.CanDivide() == true) &&
                (addEntity.IsConnectingDuct() == false)) {

                // Only divisible route candidates get split, and only for add entities that are
                // not connecting ducts. Shapes that AddSpot_ShapeCheckForFindRouteNode rejects
                // abort the search.
                if (AddSpot_ShapeCheckForFindRouteNode(
                    drawingSurface, addEntity, addShapeType) == false) {
                    // 配線経路不可ダクトは強制的に別ノードを探す
                    return(null);
                }

                normalPoint2 = point;
                // Recomputes the pick against the untransformed search line, mapping the
                // view-space projection back onto the model line.
                if (AddSpot_GetPositionForFindNode(drawingSurface, 
                    ref normalPoint2, line) == false) {
                    return(null);
                }

                if (line.IsOnLine(normalPoint2) == true) {
                    checkData = true;
                    if (addEntity.IsPipe_Cell() == true) {
                        if (routeNode.IsVerticalVector() == true) {
                            checkData = false;
                        }
                    }

                    // Rejected when the candidate is a module route node, or when a pipe cell is
                    // being placed on a vertical route.
                    if ((IsModuleRouteNode(routeNode)) || (checkData == false)) {
                        return(null);
                    }

                    // 作図位置に配線経路が存在するので、作図位置が配線経路になるよう分割する。
                    routeNode = DivideNode(routeNode, normalPoint2);
                    if (addShapeType == "S") {
                        routeNode.Movement.Set(addShapeType);
                    }
                } else if (addShapeType == "J") {
                    Point normalPoint3;
                    // For a J shape off the line, the direction runs from the far end toward the
                    // pick. For example, with S=(0,0,0), E=(10,0,0) and the pick at (12,0,0), S is
                    // farther, so the direction is (1,0,0).
                    if (line.S.Distance(normalPoint2) < line.E.Distance(normalPoint2)) {
                        normalPoint = normalPoint2 - line.E;
                        normalPoint3 = normalPoint.UnitVector();
                    } else {
                        normalPoint = normalPoint2 - line.S;
                        normalPoint3 = normalPoint.UnitVector();
                    }

                    parentNode = routeNode.Parent;
                    // Picks the neighbour on the pick's side: the first branch if the route runs
                    // in that direction, otherwise the parent.
                    if (routeNode.Movement.Vector.IsNear(normalPoint3)) {
                        parentNode = routeNode.get_Branch(0);
                    }

                    // That neighbour must be an end node (one connection) with ID 0 or changeable
                    // parts. It is moved by the offset from its origin to the pick, trimmed and
                    // returned. In every other J case the search fails.
                    if ((parentNode != null) &&
                        ((parentNode.ParentNodeCount + parentNode.BranchNodeCount) == 1)) {

                        if ((parentNode.ID == 0) ||
                            (parentNode.Movement.CanChangeParts() == true)) {

                            normalPoint = parentNode.Movement.OrignPoint;
                            pointWork = normalPoint2 - normalPoint;
                            MoveNode(parentNode, pointWork);
                            TrimNode(parentNode);

                            routeNode = parentNode;
                            return(routeNode);
                        }
                    }
                    return(null);
                }
            }
            // Can be the original node, an accepted parent or branch neighbour, the divided node,
            // or null when a connecting-duct neighbour was dropped.
            return(routeNode);
        }

        // void AddSpot_GetPositionXYForFindNode()
        // return void
        private void AddSpot_GetPositionXYForFindNode(
            IDrawingSurface drawingSurface,
            FacilityEntity addEntity,
            FacilityEntity facilityEntity,
            ref Point point,
            ref Line line)
        {
            Matrix matrix;
            Point normalPoint;
            Point point2;

            // The pick is first projected onto the line in model coordinates.
            Point pointProject = Line.Project(line.S, line.E, point);

            matrix = drawingSurface.TransformMatrix;
            // Pipe cells stay in model coordinates; every other entity is mapped through the
            // surface's view transform.
            if (addEntity.IsPipe_Cell()) {
                matrix = Matrix.Identity;
            }

            Line lineWork = line;
            lineWork.op_MultiplicationAssignment(matrix);
            normalPoint = lineWork.Vector;

            // When the transformed direction fails IsNearXY, the projection is redone in view XY.
            // The start point is the model projection, or the first chained item point for a
            // connecting duct. It is transformed, projected in XY onto the view line, and that
            // parameter is interpolated on the model line.
            if (!(normalPoint.IsNearXY())) {
                point2 = pointProject;

                if ((addEntity.IsConnectingDuct()) &&
                    (addEntity.get_ChainedItem(1) != null)) {

                    point2 = addEntity.get_ChainedItem(1).Point;
                }

                point2.op_MultiplicationAssignment(matrix);
                point2 = Line.ProjectXY(lineWork.S, lineWork.E, point2);
                pointProject = line.Lerp(lineWork.GetProjectInterpolater(point2));
            }

            // Outputs are the model-space projected point and the view-space line. The caller uses
            // the point and passes the line to plan-mode terminal checks.
            point = pointProject;
            line = lineWork;
        }

        // Boolean AddSpot_GetPositionForFindNode()
        // return Boolean
        private Boolean AddSpot_GetPositionForFindNode(
            IDrawingSurface drawingSurface,
            ref Point point,
            Line line)
        {
            Line lineWork = line;
            Point point2;

            Matrix matrix = drawingSurface.TransformMatrix;
            // The line and the point are both brought into view space with the surface's transform
            // matrix.
            lineWork.Rotate(matrix);
            Matrix matrix2 = drawingSurface.TransformMatrix;

            Point normalPoint = point * matrix2;

            // A line seen end-on in view (zero XY length but non-zero length) leaves the point
            // unchanged, because no XY projection is defined.
            if (lineWork.IsZeroLengthXY() && !lineWork.IsZeroLength())
            {
                point2 = point;
            }
            else if (lineWork.S.IsNear(lineWork.E))
            {
                // A line whose ends coincide in view accepts the pick only when it is near the
                // start point; otherwise the position is rejected.
                if (!(lineWork.S.IsNear(normalPoint))) {
                    return(false);
                }

                point2 = line.Lerp(lineWork.GetProjectInterpolater(normalPoint));
            }
            else
            {
                // In the general case the XY projection parameter on the view line is applied to
                // the model line, so the returned point lies on the model line.
                point2 = line.Lerp(lineWork.GetProjectInterpolaterXY(normalPoint));
            }

            point = point2;
            return(true);
        }

        // ContainerNode AddSpot_PlanModeForFindNode()
        // return ContainerNode
        private ContainerNode AddSpot_PlanModeForFindNode(
            IDrawingSurface drawingSurface,
            ContainerNode node,
            Point onPoint,
            Line lineDraw)
        {
            Boolean subCheck;
            // Pass 0 checks the main node on the parent side; pass 1 can only check the branch
            // side.
            ContainerNode fentTargetNode = node.GetMainNodeOfParentSide();

            for (int j = 0; j < 2; j += 1) {
                FacilityEntity targetEntity;
                subCheck = false;
                if (fentTargetNode != null) {
                    // A candidate is dropped if it can move on a route, or if the drawn line's
                    // start is not within 0.1 of the pick. Once the start matches, subCheck is
                    // set, and the owner then drops it if not insertable (unless question parts)
                    // or if it is an extendable design symbol.
                    if (fentTargetNode.Movement.CanMoveOnRoute()) {
                        fentTargetNode = null;
                    } else if (!lineDraw.S.IsNear(onPoint, 0.1)) {
                        fentTargetNode = null;
                    } else {
                        subCheck = true;
                        targetEntity = FindFacilityEntity(fentTargetNode);
                        if (targetEntity != null) {
                            if (!targetEntity.IsPossibleInsert() &&
                                !(targetEntity.IsQuestionParts())) {
                                fentTargetNode = null;
                            } else {
                                if ((targetEntity.CanExtendChainedItem(drawingSurface) == true) &&
                                    (targetEntity.IsDesignSymbol() == true)) {
                                    fentTargetNode = null;
                                }
                            }
                        }
                    }
                }
                
                // Only a drop before the start-point match moves on to the branch side. A match
                // ends the loop even when the owner check dropped the candidate, and the method
                // then returns null.
                if ((fentTargetNode == null) && (subCheck == false)) {
                    if (j == 0) {
                        fentTargetNode = node.GetMainNodeOfBranchSide();
                    }
                } else {
                    break;
                }
            }
            return(fentTargetNode);
        }

        // Boolean AddSpot_ShapeCheckForFindNextNode()
        // return Boolean
        private Boolean AddSpot_ShapeCheckForFindNextNode(

            FacilityEntity addEntity,
            ref ContainerNode nextnode,
            string addShapeType,
            Size routeSize)
        {
            ContainerNode work;
            // True means the neighbour is rejected, and the caller takes the neighbour only on
            // false. A null, non-zero-ID or unchangeable neighbour is always rejected.
            Boolean checkData = true;

            if ((nextnode != null) &&
                (nextnode.ID == 0) &&
                (nextnode.Movement.CanChangeParts() == true)) {

                // ダクト類は新規ノードを作る
                // 鋼板ダクトは配線経路のみである場合再利用する
                // 配管類は接続の基準となる配管により配線経路の再利用は、指示に
                // より変えるので、新規ノードを作る
                // 単体でS形ダクトになる部材は配線経路のみである場合は新規ノードを作る
                if (addEntity.IsConnectingDuct() == true) {
                    // A connecting duct always gets false, but the neighbour is nulled unless it
                    // has one connection and the route size is a rectangular duct category. The
                    // caller then adopts a null candidate.
                    work = nextnode;
                    if ((work.ParentNodeCount + work.BranchNodeCount != 1) ||
                        ((routeSize == null) || (routeSize.IsRectDuctCategory() == false))) {
                        nextnode = null;
                    }
                    checkData = false;
                } else {
                    work = nextnode;
                    // The outer guard already requires ID 0, so a one-connection neighbour is
                    // always accepted here.
                    if ((work.ParentNodeCount + work.BranchNodeCount == 1)) {
                        if ((nextnode.ID == 0) ||
                            !(addShapeType.StartsWith("B"))) {
                            checkData = false;
                        }                        
                    } else if ((nextnode.IsWedgeNode() == true) && 
                            addShapeType.StartsWith("B")) {
                        // Otherwise a wedge node is accepted for B shapes, and a separated node
                        // for T, X, S or S(H) shapes.
                        checkData = false;
                    } else if (nextnode.IsSeparate() == true) {
                        if (addShapeType.StartsWith("T") ||
                            addShapeType.StartsWith("X") ||
                            (addShapeType == "S") ||
                            (addShapeType == "S(H)")) {
                            checkData = false;
                        }
                    }
                }
            }

            return(checkData);
        }

        // ContainerNode AddSpot_ShapeCheckForFindNode()
        // return ContainerNode
        private ContainerNode AddSpot_ShapeCheckForFindNode(
            FacilityEntity addEntity,
            FacilityEntity facilityEntity,
            ContainerNode node,
            string addShapeType,
            string notchPath)
        {
            string shapeType;
            List<ContainerNode> workNodes;
            ContainerNode mewNode;
            if (node != null) {
                // A poly header needs a changeable node with at most two connections and chained
                // items present. The owner's shape at the node must be C, S for T or S headers, or
                // L-90 for L headers.
                if (addEntity.IsPolyHeader()) {
                    if (((node.ParentNodeCount + node.BranchNodeCount) <= 2) && 
                        (addEntity.ChainedItems != null)) {
                        if (!(node.Movement.CanChangeParts())) {
                            node = null;
                        } else {
                            shapeType = facilityEntity.GetShapeType(node);
                            if (!((shapeType == "C") || 
                                ((shapeType == "S") && 
                                (addEntity.IsPolyHeader_T() || addEntity.IsPolyHeader_S())) || 
                                ((shapeType == "L-90") && 
                                (addEntity.IsPolyHeader_L()))))
                            {
                                node = null;
                            }
                        }
                    } else {
                        node = null;
                    }
                } else if (addEntity.IsConnectingDuct()) {
                    // A connecting duct needs an end node whose first route node belongs to an
                    // entity of exactly the Duct type.
                    if (((node.ParentNodeCount + node.BranchNodeCount) != 1)) {
                        node = null;
                    } else {
                        FacilityEntity entityWork = FindFacilityEntity(node.GetRouteNode(0));
                        if ((entityWork == null) || typeof(Duct) != entityWork.GetType()) {
                            node = null;
                        }
                    }
                } else if ((addShapeType.StartsWith("B")) &&
                    ((node.ParentNodeCount + node.BranchNodeCount) == 1) &&
                    (node.ID != 0)) {
                    // A B shape cannot land on a one-connection node that already has an ID.
                    node = null;
                }

                if (IsModuleNodeAndRouteNode(node)) {
                    // A module node survives only as an end node with a notch path. Any other
                    // module node is rejected.
                    if (((node.ParentNodeCount + node.BranchNodeCount) == 1) &&
                        !string.IsNullOrEmpty(notchPath))
                    {
                        workNodes = node.GetNodesToRouteNode(0);
                        // Inserts a notch node when the path to the route has at least two nodes.
                        // For example, with three nodes, index 1 gets its notch movement copied to
                        // a new node created at this node's origin. Index 1's ID is cleared, the
                        // new node is inserted on index 2's side toward index 1, and index 1
                        // becomes a plain "Node".
                        if ((workNodes != null) && (workNodes.Count > 1)) {
                           
                            Point point = node.Movement.OrignPoint;
                           
                            mewNode = CreateNode(
                                        node.PurposeID,
                                        node.PartsSubSetID,
                                        point
                                        );
                            SetNotchMovement(mewNode, workNodes[workNodes.Count - 2]);
                            workNodes[workNodes.Count - 2].ID = 0;
                            int workCount = (workNodes.Count - 2);
                            int lastIndex = workNodes.Count - 1;
                            workNodes[lastIndex].InsertOfNodeSide(workNodes[workCount], mewNode);

                            string data = "Node";
                            SetMovement(workNodes[workNodes.Count - 2], data);
                        }
                    }
                    else
                    {
                        node = null;
                    }
                }
            }
            return(node);
        }

        // Boolean AddSpot_ShapeCheckForFindRouteNode()
        // return Boolean
        private Boolean AddSpot_ShapeCheckForFindRouteNode(
            IDrawingSurface drawingSurface,
            FacilityEntity addEntity,
            string addShapeType)
        {
            // True lets a route node be divided. T, X and exact S shapes pass. J passes unless the
            // entity is an L or C poly header. Other shapes pass only in plan mode for an
            // extendable design symbol.
            bool checkData = false;

            // S形ダクトなど配線経路作成できる形状が仕様可能かの確認
            if (!(addShapeType.StartsWith("T")) &&
                !(addShapeType.StartsWith("X")) &&
                !(addShapeType == "S"))
            {
                if (addShapeType == "J")
                {
                    // 部材がポリヘッダ以外
                    // C形同士はJ形なので配線経路上のみにしない
                    if (!addEntity.IsPolyHeader())
                    {
                        checkData = true;
                    }
                    else if (!addEntity.IsPolyHeader_L() && !addEntity.IsPolyHeader_C())
                    {
                        checkData = true;
                    }
                }
                else if (Application.PlanMode)
                {
                    if (addEntity.CanExtendChainedItem(drawingSurface) &&
                        addEntity.IsDesignSymbol())
                    {
                        checkData = true;
                    }
                }
            }
            else
            {
                checkData = true;
            }

            return checkData;
        }

        // Boolean AddSpot_SetNodeWorkData()
        // return Boolean
        private Boolean AddSpot_SetNodeWorkData(
            IDrawingSurface drawingSurface,
            FacilityEntity addEntity,
            FacilityEntity facilityEntity,
            ContainerNode node,
            string addShapeType,
            string notchPath,
            Boolean sizeFix,
            ref Boolean setWorkChainedItems)
        {
            double workAngle;

            // Every add entity gets its shape type and parts path before the type-specific data.
            // Those type tests compare exact runtime types, so subclasses of Chamber, Cell or
            // ElRackStraight fall through to the later branches.
            node.SetWorkShapeType(addShapeType);
            AddSpot_SetNodeWorkPath(addEntity, node, addShapeType, notchPath, sizeFix);

            if (addEntity.GetType() == typeof(Chamber)) {
                if (Application.PlanMode) {
                    // A Chamber is drawn through the cell/chamber/symbol helper in plan mode and
                    // fails if that returns null. Outside plan mode, the node only gets duct
                    // parameters.
                    if (AddSpot_CellOrChamberOrDesignSymbol(
                            node,
                            facilityEntity.LayerID,
                            addEntity,
                            drawingSurface,
                            Application.PlanMode) == null) {
                        return(false);
                    }
                } else {
                    node.WorkDuctParameter = AddSpot_GetChamberWorkDuctParameter(addEntity, node);
                }
            } else if (addEntity.GetType() == typeof(Cell)) {
                if (addEntity.IsPipe_FreeSizeCell()) {
                    FacilityEntity connectFacility = FindFacilityEntity(node);
                    // A free-size cell gets duct parameters outside plan mode unless the connected
                    // owner is also a free-size cell. Otherwise it goes through the helper and
                    // fails on null.
                    if (!(Application.PlanMode) && ((connectFacility == null) || 
                        !(connectFacility.IsPipe_FreeSizeCell()))) {

                        node.WorkDuctParameter = 
                            AddSpot_GetFreeSizeCellWorkDuctParameter(
                                                addEntity, node);
                    } else if (
                        AddSpot_CellOrChamberOrDesignSymbol(
                            node, facilityEntity.LayerID, 
                            addEntity, drawingSurface, Application.PlanMode) 
                            == null) {
                        return(false);
                    }
                } else if ((Application.PlanMode == true) && 
                           (addEntity.IsDesignSymbol() == true)) {

                    if (AddSpot_CellOrChamberOrDesignSymbol(
                        node,
                        facilityEntity.LayerID,
                        addEntity,
                        drawingSurface,
                        true) == null) {
                        return(false);
                    }
                } else {
                    if (AddSpot_PartsCell(node, addEntity, drawingSurface) == false) {
                        return(false);
                    }
                }
            } else if (addEntity.GetType() == typeof(ElRackStraight)) {
                workAngle = AddSpot_GetWorkAngle(
                    drawingSurface, addEntity, facilityEntity, node);
                // Racks are oriented 90° from the computed angle.
                node.SetWorkAngle(workAngle + 90);
            } else if (addEntity.IsPolyHeader()) {
                workAngle = AddSpot_GetWorkAngle(
                                drawingSurface, addEntity, facilityEntity, node);

                // Poly headers pass the angle to their chained item setup instead of setting it on
                // the node.
                AddSpot_SetNodeWorkChainedItemsAndAngleToPolyHeader(
                                node, addEntity, workAngle);
            } else if (!(addEntity.IsSeparater2()) &&
                !(node.IsWedgeNode())) {
                // Separater2 entities and wedge nodes receive no angle. Other plan-mode extendable
                // design symbols are drawn through the helper, and everything else gets the
                // computed angle.
                if ((Application.PlanMode == true) &&
                    (addEntity.CanExtendChainedItem(drawingSurface) == true) &&
                    (addEntity.IsDesignSymbol() == true)) {
                    // 設計モード時のデザインシンボルの場合は、セル、チャンバを
                    // 作図します。
                    if (AddSpot_CellOrChamberOrDesignSymbol(
                        node,
                        facilityEntity.LayerID,
                        addEntity,
                        drawingSurface,
                        Application.PlanMode) == null) {
                        return(false);
                    }
                } else {
                    // 既存のノードに対して角度を決定する
                    workAngle = AddSpot_GetWorkAngle(
                                    drawingSurface, addEntity, facilityEntity, node);
                    node.SetWorkAngle(workAngle);
                }
            } 
            // Reached only on success, so any earlier false return skips the L-to-S shape change
            // and leaves setWorkChainedItems unchanged.
            AddSpot_SetNodeWorkShapeTypeLToS(node, addEntity, facilityEntity);
            setWorkChainedItems = AddSpot_SetNodeWorkChainedItems(node, addEntity);
            return(true);
        }


        // void AddSpot_SetNodeWorkPath()
        // Return void
        private void AddSpot_SetNodeWorkPath(
            FacilityEntity addEntity,
            ContainerNode node,
            string addShapeType,
            string notchPath,
            Boolean sizeFix)
        {
            string path;

            // Without a fixed size and for any shape other than J, the folder id is used as the
            // work path. Otherwise the full parts id is stored as a full path.
            if ((sizeFix == false) &&
                !(addShapeType == "J")) {

                path = addEntity.PartsFolderFullID;
                if (!string.IsNullOrEmpty(path)) {
                    if (!string.IsNullOrEmpty(notchPath) &&
                         node.Movement.IsNotch()) {
                        // The notch path is appended only for notch nodes. For example, "A" and
                        // notch "B" give "A|B". An empty parts id sets nothing.
                        path = path + "|" + notchPath;
                    }
                    node.SetWorkPath(path);
                }
            } else {
                path = addEntity.PartsID.FullID;
                if (!string.IsNullOrEmpty(path)) {
                    if (!string.IsNullOrEmpty(notchPath) &&
                        node.Movement.IsNotch()) {
                        path = path + "|" + notchPath;
                    }
                    node.SetWorkFullPath(path);
                }
            }
        }

        // double AddSpot_GetWorkAngle()
        // return double
        private double AddSpot_GetWorkAngle(
            IDrawingSurface drawingSurface,
            FacilityEntity addEntity,
            FacilityEntity facilityEntity,
            ContainerNode node)
        {
            Boolean equal = false;
            double angle;

            // The reference route is on the parent side, otherwise on the first branch side. It
            // may be null, in which case the owner's frame is used below.
            ContainerNode parentNode = node.GetRouteNodeOfParentSide();
            if (parentNode == null) {
                parentNode = node.GetRouteNodeOfBranchSide(0);
            }

            Point yVector;

            // For a vertical owner the angle is the XY angle of a Y vector, or the X vector's XY
            // angle plus 90 when that Y vector is itself vertical. Notch entities use the
            // reference route's frame, falling back to the owner's; other entities use their own
            // frame.
            if (facilityEntity.Vector.IsParallel(Point.ZVector) == true) {

                if (addEntity.IsEqualsPartsData("動作タイプ", "Notch") == true) {
                    if (parentNode != null) {
                        if (parentNode.Movement.YVector.IsParallel(Point.ZVector) == true) {
                            angle = parentNode.Movement.Vector.AngleXY() + 90;
                        } else {
                            angle = parentNode.Movement.YVector.AngleXY();
                        }
                    } else {
                        if (facilityEntity.YVector.IsParallel(Point.ZVector) == true) {
                            angle = facilityEntity.Vector.AngleXY() + 90;
                        } else {
                            angle = facilityEntity.YVector.AngleXY();
                        }
                    }
                } else {
                    if (addEntity.YVector.IsParallel(Point.ZVector) == true) {
                        angle = addEntity.Vector.AngleXY() + 90;
                    } else {
                        angle = addEntity.YVector.AngleXY();
                    }
                }
            } else {
            
                // For a non-vertical owner the Y reference is the rack's normal, the notch
                // reference frame's Y vector, or the add entity's own Y vector.
                yVector = addEntity.YVector;


                if (addEntity.GetType() == typeof(ElRackStraight)) {
                    yVector = addEntity.Normal;
                } else if (addEntity.IsEqualsPartsData("動作タイプ", "Notch") == true) {
                    if (parentNode != null) {
                        yVector = parentNode.Movement.YVector;
                    } else {
                        yVector = facilityEntity.YVector;
                    }
                }

                // A Y reference parallel to the owner's direction has no usable angle around it,
                // so it is replaced. It is turned 90° about the view Z axis (world Z through the
                // reverse transform), or taken perpendicular when it lies along that axis.
                if (facilityEntity.Vector.IsParallel(yVector) == true) {

                    Matrix matrix = drawingSurface.TransformReverseMatrix;
                    Point normalPoint = Point.ZVector * matrix;

                    if (!(yVector.IsParallel(normalPoint))) {
                        yVector.RotateV(normalPoint, 90.0);
                    } else {
                        yVector = yVector.Vertical();
                    }
                }

                Point positionVector = facilityEntity.Vector;

                if (parentNode != null) {
                    positionVector = parentNode.Movement.Vector;
                }

                // Builds a plane from the route direction and a unit normal derived from its
                // perpendicular. The angle is the negated XY angle of the Y reference mapped into
                // that plane.
                Point normalPoint4 = Point.Cross(positionVector.Vertical(), positionVector);
                Point normalPoint5 = normalPoint4.UnitVector();

                Matrix matrix2 = Matrix.ToPlane(positionVector, normalPoint5);
                Point normalPoint6 = yVector * matrix2;
                angle = -normalPoint6.AngleXY();

                Point normalPoint2 = addEntity.Vector;
                // When the add entity points the same way as the route, an end node negates the
                // angle and a rack adds 180. For example, 30 becomes -30 or 210.
                if (normalPoint2.IsParallel(positionVector, ref equal) &&
                    equal) {
                    if ((node.ParentNodeCount + node.BranchNodeCount) == 1) {
                        angle = angle * (-1);
                    } else if (addEntity.GetType() == typeof(ElRackStraight)) {
                        angle = angle + 180;
                    }
                }
            }

            return(angle);
        }

        // SettingsProvider AddSpot_GetChamberWorkDuctParameter()
        // return SettingsProvider
        private SettingsProvider AddSpot_GetChamberWorkDuctParameter(
            FacilityEntity addEntity,
            ContainerNode node)
        {
            SettingsProvider ductParameter;
            string parameterName;

            // The reference route is on the parent side, otherwise on the first branch side.
            ContainerNode routeNode = node.GetRouteNodeOfParentSide();
            if (routeNode == null) {
                routeNode = node.GetRouteNodeOfBranchSide(0);
            }

            ductParameter = new SettingsProvider();

            parameterName = "WidthSize";
            // Width, height and depth are copied for every entity. The vector and normal entries
            // below are stored as ToString text.
            ductParameter[parameterName] = addEntity.GetParameter(parameterName);

            parameterName = "HeightSize";
            ductParameter[parameterName] = addEntity.GetParameter(parameterName);

            parameterName = "DepthSize";
            ductParameter[parameterName] = addEntity.GetParameter(parameterName);

            if (addEntity.IsConnectingDuct()) {
                Point xVector;
                Point xVectorm1;

                parameterName = "AddSpot_BoxVector";
                // The box vector follows the route direction, negated when the route's parent main
                // node is this node.
                if (routeNode.Parent != null &&
                    (object.ReferenceEquals(routeNode.Parent.GetMainNode(), node))) {

                    xVectorm1 = -(routeNode.Movement.Vector);
                    ductParameter[parameterName] = xVectorm1.ToString();
                } else {
                    xVector = routeNode.Movement.Vector;
                    ductParameter[parameterName] = xVector.ToString();
                }

                parameterName = "AddSpot_BoxNormal";
                Point normal = routeNode.Movement.Normal;
                ductParameter[parameterName] = normal.ToString();

                parameterName = "OffsetY";
                ductParameter[parameterName] = addEntity.GetParameter(parameterName);

                parameterName = "OffsetZ";
                ductParameter[parameterName] = addEntity.GetParameter(parameterName);
            } else {
                // 保温

                Point normalsub = addEntity.Vector;
                // Other entities store their own direction and normal with insulation and
                // connection count parameters.
                parameterName = "AddSpot_BoxVector";
                ductParameter[parameterName] = normalsub.ToString();

                Point normal = addEntity.Normal;
                parameterName = "AddSpot_BoxNormal";
                ductParameter[parameterName] = normal.ToString();

                parameterName = "InsulationThickness";
                ductParameter[parameterName] = addEntity.GetParameter(parameterName);

                parameterName = "InsulationType";
                ductParameter[parameterName] = addEntity.GetParameter(parameterName);

                parameterName = "ConnectCount";
                ductParameter[parameterName] = addEntity.GetParameter(parameterName);
            }

            return(ductParameter);
        }
    }
    #endregion Container
}
