/*
 * Builds one route segment between a start and an end point inside a container, then sets up the
 * state the next segment of continued drawing relies on. SetRoute first rejects zero-length input
 * and obtains the container. It swaps the saved start and end type-change settings and moves the
 * end points onto connector faces. It then builds the point list, picks subset IDs by wiring
 * material and language, and calls CreateContainer. Afterwards it aligns surfaces and insulation,
 * decides whether the earlier end shape type is restored, and snaps the base point to the
 * connected item. It also places size text and corrects external references. Nearly every step
 * reads or rewrites shared fields such as connectID, connectNo, container and the change* shape
 * state. setRouteCount is carried across calls by the caller, so the order of calls matters.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Entities.Facility;
using ValleLia.Commands.Drawing;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Commands;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配管、ダクト、電気管路作成クラス。
    /// </summary>
    public partial class PipingCreate : FacilityCommand
    {
        /// <summary>
        /// 配管、ダクト、電気管路配置データベースのノードを設定する。
        /// </summary>
        /// <param name="s">始点。</param>
        /// <param name="e">終点。</param>
        /// <param name="lastconnectID">継続して配管作成する場合の前回自分のコネクタのエンティティID。</param>
        /// <param name="lastconnectNo">継続して配管作成する場合の前回自分のコネクタ番号。</param>
        /// <param name="sizeOff">サイズ表示を行わないフラグ。</param>
        /// <param name="vector"></param>
        /// <param name="lastSelectedPoint"></param>
        /// <param name="setRouteCount"></param>
        /// <param name="retRoutes">作成されたルートの格納先。</param>
        /// <returns>配管作成した場合にtrue,配管作成しなかった場合にfalse。</returns>
        bool SetRoute(Math.Point s, Math.Point e, uint lastconnectID, short lastconnectNo,
                              bool sizeOff, Math.Point vector, SelectedPoint lastSelectedPoint, ref int setRouteCount, List<ContainerNode> retRoutes)
        {
            // The entity for the current connectID is looked up once here and reused below, even
            // after connectID is changed by later steps; code after those changes looks the entity
            // up again instead.
            FacilityEntity connectEntity = this.FindEntity(this.connectID) as FacilityEntity;
            // A zero-length segment is accepted only when it attaches to a route. Either the
            // current connection differs from the previous connector and is a route, or the
            // current entity is a route and a destination name is set; otherwise nothing is
            // created.
            if (s.IsNear(e))
            {
                /// 最初の座標にルート上の座標を指定した場合は座標不正。
                bool routeConnect = false;
                // Example: lastconnectID 5 and connectID 7, where entity 7 is a route, sets
                // routeConnect and lets a segment with s equal to e go on.
                if (lastconnectID != 0)
                {
                    uint connectorID = this.connectID;
                    if (connectorID != 0 && lastconnectID != connectorID)
                    {
                        // A connectID that no longer resolves to an entity ends the call here with
                        // no route.
                        if (connectEntity == null)
                        {
                            return false;
                        }
                        routeConnect = connectEntity.IsRoute();
                    }
                }
                if (!routeConnect && !(connectEntity != null && connectEntity.IsRoute() == true &&
                    !(string.IsNullOrEmpty(this.destinationInfo.Name))))
                {
                    return false;
                }
            }

            // コンテナを取得。
            this.SetContainer(connectEntity);
            // SetContainer is expected to fill this.container. If it stays null, the call fails
            // before setRouteCount is counted.
            if (this.container == null)
            {
                return false;
            }
            // setRouteCount counts the calls that got this far for the caller. A value above 1
            // marks the second and later lines of a multi-way creation, which switches the error
            // check mode below and skips the back-info record.
            setRouteCount++;

            // Taken when the segment ends on a previous connector other than the current one. The
            // saddle flag of that connector is compared with lastconnectflag, and a change resets
            // lastconnectCount to 0.
            if (lastconnectID != 0 && this.connectID != lastconnectID)
            {   // 接続先がある場合、終点型式変更する
                // The current settings are saved as the start type change only when none is saved
                // yet, so an earlier start setting is not overwritten.
                if (!this.startTypeChangeInfo.Enabled)
                {   // 始点型式変更がされていない場合、設定を始点型式変更に退避する
                    this.BackupTypeChangeInfo(this.startTypeChangeInfo);
                }
                if (this.lastconnectCount == 0)
                {
                    bool elementInDuctFlag;
                    // On the first continued call, lastconnectflag only records the saddle flag of
                    // the end connector.
                    elementInDuctFlag = this.GetSaddleFlag(lastconnectID);
                    this.lastconnectflag = elementInDuctFlag;
                }
                else
                {
                    bool elementInDuctFlag;
                    elementInDuctFlag = this.GetSaddleFlag(lastconnectID);
                    // A different saddle flag than on the previous call resets the count, so the
                    // clearing block below runs again for the new connector.
                    if (this.lastconnectflag != elementInDuctFlag)
                    {
                        this.lastconnectCount = 0;
                        this.lastconnectflag = elementInDuctFlag;
                    }
                }
                // With the count at 0, the change-shape state, the reverse flag, the shape path
                // and type and the duct joint data are cleared, and SetUseSaddle is applied for
                // the end connector. The count then becomes 1, so later calls with an unchanged
                // saddle flag restore the saved end type change instead.
                if (this.lastconnectCount == 0)
                {
                    this.changeShapeType = "";
                    this.changeShapePath = "";
                    this.changeSubsetID = 0;
                    this.changeChainedItems = null;
                    this.reverse = false;

                    this.SetUseSaddle(lastconnectID);
                    this.shapePath = "";
                    this.shapeType = "";
                    this.ductJointData = null;

                    this.lastconnectCount = 1;
                }
                else
                {
                    if (this.endTypeChangeInfo.Enabled)
                    {
                        this.RestoreTypeChangeInfo(this.endTypeChangeInfo); // 終点型式変更を復元
                    }
                }
                // The end type change is disabled after this branch either way, so a restored end
                // setting is applied at most once until it is saved again.
                this.endTypeChangeInfo.Enabled = false;
            }
            else
            {
                // With no previous connector, a pending start type change is swapped in: the
                // current settings are saved as the end type change, and the start setting is
                // restored and then disabled. A nonzero lastconnectID equal to connectID does
                // neither swap.
                if (this.startTypeChangeInfo.Enabled && lastconnectID == 0)
                {   // 始点型式変更がされている場合
                    this.BackupTypeChangeInfo(this.endTypeChangeInfo);  // 現在の設定を終点に退避
                    this.RestoreTypeChangeInfo(this.startTypeChangeInfo);   // 始点型式変更を復元
                    this.startTypeChangeInfo.Enabled = false;
                }
            }

            // arg is built from the current settings and then changed by the steps below before it
            // reaches CreateContainer.
            CreateContainerArg arg = this.GetCreateContainerArg();
            if (setRouteCount > 1)
            {
                // 複線以上の場合
                arg.Error = ErrorChakeMode.DefaultMultiWay;
            }

            // The direction is flattened to the XY plane before use. A result that is near zero or
            // parallel to Z skips all end point snapping and falls back to the direction of the
            // last selected point.
            vector.Z = 0;
            vector.UnitVector();
            arg.VerticalVector = vector;
            if (!vector.IsNear()
                && !vector.IsParallel(Math.Point.ZVector))
            {
                // For a non-parts cell that is not in single-paper display for the current plan
                // viewport, the start moves to the chained item the cell has at s facing against
                // the vector, so the route starts on the real connection point.
                Cell cell = connectEntity as Cell;
                if (cell != null && cell.IsPartsCell() == false)
                {
                    if (cell.SinglePaperMode == false || Application.PlanMode == false
                        || this.CurrentViewport == null || cell.IsSingle(this.CurrentViewport.ViewportID) == false)
                    {
                        /// 始点の接続相手のチェーンアイテムを探して、始点に設定する
                        Math.Point reverseVector = -vector;
                        ChainedItem item = cell.GetChainedItem(s, reverseVector);
                        if (item != null)
                        {
                            s = item.Point;
                        }
                    }
                }
                // The same snapping is applied to the end point through the previous connector's
                // cell, this time looking along the vector itself.
                if (lastconnectID != 0)
                {
                    cell = (this.FindEntity(lastconnectID) as FacilityEntity) as Cell;
                    if (cell != null && cell.IsPartsCell() == false)
                    {
                        if (cell.SinglePaperMode == false || Application.PlanMode == false
                        || this.CurrentViewport == null || cell.IsSingle(this.CurrentViewport.ViewportID) == false)
                        {
                            /// 終点の接続相手のチェーンアイテムを探して、終点に設定する
                            ChainedItem item = cell.GetChainedItem(e, vector);
                            if (item != null)
                            {
                                e = item.Point;
                            }
                        }
                    }
                }
                // For flexible route shapes, a chamber that is not displayed moves the start out
                // along the XY direction from its centre to its connect point. Only X and Y are
                // replaced, so the height of s is kept. Example: centre (0,0) and s (10,0) give
                // direction (1,0), and s moves onto the chamber face along +X.
                if (this.shapeFlexibleRoute)
                {
                    /// ベクトル方向に開始座標をチャンバー面に合わせる
                    Chamber chamber = connectEntity as Chamber;
                    if (chamber != null && chamber.IsDisplayChamber(this.CurrentViewport) == false)
                    {
                        Math.Point center = chamber.GetCenterPoint();
                        Math.Point unitVector = s - center;
                        unitVector = unitVector.UnitVectorXY();
                        // If s lies on the centre in XY, the direction is empty and s is left
                        // unchanged.
                        if (unitVector.IsEmpty() == false)
                        {
                            Math.Point pnt = new Math.Point();
                            Math.Point result = chamber.GetConnectPoint(unitVector, ref pnt);
                            s.X = result.X;
                            s.Y = result.Y;
                        }
                    }
                    // The end point gets the same radial move when the previous connector is a
                    // hidden chamber.
                    if (lastconnectID != 0)
                    {
                        chamber = (this.FindEntity(lastconnectID) as FacilityEntity) as Chamber;
                        if (chamber != null && chamber.IsDisplayChamber(this.CurrentViewport) == false)
                        {
                            Math.Point center = chamber.GetCenterPoint();
                            Math.Point unitVector = e - center;
                            unitVector = unitVector.UnitVectorXY();
                            if (unitVector.IsEmpty() == false)
                            {
                                Math.Point pnt = new Math.Point();
                                Math.Point result = chamber.GetConnectPoint(unitVector, ref pnt);
                                e.X = result.X;
                                e.Y = result.Y;
                            }
                        }
                    }
                }
            }
            else
            {
                // 接続相手がない場合は、最後に指示した点のベクトルを採用する
                if (this.connectID == 0 && lastSelectedPoint != null)
                {
                    // With no connection and a last picked point, that point's vector becomes the
                    // vertical vector. If the point was picked with a normal not parallel to Z in
                    // a viewport whose base axis is X, the X vector is used instead.
                    Math.Point junctionVector = lastSelectedPoint.Vector;
                    if (lastSelectedPoint.Normal.IsParallel(Math.Point.ZVector) == false)
                    {
                        var lscPoint = lastSelectedPoint.Viewport;
                        if (lscPoint != null && lscPoint.BaseAxis == Math.View.Axis.X)
                        {
                            junctionVector = Math.Point.XVector;
                        }
                    }
                    arg.VerticalVector = junctionVector;
                }
            }


            // The three hopper and S-curve flags are reset on every call, so they describe only
            // this segment when surface alignment and the shape-type rules read them later.
            this.addScurveAndHopper = false;
            this.addScurveAndHopperToElbow = false;
            this.addHopperOnly = false;
            FacilityEntity entity1 = this.FindEntity(this.connectID) as FacilityEntity;
            ChainedItem item1;
            short itemNo;
            // Checked only for pipeKind 1 with an existing connected entity. A parallel route
            // whose primitive is hidden gets addHopperOnly when its facing chained item differs in
            // size. A displayed one gets addScurveAndHopper. The elbow flag is set only when
            // continuing to a previous connector.
            if (this.pipeKind == 1 && entity1 != null)
            {   // Ｓカーブ判定
                if (entity1.IsRoute())
                {
                    Math.Point unitVector = e - s;
                    unitVector = unitVector.UnitVector();
                    Math.Point partsVector = entity1.Vector;
                    if (partsVector.IsParallel(unitVector) == true)
                    {   // 平行配置
                        if (entity1.IsDisplayPrimitive() == false)
                        {
                            itemNo = entity1.ChainedItems.FindVector(unitVector);
                            // FindVector returns an item number; values of 0 or below are taken as
                            // no item facing the segment direction.
                            if (itemNo > 0)
                            {
                                item1 = entity1.get_ChainedItem(itemNo);
                                if (item1 != null)
                                {
                                    if (item1.Size.IsEquals(arg.Size, ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings)) == false)
                                    {
                                        this.addHopperOnly = true;
                                    }
                                }
                            }

                        }
                        else
                        {
                            this.addScurveAndHopper = true;
                        }
                        this.addScurveAndHopperToElbow = (lastconnectID == 0 ? false : true);
                    }
                }
                else
                {
                    // A non-route entity with chained items only gets the size check: a facing
                    // item of a different size adds a hopper alone.
                    if (entity1.IsRoute() == false && entity1.ChainedItems != null)
                    {
                        Math.Point unitVector = e - s;
                        unitVector = unitVector.UnitVector();
                        itemNo = entity1.ChainedItems.FindVector(unitVector);
                        if (itemNo > 0)
                        {
                            item1 = entity1.get_ChainedItem(itemNo);
                            if (item1 != null)
                            {
                                if (item1.Size.IsEquals(arg.Size, ValleLia.Entities.FacilityItems.Size.GetSizeTable(this.DocumentSettings)) == false)
                                {
                                    this.addHopperOnly = true;
                                }
                            }
                        }
                    }
                }
            }

            // With NoConnect set or a held last point, the raw start and end are used. Otherwise
            // CorrectConnectPointToEntity fills pa from the connection data. The code below reads
            // pa[0], pa[1] and the last element, so pa must hold at least two points.
            Math.PointArray pa = new Math.PointArray();
            if ((this.conditionPanel != null && this.conditionPanel.NoConnect) || (lastSelectedPoint != null && lastSelectedPoint.Hold))
            {   // 接続しない場合
                pa.Add(s);
                pa.Add(e);
            }
            else
            {
                this.CorrectConnectPointToEntity(s, e, lastSelectedPoint, this.connectID, lastconnectNo, lastconnectID, pa);
            }

            // The slope is applied to the points before they are adjusted onto parts cells.
            SetSlopeToPoint(pa, entity1);

            //--------------------------------------------------------
            // 座標をパーツセル上に設定。
            double distance = s.Z - e.Z;
            itemNo = connectNo;
            // The flag tells the parts-cell adjustment whether the start and end, as adjusted
            // above, lie at the same height. Example: s.Z 3000 and e.Z 3000 give a distance of 0
            // and pass true.
            AdjusPointsforPartsCell(
                pa,
                entity1,        // connectID
                itemNo,         //connectNo,
                this.FindEntity(lastconnectID) as FacilityEntity,
                lastconnectNo,
                Math.Calc.IsNearZero(distance),
                arg
                );
            //--------------------------------------------------------

            //--------------------------------------------------------
            itemNo = connectNo;
            // Girder height and branch point adjustments act on the same point list and arg, with
            // the same pair of connectors.
            SetGirderHeightUpSpBranchPoint(arg, pa, entity1,        // connectID
                itemNo,         //connectNo,
                this.FindEntity(lastconnectID) as FacilityEntity,
                lastconnectNo);
            //--------------------------------------------------------

            if (this.connectID != 0)
            {
                // Only the first segment of pa is tested against the module prohibition. When
                // IsAddProhibitionByModule returns false, the connection is dropped and the
                // container is taken again without an entity. setRouteCount has already been
                // counted even if this fails.
                Math.Point p2 = pa[1];
                Math.Point p1 = pa[0];
                if (Container.IsAddProhibitionByModule(connectEntity, connectNo, p1, p2) == false)
                {
                    this.connectID = 0;
                    this.connectNo = 0;
                    entity1 = null;
                    this.container = null;
                    this.SetContainer(entity1);
                    if (this.container == null)
                    {
                        return false;
                    }
                }
            }

            FacilityEntity entity2;
            string ss1;
            string ss2;
            FacilityEntity ee;
            uint n;
            // create is set by CreateContainer and later marks an electric end that was newly
            // created.
            bool create = false;
            /// 現在の始終点情報を残しておく
            ss1 = this.changeShapeType;
            // The pending change-shape type, subset, chained items and path are kept in ss1, n,
            // tempChainedItems and ss2 before CreateContainer can overwrite them. The replacement
            // rules below compare these earlier values with the new ones.
            n = this.changeSubsetID;
            ChainedItems tempChainedItems = new ChainedItems();
            tempChainedItems.Copy(this.changeChainedItems);
            ss2 = this.changeShapePath;
            // Only the first line of a multi-way creation records the back info: the connection
            // and the base point, vector, viewport and normal as they stood before this segment.
            // An enabled cancel backup supplies the connection instead of the current one.
            if (setRouteCount < 2)
            {
                var ci = this.backupCancelInfo;
                if (ci.Enabled)
                {
                    this.backInfo = new PipingCreateBackInfo(
                    ci.ConnectID, ci.ConnectNo,
                    this.basePoint, this.baseVector, this.trackerViewport,
                    this.basePointNormal);
                }
                else
                {
                    this.backInfo = new PipingCreateBackInfo(
                        this.connectID, this.connectNo,
                        this.basePoint, this.baseVector, this.trackerViewport,
                        this.basePointNormal);
                }
            }
            // basePoint moves to the last corrected point and baseVector takes the direction from
            // s to e. Both are read by the elbow-to-wedge step, the parts recreation check,
            // surface alignment and the next segment.
            this.basePoint = pa[pa.Count-1];
            this.baseVector = e - s;
            this.baseVector = this.baseVector.UnitVector();
            List<uint> subsetConnectIDs = new List<uint>();
            List<uint> subsetConnectIDs2 = null;
            // ElbowToWedge gets the saddle flag only when continuing to a previous connector, and
            // it may rewrite connectID and connectNo through its ref arguments.
            if (arg.TopUseSaddle == true)
            {
                bool saddle;
                if (lastconnectID == 0)
                {
                    saddle = false;
                }
                else
                {
                    saddle = true;
                }
                this.container.ElbowToWedge(this.connectID, this.baseVector, arg, saddle, ref this.connectID, ref this.connectNo);
            }

            // The recreation check uses the connection as it stands after the wedge step, together
            // with the container's current parts subset.
            if (IsDuctPartsToRecreated(this.connectID, this.connectNo, this.baseVector, this.container.CommonAttribute.PartsSubSetID) == true)
            {
                arg.CreatePartsFlag = true;
            }


            // In material mode 8, the parts subset comes from the panel's wiring material. If no
            // cable pipe subset is found (0), it is derived from the container's current subset
            // instead.
            if (this.materialMode == 8)
            {   // 電気の場合における配線材料に合わせたサブセットID
                uint retSubsetID = this.FindElCablePipeSubset(this.panel.WiringMaterial, null);
                if (retSubsetID == 0)
                {
                    retSubsetID = this.container.CommonAttribute.PartsSubSetID;
                    retSubsetID = this.GetCableSubSetByWiringMaterial(this.panel.WiringMaterial, retSubsetID);
                }
                this.container.CommonAttribute.PartsSubSetID = retSubsetID;
            }

            // 接続相手のサブセットの言語に合わせてサブセットを変更する
            if (this.materialMode > 1)
            {
                // Both ends are looked up again because connectID may have changed. The language
                // starts as the application default, is overridden by the start entity's subset
                // language, and takes the end entity's language only when the start has no subset.
                // Example: start subset 0 and end subset 42 with a known language use the end's
                // language.
                entity1 = this.FindEntity(connectID) as FacilityEntity;
                entity2 = this.FindEntity(lastconnectID) as FacilityEntity;
                uint subsetID;
                var languageType = Application.SpotPartsTreeLanguage;
                uint connectSubsetID = 0;
                if (entity1 != null)
                {
                    connectSubsetID = entity1.GetPartsSubSetID();
                    if (connectSubsetID != 0)
                    {
                        SpotPartsTreeLanguage tl = SpotPartsTreeLanguage.None;
                        if (this.GetSubSetLanguageType(connectSubsetID, ref tl) == true)
                        {
                            languageType = tl;
                        }
                    }
                }
                if (entity2 != null)
                {
                    subsetID = entity2.GetPartsSubSetID();
                    if (subsetID != 0 && connectSubsetID == 0)
                    {
                        SpotPartsTreeLanguage tl = SpotPartsTreeLanguage.None;
                        if (this.GetSubSetLanguageType(subsetID, ref tl) == true)
                        {
                            languageType = tl;
                        }
                    }
                }

                subsetID = this.GetElectricitySubSetByLanguage(languageType, this.container.CommonAttribute.PartsSubSetID);
                // A result of 0 from the language lookup leaves the container's subset unchanged.
                if (subsetID != 0)
                {
                    this.container.CommonAttribute.PartsSubSetID = subsetID;
                }

                SpotPartsTreeLanguage changeLanguage = SpotPartsTreeLanguage.None;
                // End entities not in any container (ContainerID 0) are switched to the language
                // of the final subset, so both sides match the new route.
                if (this.GetSubSetLanguageType(this.container.CommonAttribute.PartsSubSetID, ref changeLanguage) == true)
                {
                    if (entity1 != null && entity1.ContainerID == 0)
                    {
                        entity1.ChangeLanguagePartsID(changeLanguage);
                    }
                    if (entity2 != null && entity2.ContainerID == 0)
                    {
                        entity2.ChangeLanguagePartsID(changeLanguage);
                    }
                }
            }

            // The connection may be redirected by the point list. The ID returned next is passed
            // on as oldConnectID to the insulation and surface alignment steps.
            this.container.ReplaceConnectIDAndNo(pa, ref this.connectID, ref this.connectNo);
            uint oldConnectID = this.container.GetEntity_NonDisplayPipeDelete(this.connectID, this.connectNo);

            List<ContainerNode> wayRoutes = null;
            // With wire management saving on, a list is made so CreateContainer can fill it and
            // SetElectricWireManagementInfos can read it.
            if (this.panel.IsWireManagementSave == true)
            {
                if (retRoutes == null)
                {
                    retRoutes = new List<ContainerNode>();
                }
            }
            // Only piping (material mode 0) collects the created routes, which SetSlopeToText
            // reads afterwards; other modes pass null.
            if (this.materialMode == 0)
            {   // 配管の場合、作成されたルートを取得する
                wayRoutes = new List<ContainerNode>();
            }

            // The insulation setting is taken from the entity being replaced. The insulation
            // joints at both ends are swapped to routes here and handed back to
            // SetInsulationPanelByAfter after creation.
            this.SetInsulationPanelByBefor(this.connectID, oldConnectID, this.container.CommonAttribute);
            var insulationList = this.ReplaceInsulationEntityJointToRoute(oldConnectID);
            var lastInsulationList = this.ReplaceInsulationEntityJointToRoute(lastconnectID);

            // Substitute entities for external references are gathered for both ends. If there are
            // any, the new route is not added to the canvas, and after a successful creation they
            // are used to correct the connection and are deleted.
            var esEntites = this.GetExternalReferenceSubstituteEntity(this.connectID);
            esEntites.Add(this.GetExternalReferenceSubstituteEntity(lastconnectID));
            if (esEntites.Count > 0)
            {
                // 外部参照の代替エンティティがある場合は、キャンバスに追加しない
                arg.AddCanvas = false;
            }
            // The common attribute is cloned before creation, so the insulation step afterwards
            // can compare it with the shape after creation.
            var beforeShapeCI = this.container.CommonAttribute.Clone();
            // CreateContainer builds the routes from pa and may update connectID, connectNo,
            // exchangeNode, create and changeChainedItems. It may also fill subsetConnectIDs,
            // wayRoutes and retRoutes. Failure ends the call with false.
            if (this.container.CreateContainer(
                    arg, pa, 
                    ref this.connectID, ref this.connectNo, 
                    lastconnectID, lastconnectNo, subsetConnectIDs, ref exchangeNode, ref create,
                    ref this.changeChainedItems,
                    subsetConnectIDs2, wayRoutes, retRoutes) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Post-processing runs only when the resulting nodes are not stand-alone; otherwise
            // the call returns false at the end.
            if (this.container.Nodes != null && this.container.Nodes.IsStandAlone() == false)
            {
                if (this.panel.IsWireManagementSave == true)
                {
                    this.SetElectricWireManagementInfos(retRoutes);
                }
                // Surfaces are aligned using the alignment and offset from arg, the exchanged
                // node, the segment direction and both the new and the replaced connection.
                this.container.EqualSurfaceContainerByPipingCreate(
                arg.AlignmentH, arg.OffsetLength,
                exchangeNode, baseVector,
                this.connectID, oldConnectID, this.addHopperOnly);

                this.SetInsulationPanelByAfter(insulationList, lastInsulationList, exchangeNode, beforeShapeCI);

                #region 角度配置など
                if (this.materialMode == 0)
                {
                    uint chkCntID = this.connectID;
                    this.SetSlopeToText(angleSettingPanel.SlopeText, chkCntID, wayRoutes);
                }
                // In plan mode for material modes 0 and 1, a same-height continuation keeps the
                // previous connector for later use.
                if (Application.PlanMode && this.materialMode < 2 && lastconnectID != 0
                    && arg.SameHeight == true)
                {
                    keepLastConnectID = lastconnectID;
                }
                #endregion
                #region パーツ配置の置換修正検査
                // pFlag becomes the return value. The local pointsVector holds the previous
                // direction when an earlier shape type was pending and a horizontal direction was
                // stored; otherwise it holds the current one. The field then takes the current
                // direction unless that is vertical.
                bool pFlag = true;
                Math.Point pointsVector;
                pointsVector = baseVector;
                if (string.IsNullOrEmpty(ss1) == false && this.pointsVector.IsEmptyXY() == false)
                {
                    pointsVector = this.pointsVector;
                }
                if (this.baseVector.IsEmptyXY() == false)
                {
                    this.pointsVector = this.baseVector;
                }

                // The change state is cleared and refilled from the exchanged node. ss0 holds the
                // shape type the node's entity reports, which can differ from the node's movement
                // type.
                this.changeShapeType = "";
                this.changeSubsetID = 0;
                this.changeShapePath = "";
                this.changeVertical = false;
                this.changeQuestion = false;
                this.elAddRoute = false;
                if (exchangeNode != null)
                {
                    this.changeShapeType = exchangeNode.Movement.ShapeType;
                    string ss0 = this.changeShapeType;

                    this.changeSubsetID = exchangeNode.PartsSubSetID;
                    uint tempSubSetID = this.changeSubsetID;
                    // noPanelSubsetID records the exchanged subset only when it differs from the
                    // panel's subset; a match clears it to 0.
                    if (tempSubSetID != this.panel.PartsSubSetID)
                    {
                        this.noPanelSubsetID = tempSubSetID;
                    }
                    else
                    {
                        this.noPanelSubsetID = 0;
                    }
                    entity2 = container.FindFacilityEntity(exchangeNode);
                    if (entity2 !=null)
                    {
                        ss0 = entity2.GetShapeType(exchangeNode);
                        // Chained items are copied from the entity only when CreateContainer left
                        // none.
                        if (this.changeChainedItems == null)
                        {
                            this.changeChainedItems = new ChainedItems();
                            this.changeChainedItems.Copy(entity2.ChainedItems);
                        }
                        this.changeQuestion = entity2.IsQuestionParts();
                        this.changeShapePath = entity2.PartsFolderFullID;
                        // A vertical electric chained item sets changeVertical, except on a
                        // rectangular joint whose type starts with "T-90". Otherwise an electric
                        // entity that was newly created sets elAddRoute.
                        if (entity2.ChainedItems.GetVerticalElChainedItem() != null)
                        {
                            if (entity2.IsRectJoint() == false || this.changeShapeType.StartsWith("T-90") == false)
                            {
                                this.changeVertical = true;
                            }
                        }
                        else if (entity2.IsElectric() && create)
                        {
                            this.elAddRoute = true;
                        }
                    }

                    // For material mode 1, the "(D)" and "(U)" markers are removed from both new
                    // types, so the prefix comparisons below ignore them.
                    if (materialMode == 1)
                    {
                        this.changeShapeType = this.changeShapeType.Replace("(D)", "");
                        ss0 = ss0.Replace("(D)", "");
                        this.changeShapeType = this.changeShapeType.Replace("(U)", "");
                        ss0 = ss0.Replace("(U)", "");
                    }

                    Application.Message.Debug("DbMessage", "SetRoute 3 = old"
                    + ss1 + " , " + n + " , " + ss2
                    + " : new " + this.changeShapeType + " , " + this.changeSubsetID + " , " + this.changeShapePath + " :" + ss0
                        );

                    // A changeable end shape with no earlier type makes the call return false.
                    // Otherwise the earlier subset n is restored, and the rules below decide
                    // whether the earlier type, path and chained items are restored as well.
                    if (exchangeNode.Movement.CanChangeParts() == true)
                    {   // 終点のシェイプが変更可能かどうか
                        if (string.IsNullOrEmpty(ss1) == true)
                        {
                            pFlag = false;
                        }
                        else
                        {
                            this.changeSubsetID = n;
                            // Same type and path as before: the type is only refined to ss0 when
                            // both start with the same letter. Example: new type "L-90" and ss0
                            // "L-45" share "L", so ss0 is taken.
                            if (ss1 == this.changeShapeType && ss2 == this.changeShapePath)
                            {   // 初期登録と現在が同じ場合
                                if (string.IsNullOrEmpty(ss0) == false)
                                {
                                    if (this.changeShapeType.StartsWith(ss0.Substring(0, 1)))
                                    {
                                        this.changeShapeType = ss0;
                                    }
                                }
                            }
                            else if (
                                ss1 == this.changeShapeType &&
                                pointsVector.IsNear(this.pointsVector) == true)
                            {
                                this.changeShapeType = ss1;
                                ChainedItems ci = new ChainedItems();
                                this.changeChainedItems = ci;
                                ci.Copy(tempChainedItems);
                                this.changeShapePath = ss2;
                            }
                            else if (
                                (ss1.StartsWith("T") || ss1.StartsWith("X")) &&    //配置元の型状
                                (this.changeShapeType == "C" || this.changeShapeType.StartsWith("S"))
                                )
                            {
                                string tempShapeType = null;
                                string tempPartsPath = null;
                                this.LoadTypePath(this.changeSubsetID, ss1, ss2, ref tempShapeType, ref tempPartsPath, null);
                                if (string.IsNullOrEmpty(tempPartsPath) == false && string.IsNullOrEmpty(tempShapeType) == false
                                    && tempShapeType.StartsWith("B"))
                                {
                                    this.changeShapeType = ss1;
                                    ChainedItems ci = new ChainedItems();
                                    this.changeChainedItems = ci;
                                    ci.Copy(tempChainedItems);
                                    this.changeShapePath = ss2;
                                }
                                else if (ss1.StartsWith("T-90") == false && pipeKind == 4)
                                {
                                    this.changeShapeType = ss1;
                                    ChainedItems ci = new ChainedItems();
                                    this.changeChainedItems = ci;
                                    ci.Copy(tempChainedItems);
                                    this.changeShapePath = ss2;
                                }
                            }
                            else if (ss1.StartsWith("L") && this.changeShapeType.StartsWith("S") )
                            {
                                string tempShapeType = null;
                                string tempPartsPath = null;
                                this.LoadTypePath(this.changeSubsetID, ss1, ss2, ref tempShapeType, ref tempPartsPath, null);
                                if (tempShapeType.StartsWith("S"))
                                {
                                    FacilityEntity tmpAxis = this.FindEntity(this.connectID) as FacilityEntity;
                                    if (tmpAxis == null)
                                    {
                                        tmpAxis = this.FindEntity(lastconnectID) as FacilityEntity;
                                    }
                                    if (tmpAxis != null)
                                    {
                                        if (tmpAxis.IsRoute() == true && this.addScurveAndHopper == true)
                                        {
                                            this.changeShapeType = ss1;
                                            ChainedItems ci = new ChainedItems();
                                            this.changeChainedItems = ci;
                                            ci.Copy(tempChainedItems);
                                            this.changeShapePath = ss2;
                                        }
                                    }
                                }
                            }
                            else if (PartsID.GetElRackFittingElbowPartsID().FolderFullID == ss2 && ss1.StartsWith("L") && ss0.StartsWith("L") )
                            {
                                this.changeShapeType = ss1;
                                ChainedItems ci = new ChainedItems();
                                this.changeChainedItems = ci;
                                ci.Copy(tempChainedItems);
                                this.changeShapePath = ss2;
                            }
                            else
                            {
                                // Otherwise the earlier type is replaceable when it equals ss0 or
                                // matches one of the listed prefix pairs. For flexible movements,
                                // it is also replaceable when it starts with ss0, or when it is
                                // "L-45" against an L type with TDC or flange duct parts. An
                                // unreplaceable type clears the type and makes the call return
                                // false.
                                bool replaceable = true;
                                if (ss1 != ss0)
                                {
                                    if (ss1.StartsWith("T") && ss0.StartsWith("B"))
                                    {
                                    }
                                    else if (ss1.StartsWith("B") && (ss0.StartsWith("T") || ss0.StartsWith("B")))
                                    {
                                    }
                                    else if (ss1.StartsWith("C") && (ss0.StartsWith("S") || ss0.StartsWith("L")))
                                    {
                                    }
                                    else if (ss1.StartsWith("S") && (ss0.StartsWith("S") || ss0.StartsWith("L")))
                                    {
                                    }
                                    else if (ss1 == "L-90" && ss0 == "T-90")
                                    {
                                    }
                                    else if (ss1 == "L-45" && ss0 == "T-45")
                                    {
                                    }
                                    else
                                    {
                                        replaceable = false;
                                        if (this.exchangeNode.Movement.IsFlexible())
                                        {
                                            if (ss1.StartsWith(ss0))
                                            {
                                                replaceable = true;
                                            }
                                            else if (ss1 == "L-45" && ss0.StartsWith("L"))
                                            {
                                                PartsID pd = new PartsID(ss2);
                                                if (pd.IsTdcDuctParts() || pd.IsFlangeDuctParts())
                                                {
                                                    replaceable = true;
                                                }
                                            }
                                        }
                                        if (replaceable == false)
                                        {
                                            pFlag = false;
                                            this.changeShapeType = "";
                                        }
                                    }
                                }
                                // The plan type and path for the earlier shape are loaded under
                                // the earlier subset with their own settings and adjusted for
                                // caps. The earlier shape is restored only when the current path
                                // equals the plan path and the current type starts with the plan
                                // type. Without a plan path, the type falls back to ss0 on a
                                // first-letter match.
                                if (replaceable)
                                {
                                    string planShapeType = null;
                                    string planPartsPath = null;
                                    SettingsProvider planSettings = new SettingsProvider();
                                    this.LoadTypePath(n, ss1, ss2, ref planShapeType, ref planPartsPath, planSettings);
                                    this.GetContextPlanCapPath(ss1, ref planPartsPath, planSettings);
                                    if (string.IsNullOrEmpty(planPartsPath) == false)
                                    {
                                        if (materialMode == 1)
                                        {
                                            // Because && binds tighter than ||, the cardboard bump
                                            // folder case applies even outside plan mode. An empty
                                            // or T-collar current path then takes the plan path.
                                            if (Application.PlanMode && PartsID.IsRectDuctBumpFolderPartsID(new PartsID(planPartsPath))
                                                || PartsID.IsDuctCardboardRectBumpFolderPartsID(new PartsID(planPartsPath)))
                                            {
                                                PartsID currentPartsID = new PartsID(this.changeShapePath);
                                                if (currentPartsID.IsEmpty() || currentPartsID.IsDuctTCollarFolder())
                                                {
                                                    this.changeShapePath = planPartsPath;
                                                }
                                            }
                                        }
                                        // In plan mode for piping, an L shape planned as a
                                        // free-angle T keeps the current path, so the equality
                                        // test below can still pass.
                                        if (Application.PlanMode && materialMode == 0 && this.changeShapePath != planPartsPath)
                                        {
                                            if (this.changeShapeType.StartsWith(planShapeType) || this.changeShapeType == planShapeType)
                                            {
                                                if (ss1.StartsWith("L") && planShapeType.StartsWith("T")
                                                    && PartsID.IsFreeAnglePipeTFolder(new PartsID(planPartsPath)))
                                                {
                                                    planPartsPath = this.changeShapePath;
                                                }
                                            }
                                        }
                                        if (this.changeShapePath == planPartsPath
                                            && (this.changeShapeType.StartsWith(planShapeType) || this.changeShapeType == planShapeType))
                                        {
                                            // Outside plan mode for ducts, an earlier B shape
                                            // matched to "T-90" or "T-45" is renamed "B-90" or
                                            // "B-45" before it is restored.
                                            if (materialMode == 1 && Application.PlanMode == false && ss1.StartsWith("B") && ss0.StartsWith("T"))
                                            {
                                                if (ss0 == "T-90")
                                                {
                                                    ss1 = "B-90";
                                                }
                                                else if (ss0 == "T-45")
                                                {
                                                    ss1 = "B-45";
                                                }
                                            }
                                            this.changeShapeType = ss1;
                                            ChainedItems ci = new ChainedItems();
                                            this.changeChainedItems = ci;
                                            ci.Copy(tempChainedItems);
                                            this.changeShapePath = ss2;
                                        }
                                    }
                                    else if (string.IsNullOrEmpty(ss0) == false && this.changeShapeType.StartsWith(ss0.Substring(0, 1)))
                                    {
                                        this.changeShapeType = ss0;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An end shape that cannot change parts is always set to type "C".
                    this.changeShapeType = "C";
                }
                #endregion
                #region 終点位置の修正とサイズ表示
                // Looked up again because creation may have changed connectID. Unless in temp mode
                // or drawing to a destination, basePoint moves to the connected chained item and
                // is lowered by its vertical offset. Example: item Z 3000 with offset Z 100 gives
                // 2900, which also becomes the panel height.
                entity1 = FindEntity(connectID) as FacilityEntity;

                if (entity1 != null && tempMode == false && this.destinationInfo.Enabled == false)
                {   // 継続作図時に接続先の位置に修正
                    ChainedItem item = entity1.get_ChainedItem(connectNo);
                    if (item != null)
                    {
                        this.basePoint = item.Point;
                        Math.Point centerVector = Container.GetOffsetVectorV(Math.Point.Empty, item.Vector, item, this.settingPanel.VerticalAlignment);
                        /// 接続先の高さに合わせる
                        double z2 = this.basePoint.Z - centerVector.Z;
                        this.basePoint.Z = z2;
                        this.SetPanelHeight(z2);
                        this.heightCoercionUpdateFlag = true;
                    }
                }


                // n now holds the link ID of any size text still present, so it can be reused. The
                // layout and viewport come from the last selected point, else from keepPoint, else
                // from the current ones.
                if (!sizeOff && this.displayPanel.SizeText)
                {   // サイズ表示を行う。
                    n = 0;
                    if (this.textEntity != null)
                    {   // 前のサイズ表示が残っている場合は、そのリンクIDを使う
                        n = this.textEntity.LinkID;
                    }
                    Layout layout = this.CurrentLayout;
                    Viewport viewport = this.CurrentViewport;
                    if (this.selectPoint.Count > 0)
                    {
                        if (this.selectPoint[this.selectPoint.Count - 1].Layout != null)
                        {
                            layout = this.selectPoint[this.selectPoint.Count - 1].Layout;
                        }
                        if (this.selectPoint[this.selectPoint.Count - 1].Viewport != null)
                        {
                            viewport = this.selectPoint[this.selectPoint.Count - 1].Viewport;
                        }
                    }
                    else if (this.keepPoint != null)
                    {
                        var tempLayout = this.keepPoint.Layout;
                        if (tempLayout != null)
                        {
                            layout = tempLayout;
                        }
                        Viewport tempViewport = this.keepPoint.Viewport;
                        if (tempViewport != null)
                        {
                            viewport = tempViewport;
                        }
                    }
                    bool isNear = false;
                    bool sizeTextCreated = false;
                    uint id = connectID;
                    // The route IDs among subsetConnectIDs are scanned, and the last route found
                    // becomes id. If any of them is not a route, the list is cleared so a single
                    // text is made from id.
                    if (subsetConnectIDs != null)
                    {
                        if (subsetConnectIDs.Count > 0)
                        {
                            uint id2 = 0;
                            foreach (uint id3 in subsetConnectIDs)
                            {
                                ee = FindEntity(id3) as FacilityEntity;
                                if (ee != null)
                                {
                                    if (ee.IsRoute() == false)
                                    {
                                        id2 = id3;
                                    }
                                    else
                                    {
                                        id = id3;
                                    }
                                }
                            }
                            if (id2 != 0)
                            {
                                subsetConnectIDs.Clear();
                            }
                        }
                        if (subsetConnectIDs.Count > 0)
                        {
                            // One size text is made per remaining ID. n is zeroed after the first
                            // text, so only the first can reuse the earlier link.
                            foreach (uint id3 in subsetConnectIDs)
                            {
                                id = id3;
                                uint indicateRouteID = this.GetSizeTextRouteID(id, container, this.CurrentViewport);
                                DbEntity dbEntity = null;
                                this.container.FindStraightRouteCenter(ref indicateRouteID, n, ref isNear, ref dbEntity);
                                this.textEntity = null;
                                n = 0;
                                if (dbEntity != null)
                                {
                                    this.textEntity = dbEntity as RouteInfomationText;
                                }
                                this.textEntity = this.CreateSizeText(indicateRouteID, layout, viewport, this.textEntity);
                                this.textFlag = true;
                            }
                            sizeTextCreated = true;
                        }
                    }
                    // A single text is made for id. An existing text is dropped when the previous
                    // call used the per-subset path and no straight line was found, or when it is
                    // not the tentative text of this route.
                    if (sizeTextCreated == false && id != 0)
                    {
                        uint indicateRouteID = id;
                        DbEntity conn = null;
                        this.container.FindStraightRouteCenter(ref indicateRouteID, n, ref isNear, ref conn);
                        if (conn != null)
                        {
                            this.textEntity = conn as RouteInfomationText;
                        }

                        if (this.textFlag)
                        {
                            if (isNear == false)
                            { /// 直線ラインがない場合は、既存情報を使わない
                                this.textEntity = null;
                            }
                        }
                        if (this.textEntity != null)
                        {
                            if (this.textEntity.IsRouteCreateTentative(indicateRouteID) == false)
                            {   // 既存のテキストが作図中のものでない場合は使わない
                                this.textEntity = null;
                            }
                        }
                        this.textEntity = this.CreateSizeText(indicateRouteID, layout, viewport, this.textEntity);
                        this.textFlag = false;
                    }
                }
                #endregion

                // The external reference correction runs only when the shape check passed; then
                // the substitutes are deleted.
                if (pFlag && esEntites != null && IsExternalReferenceSubstituteEntity(esEntites) == true)
                {   // 外部参照の代替エンティティがある場合は、外部参照に合わせて接続を補正し、代替エンティティを削除する
                    this.container.ConnectionCorrectionForExternalReferences(esEntites);
                    this.DeleteEntities(esEntites, DeleteMode.Auto);
                }

                // True means the route was created and its end shape kept. False covers a rejected
                // shape, even though the route exists.
                return pFlag;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
        }
    }
}
