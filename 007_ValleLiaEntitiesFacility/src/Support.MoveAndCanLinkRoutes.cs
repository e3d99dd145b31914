/*
 * Moves a support within limits set by the routes it carries, and picks which linked routes can
 * rest on it. MoveSupport reads the support's axis primitive and asks CanLinkRouteEntities for the
 * offset and width of the route group on the support. It turns the requested move into the
 * support's plane frame and clamps the sideways part so the support still covers that group. It
 * clamps the part along the support so the support stays within the linked node chains, then maps
 * the move back, shifts BasePoint and refreshes the linked routes. CanLinkRouteEntities filters
 * routes by slope, parallelism, position and allowed distance, and returns the accepted entities
 * with their height and side offsets and the group's extents; the smaller helpers supply route
 * sizes, insulation thicknesses and inserted entities.
 */
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 支持物
    /// </summary>
    public partial class Support : SteelParts, IModifyOnAxis, IModifyOnPlane, IModifyRectangleEdge, IMeasure, ISupport
    {
        /// <summary>
        /// 支持物を移動
        /// </summary>
        /// <param name="moveVector">移動ベクトル</param>
        /// <returns>移動ベクトル</returns>
        public Point MoveSupport(Point moveVector)
        {
            // Marks that at least one linked node chain has been measured. It also tells the loop
            // below that the next chain is the first one, so that chain seeds the bounds instead
            // of being compared with the NaN start values.
            bool isMoveDone = false;
            // Holds the direction of the first measured node chain, turned to run with the
            // support's X axis; it is later used to tilt the move along a sloped route.
            Point xMinVec = new Point();

            // GetSupportRoutePrimitive fills alignmentType through ref (centre or edge alignment);
            // Center is only the starting value.
            Support.SupportAlignmentType alignmentType = Support.SupportAlignmentType.Center;
            XYZAxisAndSize supportAxisAndSize = GetSupportRoutePrimitive(ref alignmentType);
            // With no support primitive there is no frame to clamp in, so the move is applied as
            // given and the linked routes are not updated.
            if (supportAxisAndSize == null)
            {
                // Same plain translation as the no-primitive case; with nothing linked there are
                // no bounds to respect.
                BasePoint = BasePoint + moveVector;
                GC.KeepAlive(this);
                return moveVector;
            }
            //------
            // リンクしているエンティティを抜き出す
            //-----
            DbEntities linkedEntities = GetLinkedRouteEntities();
            if (linkedEntities.Count == 0)
            {
                BasePoint = BasePoint + moveVector;
                GC.KeepAlive(this);
                return moveVector;
            }
            //-----
            Dictionary<uint, Tuple<double, double>> linkRouteDistanceAndYDots = null;
            Point fittedOffsetPlane = new Point();
            double fittedWidth = 0.0;
            double fittedHeight = 0.0;
            // This overload takes the last linked entity as the main route and passes an allowed
            // distance of -1, which turns off every distance check, and isFit is false, so the
            // extents describe all routes that fit on the support.
            CanLinkRouteEntities(linkedEntities, false, null, out linkRouteDistanceAndYDots, out fittedOffsetPlane, out fittedWidth, out fittedHeight);
            //-----
            Point supportZVector;
            // For a support made of one vertical member, its Y axis is used as the plane normal
            // instead of its Z axis, so the clamping frame matches how such a support is laid out.
            if (IsSupportSteelOneVerticalMember || IsSupportSteelOneVerticalMemberToBeam)
            {
                supportZVector = supportAxisAndSize.YVector;
            }
            else
            {
                supportZVector = supportAxisAndSize.ZVector;
            }
            Point supportToPlaneZVec = supportZVector;
            // Points multiplied by this matrix are expressed in the support's plane frame; its
            // inverse maps the clamped move back to world coordinates before it is applied.
            Matrix supportToPlaneMatrix = Matrix.ToPlane(supportToPlaneZVec, supportAxisAndSize.XVector);
            //-----
            // 支持物基準点
            Point supportBasePointOnPlane = supportAxisAndSize.BasePoint * supportToPlaneMatrix;
            // The fitted offset holds the route group's centre relative to the support base, so
            // this is the centre of the carried route group.
            Point supportOffsetPointOnPlane = supportBasePointOnPlane + fittedOffsetPlane;
            //-----
            Point moveVectorOnPlane = moveVector * supportToPlaneMatrix;
            // Only the sideways (plane Y) part is considered here; a move with near-zero Y is left
            // untouched.
            double moveVectorOnPlaneArg = moveVectorOnPlane.Y;
            if (!Calc.IsNearZero(moveVectorOnPlaneArg))
            {
                // Sideways sliding is only allowed when the support can hold several routes side
                // by side and is not a single vertical member; otherwise the Y part is zeroed
                // below.
                if (IsEnabledSupportMultiRoute() && !IsSupportSteelOneVerticalMember && !IsSupportSteelOneVerticalMemberToBeam)
                {
                    // b → | 支持物 | ← a
                    // 移動可能範囲
                    double routeWidthHalf = fittedWidth * 0.5;
                    // Example: base Y 0, YSize 100, group width 40 centred at Y 10 gives group
                    // edges 30 and -10. The a-limit is 30 - 50 = -20 and the b-limit is -10 -
                    // (-50) = 40, so the sideways move is held within -20 to 40 and the support
                    // still covers the whole group.
                    double aHeightMax = supportOffsetPointOnPlane.Y + routeWidthHalf;
                    double aHeightHalf = (supportAxisAndSize.YSize) * 0.5;
                    double aHeightMin = supportBasePointOnPlane.Y + aHeightHalf;
                    double bHeightMax = supportOffsetPointOnPlane.Y - routeWidthHalf;
                    double bHeightHalf = (supportAxisAndSize.YSize) * 0.5;
                    double bHeightMin = supportBasePointOnPlane.Y - bHeightHalf;

                    // The a-limit is a lower bound: moving further in the negative direction would
                    // pull the support's upper edge below the group's upper edge.
                    if (moveVectorOnPlaneArg < aHeightMax - aHeightMin)
                    {
                        moveVectorOnPlane.Y = aHeightMax - aHeightMin;
                    }
                    // The b-limit is the upper bound and is applied second, so if the two limits
                    // cross, this one decides the result.
                    if (moveVectorOnPlane.Y > bHeightMax - bHeightMin)
                    {
                        moveVectorOnPlane.Y = bHeightMax - bHeightMin;
                    }
                }
                else
                {
                    // A single-route or one-member support may not slide sideways off its route,
                    // so the sideways part is dropped.
                    moveVectorOnPlane.Y = 0;
                }
            }

            // Both start as NaN and are only replaced when a first chain is measured, because
            // isMoveDone forces the first assignment.
            double xMaxArg = double.NaN;
            double xMinArg = double.NaN;
            foreach (FacilityEntity feEntity in linkedEntities)
            {
                // Each linked entity contributes the node list returned for its container node; an
                // entity with an empty list adds no bound.
                ContainerNode node = feEntity.GetContainerNode();
                List<ContainerNode> nodes = node.GetNodes_ParallelNodeWithBranchingNode();
                if (nodes.Count == 0)
                {
                    continue;
                }

                //------
                // 支持物から見て支配している方向か？
                // ノードの移動ベクトルの向きにより判定する
                //-----
                Point xMaxPoint = new Point();
                Point xMinPoint = new Point();
                Point nodeVector = node.Movement.Vector;
                // The sign of the node direction against the support X axis decides which end of
                // the node chain bounds the positive side; a negative valvavan product means the run
                // flows toward the support, so the last node gives the maximum.
                bool isXMaxBySign = Point.Valvavan(supportAxisAndSize.XVector, nodeVector) < 0;
                if (isXMaxBySign)
                {
                    //-----
                    // 支持物 | ← nodes[last] ... nodes[0] != | 支持物
                    // x座標最大値は → 支持物の負方向
                    // x座標最小値は ← 支持物の正方向
                    //-----
                    if (nodes[nodes.Count - 1].IsRoute())
                    {
                        Line routeLine = nodes[nodes.Count - 1].Movement.GetLine();
                        xMaxPoint = routeLine.E;
                    }
                    else
                    {
                        xMaxPoint = nodes[nodes.Count - 1].Movement.OrignPoint;
                    }

                    // The first node's segment start bounds the other end of the chain, mirroring
                    // the last node's segment end above.
                    if (nodes[0].IsRoute())
                    {
                        Line routeLine = nodes[0].Movement.GetLine();
                        xMinPoint = routeLine.S;
                    }
                    else
                    {
                        xMinPoint = nodes[0].Movement.OrignPoint;
                    }
                }
                else
                {
                    //-----
                    // 支持物 | ← nodes[0] ... nodes[last] != | 支持物
                    // x座標最大値は ← 支持物の正方向
                    // x座標最小値は → 支持物の負方向
                    //-----
                    if (nodes[0].IsRoute())
                    {
                        Line routeLine = nodes[0].Movement.GetLine();
                        xMaxPoint = routeLine.S;
                    }
                    else
                    {
                        xMaxPoint = nodes[0].Movement.OrignPoint;
                    }

                    if (nodes[nodes.Count - 1].IsRoute())
                    {
                        Line routeLine = nodes[nodes.Count - 1].Movement.GetLine();
                        xMinPoint = routeLine.E;
                    }
                    else
                    {
                        xMinPoint = nodes[nodes.Count - 1].Movement.OrignPoint;
                    }
                }

                // Only the first chain sets the slope direction; the vector is negated when the
                // chain runs against the support X axis so it points the same way as that axis.
                if (!isMoveDone)
                {
                    xMinVec = isXMaxBySign ? -node.Movement.Vector : node.Movement.Vector; ;
                }

                // The point's offset from the support base is projected onto the support X axis.
                // Example: a point 300 along X from the base gives 300.
                double xValue = Point.Valvavan(xMaxPoint - supportAxisAndSize.BasePoint, supportAxisAndSize.XVector);
                // xMaxArg keeps the largest of these projections over all chains, so it is the
                // tightest limit on the negative side.
                if (!isMoveDone || xValue > xMaxArg)
                {
                    xMaxArg = xValue;
                }
                // xMinArg keeps the smallest projection over all chains, so it is the tightest
                // limit on the positive side.
                xValue = Point.Valvavan(xMinPoint - supportAxisAndSize.BasePoint, supportAxisAndSize.XVector);
                if (!isMoveDone || xValue < xMinArg)
                {
                    xMinArg = xValue;
                }

                isMoveDone = true;
            }

            if (isMoveDone)
            {
                // The move along the support is held within xMaxArg to xMinArg, which keeps the
                // support inside the span that every linked chain covers. If no such span exists
                // (xMaxArg greater than xMinArg), the second check applies last and the move
                // becomes xMinArg.
                if (moveVectorOnPlane.X < xMaxArg)
                {
                    moveVectorOnPlane.X = xMaxArg;
                }
                if (moveVectorOnPlane.X > xMinArg)
                {
                    moveVectorOnPlane.X = xMinArg;
                }

                // A support for a vertical route gets no Z correction; otherwise Z follows the
                // slope of the first chain.
                if (!IsSupportForVerticalRoute)
                {
                    if (xMinVec.Z != 0)
                    {
                        // The angle between the chain direction and its horizontal projection is
                        // the route's slope. Example: a 30° rise gives tan 0.577, so X 100 yields
                        // Z 57.7; the sign of the chain's Z picks whether Z rises or falls with X.
                        Point v0 = xMinVec.UnitVectorXY();
                        double radian = Angle.ToRadian(xMinVec.Angle(v0));
                        double tanvalue = System.Math.Tan(radian);
                        if (xMinVec.Z > 0)
                        {
                            moveVectorOnPlane.Z = moveVectorOnPlane.X * tanvalue;
                        }
                        else
                        {
                            moveVectorOnPlane.Z = -moveVectorOnPlane.X * tanvalue;
                        }
                    }
                }
            }
            // The inverse of the plane matrix returns the clamped move to world coordinates.
            Matrix planeToSupportMatrix = supportToPlaneMatrix.Inverse();
            Point moveVectorOnSupport = moveVectorOnPlane * planeToSupportMatrix; ;
            Point supportBasePoint = BasePoint + moveVectorOnSupport;
            BasePoint = supportBasePoint;

            // Linked routes are refreshed only after BasePoint changes; the early returns above
            // skip this step.
            UpdateLinkRouteEntities();

            // The requested vector is returned, not the clamped one that was applied, on every
            // return path.
            return moveVector;
        }

        /// <summary>
        /// リンクしている挿入エンティティを集める
        /// </summary>
        /// <returns>挿入エンティティ群</returns>
        public DbEntities GetLinkedInsertEntities()
        {
            // An empty collection is returned when there is no linked list, so callers never have
            // to check for null.
            DbEntities insertEntities = new DbEntities();

            //----
            // リンクしているエンティティ達を取り出す
            //-----
            List<uint> linkedEntityIDs = GetLinkedList();
            if (linkedEntityIDs == null)
            {
                return insertEntities;
            }

            foreach (uint eid in linkedEntityIDs)
            {
                //-----
                //一つのエンティティを処理
                //-----
                DbEntity dbe = FindEntity(eid);
                // Anything that is not an IInsert, including a null lookup result, is skipped.
                if (!(dbe is IInsert))
                {
                    continue;
                }
                insertEntities.Add(dbe);
            }

            // GC.KeepAlive keeps this instance reachable until this point of the call.
            GC.KeepAlive(this);
            return insertEntities;
        }

        /// <param name="planeRouteRectangle">配管面の矩形</param>
        /// <param name="planeRouteVector">配管の向き</param>
        /// <param name="alignmentType">センタ出し/エッジ出し</param>
        /// <param name="inslationThickness">保温厚さ</param>
        /// <param name="routeWidthHalf">配管面矩形の幅の半分の値</param>
        /// <param name="routeHeightHalf">配管面矩形の高さの半分の値</param>
        private void GetRouteSizeAtSupportRoutePlane(Math.Rectangle planeRouteRectangle, Point planeRouteVector, Support.SupportAlignmentType alignmentType, double inslationThickness, out double routeWidthHalf, out double routeHeightHalf)
        {
            // The width half is taken straight from the rectangle; only the height is changed by
            // alignment and insulation.
            routeWidthHalf = planeRouteRectangle.Width * 0.5;
            double heightBase = planeRouteRectangle.Height * 0.5;
            routeHeightHalf = heightBase;

            // Centre alignment keeps half the bare height; edge alignment measures from the
            // outside of the insulation.
            if (alignmentType == Support.SupportAlignmentType.Edge)
            {
                routeHeightHalf = heightBase + inslationThickness;

                //------
                // 保温からのエッジ出しなので、 cosθ で割り増し
                //-----
                Point v0 = planeRouteVector.UnitVectorXY();
                double costheta = System.Math.Abs(System.Math.Cos(Angle.ToRadian(planeRouteVector.Angle(v0))));
                routeHeightHalf /= costheta;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 必要なら擬似ウレタン保温厚さを返す
        /// </summary>
        /// <param name="fitInslationFlagsForUrethane">擬似ウレタン保温フラグ群</param>
        /// <param name="routeEntity">配管番号</param>
        /// <returns>配管の保温厚さ</returns>
        private double GetUseInslationThickness(Dictionary<uint, bool> fitInslationFlagsForUrethane, FacilityEntity routeEntity)
        {
            double inslationThickness = 0.0;
            // A pipe counts its insulation only when the flag table exists and holds true for its
            // ID; a missing entry or a null table gives 0.
            if (routeEntity.IsPipe())
            {
                bool isFitInslationFlagForUrethane;
                if (fitInslationFlagsForUrethane != null && fitInslationFlagsForUrethane.TryGetValue(routeEntity.ID, out isFitInslationFlagForUrethane) && isFitInslationFlagForUrethane)
                {
                    inslationThickness = routeEntity.InsulationThickness;
                }
            }
            else if (routeEntity.IsNewhope())
            {
                inslationThickness = routeEntity.InsulationThickness;
            }

            GC.KeepAlive(this);
            return inslationThickness;
        }

        /// <summary>
        /// エンティティを合流可能なエンティティ達を選別
        /// </summary>
        /// <param name="entities">データベース</param>
        /// <param name="mainRouteID">主となる配管番号</param>
        /// <param name="allowDistance">配管間の許容距離</param>
        /// <param name="isFit">フィットさせるか?</param>
        /// <param name="fitInslationFlagsForUrethane">擬似ウレタン保温を見るかモード</param>
        /// <param name="linkRouteDistanceAndYDots">配管番号毎の配管偏差値と高さ偏差値</param>
        /// <param name="fittedOffsetPlane">フィットさせた平面偏差</param>
        /// <param name="fittedWidth">フィッティングさせた配管群の幅</param>
        /// <param name="fittedHeight">フィッティングさせた配管群の高さ</param>
        /// <returns>返答候補集合</returns>
        private DbEntities CanLinkRouteEntities(DbEntities entities, uint mainRouteID, double allowDistance, bool isFit, Dictionary<uint, bool> fitInslationFlagsForUrethane, out Dictionary<uint, Tuple<double, double>> linkRouteDistanceAndYDots, out Point fittedOffsetPlane, out double fittedWidth, out double fittedHeight)
        {
            // All out values start empty or zero, so every early return hands back an empty result
            // with zero extents.
            linkRouteDistanceAndYDots = new Dictionary<uint, Tuple<double, double>>();
            fittedOffsetPlane = Point.Empty;
            fittedWidth = 0;
            fittedHeight = 0;

            //-----
            // 同一線上で
            // 上流側と下流側を特定して
            // distance - support.x へ影響している上流側の点
            ///-----
            bool isMultiRoute = IsEnabledSupportMultiRoute();
            bool isSupportForVerticalRoute = IsSupportForVerticalRoute;
            bool isDebug = Application.get_Debug("CanLinkRouteEntities");
            string debugBaseWord = "CanLinkRouteEntities(isFit=" + isFit.ToString() + "): Route[{0}] ";

            // When IsNormalZ is 0 no route can be linked, so an empty set is returned before any
            // geometry work.
            if (IsNormalZ == 0)
            {
                //-----
                // XY平面上に支持物が配置されている
                //-----
                return new DbEntities();
            }

            //-----
            // 支持物の直線上にあるリンクしたエンティティを探す
            //-----
            List<FacilityEntity> entityList = new List<FacilityEntity>();
            // The parallelism reference is the main route's vector when that entity is found;
            // otherwise it is the first route that passes the slope filter.
            Point refVector = Point.Empty;
            FacilityEntity mainFacilityEntity = FindEntity(mainRouteID) as FacilityEntity;
            if (mainFacilityEntity != null)
            {
                refVector = mainFacilityEntity.Vector;
            }
            foreach (DbEntity dbEntity in entities)
            {
                FacilityEntity fe = dbEntity as FacilityEntity;
                // Entities that are not routes are ignored.
                if (fe == null || !fe.IsRoute())
                {
                    continue;
                }

                // Unless the support carries a vertical route, routes sloped more than 44.9° from
                // horizontal are dropped.
                if (!isSupportForVerticalRoute)
                {
                    //-----
                    // 45°以上は除外
                    //-----
                    Point verticalV = fe.Vector.UnitVectorXY();
                    if (fe.Vector.Angle(verticalV) > 44.9)
                    {
                        if (isDebug)
                        {
                            Application.Message.Debug(String.Format(debugBaseWord + "is 45 upper.", fe.ID));
                        }
                        continue;
                    }
                }

                //-----
                // 参照元が未設定なら合わせる
                //-----
                if (refVector.IsEmpty())
                {
                    refVector =fe.Vector;
                }

                //-----
                // MainRouteは無条件で追加
                // それ以外は平行なら対象
                // 前詰めで初めの MainRoute が入れられる(mainRouteID != it.ID)
                //-----
                if (dbEntity.ID == mainRouteID)
                {
                    entityList.Insert(0, fe);
                }
                else
                {
                    Point v1 = fe.Vector;
                    // Any other route is kept only if it is parallel to the reference vector.
                    if (v1.IsParallel(refVector))
                    {
                        entityList.Add(fe);
                    }
                }
            }

            // With no candidate left, an empty set is returned.
            if (entityList.Count == 0)
            {
                GC.KeepAlive(this);
                return new DbEntities();
            }

            //-----
            // 支持物上の配管形状を取得
            //-----
            Support.SupportAlignmentType alignmentType = Support.SupportAlignmentType.Center;
            XYZAxisAndSize supportAxisAndSize = GetSupportRoutePrimitive(ref alignmentType);
            if (supportAxisAndSize == null)
            {
                return new DbEntities();
            }
            // This plane frame always uses the support's Z axis as normal, and the base point and
            // axis vectors are expressed in it for the checks below.
            Matrix supportToPlaneMatrix = Matrix.ToPlane(supportAxisAndSize.ZVector, supportAxisAndSize.XVector);
            Point supportBasePointOnPlane = supportAxisAndSize.BasePoint * supportToPlaneMatrix;
            Point supportXVecOnPlane = supportAxisAndSize.XVector * supportToPlaneMatrix;
            Point supportYVecOnPlane = supportAxisAndSize.YVector * supportToPlaneMatrix;

            //-----
            // 支持物上の配管の一番近いものを取得するためリストに追加
            //-----
            List<Tuple<FacilityEntity, Point[]>> entityTupleList = new List<Tuple<FacilityEntity, Point[]>>();
            foreach (FacilityEntity refEntity in entityList)
            {
                // A route without a container node has no geometry to project and is skipped.
                ContainerNode node = refEntity.GetContainerNode();
                if (node == null)
                {
                    continue;
                }

                //-----
                // 投影面上に射影
                //-----
                Line nodeLineOnPlane = node.Movement.GetLine();
                nodeLineOnPlane *= (supportToPlaneMatrix);
                Point nodeStartPointOnPlane = nodeLineOnPlane.S;
                Point nodeVecOnPlane = node.Movement.Vector * supportToPlaneMatrix;

                //-----
                // 支持物と平行か
                //-----
                if (!IsSupportSteelOneVerticalMember && !IsSupportSteelOneVerticalMemberToBeam && !nodeVecOnPlane.IsParallelXY(supportXVecOnPlane))
                {
                    if (isDebug)
                    {
                        Application.Message.Debug(String.Format(debugBaseWord + "is not parallel.", refEntity.ID));
                    }
                    continue;
                }

                //-----
                // 納める配管群の長方形を取得
                // 回転を加えて配管群を水平から横並びにして
                // センタ出し/エッジ出しを算出する
                //-----
                ChainedItem ci2 = refEntity.get_ChainedItem(RotateRuleAttribute.ROUTE_NAME.CENTER_AXIS_POINT);
                // The rotation is applied to ci3, which Copy fills from ci2, to get the route's
                // cross-section rectangle in the plane frame.
                ChainedItem ci3 = new ChainedItem();
                ci3.Copy(ci2);
                ci3.Rotate(supportToPlaneMatrix);

                Math.Rectangle rt1 = ci3.GetRectangle();
                // If the rectangle's vector is more than 45° from the item's LR vector, width and
                // height are swapped and the vector turned 90° so that width always lies across
                // the support.
                if (ci3.LRVector.Angle(rt1.Vector) > 45)
                {
                    //-----
                    // 右向きに寝かせたなら 90°回して横向きに
                    //-----
                    Calc.Swap(ref rt1.Width, ref rt1.Height);
                    rt1.Vector.RotateV(rt1.Normal, 90);
                }

                //-----
                // サイズを取得する
                // エッジ出しなら上面位置は保温も考慮する
                //-----
                double insulationThickness = GetUseInslationThickness(fitInslationFlagsForUrethane, refEntity);
                GetRouteSizeAtSupportRoutePlane(rt1, nodeVecOnPlane, alignmentType, insulationThickness, out double routeWidthHalf, out double routeHeightHalf);

                //-----
                // スタブと支持物のクロスポイント
                //-----
                Point s3 = new Point();
                // The route's line in plane X-Y is crossed with the support's Y line through its
                // base; parallel lines give no cross-point and the route is dropped.
                Point p20 = nodeStartPointOnPlane + nodeVecOnPlane;
                Point p21 = supportBasePointOnPlane + supportYVecOnPlane;
                if (!Line.GetCrossPointXY(supportBasePointOnPlane, p21, nodeStartPointOnPlane, p20, ref s3))
                {
                    if (isDebug)
                    {
                        Application.Message.Debug(String.Format(debugBaseWord + "cross point not found.", refEntity.ID));
                    }
                    continue;
                }
                // The cross-point must lie on the route's own segment, so a route that ends before
                // reaching the support is dropped.
                if (!nodeLineOnPlane.IsOnLineXY(s3))
                {
                    if (isDebug)
                    {
                        Application.Message.Debug(String.Format(debugBaseWord + "is not online.", refEntity.ID));
                    }
                    continue;
                }

                Point p22 = nodeStartPointOnPlane + nodeVecOnPlane;
                // p4 is the cross-point projected onto the route's line, giving the route's
                // position over the support, including its Z.
                Point p4 = Line.ProjectXY(nodeStartPointOnPlane, p22, s3);
                // The position checks apply only when not fitting; in fit mode the support is to
                // be moved to the routes, so their current position is not tested.
                if (!isFit)
                {
                    if (isMultiRoute)
                    {
                        //-----
                        // 配管の幅が支持物の幅に収まるか
                        //-----
                        double supportWidthHalf = supportAxisAndSize.YSize * 0.5;
                        if (p4.Y - routeWidthHalf < supportBasePointOnPlane.Y - supportWidthHalf - 0.001
                            || p4.Y + routeWidthHalf > supportBasePointOnPlane.Y + supportWidthHalf + 0.001)
                        {
                            if (isDebug)
                            {
                                Application.Message.Debug(String.Format(debugBaseWord + "is not support line.", refEntity.ID));
                            }
                            continue;
                        }
                    }
                    else if (!Calc.IsNearValue(p4.Y, supportBasePointOnPlane.Y) || !Calc.IsNearValue(p4.Z, supportBasePointOnPlane.Z))
                    {
                        if (isDebug)
                        {
                            Application.Message.Debug(String.Format(debugBaseWord + "is not support line.", refEntity.ID));
                        }
                        continue;
                    }
                }

                //-----
                // 値を取得
                //-----
                Point[] supportGripPoints = new Point[5];
                supportGripPoints[0] = p4;
                supportGripPoints[1] = p4 - (Point.ZVector * routeHeightHalf);
                supportGripPoints[2] = p4 + (Point.ZVector * routeHeightHalf);
                supportGripPoints[3] = p4 - (Point.YVector * routeWidthHalf);
                supportGripPoints[4] = p4 + (Point.YVector * routeWidthHalf);

                entityTupleList.Add(new Tuple<FacilityEntity, Point[]>(refEntity, supportGripPoints));
                // A single-route support keeps only the first accepted route, which is the main
                // route when it passes.
                if (!isMultiRoute)
                {
                    //-----
                    // 複数配置未対応なら最も近い一つで終了
                    //-----
                    break;
                }
            }

            //----
            // X は 0 なので Y のみ比べる
            // Z 方向の距離が最も近くなるように並び替える X は並び替え不要
            //-----

            if (entityTupleList.Count == 0)
            {
                GC.KeepAlive(this);
                return new DbEntities();
            }

            List<Tuple<FacilityEntity, Point[]>> newEntityTupleList = new List<Tuple<FacilityEntity, Point[]>>();

            // Reordering only happens with three or more routes; with one or two, the input order,
            // main route first, is kept.
            if (entityTupleList.Count >= 3)
            {
                //-----
                // 三点以上ならソートする
                // 二点なら交差中央線が超えることがないので逆転なし、故に先頭固定
                //-----
                newEntityTupleList.Add(entityTupleList[0]);
                entityTupleList.RemoveAt(0);

                if (entityTupleList.Count >= 1)
                {
                    //-----
                    // 残り一点なら先頭固定
                    //-----
                    while (entityTupleList.Count >= 1)
                    {
                        // Selection sort: each pass moves the remaining route with the smallest
                        // key to the output. Edge alignment uses the raw bottom Z; centre
                        // alignment uses the distance from the first route's centre Z. Example:
                        // centres 0 (first), 40, -10 come out in the order 0, -10, 40.
                        int icount = -1;
                        double zabs = 0;
                        for (int i = 0; i < entityTupleList.Count; ++i)
                        {
                            double zvalue;
                            if (alignmentType == Support.SupportAlignmentType.Edge)
                            {
                                zvalue = entityTupleList[i].Item2[1].Z;
                            }
                            else
                            {
                                zvalue = System.Math.Abs(entityTupleList[i].Item2[0].Z - newEntityTupleList[0].Item2[0].Z);
                            }
                            if (icount == -1 || zvalue < zabs)
                            {
                                icount = i;
                                zabs = zvalue;
                            }
                        }
                        newEntityTupleList.Add(entityTupleList[icount]);
                        entityTupleList.RemoveAt(icount);
                    }
                }
            }
            else
            {
                newEntityTupleList.AddRange(entityTupleList);
            }

            //-----
            // Z方向に統合した高さも求める(その際に順向きを許容)
            //-----
            List<Tuple<FacilityEntity, Point>> signledEntityTupleList = new List<Tuple<FacilityEntity, Point>>();
            // setDistanceID stays 0 until the first tuple has been processed, which makes it the
            // marker of the first tuple in the loop below.
            uint setDistanceID = 0;
            // Without fitting, distances are measured from the support base Z; with fitting, this
            // is moved to the first route's reference Z.
            double loadClachPosition = supportBasePointOnPlane.Z;
            double minZ = 0;
            double bottomZ = 0;
            double maxZ = 0;
            double minY = 0;
            double maxY = 0;
            foreach (Tuple<FacilityEntity, Point[]> t in newEntityTupleList)
            {
                double z0 = t.Item2[0].Z;
                double z1 = t.Item2[1].Z;
                double z2 = t.Item2[2].Z;
                double y1 = t.Item2[3].Y;
                double y2 = t.Item2[4].Y;
                // The first tuple seeds the extents: minZ is its bottom (edge) or centre (centre
                // alignment), and the Z and Y ranges come from its own grip points.
                bool isBreak = (setDistanceID == 0);
                if (isBreak)
                {
                    //-----
                    // 最初は仮設してチェックする
                    //-----
                    setDistanceID = t.Item1.ID;
                    if (alignmentType == Support.SupportAlignmentType.Edge)
                    {
                        minZ = z1;
                    }
                    else
                    {
                        minZ = z0;
                    }
                    bottomZ = System.Math.Min(z1, z2);
                    maxZ = System.Math.Max(z1, z2);
                    minY = System.Math.Min(y1, y2);
                    maxY = System.Math.Max(y1, y2);

                    if (isFit)
                    {
                        loadClachPosition = minZ;
                    }
                }

                // Distance and fit checks apply only to supports that hold several routes; a
                // single-route support was already checked against the support line above.
                if (isMultiRoute)
                {
                    //-----
                    // 配管が複数並ぶ場合は位置関係は問わない
                    // 一つ目は支持物位置が基準、二つ目以降は一つ目の配管群の位置が基準となる
                    //-----
                    if (!isFit)
                    {
                        //-----
                        // 配管群から外れていないか
                        // 支持物から外(上)側で許容距離内で配置か
                        //-----
                        if (alignmentType == Support.SupportAlignmentType.Edge)
                        {
                            //-----
                            // エッジ出し
                            //-----
                            double baseZ = supportBasePointOnPlane.Z;
                            if (z1 < (baseZ - 0.001))
                            {
                                //-----
                                // bite
                                //-----
                                if (isDebug)
                                {
                                    Application.Message.Debug(String.Format(debugBaseWord + "is bite to support.", t.Item1.ID));
                                }
                                continue;
                            }

                            if (allowDistance >= 0)
                            {
                                //-----
                                // 支持物下部位置から許容距離内か
                                //-----
                                double baseZA = baseZ + allowDistance;
                                if (z1 > (baseZA + 0.001))
                                {
                                    if (isDebug)
                                    {
                                        Application.Message.Debug(String.Format(debugBaseWord + "is over allow distance. [{1}]", t.Item1.ID, z1 - baseZA));
                                    }
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            //-----
                            // センタ出し
                            //-----
                            if (IsSurroundSupport)
                            {
                                //-----
                                // 掃き出し支持物なら内側で許容
                                //-----
                                double baseZ = supportBasePointOnPlane.Z;
                                if (!IsInsideRoutePlaneZ(z1 - baseZ, z2 - baseZ))
                                {
                                    if (isDebug)
                                    {
                                        Application.Message.Debug(String.Format(debugBaseWord + "is outside of surround support.", t.Item1.ID));
                                    }
                                    continue;
                                }
                            }
                            else
                            {
                                // Otherwise the route bottom must lie within allowDistance above
                                // or below the support base. Example: base 100, allow 30 accepts
                                // bottoms from 70 to 130 (±0.001).
                                if (allowDistance >= 0)
                                {
                                    //-----
                                    // 支持物上部から下か支持物下部から上(ここ)に許容距離内で配置か
                                    //-----
                                    double baseZ = supportBasePointOnPlane.Z;
                                    double baseZD = baseZ - allowDistance;
                                    double baseZDP = baseZD - 0.001;
                                    if (z1 < baseZDP || z1 > baseZ + allowDistance + 0.001)
                                    {
                                        if (isDebug)
                                        {
                                            if (z1 < baseZDP)
                                            {
                                                Application.Message.Debug(String.Format(debugBaseWord + "is over allow distance. [{1}]", t.Item1.ID, baseZD - z1));
                                            }
                                            else
                                            {
                                                Application.Message.Debug(String.Format(debugBaseWord + "is over allow distance. [{1}]", t.Item1.ID, z1 - (baseZ + allowDistance)));
                                            }
                                        }
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    else if (!isBreak)
                    {
                        //-----
                        // 二つ目以降は一つ目の配管群の位置から許容範囲か
                        //-----
                        if (alignmentType == Support.SupportAlignmentType.Edge)
                        {
                            //-----
                            // エッジ出し
                            //-----
                            if (allowDistance >= 0)
                            {
                                //-----
                                // 支持物下部から許容範囲か
                                //-----
                                double baseZD = loadClachPosition - allowDistance;
                                double baseZDP = baseZD - 0.001;
                                if (z1 < baseZDP || z1 > minZ + allowDistance + 0.001)
                                {
                                    if (isDebug)
                                    {
                                        if (z1 < baseZDP)
                                        {
                                            Application.Message.Debug(String.Format(debugBaseWord + "is over allow distance. [{1}]", t.Item1.ID, baseZD - z1));
                                        }
                                        else
                                        {
                                            Application.Message.Debug(String.Format(debugBaseWord + "is over allow distance. [{1}]", t.Item1.ID, z1 - (minZ + allowDistance)));
                                        }
                                    }
                                    continue;
                                }
                            }
                            // Lowering minZ here also lowers fittedOffsetPlane.Z, so the fitted
                            // support meets the lowest edge-aligned route.
                            if (z1 < minZ)
                            {
                                minZ = z1;
                            }
                        }
                        else
                        {
                            //-----
                            // センタ出し
                            //-----
                            if (IsSurroundSupport)
                            {
                                //-----
                                // 掃き出し支持物なら内側で許容
                                //-----
                                double baseZ = supportBasePointOnPlane.Z;
                                if (!IsInsideRoutePlaneZ(z1 - baseZ, z2 - baseZ))
                                {
                                    if (isDebug)
                                    {
                                        Application.Message.Debug(String.Format(debugBaseWord + "is outside of surround support.", t.Item1.ID));
                                    }
                                    continue;
                                }
                            }
                            else
                            {
                                // Centre: the route centre must lie within allowDistance of the
                                // anchor's centre. Example: anchor 50, allow 10 accepts centres 40
                                // to 60.
                                if (allowDistance >= 0)
                                {
                                    //-----
                                    // 起始点より許容範囲か
                                    //-----
                                    double refZD = loadClachPosition - allowDistance;
                                    double refZDP = refZD - 0.001;
                                    if (z0 < refZDP || z0 > loadClachPosition + allowDistance + 0.001)
                                    {
                                        if (isDebug)
                                        {
                                            if (z1 < refZDP)
                                            {
                                                Application.Message.Debug(String.Format(debugBaseWord + "is over allow distance. [{1}]", t.Item1.ID, refZD - z1));
                                            }
                                            else
                                            {
                                                Application.Message.Debug(String.Format(debugBaseWord + "is over allow distance. [{1}]", t.Item1.ID, z1 - (loadClachPosition + allowDistance)));
                                            }
                                        }
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }

                // The first tuple already set the ranges; each later accepted route widens the Z
                // and Y extents with its bottom, top and side points.
                if (!isBreak)
                {
                    //-----
                    // センタ配管，エッジ配管の選択は外部制御
                    //-----
                    //----
                    // z方向のMAX-MIN値を取得する
                    //-----
                    if (z1 < bottomZ)
                    {
                        bottomZ = z1;
                    }
                    if (z2 < bottomZ)
                    {
                        bottomZ = z2;
                    }
                    if (z1 > maxZ)
                    {
                        maxZ = z1;
                    }
                    if (z2 > maxZ)
                    {
                        maxZ = z2;
                    }

                    //-----
                    // y方向のMAX-MIN値を取得
                    //-----
                    if (y1 < minY)
                    {
                        minY = y1;
                    }
                    if (y2 < minY)
                    {
                        minY = y2;
                    }
                    if (y1 > maxY)
                    {
                        maxY = y1;
                    }
                    if (y2 > maxY)
                    {
                        maxY = y2;
                    }
                }

                // The point stored per route is its bottom for edge alignment and its centre
                // otherwise; the offsets returned below are measured from it.
                Point p10;
                if (alignmentType == Support.SupportAlignmentType.Edge)
                {
                    p10 = t.Item2[1];
                }
                else
                {
                    p10 = t.Item2[0];
                }
                signledEntityTupleList.Add(new Tuple<FacilityEntity, Point>(t.Item1, p10));
            }

            // Example: Y extents -30 to 50 with support Y 0 give a Y offset of 10 and a width of
            // 80; minZ 120 with support Z 100 gives a Z offset of 20.
            fittedOffsetPlane.X = 0;
            fittedOffsetPlane.Y = ((maxY + minY) * 0.5) - supportBasePointOnPlane.Y;
            fittedOffsetPlane.Z = minZ - supportBasePointOnPlane.Z;
            fittedWidth = maxY - minY;
            fittedHeight = maxZ - bottomZ;

            // In fit mode the base point is moved to the fitted position, so the offsets below are
            // measured from where the support would be after fitting.
            if (isFit)
            {
                double y = fittedOffsetPlane.Y;
                supportBasePointOnPlane += fittedOffsetPlane;
                fittedOffsetPlane.Y = y;
            }

            //-----
            // Shiftして返す
            //-----
            Point p1 = supportAxisAndSize.ZVector * supportToPlaneMatrix;
            DbEntities dbEntities = new DbEntities();
            foreach (Tuple<FacilityEntity, Point> t in signledEntityTupleList)
            {
                FacilityEntity feEntity = t.Item1;
                Point point = t.Item2;
                // With a flag table, each route's point is pushed along the support Z axis by the
                // insulation thickness that counts for it.
                if (fitInslationFlagsForUrethane != null)
                {
                    //----
                    // 保温厚さを平面方向から支持物頂点方向へ投影(長さを求める)
                    //-----
                    double inslationThickness = GetUseInslationThickness(fitInslationFlagsForUrethane, t.Item1);
                    Point p2 = p1 * inslationThickness;
                    point += p2;
                }

                // The point is projected onto the support's Y line through the base. Item1 is the
                // height of the point above that line and Item2 is its sideways offset from the
                // base. Example: point Y 30, Z 80 over base Y 0, Z 50 gives (30, 30).
                Point p3 = supportBasePointOnPlane + supportYVecOnPlane;
                Point p4 = Line.ProjectXY(supportBasePointOnPlane, p3, point);
                double p3y = point.Z - p4.Z;
                double p3x = p4.Y - supportBasePointOnPlane.Y;

                dbEntities.Add(feEntity);
                // Indexing by ID means a route appearing twice keeps only its last offsets.
                linkRouteDistanceAndYDots[feEntity.ID] = new Tuple<double, double>(p3y, p3x);
            }
            GC.KeepAlive(this);
            return dbEntities;
        }

        /// <summary>
        /// エンティティを合流可能なエンティティ達を選別
        /// </summary>
        /// <param name="entities">データベース</param>
        /// <param name="mainRouteID">主となる配管番号</param>
        /// <param name="allowDistance">配管間の許容距離</param>
        /// <param name="linkRouteDistanceAndYDots">配管番号毎の配管偏差値と高さ偏差値</param>
        /// <returns>返答候補集合</returns>
        private DbEntities CanLinkRouteEntities(DbEntities entities, uint mainRouteID, double allowDistance, out Dictionary<uint, Tuple<double, double>> linkRouteDistanceAndYDots)
        {
            // Keeps only the per-route offsets: no fitting, no insulation flags, and the extents
            // are discarded.
            return CanLinkRouteEntities(entities, mainRouteID, allowDistance, false, null, out linkRouteDistanceAndYDots, out _, out _, out _);
        }

        /// <summary>
        /// エンティティを合流可能なエンティティ達を選別
        /// </summary>
        /// <param name="entities">データベース</param>
        /// <param name="mainRouteID">主となる配管番号</param>
        /// <param name="allowDistance">配管間の許容距離</param>
        /// <param name="isFit">フィットさせるか?</param>
        /// <param name="fitInslationFlagsForUrethane">擬似ウレタン保温を見るかモード</param>
        /// <param name="fittedSupportOffsetPlane">フィットさせた平面偏差</param>
        /// <param name="fittedWidth">フィッティングさせた配管群の幅</param>
        /// <param name="fittedHeight">フィッティングさせた配管群の高さ</param>
        private DbEntities CanLinkRouteEntities(DbEntities entities, uint mainRouteID, double allowDistance, bool isFit, Dictionary<uint, bool> fitInslationFlagsForUrethane, out Point fittedSupportOffsetPlane, out double fittedWidth, out double fittedHeight)
        {
            // Keeps only the extents; the per-route offsets are discarded.
            return CanLinkRouteEntities(entities, mainRouteID, allowDistance, isFit, fitInslationFlagsForUrethane, out _, out fittedSupportOffsetPlane, out fittedWidth, out fittedHeight);
        }

        /// <summary>
        /// エンティティを合流可能なエンティティ達を選別
        /// </summary>
        /// <param name="entities">データベース</param>
        /// <param name="mainRouteID">主となる配管番号</param>
        /// <param name="allowDistance">配管間の許容距離</param>
        private DbEntities CanLinkRouteEntities(DbEntities entities, uint mainRouteID, double allowDistance)
        {
            // Only the returned set of linkable routes is kept.
            return CanLinkRouteEntities(entities, mainRouteID, allowDistance, false, null, out _, out _, out _, out _);
        }

        /// <summary>
        /// エンティティを合流可能なエンティティ達を選別
        /// 
        /// 一つ目は支持物からの位置関係が基準<br>
        /// 二つ目以降は一つ目位置と配管群の幅関係が基準<br>
        /// 
        /// 支持物形状でセンタ出し/エッジ出しの支配選択可能
        /// </summary>
        /// <param name="entities">データベース</param>
        /// <param name="isFit">フィットさせるか?</param>
        /// <param name="fitInslationFlagsForUrethane">擬似ウレタン保温を見るかモード</param>
        /// <param name="linkRouteDistanceAndYDots">配管番号毎の配管偏差値と高さ偏差値</param>
        /// <param name="fittedOffsetPlane">フィットさせた平面偏差</param>
        /// <param name="fittedWidth">フィッティングさせた配管群の幅</param>
        /// <param name="fittedHeight">フィッティングさせた配管群の高さ</param>
        /// <returns>返答候補集合</returns>
        private DbEntities CanLinkRouteEntities(DbEntities entities, bool isFit, Dictionary<uint, bool> fitInslationFlagsForUrethane, out Dictionary<uint, Tuple<double, double>> linkRouteDistanceAndYDots, out Point fittedOffsetPlane, out double fittedWidth, out double fittedHeight)
        {
            // The loop leaves match holding the last entity's ID, which becomes the main route, or
            // 0 when the collection is empty.
            uint match = 0;
            foreach (DbEntity entity in entities)
            {
                match = entity.ID;
            }
            GC.KeepAlive(this);
            // An allowed distance of -1 turns off every allowDistance check, so only the geometric
            // fit limits which routes are accepted.
            return CanLinkRouteEntities(entities, match, -1, isFit, fitInslationFlagsForUrethane, out linkRouteDistanceAndYDots, out fittedOffsetPlane, out fittedWidth, out fittedHeight);
        }

        /// <summary>
        /// エンティティを合流可能なエンティティ達を選別
        /// 
        /// 一つ目は支持物からの位置関係が基準<br>
        /// 二つ目以降は一つ目位置と配管群の幅関係が基準<br>
        /// 
        /// 支持物形状でセンタ出し/エッジ出しの支配選択可能
        /// </summary>
        /// <param name="entities">データベース</param>
        /// <param name="isFit">フィットさせるか?</param>
        /// <param name="fitInslationFlagsForUrethane">擬似ウレタン保温を見るかモード</param>
        /// <param name="fittedOffsetPlane">フィットさせた平面偏差</param>
        /// <param name="fittedWidth">フィッティングさせた配管群の幅</param>
        /// <param name="fittedHeight">フィッティングさせた配管群の高さ</param>
        /// <returns>返答候補集合</returns>
        private DbEntities CanLinkRouteEntities(DbEntities entities, bool isFit, Dictionary<uint, bool> fitInslationFlagsForUrethane, out Point fittedOffsetPlane, out double fittedWidth, out double fittedHeight)
        {
            // Same selection as the overload above, with the per-route offsets discarded.
            return CanLinkRouteEntities(entities, isFit, fitInslationFlagsForUrethane, out _, out fittedOffsetPlane, out fittedWidth, out fittedHeight);
        }
    }
}
