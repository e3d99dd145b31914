/*
 * Part of SingleLine that works over OnLineIDs, the ordered IDs of the entities lying on this
 * single line, resolving each with FindEntity and keeping only the types a step needs (Pipe, Duct,
 * or FacilityEntity routes with both ports). It trims a line edge at a junction, chamber or
 * diffuser and builds the hidden gap segment there. It shares a faked length among pipes up to the
 * first bend route, and reads or writes a key + "_Flow" parameter on the first or last eligible
 * route. It also finds end routes and their end ports to decide orientation, rotation line ends
 * and whether the channel may move, and gathers cross-mark and cover primitives under suffixed
 * keys. Direction is always judged by the sign of ComponentsOfVector between a route's
 * Start-to-End vector and this line's Vector.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// SingleLine
    /// </summary>
    public partial class SingleLine : FacilityEntity, IRoute
    {

#region "Method"

        /// <summary>
        /// エッジ座標を修整する。ジョイント部用
        /// </summary>
        /// <param name="isStartEdge">始点エッジか</param>
        /// <param name="container">Container</param>
        /// <param name="thisNode">本線節点</param>
        /// <param name="routeEdgeChainedItem">エッジ座標</param>
        /// <param name="drawingSurface">図面</param>
        /// <param name="citem">ChainedItem</param>
        /// <param name="nextNode">ジョイント節</param>
        /// <param name="startPoint">線の始点</param>
        /// <param name="endPoint">線の終点</param>
        /// <param name="revisedEdgePoint">修整後のエッジ座標</param>
        /// <param name="revisedEdgeHideArea">エッジと配管との空隙</param>
        private void ReviceRouteEdgePoint_ForJunction
        (
            bool isStartEdge,
            Container container,
            ContainerNode thisNode,
            ChainedItem routeEdgeChainedItem,
            IDrawingSurface drawingSurface,
            ChainedItem citem,
            ContainerNode nextNode,
            Point startPoint,
            Point endPoint,
            ref Point revisedEdgePoint,
            ref LineArea revisedEdgeHideArea
        )
        {
            // On success this replaces revisedEdgePoint with the point where this line should
            // stop, and revisedEdgeHideArea with a Hide segment covering the gap between the
            // junction's projected base point and that stop point. Every early return leaves both
            // ref arguments exactly as the caller passed them, so callers must fill in defaults
            // first. With no neighbouring node there is nothing to attach to.
            if (nextNode == null)
            {
                return;
            }

            // Box nodes get the chamber and diffuser handling first; when that returns false, the
            // general junction handling below still runs for the same node.
            if (nextNode.IsBoxNode())
            {
                if (ReviceRouteEdgePoint_ForJunction_ToDiffuserBox
                    (
                        isStartEdge,
                        drawingSurface,
                        nextNode,
                        startPoint,
                        endPoint,
                        ref revisedEdgePoint
                    )
                    )
                {
                    return;
                }
            }

            // Only a junction main node, or an extended citem, supplies the port geometry used
            // below; any other neighbour leaves the edge unchanged.
            if (!(nextNode.GetMainNode().Movement.IsJunction() || citem.IsExtend()))
            {
                GC.KeepAlive(this);
                return;
            }

            // The junction entity is looked up by the main node's ID; if it is missing or is not a
            // FacilityEntity, the edge stays as given.
            FacilityEntity afacilityEntity = FindEntity(nextNode.GetMainNode().ID) as FacilityEntity;
            if (afacilityEntity == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Port number 0 means the junction has no port leading to this line's node, so there
            // is no chained item to measure from.
            short singlePortNo = GetPortNoJunctionToRoute(nextNode.GetMainNode(), thisNode);
            if (singlePortNo == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The junction's chained item at that port supplies the connection point and direction
            // vector used for every later step.
            ChainedItem routeChainedItem = afacilityEntity.GetChainedItem(singlePortNo);
            if (routeChainedItem == null)
            {
                GC.KeepAlive(this);
                return;
            }

            //基準点から接続点への射影
            Point onLinePoint = thisNode.Movement.GetOnLinePoint(routeChainedItem.Point); //本線上に射影
            // The connection point is moved onto this line's main axis and written back into
            // routeChainedItem before the junction base point is projected through it.
            // projectPoint is that projection, and endAvant starts as the on-axis connection
            // point.
            routeChainedItem.Point = onLinePoint;
            Point startAvant = afacilityEntity.BasePoint;
            Point projectPoint = routeChainedItem.Project(startAvant); //接続点から基準点へ射影
            Point endAvant = routeChainedItem.Point;

            //接続種類制御処理
            ChainedItem singleavantChainedItem;
            // Surface-dependent override of endAvant. In single depiction, either a single-line
            // port replaces the ordinary port, or a single mark length is laid out from
            // projectPoint. With no surface or no single depiction, the ordinary port stays.
            if (drawingSurface != null && afacilityEntity.canSingleDepiction(drawingSurface))
            {
                // Entities that expose a single-line port, and every Diffuser, use that port
                // instead. It is projected onto the axis in the same way as the ordinary port, and
                // projectPoint is recomputed from it. A null single port keeps the earlier values.
                if (afacilityEntity.CanSingleChainedItemPoint() || typeof(Diffuser).IsInstanceOfType(afacilityEntity))
                {
                    //単線表示
                    singleavantChainedItem = afacilityEntity.GetSingleChainedItem(singlePortNo, drawingSurface);
                    if (singleavantChainedItem != null)
                    {
                        //本線上に射影
                        Point forwardOnLinePoint = thisNode.Movement.GetOnLinePoint(singleavantChainedItem.Point);
                        singleavantChainedItem.Point = forwardOnLinePoint;

                        //基準点から接続点への射影
                        Point forwardStartAvant = afacilityEntity.BasePoint;
                        projectPoint = singleavantChainedItem.Project(forwardStartAvant); //接続点から基準点へ射影
                        endAvant = singleavantChainedItem.Point;
                    }
                }
                else if (afacilityEntity.IsShowSingleMark(drawingSurface.ViewportID))
                {
                    // Junction owners keep factor 1.0. Other owners take the factor from
                    // GetMarkInterpolater. When the mark is hidden at that scale and auto
                    // interpolation is on, the factor becomes 0, the mark length becomes 0, and
                    // endAvant equals projectPoint.
                    double markInterpolater = 1.0; //節が外装の場合、補間率を節のスケール値に変更
                    if (!nextNode.GetMainNode().Movement.IsJunction())
                    {
                        ContainerNode ownerNode = nextNode.GetMainNode();
                        markInterpolater = afacilityEntity.GetMarkInterpolater(drawingSurface, ref container, ref ownerNode);
                        if (afacilityEntity.IsHideMarkScale(drawingSurface, markInterpolater))
                        {
                            if (afacilityEntity.IsAutoInterpolateMark())
                            {
                                markInterpolater = 0.0;
                            }
                        }
                    }
                    //単線作成
                    double length = afacilityEntity.GetSingleLength(singlePortNo, drawingSurface) * markInterpolater;
                    // Example: a single length of 40 and a factor of 0.5 give a length of 20, so
                    // endAvant lies 20 times the port vector away from projectPoint (20 units for
                    // a unit vector).
                    Point projectVector = routeChainedItem.Vector * length; //射影位置
                    endAvant = projectPoint + projectVector; //終点座標を射影終点に
                }
            }

            // The span from projectPoint to endAvant is measured along the route port's direction.
            // If it is not positive, endAvant sits at or behind projectPoint, so projectPoint is
            // moved onto endAvant and the hide area collapses to zero length instead of running
            // backwards.
            Point vector = endAvant - projectPoint;
            double components = vector.ComponentsOfVector(routeChainedItem.Vector);
            //前手先端がcitem側の方向にない場合、射影ないとの距離が無くなくなるようにする
            if (components <= 0.0)
            {
                projectPoint = endAvant;
            }

            //既定値答え
            revisedEdgeHideArea = new LineArea
            {
                Type = LineArea.LineType.Hide
            };

            // The segment runs from endAvant to projectPoint on a start edge and the reverse on an
            // end edge; only the orientation differs, not the two points.
            if (isStartEdge)
            {
                revisedEdgeHideArea.S = endAvant;
                revisedEdgeHideArea.E = projectPoint;
            }
            else
            {
                revisedEdgeHideArea.S = projectPoint;
                revisedEdgeHideArea.E = endAvant;
            }
            // The hide area is tagged with the junction entity's ID, and the stop point becomes
            // the new edge point.
            revisedEdgeHideArea.ID = afacilityEntity.ID;
            revisedEdgePoint = endAvant;

            // GC.KeepAlive(this) keeps this instance reachable at least until this call; the same
            // call sits before most returns in this file.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エッジの座標を再計算する。ディフューザボックス用
        /// </summary>
        /// <param name="isStartEdge">始点エッジか</param>
        /// <param name="drawingSurface">図面</param>
        /// <param name="nextNode">参照節</param>
        /// <param name="startPoint">参照ライン始点</param>
        /// <param name="endPoint">参照ライン終点</param>
        /// <param name="revisedEdgePoint">再計算された座標</param>
        private bool ReviceRouteEdgePoint_ForJunction_ToDiffuserBox
        (
            bool isStartEdge,
            IDrawingSurface drawingSurface,
            ContainerNode nextNode,
            Point startPoint,
            Point endPoint,
            ref Point revisedEdgePoint
        )
        {
            //チャンバの場合
            Chamber chamber = FindEntity(nextNode.ID) as Chamber;
            // Returns true only when revisedEdgePoint was set. A chamber is tried first: a chamber
            // that is displayed on this surface returns false, leaving the caller's junction path
            // to handle it. Otherwise the point comes from the diffuser connected to the chamber,
            // and a chamber with no such diffuser also returns false.
            if (chamber != null)
            {
                //単線表示している場合は終了
                if (chamber.IsDisplayChamber(drawingSurface))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                //チャンバの接続ディフューザから求める
                Diffuser chamberDiffuser = chamber.GetConnectedDiffuser() as Diffuser;
                if (chamberDiffuser == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // GetConnectPoint gets the two line ends in swapped order depending on the edge,
                // so its second argument is always the end being revised: (endPoint, startPoint)
                // for a start edge and (startPoint, endPoint) for an end edge.
                if (isStartEdge)
                {
                    Point connectPoint = chamberDiffuser.GetConnectPoint(endPoint, startPoint, drawingSurface);
                    revisedEdgePoint = connectPoint;
                }
                else
                {
                    Point connectPoint = chamberDiffuser.GetConnectPoint(startPoint, endPoint, drawingSurface);
                    revisedEdgePoint = connectPoint;
                }

                GC.KeepAlive(this);
                return true;
            }

            //ディフューザの場合
            Diffuser diffuser = FindEntity(nextNode.ID) as Diffuser;
            // A directly attached diffuser qualifies only for the listed kinds, or as a hood that
            // has single depiction on this surface.
            if (diffuser != null)
            {
                if (diffuser.IsAnemo2() || diffuser.IsPan2() || diffuser.IsRegister2() || diffuser.IsLinear2() ||
                    diffuser.IsSmoke2() ||
                    (
                        diffuser.IsHood() && diffuser.canSingleDepiction(drawingSurface)
                    )
                   )
                {
                    // A qualifying diffuser that is connected to a box gets no point here and
                    // falls through to false.
                    if (diffuser.GetConnectedBox() == null) //ボックスへの接続ならしない
                    {
                        if (isStartEdge)
                        {
                            Point connectPoint = diffuser.GetConnectPoint(endPoint, startPoint, drawingSurface);
                            revisedEdgePoint = connectPoint;
                        }
                        else
                        {
                            Point connectPoint = diffuser.GetConnectPoint(startPoint, endPoint, drawingSurface);
                            revisedEdgePoint = connectPoint;
                        }
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            // Neither a chamber nor a qualifying diffuser was found, so the caller continues with
            // the junction path.
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 経路図形を繋げて領域経路図形のフェークトレンス長を設定する（ベンド計算用）
        /// </summary>
        /// <param name="length">設定するトレンス長</param>
        protected void SetFakedLength(double length)
        {
            // Writes the same faked length to each Pipe in OnLineIDs order and stops right after
            // the first Pipe that is a bend route. Pipes after it keep their values, and entries
            // that are not Pipes are skipped. Example: [pipe A, duct, pipe B (bend), pipe C] sets
            // A and B only.
            for (int i = 0; i < OnLineIDs.Count; ++i)
            {
                Pipe pipe = FindEntity(OnLineIDs[i]) as Pipe;
                if (pipe != null)
                {
                    pipe.SetFakedLength(length);
                    if (pipe.IsPipeBendRoute())
                    {
                        break;
                    }
                }
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 経路図形を繋げて領域経路図形が持つフェークトレンス長を返す（ベンド計算用）
        /// </summary>
        /// <returns>フェークトレンス値</returns>
        protected double GetFakedLength()
        {
            // Returns BendLengthRealLines of the first Pipe found in OnLineIDs, whether or not it
            // is a bend route. Returns 0.0 when the list holds no Pipe.
            for (int i = 0; i < OnLineIDs.Count; ++i)
            {
                Pipe pipe = FindEntity(OnLineIDs[i]) as Pipe;
                if (pipe == null)
                {
                    continue;
                }

                double ret = pipe.BendLengthRealLines;
                GC.KeepAlive(this);
                return ret;
            }

            GC.KeepAlive(this);
            return 0.0;
        }

        /// <summary>
        /// 経路図形を繋げて領域経路図形がフェークトレンス長を保持しているかを返す（ベンド計算用）
        /// </summary>
        /// <returns>true:設定済み</returns>
        protected bool HaveFakedLength()
        {
            // The answer comes from the first bend-route Pipe, unless a second plain Pipe appears
            // before it, in which case the answer is false. Example: [plain P1, bend P2] gives
            // P2's flag. [plain P1, plain P2] gives false. [plain P1] alone gives P1's flag. No
            // Pipe at all gives false.
            bool haveFaked = false;
            int okCount = 0;
            for (int i = 0; i < OnLineIDs.Count; ++i)
            {
                Pipe p = FindEntity(OnLineIDs[i]) as Pipe;
                if (p == null)
                {
                    continue;
                }

                if (p.IsPipeBendRoute())
                {
                    bool ret = p.HaveFakedLength();
                    GC.KeepAlive(this);
                    return ret;
                }

                if (okCount > 0)
                {
                    return false;
                }
                haveFaked = p.HaveFakedLength();
                ++okCount;
            }

            GC.KeepAlive(this);
            return haveFaked;
        }

        /// <summary>
        /// 経路図形がthisに設定された穴のリストをもっているかを返す
        /// </summary>
        /// <param name="viewportID">ビュウポートID</param>
        /// <returns>true:持っている</returns>
        protected bool HaveHideArea(uint viewportID)
        {
            // Returns true as soon as any FacilityEntity on the line has a non-empty hide area
            // list for this viewport. Missing and non-FacilityEntity entries are skipped, and the
            // result is false when none qualify.
            foreach (uint lineID in OnLineIDs)
            {
                DbEntity entity = FindEntity(lineID);
                if (entity == null)
                    continue;
                FacilityEntity line = entity as FacilityEntity;
                if (line == null)
                    continue;
                HideAreaList hideAreaList = GetHideAreaList(line, viewportID);

                if (hideAreaList != null && hideAreaList.Count > 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 始点、終点、ピッチ、オフセットより、分割座標を求める。
        /// 始点、終点、オフセットは始終点ベクトル上で一直線の関係にあること
        /// </summary>
        ///<param name="s">始点</param>
        ///<param name="e">終点</param>
        ///<param name="pitch">ピッチ</param>
        ///<param name="offset">オフセット</param>
        private List<double> DividePitch(double s, double e, double pitch, double offset)
        {
            // Zero pitch gives null. Otherwise the result holds every position equal to offset
            // plus a whole multiple of pitch with s <= position < e, in ascending order when pitch
            // is positive.
            if (pitch == 0.0)
            {
                return null;
            }

            // Reduces offset to its remainder modulo pitch, then shifts a negative remainder into
            // [0, pitch). Example: offset -7 with pitch 5 gives -7 - (-1 * 5) = -2, and then 5 +
            // (-2) = 3.
            offset -= ((int)(offset / pitch)) * pitch;

            if (offset < 0)
            {
                offset = pitch + offset;
            }

            // Shifting both ends by offset puts the grid on multiples of pitch, and the ceiling
            // picks the first multiple at or after ps. Example: s=3, e=20, pitch=5, offset=12
            // reduces the offset to 2, so ps=1, pe=18 and xx starts at 5; the loop then yields 7,
            // 12 and 17.
            double ps = s - offset;
            double pe = e - offset;
            List<double> pitchList = new List<double>();

            //分割開始位置検索
            double xx = System.Math.Ceiling(ps / pitch) * pitch;

            //先に座標が長さを超えている場合は分割値はない
            if (xx >= pe)
            {
                // An empty list, not null, is returned when no grid position falls before e.
                // Example: s=3, e=4, pitch=5, offset=0 gives xx=5, which is not below 4.
                return pitchList;
            }

            while (xx < pe)
            {
                pitchList.Add(xx + offset);
                xx += pitch;
            }

            GC.KeepAlive(this);
            return pitchList;
        }

        /// <summary>
        /// 領域経路図形を取得する
        /// </summary>
        /// <param name="jointID">起点ジョイントID（指定したジョイントIDのシンボルから探す）</param>
        /// <returns>領域経路。ない場合はnull</returns>
        private FacilityEntity GetNearRoute(uint jointID)
        {
            // Searches from jointID's position toward the end of OnLineIDs, then from the same
            // position back toward the start, so the entry at jointID is checked in both passes.
            // Returns the first route found, or null when neither pass finds one.
            int jid = OnLineIDs.IndexOf(jointID);

            for (int i = jid; i < OnLineIDs.Count; ++i)
            {
                FacilityEntity newFacilityEntity = FindEntity(OnLineIDs[i]) as FacilityEntity;

                if (newFacilityEntity != null)
                {
                    if (newFacilityEntity.IsRoute())
                    {
                        GC.KeepAlive(this);
                        return newFacilityEntity;
                    }
                }
            }

            for (int i = jid; i >= 0; --i)
            {
                FacilityEntity newFacilityEntity = FindEntity(OnLineIDs[i]) as FacilityEntity;

                if (newFacilityEntity != null)
                {
                    if (newFacilityEntity.IsRoute())
                    {
                        return newFacilityEntity;
                    }
                }
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 先頭から最初の領域経路図形を取得する
        /// </summary>
        /// <returns>領域経路</returns>
        private FacilityEntity GetFirstRoute()
        {
            // Returns the route nearest the front of OnLineIDs, or null when no entry resolves to
            // a route.
            for (int i = 0; i < OnLineIDs.Count; ++i)
            {
                FacilityEntity newFacilityEntity = FindEntity(OnLineIDs[i]) as FacilityEntity;
                if (newFacilityEntity != null)
                {
                    if (newFacilityEntity.IsRoute())
                    {
                        return newFacilityEntity;
                    }
                }
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 最後から最初に見つかった領域経路図形を取得する
        /// </summary>
        /// <returns>領域経路</returns>
        private FacilityEntity GetLastRoute()
        {
            // Returns the route nearest the back of OnLineIDs, or null when no entry resolves to a
            // route.
            for (int i = OnLineIDs.Count - 1; i >= 0; --i)
            {
                FacilityEntity newFacilityEntity = FindEntity(OnLineIDs[i]) as FacilityEntity;
                if (newFacilityEntity != null)
                {
                    if (newFacilityEntity.IsRoute())
                    {
                        return newFacilityEntity;
                    }
                }
            }

            GC.KeepAlive(this);
            return null;
        }


        /// <summary>
        /// OnLineIDsから端部に存在する図形を排除する
        /// </summary>
        private List<uint> GetOnLineIDsEliminateEdge()
        {
            // Keeps only the stretch of OnLineIDs from the first route to the last route.
            // Non-route entries wait in routeHides and are added only when a later route follows
            // an earlier one, so leading and trailing non-routes are dropped. IDs with no
            // FacilityEntity are dropped everywhere. Example: [A, R1, B, C, R2, D] gives [R1, B,
            // C, R2].
            List<uint> newOnLineIDs = new List<uint>();
            List<uint> routeHides = new List<uint>();

            for (int i = 0; i < OnLineIDs.Count; ++i)
            {
                FacilityEntity newFacilityEntity = FindEntity(OnLineIDs[i]) as FacilityEntity;
                if (newFacilityEntity != null)
                {
                    if (newFacilityEntity.IsRoute())
                    {
                        if (newOnLineIDs.Count > 0)
                        {
                            newOnLineIDs.AddRange(routeHides);
                        }
                        newOnLineIDs.Add(OnLineIDs[i]);
                        routeHides.Clear();
                    }
                    else
                    {
                        routeHides.Add(OnLineIDs[i]);
                    }
                }
            }

            GC.KeepAlive(this);
            return newOnLineIDs;
        }

        /// <summary>
        /// 始点、終点の節リスト情報を取得する
        /// </summary>
        private List<ContainerNode> GetDoubleContainerNodes()
        {
            // Collects the container node of each resolvable FacilityEntity in OnLineIDs order. A
            // null OnLineIDs, or a list with no resolvable entity, gives an empty list.
            List<ContainerNode> containerNodes = new List<ContainerNode>();

            if (OnLineIDs != null)
            {
                foreach (uint id in OnLineIDs)
                {
                    FacilityEntity onLine = FindEntity(id) as FacilityEntity;
                    if (onLine != null)
                    {
                        containerNodes.Add(onLine.GetContainerNode());
                    }
                }
            }

            GC.KeepAlive(this);
            return containerNodes;
        }

        /// <summary>
        /// 回転用線線図を返す
        /// </summary>
        /// <param name="line">回転用単線図</param>
        private bool GetRotateTrackerLine(ref Line line)
        {
            // ls and le select which side of the first and last route nodes gives the joint. The
            // value 1 takes the parent-side main node and 2 takes the branch-side main node. The
            // defaults are 1 for the start and 2 for the end.
            Container container = null;
            short ls = 1;
            short le = 2;
            FacilityEntity firstRoute = GetFirstRoute();
            FacilityEntity lastRoute = GetLastRoute();
            if (firstRoute != null && lastRoute != null)
            {

                // A route whose Vector runs against this line's Vector is reversed, so its sides
                // swap. Example: a first route with a negative component sets ls=2, so the start
                // joint is taken from the branch side instead of the parent side.
                Point onLineVec = Vector;
                if (firstRoute.Vector.ComponentsOfVector(onLineVec) < 0)
                {
                    ls = 2;
                }
                if (lastRoute.Vector.ComponentsOfVector(onLineVec) < 0)
                {
                    le = 1;
                }

                // The container comes from the first route and is passed by ref to both
                // GetContainerNode calls.
                container = firstRoute.GetContainer();
                ContainerNode firstContainerNode = firstRoute.GetContainerNode(ref container);
                ContainerNode lastContainerNode = lastRoute.GetContainerNode(ref container);


                if (firstContainerNode != null && lastContainerNode != null)
                {
                    ContainerNode startContainerNode;
                    ContainerNode endContainerNode;

                    if (ls == 1)
                    {
                        startContainerNode = firstContainerNode.GetMainNodeOfParentSide();
                    }
                    else
                    {
                        startContainerNode = firstContainerNode.GetMainNodeOfBranchSide();
                    }

                    if (le == 1)
                    {
                        endContainerNode = lastContainerNode.GetMainNodeOfParentSide();
                    }
                    else
                    {
                        endContainerNode = lastContainerNode.GetMainNodeOfBranchSide();
                    }

                    // Each end of line is replaced only when its joint node can change parts, by
                    // projecting the joint's origin onto a node line; both projections use
                    // firstContainerNode's movement. The method returns true once both joint nodes
                    // exist, even if neither end changed, and returns false with line untouched
                    // otherwise.
                    if (startContainerNode != null && endContainerNode != null)
                    {
                        if (startContainerNode.Movement.CanChangeParts())
                        {
                            Point startJointPort = startContainerNode.Movement.OrignPoint;
                            Point srtpoint = firstContainerNode.Movement.GetOnLinePoint(startJointPort);
                            line.S = srtpoint;
                        }

                        if (endContainerNode.Movement.CanChangeParts())
                        {
                            Point endJointPort = endContainerNode.Movement.OrignPoint;
                            Point endpoint = firstContainerNode.Movement.GetOnLinePoint(endJointPort);
                            line.E = endpoint;
                        }
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 指定されたキーのチャネルで高さを取得する
        /// </summary>
        /// <param name="key">キー文字列</param>
        /// <param name="isReverseSearch">検索順序。ile:シンボルから、true:シンボルへ</param>
        private double GetHeight(string key, bool isReverseSearch)
        {

            string value = null;

            GetContainerNodeWorkFlag(key);

            // The IDs are copied so that Reverse changes only the search order and leaves
            // OnLineIDs untouched.
            List<uint> newLineIds = new List<uint>();
            foreach (uint lineId in OnLineIDs)
            {
                newLineIds.Add(lineId);
            }

            if (isReverseSearch)
            {
                newLineIds.Reverse();
            }

            foreach (uint lineId in newLineIds)
            {
                FacilityEntity line = FindEntity(lineId) as FacilityEntity;

                // In debug mode, IDs that do not resolve, or routes missing a Start or End port,
                // are logged. This is only logging: the scan goes on, and the test below skips the
                // same entries.
                if (Application.Debug)
                {
                    if (
                        line == null ||
                        (
                            line.IsRoute() && (line.get_ChainedItem(ConnectPort.PortNo.End) == null || line.get_ChainedItem(ConnectPort.PortNo.Start) == null)
                        )
                    )
                    {
                        Application.Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。h(ID =" + lineId + ")");
                    }
                }

                if (line != null && line.IsRoute() && line.get_ChainedItem(ConnectPort.PortNo.End) != null && line.get_ChainedItem(ConnectPort.PortNo.Start) != null)
                {
                    value = null;
                    line.GetParameter(key + "_Flow", ref value);
                    double flow = StringConvert.ToDouble(value);
                    GC.KeepAlive(this);
                    return flow;
                }
            }

            GC.KeepAlive(this);
            return 0.0;
        }

        /// <summary>
        /// チャネルにkeyの高さを設定する
        /// </summary>
        /// <param name="key">キー文字列</param>
        /// <param name="value">高さ値</param>
        /// <param name="isReverseSearch">検索順序。ile:シンボルから、true:シンボルへ</param>
        private void SetHeight(string key, string value, bool isReverseSearch)
        {

            // Same scan as GetHeight. The work flag derived from key is kept for flagging the
            // container after the write.
            ContainerNode.WorkFlag workFlag = GetContainerNodeWorkFlag(key);

            List<uint> newLineIds = new List<uint>();
            foreach (uint lid in OnLineIDs)
            {
                newLineIds.Add(lid);
            }

            if (isReverseSearch)
            {
                newLineIds.Reverse();
            }

            foreach (uint lineId in newLineIds)
            {
                FacilityEntity line = FindEntity(lineId) as FacilityEntity;

                if (Application.Debug)
                {
                    if (
                        line == null ||
                        (
                            line.IsRoute() && (line.get_ChainedItem(ConnectPort.PortNo.End) == null || line.get_ChainedItem(ConnectPort.PortNo.Start) == null)
                        )
                    )
                    {
                        Application.Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。h(ID =" + lineId + ")");
                    }
                }

                if (line != null && line.IsRoute() && line.get_ChainedItem(ConnectPort.PortNo.End) != null && line.get_ChainedItem(ConnectPort.PortNo.Start) != null)
                {
                    // Only the first eligible route in the chosen order is written. Its container,
                    // if found, is then marked for remake with the work flag, and the loop stops.
                    line.SetParameter(key + "_Flow", value);

                    //チャネル数変更時の処理用
                    Container container = FindEntity(line.ContainerID) as Container;
                    container?.SetRemakeFlagContainer(line.ID,workFlag);

                    GC.KeepAlive(this);
                    break;
                }
            }
        }

        /// <summary>
        /// 領域経路端部のChainedItemを返す
        /// </summary>
        /// <returns>小さいおInstance</returns>
        private ChainedItem GetChainedItem1()
        {
            //経路判別値、始点・終点は接続点で判別、回転線による判別は行わない
            for (int i = 0; i < OnLineIDs.Count; ++i)
            {
                // Takes the first route in OnLineIDs that has both ports and returns whichever
                // port comes first along this line's Vector. That is Start when Start-to-End has a
                // positive component along Vector, and End otherwise, including a zero component.
                // Returns null when no route qualifies.
                FacilityEntity facilityEntity = FindEntity(OnLineIDs[i]) as FacilityEntity;

                if (Application.Debug)
                {
                    if (
                        facilityEntity == null ||
                        (
                            facilityEntity.IsRoute() && (facilityEntity.get_ChainedItem(ConnectPort.PortNo.End) == null || facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start) == null)
                        )
                    )
                    {
                        Application.Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。h(ID =" + OnLineIDs[i] + ")");
                    }
                }

                if (facilityEntity != null && facilityEntity.IsRoute() && facilityEntity.get_ChainedItem(ConnectPort.PortNo.End) != null && facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start) != null)
                {
                    Point vector = Vector;
                    Point avant = facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start).Point;
                    Point subvec = facilityEntity.get_ChainedItem(ConnectPort.PortNo.End).Point - avant;

                    if (subvec.ComponentsOfVector(vector) > 0.0)
                    {
                        ChainedItem chainedItem = facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start);
                        GC.KeepAlive(this);
                        return chainedItem;
                    }
                    else
                    {
                        ChainedItem chainedItem = facilityEntity.get_ChainedItem(ConnectPort.PortNo.End);
                        GC.KeepAlive(this);
                        return chainedItem;
                    }
                }
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 領域経路端部のChainedItemを返す
        /// </summary>
        /// <returns>大きいInstance</returns>
        private ChainedItem GetChainedItem2()
        {
            //経路判別値、始点・終点は接続点で判別、回転線による判別は行わない
            for (int i = OnLineIDs.Count - 1; i >= 0; --i)
            {
                // Mirror of GetChainedItem1. It scans from the back and returns the port that
                // comes last along Vector: End when aligned, Start otherwise.
                FacilityEntity facilityEntity = FindEntity(OnLineIDs[i]) as FacilityEntity;

                if (Application.Debug)
                {
                    if (
                        facilityEntity == null ||
                        (
                            facilityEntity.IsRoute() && (facilityEntity.get_ChainedItem(ConnectPort.PortNo.End) == null || facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start) == null)
                        )
                    )
                    {
                        Application.Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。h(ID =" + OnLineIDs[i] + ")");
                    }
                }

                if (facilityEntity != null && facilityEntity.IsRoute() && facilityEntity.get_ChainedItem(ConnectPort.PortNo.End) != null && facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start) != null)
                {
                    Point vector = Vector;
                    Point avant = facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start).Point;
                    Point subvec = facilityEntity.get_ChainedItem(ConnectPort.PortNo.End).Point - avant;

                    if (subvec.ComponentsOfVector(vector) > 0.0)
                    {
                        ChainedItem chainedItem = facilityEntity.get_ChainedItem(ConnectPort.PortNo.End);
                        GC.KeepAlive(this);
                        return chainedItem;
                    }
                    else
                    {
                        ChainedItem chainedItem = facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start);
                        GC.KeepAlive(this);
                        return chainedItem;
                    }
                }
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// チャネルが移動できるか
        /// </summary>
        /// <param name="no">始点・終点を表す番号。1:始点側通常チャネル、2:終点側通常チャネル </param>
        /// <returns>true:線の屈折性がない</returns>
        private bool IsRouteEdgeMove(short no)
        {

            // itemStart and itemEnd are the outer ports of the first and last eligible routes,
            // taken in this line's direction.
            ChainedItem itemStart = GetChainedItem1();//経路端部
            ChainedItem itemEnd = GetChainedItem2();//経路端部

            // Both ports missing gives false. After that, neither port being cell-connect gives
            // false, both being cell-connect gives true, and exactly one being cell-connect leaves
            // the answer to no and the joint scan below.
            if (itemStart == null && itemEnd == null)
            {
                return false;
            }

            //経路まで単線になっている場合は屈折できない
            if (!itemStart.IsCellConnectType() && !itemEnd.IsCellConnectType())
            {
                GC.KeepAlive(this);
                return false;
            }

            //両経路末端が単線ならチャネルはトレースが固定されているので移動できない
            if (itemStart.IsCellConnectType() && itemEnd.IsCellConnectType())
            {
                GC.KeepAlive(this);
                return true;
            }

            // For no 1, the answer is true at once when the end port is cell-connect and the start
            // port's ConnectEnd is set. Otherwise the routes are scanned from last to first.
            if (no == 1)
            {

                //経路側が単線接続点ならチャネルは移動できない
                if (itemEnd.IsCellConnectType() && itemStart.ConnectEnd)
                {
                    GC.KeepAlive(this);
                    return true;
                }

                //終点より後ーチェーンアイテムを調べる
                for (int id = OnLineIDs.Count - 1; id >= 0; --id)
                {
                    // For each route whose node Movement is a route, the joint on the far side is
                    // taken: Branch(0) when the route is aligned with Vector, and Parent when it
                    // is reversed. The first joint whose main node can both change parts and turn
                    // gives true.
                    FacilityEntity facilityEntity = FindEntity(OnLineIDs[id]) as FacilityEntity;

                    if (Application.Debug)
                    {
                        if (
                            facilityEntity == null ||
                            (
                                facilityEntity.IsRoute() && (facilityEntity.get_ChainedItem(ConnectPort.PortNo.End) == null || facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start) == null)
                            )
                        )
                        {
                            Application.Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。e(ID =" + OnLineIDs[id] + ")");
                        }
                    }

                    if (facilityEntity != null && facilityEntity.IsRoute() && facilityEntity.get_ChainedItem(ConnectPort.PortNo.End) != null && facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start) != null)
                    {
                        ContainerNode containerNode = facilityEntity.GetContainerNode();
                        if (containerNode != null && containerNode.Movement.IsRoute())
                        {
                            Point vector = Vector;
                            Point avant = facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start).Point;
                            Point subvec = facilityEntity.get_ChainedItem(ConnectPort.PortNo.End).Point - avant;

                            ContainerNode joinNode;
                            //終点方向側か？
                            if (subvec.ComponentsOfVector(vector) > 0.0)
                            {
                                joinNode = containerNode.get_Branch(0);
                            }
                            else
                            {
                                joinNode = containerNode.Parent;
                            }

                            if (joinNode != null)
                            {
                                joinNode = joinNode.GetMainNode();

                                if (joinNode.Movement.CanChangeParts() && joinNode.Movement.CanTurn())
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                //経路側が単線接続点ならチャネルは移動できない
                if (itemStart.IsCellConnectType() && itemEnd.ConnectEnd)
                {
                    // Mirror for no 2. The port roles are swapped, the scan runs from first to
                    // last, and the joint is Parent when the route is aligned and Branch(0) when
                    // it is reversed.
                    GC.KeepAlive(this);
                    return true;
                }


                //始点より前ースプレッドを調べる
                for (int id = 0; id < OnLineIDs.Count; ++id)
                {
                    FacilityEntity facilityEntity = FindEntity(OnLineIDs[id]) as FacilityEntity;

                    if (Application.Debug)
                    {
                        if (
                            facilityEntity == null ||
                            (
                                facilityEntity.IsRoute() && (facilityEntity.get_ChainedItem(ConnectPort.PortNo.End) == null || facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start) == null)
                            )
                        )
                        {
                            Application.Message.Debug("SingleLine", "OnLineIDsに不正なIDが設定されています。e(ID =" + OnLineIDs[id] + ")");
                        }
                    }

                    if (facilityEntity != null && facilityEntity.IsRoute() && facilityEntity.get_ChainedItem(ConnectPort.PortNo.End) != null && facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start) != null)
                    {
                        ContainerNode containerNode = facilityEntity.GetContainerNode();
                        if (containerNode != null && containerNode.Movement.IsRoute())
                        {
                            Point vector = Vector;
                            Point avant = facilityEntity.get_ChainedItem(ConnectPort.PortNo.Start).Point;
                            Point subvec = facilityEntity.get_ChainedItem(ConnectPort.PortNo.End).Point - avant;

                            ContainerNode joinNode;
                            //終点方向側か？
                            if (subvec.ComponentsOfVector(vector) > 0.0)
                            {
                                joinNode = containerNode.Parent;
                            }
                            else
                            {
                                joinNode = containerNode.get_Branch(0);
                            }

                            if (joinNode != null)
                            {
                                joinNode = joinNode.GetMainNode();

                                if (joinNode.Movement.CanChangeParts() && joinNode.Movement.CanTurn())
                                {
                                    GC.KeepAlive(this);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // No joint in the scan could change parts and turn, so the channel edge is reported as
            // not movable.
            return false;
        }

        /// <summary>
        /// 穴抜のクロスマーク領域を取得
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <param name="clipped">クリッピングされた線か</param>
        /// <param name="primitives">クロスマーク領域を受け取るパリミティブ変数</param>
        private void GetCheckApertureCrossMarkPrimitives(IDrawingSurface drawingSurface, bool clipped, Primitives.Primitives primitives)
        {
            // OnLineIDs must hold at least one ID, since index 0 is read before the count check. A
            // single entity is asked for both ends (true, true). Otherwise the first entity
            // supplies only its start end and the last entity only its end end.
            Primitives.Primitives startPrimitives = null;
            FacilityEntity startEntity = FindEntity(OnLineIDs[0]) as FacilityEntity;
            Primitives.Primitives endPrimitives = null;

            if (OnLineIDs.Count == 1)
            {
                if (startEntity != null)
                {
                    startPrimitives = startEntity.GetCheckApertureCrossMarkPrimitives(drawingSurface, clipped, true, true);
                }
            }
            else
            {
                int end = OnLineIDs.Count - 1;
                FacilityEntity endEntity = FindEntity(OnLineIDs[end]) as FacilityEntity;

                if (startEntity != null)
                {
                    startPrimitives = startEntity.GetCheckApertureCrossMarkPrimitives(drawingSurface, clipped, true, false);
                }

                if (endEntity != null)
                {
                    endPrimitives = endEntity.GetCheckApertureCrossMarkPrimitives(drawingSurface, clipped, false, true);
                }
            }

            // Start keys get the suffix "S" and end keys the suffix "E", so the two sets sit side
            // by side in primitives even when they use the same names.
            if (startPrimitives != null)
            {
                foreach (string key in startPrimitives.Keys)
                {
                    primitives.Add(key + "S", startPrimitives[key]);
                }
            }

            if (endPrimitives != null)
            {
                foreach (string key in endPrimitives.Keys)
                {
                    primitives.Add(key + "E", endPrimitives[key]);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gathers, for each Pipe, its cover-pipe, single and overlap-cross primitives, and for
        /// each Duct only its overlap-cross primitives; other entries add nothing. Each key gets
        /// the entry's position in OnLineIDs appended, so equal names from different lines stay
        /// apart. Example: "Cross" from index 2 is stored as "Cross2".
        /// </summary>
        private void GetCoverAreaPrimitives(IDrawingSurface drawingSurface, bool clipCheck, Primitives.Primitives primitives)
        {
            for (int i = 0; i < OnLineIDs.Count; ++i)
            {
                Pipe pipe = FindEntity(OnLineIDs[i]) as Pipe;
                if (pipe != null)
                {
                    Primitives.Primitives coverPipePrims = pipe.GetPrimitivesCoverPipe(drawingSurface, clipCheck);
                    if (coverPipePrims != null && coverPipePrims.Count > 0)
                    {
                        foreach (string key in coverPipePrims.Keys)
                        {
                            primitives.Add(key + i.ToString(), coverPipePrims[key]);
                        }
                    }
                    Primitives.Primitives singlePrims = pipe.GetPrimitivesSingle(drawingSurface);
                    if (singlePrims != null && singlePrims.Count > 0)
                    {
                        foreach (string key in singlePrims.Keys)
                        {
                            primitives.Add(key + i.ToString(), singlePrims[key]);
                        }
                    }
                    Primitives.Primitives overlapCross = pipe.GetPrimitivesOverLapCross(drawingSurface);
                    if (overlapCross != null && overlapCross.Count > 0)
                    {
                        foreach (string key in overlapCross.Keys)
                        {
                            primitives.Add(key + i.ToString(), overlapCross[key]);
                        }
                    }
                }
                else
                {
                    // Entries that are not Pipes are tried as Ducts. Ducts add only overlap-cross
                    // primitives, under the same index suffix.
                    Duct duct = FindEntity(OnLineIDs[i]) as Duct;
                    if (duct != null)
                    {
                        Primitives.Primitives overlapCross = duct.GetPrimitivesOverLapCross(drawingSurface);
                        if (overlapCross != null && overlapCross.Count > 0)
                        {
                            foreach (string key in overlapCross.Keys)
                            {
                                primitives.Add(key + i.ToString(), overlapCross[key]);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

#endregion
    }
}
