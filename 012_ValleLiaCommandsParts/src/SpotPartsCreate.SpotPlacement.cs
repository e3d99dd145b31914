/*
 * Places a spot part on the connection point picked by cmdSelectedPoint and aligns it, and builds
 * the panel message and tooltip text for the part being placed. SpotEntity gets the container and
 * base entity through GetSpotContainer. Junction parts go straight to AddSpotJunction. Other parts
 * may first move to a vertical route node in plan views, then get a connect point number before
 * AddRouteContainer and AddSpotParts insert them. The entity the container returns replaces
 * fEntity and may be dropped, rotated or swapped for a neighbour; parameters from createArg are
 * copied onto it and MoveSpotPartsAlignment shifts it by an offset computed in the connect node's
 * frame. SpotEntity also writes createArg.SpotPoint, IsChangeSize, IsSpot and IsSpotConnect, plus
 * addSpotError and reverseAirVolume. SetMsgText and UpdateToolTipText read fEntity, or the
 * machine-number base entity while the parts-code point is the active selection item.
 */
using System;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// スポット部材を作成するコマンドクラス
    /// </summary>
    public partial class SpotPartsCreate : Command
    {
        /// <summary>
        /// Spot placement for callers that do not ask whether a size fit should be tried (the
        /// design symbol edit).
        /// </summary>
        protected bool SpotEntity()
        {
            // The overload reports whether a size fit may be tried; this wrapper throws that flag
            // away.
            bool isTryFixSize = false;
            return SpotEntity(ref isTryFixSize);
        }

        /// <summary>
        /// 部材をスポット配置する処理
        /// <para>選択点の部材に接続して部材を配置し、位置合わせを行う</para>
        /// </summary>
        /// <param name="isTryFixSize">サイズ適応を試みるかどうかの出力値</param>
        /// <returns>配置に成功した場合はtrue、失敗した場合はfalse</returns>
        protected bool SpotEntity(ref bool isTryFixSize)
        {
            Container temp = null;
            ValleLia.Entities.Facility.FacilityEntity DBaseEnt;
            // Starts as true and is cleared only where a proxy or chip node lacks two non-route
            // neighbours, so every earlier return leaves it true.
            isTryFixSize = true;
            // With no fEntity or no selected point, the method falls through to return false
            // without touching createArg.
            if (fEntity != null)
            {
                //スポット処理
                if (cmdSelectedPoint != null)
                {
                    temp = null;
                    DBaseEnt = null;
                    // GetSpotContainer fills temp and DBaseEnt by reference; everything below
                    // assumes both are set.
                    if (GetSpotContainer(cmdSelectedPoint, ref temp, ref DBaseEnt) == false)
                    {
                        return false;
                    }
                    string shapeType = fEntity.GetPropertyValue("形状タイプ");
                    string motionType = fEntity.GetPropertyValue("動作タイプ");
                    // Junction parts skip route insertion entirely. The type tests compare exact
                    // runtime types, so only Chamber and Cell themselves are excluded, not types
                    // derived from them. Poly headers and design symbols also fall through to the
                    // general path.
                    if (shapeType == "J" || motionType == "Junction")
                    {
                        if (typeof(ValleLia.Entities.Facility.Chamber) != fEntity.GetType() && typeof(ValleLia.Entities.Facility.Cell) != fEntity.GetType())
                        {
                            if (!fEntity.IsPolyHeader() && !fEntity.IsDesignSymbol())
                            {
                                Point offsetPoint, spotOffsetPoint = Point.Empty;
                                // The index wraps with modulo: with AlignmentIndex 5 and three
                                // items, item 2 is used. The offset is measured from the part's
                                // base point and stays Empty when there are no items.
                                SpotCreateAlignmentItem[] alignmentItems = fEntity.GetAlignmentItems(null, createArg.SpotInfo.AlignmentKey, createArg.AlignmentHeight);
                                if (alignmentItems != null && 1 <= alignmentItems.Length)
                                {
                                    offsetPoint = alignmentItems[(createArg.AlignmentIndex % alignmentItems.Length)].Point;
                                    offsetPoint -= fEntity.BasePoint;
                                    spotOffsetPoint = offsetPoint;
                                }
                                // The junction result decides the outcome directly; IsSpotConnect
                                // is set only when AddSpotJunction succeeds.
                                if (temp.AddSpotJunction(DBaseEnt.ID, fEntity, cmdSelectedPoint.Viewport, createArg.SpotPoint, spotOffsetPoint) == true)
                                {
                                    createArg.IsSpotConnect = true;
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    //形状タイプBのジョイントはサイズ調整する
                    if (createArg.IsChangeSize == false && shapeType.StartsWith("B"))
                    {
                        if (typeof(ValleLia.Entities.Facility.Joint) == fEntity.GetType())
                        {
                            createArg.IsChangeSize = true;
                        }
                    }


                    // The connect number encoded in parentheses in the picked property name is
                    // kept as a fallback for connectNo further down.
                    short connectNoPrev = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(cmdSelectedPoint.PropertyName, 0));

                    // Only in a view looking along Z, with a route as base and no automatic
                    // height, is the base redirected to a vertical route node.
                    if (!createArg.IsAutoHeight && cmdSelectedPoint.Viewport != null)
                    {
                        Point viewNormal = Point.ZVector;
                        if (cmdSelectedPoint.Viewport.Normal.IsParallel(viewNormal) && DBaseEnt.IsRoute())
                        {
                            ValleLia.Entities.Facility.ContainerNode searchNode = null;
                            // In design symbol mode a symbol node is searched first. A node ID of
                            // 0 keeps the current base ID. When the entity is found, the old
                            // connect number no longer applies, so it is reset and the spot point
                            // snaps to the node's origin.
                            if (IsDesignSymbolMode())
                            {
                                searchNode = temp.GetDesignSymbolTypeCNode(DBaseEnt, fEntity, createArg.SpotPoint);
                                if (searchNode != null)
                                {
                                    uint DRouteMainID = DBaseEnt.ID;
                                    if (searchNode.ID != 0)
                                    {
                                        DRouteMainID = searchNode.ID;
                                    }
                                    ValleLia.Entities.Facility.FacilityEntity DEnt = FindEntity(DRouteMainID) as ValleLia.Entities.Facility.FacilityEntity;
                                    if (DEnt != null)
                                    {
                                        DBaseEnt = DEnt;
                                        connectNoPrev = 0;
                                        createArg.SpotPoint = searchNode.Movement.OrignPoint;
                                    }
                                }
                            }
                            // Runs only when the symbol search found nothing; a found node whose
                            // entity lookup failed still skips this search.
                            if (searchNode == null)
                            {
                                uint DRouteMainID = DBaseEnt.ID;
                                ValleLia.Entities.Facility.ContainerNode DRouteNode = null;
                                // GetVerticalRouteNode may rewrite DRouteMainID, and 0 means no
                                // main entity was identified, which the two branches below handle.
                                if (temp.Nodes != null && temp.GetVerticalRouteNode(ref DRouteMainID, createArg.SpotPoint, true, ref DRouteNode))
                                {
                                    // For an "S" shape in design symbol mode with no main ID, the
                                    // route node itself becomes the base and the spot point moves
                                    // to the middle of its line.
                                    if (IsDesignSymbolMode() && DRouteNode != null && DRouteNode.Movement.IsRoute() && DRouteMainID == 0 && shapeType == "S") {
                                        DRouteMainID = DRouteNode.ID; // ルートの中点に配置する
                                        Line DLow = DRouteNode.Movement.GetLine();
                                        createArg.SpotPoint = DLow.Middle;
                                    }
                                    // For a "C" shape outside design symbol mode, a zero ID is
                                    // resolved by trimming the vertical route. Otherwise the spot
                                    // point is projected onto the lower line, and landing on the
                                    // lower or upper end moves the base to the main node on the
                                    // parent or branch side. The upper test runs second, so it
                                    // wins when both ends match.
                                    if (IsDesignSymbolMode() == false && DRouteNode != null && DRouteNode.Movement.IsRoute() && shapeType == "C") {
                                        if (DRouteMainID == 0) {
                                            temp.VerticalRouteTrimContainer(DRouteNode, createArg.SpotPoint, ref DRouteMainID);
                                        } else {
                                            Line line = DRouteNode.Movement.GetLowerVectorLine();
                                            Point point = line.Project(createArg.SpotPoint);
                                            if (DRouteNode.Movement.IsOnLowerPoint(point) == true && DRouteNode.GetMainNodeOfParentSide().ID != 0) {
                                                DRouteMainID = DRouteNode.GetMainNodeOfParentSide().ID;
                                            }
                                            if (DRouteNode.Movement.IsOnUpperPoint(point) == true && DRouteNode.GetMainNodeOfBranchSide().ID != 0) {
                                                 DRouteMainID = DRouteNode.GetMainNodeOfBranchSide().ID;
                                            }
                                        }
                                    }
                                    // Whichever ID was chosen, the connect number from the
                                    // original pick is dropped; a missing entity ends placement
                                    // with false.
                                    DBaseEnt = FindEntity(DRouteMainID) as ValleLia.Entities.Facility.FacilityEntity;
                                    connectNoPrev = 0;
                                    if (DBaseEnt == null)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    //高さパネルの基準高さに合わせる
                    if (heightPanel != null && cmdSelectedPoint.Viewport != null)
                    {
                        Point viewNormal = Point.ZVector;
                        if (!cmdSelectedPoint.Viewport.Normal.IsParallel(viewNormal) && fEntity.IsPipe_Cell())
                        {
                            Point offsetZ = new Point(0, 0, heightPanel.BaseHeight - fEntity.BasePoint.Z);
                            fEntity.BasePoint = fEntity.BasePoint + offsetZ;
                            createArg.SpotPoint += offsetZ;
                        }
                    }

                    //接続点番号を決める
                    short connectNo = 0;
                    if (!string.IsNullOrEmpty(cmdSelectedPoint.SearchPropertyName))
                    {
                        ValleLia.Entities.FacilityItems.ChainedItem chained = null;
                        ValleLia.Entities.Facility.FacilityEntity DPrevBaseEnt = DBaseEnt;
                        // GetChainedItem may swap DBaseEnt for a non-route base, so the original
                        // is saved to restore it.
                        if (!DBaseEnt.IsRoute())
                        {
                            chained = GetChainedItem(cmdSelectedPoint, ref DBaseEnt);
                        }
                        connectNo = DBaseEnt.GetConnectPointNo(cmdSelectedPoint.SearchPropertyName);
                        // The swapped entity is kept only when its lookup gave 0 and the chained
                        // item is a connect end, whose number is then used. In every other case
                        // DBaseEnt goes back to the saved entity, even when connectNo came from
                        // the swapped one.
                        if (connectNo == 0 && chained != null && chained.ConnectEnd)
                        {
                            connectNo = chained.No;
                        }
                        else
                        {
                            DBaseEnt = DPrevBaseEnt;
                        }
                        // As a last resort, the number from the picked property name is used, but
                        // only if it is a connect end of the base; otherwise connectNo stays 0.
                        if (connectNo == 0)
                        {
                            connectNo = connectNoPrev;
                            if (connectNoPrev != 0)
                            {
                                if (DBaseEnt.IsConnectEnd(connectNoPrev) == true)
                                {
                                    connectNo = connectNoPrev;
                                }
                                else
                                {
                                    connectNo = 0;
                                }
                            }
                        }
                    }

                    // A failed size-type check, or both base and part being sprinklers, clears
                    // IsSpot and returns false.
                    if (Container.IsConnectSizeType(DBaseEnt, connectNo, fEntity))
                    {
                        if (!DBaseEnt.IsPipe_Sprinkler() || !fEntity.IsPipe_Sprinkler())
                        {

                            // From here fEntity means the entity the container places, while
                            // branchEnt keeps the part being inserted.
                            ValleLia.Entities.Facility.FacilityEntity branchEnt = fEntity;
                            fEntity = null;
                            if (DBaseEnt != null)
                            {
                                createArg.RouteVector = DBaseEnt.Vector;
                            }
                            string error = null;
                            // A route search happens only when a height panel exists and is not in
                            // automatic height mode; skipID is 1 exactly when size change is off
                            // and is passed on as that boolean.
                            bool routeSearch = heightPanel != null && heightPanel.IsAutoHeight == false;
                            uint skipID = createArg.IsChangeSize == false ? 1u : 0u;
                            // AddRouteContainer may move SpotPoint and set error; the returned ID
                            // selects the route entity below, and 0 is handled as failure.
                            uint DTempRouteID = temp.AddRouteContainer(DBaseEnt, connectNo, branchEnt, (skipID == 1), routeSearch, cmdSelectedPoint.Viewport, ref createArg.SpotPoint, ref error);
                            // When the returned ID is the non-route base itself, its design symbol
                            // is cleared.
                            if (DBaseEnt != null && !DBaseEnt.IsRoute() && DBaseEnt.ID == DTempRouteID)
                            {
                                DBaseEnt.ClearDesignSymbol();
                            }
                            // The spot is a joint unless the route ID is the base's own ID and the
                            // base is a route; AddSpotParts may still change this by reference.
                            bool isSpotJoint = DBaseEnt.ID == DTempRouteID && DBaseEnt.IsRoute() ? false : true;
                            DBaseEnt = FindEntity(DTempRouteID) as ValleLia.Entities.Facility.FacilityEntity;
                            // A zero ID, a missing entity or a container without nodes ends in the
                            // else branch, which keeps any error text in addSpotError.
                            if (DBaseEnt != null && DTempRouteID != 0 && temp.Nodes != null)
                            {
                                Point basePoint = Point.Empty;
                                ValleLia.Entities.Facility.ContainerNode connectNode = null;
                                bool isDefSameLighting = false;
                                ValleLia.Entities.Facility.ContainerNode proxyNode = null;
                                // Captures the requested parts ID before AddSpotParts, so the
                                // returned entity can be checked against it.
                                ValleLia.Tools.PartsID temppartsId = createArg.PartsItem.PartsID;
                                // Outputs the connect node, a base point used for the route
                                // offset, the joint flag, and whether the part matched an existing
                                // lighting definition.
                                ValleLia.Entities.Facility.FacilityEntity tempfEntity = temp.AddSpotParts(DTempRouteID, branchEnt, cmdSelectedPoint.Viewport, createArg.SpotPoint, createArg.IsChangeSize == false, createArg.IsConnectMode, ref connectNode, ref basePoint, ref isSpotJoint, ref isDefSameLighting);

                                {
                                    fEntity = tempfEntity;
                                    // When the node is neither proxy nor chip, a returned entity
                                    // outside the requested ElRack joint folder is dropped if it
                                    // has no folder ID, lies in a different folder or is a
                                    // question part.
                                    if (fEntity != null && ((connectNode == null) || (connectNode.Movement.IsProxy() == false && connectNode.Movement.IsChip() == false))) {
                                        if (temppartsId.IsEqualFolderElRackJoint(fEntity.PartsID) == false) {
                                            if (string.IsNullOrEmpty(fEntity.PartsFolderFullID) || temppartsId.IsEqualFolder(fEntity.PartsID) == false || fEntity.IsQuestionParts()) {
                                                fEntity = null;
                                                connectNode = null;
                                            }
                                        }
                                    }
                                }

                                //単線記号モードでは向きを回転補正する
                                if (fEntity != null && IsDesignSymbolMode())
                                {
                                    Point lowNormal = cmdSelectedPoint.Viewport.Normal;
                                    Point pipeNormal = branchEnt.Vector;
                                    Matrix toPlane = Matrix.ToPlane(branchEnt.Normal, pipeNormal);
                                    lowNormal *= toPlane;
                                    Point beamNormal = fEntity.Vector;
                                    Matrix fromPlane = Matrix.FromPlane(fEntity.Normal, beamNormal);
                                    lowNormal *= fromPlane;
                                    if (!Point.IsParallel(lowNormal, cmdSelectedPoint.Viewport.Normal, 15))
                                    {
                                        // Rotation is possible only when the part's axis is
                                        // perpendicular to the view normal; any other orientation
                                        // drops the part.
                                        if (fEntity.Vector.IsVertical(cmdSelectedPoint.Viewport.Normal))
                                        {
                                            RotateArg DRotateArg = new RotateArg();
                                            Point entityNormal = fEntity.Normal;
                                            Matrix entityPlane = Matrix.ToPlane(fEntity.Vector, entityNormal);
                                            Point viewOnEntity = cmdSelectedPoint.Viewport.Normal * entityPlane;
                                            Point normalOnEntity = fEntity.Normal * entityPlane;
                                            double viewAngleOnEntity = viewOnEntity.AngleXY();
                                            // Each angle is the view normal's XY angle minus the
                                            // own normal's XY angle inside a frame. The part is
                                            // turned about its axis through its base point by the
                                            // difference between its frame's angle and branchEnt's
                                            // frame's angle.
                                            double revisedAngle = viewAngleOnEntity - normalOnEntity.AngleXY();
                                            Point branchNormal = branchEnt.Normal;
                                            Matrix branchPlane = Matrix.ToPlane(branchEnt.Vector, branchNormal);
                                            Point viewOnBranch = cmdSelectedPoint.Viewport.Normal * branchPlane;
                                            Point normalOnBranch = branchEnt.Normal * branchPlane;
                                            double viewAngleOnBranch = viewOnBranch.AngleXY();
                                            double angle = viewAngleOnBranch - normalOnBranch.AngleXY();
                                            DRotateArg.BasePoint = fEntity.BasePoint;
                                            DRotateArg.RotateMatrix = Matrix.RotationV(fEntity.Vector, revisedAngle - angle);
                                            DbEntities DTemp = new DbEntities();
                                            DTemp.Add(fEntity);
                                            temp.RotateContainer(DTemp, DRotateArg);
                                            // If the rotation deleted the entity, it is treated as
                                            // not placed.
                                            if (fEntity.IsStatusDelete)
                                            {
                                                fEntity = null;
                                                connectNode = null;
                                            }
                                        }
                                        else
                                        {
                                            fEntity = null;
                                            connectNode = null;
                                        }
                                    }
                                }
                                if (connectNode != null)
                                {
                                    // For a proxy or chip node the real part is one of its
                                    // neighbours, so fEntity is cleared until a neighbour is
                                    // chosen.
                                    if (connectNode.Movement.IsProxy() == true || connectNode.Movement.IsChip())
                                    {
                                        proxyNode = connectNode;
                                        fEntity = null;
                                        if (connectNode.get_Node(0) != null && connectNode.get_Node(0).ID != 0 && !connectNode.get_Node(0).Movement.IsRoute())
                                        {
                                            if (connectNode.get_Node(1) != null && connectNode.get_Node(1).ID != 0 && !connectNode.get_Node(1).Movement.IsRoute())
                                            {
                                                // Of two non-route neighbours, the one whose vector
                                                // has the larger component along the branch vector
                                                // is taken: components 0.9 and 0.1 pick index 0.
                                                int nearIndex = (branchEnt.Vector.ComponentsOfVector(connectNode.get_Node(0).Movement.Vector) > branchEnt.Vector.ComponentsOfVector(connectNode.get_Node(1).Movement.Vector)) ? 0 : 1;
                                                connectNode = connectNode.get_Node(nearIndex);
                                                ValleLia.Entities.Facility.FacilityEntity DE = FindEntity(connectNode.ID) as ValleLia.Entities.Facility.FacilityEntity;
                                                fEntity = DE;
                                                if (DE != null)
                                                {
                                                    // A question part is not accepted as the neighbour.
                                                    if (DE.IsQuestionParts())
                                                    {
                                                        fEntity = null;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without a usable second neighbour no part is
                                                // chosen, and the caller is told not to try a size
                                                // fit.
                                                isTryFixSize = false;
                                            }
                                        }
                                        else
                                        {
                                            isTryFixSize = false;
                                        }
                                        // For design symbols, each non-route neighbour of the
                                        // proxy node gets the symbol's name as its name property.
                                        if (branchEnt.IsDesignSymbol()) {
                                            for (int i = 0; i < 2; i++) {
                                                if (proxyNode.get_Node(i) != null && proxyNode.get_Node(i).ID != 0 && !proxyNode.get_Node(i).Movement.IsRoute()) {
                                                    ValleLia.Entities.Facility.FacilityEntity DE = FindEntity(proxyNode.get_Node(i).ID) as ValleLia.Entities.Facility.FacilityEntity;
                                                    if (DE != null) {
                                                        string keyName = "名称";
                                                        DE.SetPropertyValue(keyName, branchEnt.DesignSymbolName);
                                                    }
                                                }
                                            }
                                        }
                                        // Dropping both nodes sends control to the else branch
                                        // below, which then returns false.
                                        if (fEntity == null)
                                        {
                                            connectNode = null;
                                            proxyNode = null;
                                        }
                                    }
                                }
                                if (fEntity != null)
                                {
                                    // A part was kept, so the spot counts as connected.
                                    createArg.IsSpotConnect = true;

                                    // Parameters carry over only outside the parts cell dialog,
                                    // for parametric or rotated requests, within the same original
                                    // folder and when the placed item is not "default".
                                    if (!Arg.IsPartsCellDlg) {
                                        SpotPartsCreateArg spotPartsCreateArg = createArg;
                                        if (spotPartsCreateArg.IsParametric || spotPartsCreateArg.IsPartsRotate) {
                                            SettingsProvider tempParameters = spotPartsCreateArg.Parameter;
                                            if (temppartsId.IsEqualFolder_Original(fEntity.PartsID)) {
                                                string d = "default";
                                                if (fEntity.PartsID.ItemID != d) {
                                                    d = fEntity.PartsID.ItemID;
                                                    // If the placed item differs from the requested one,
                                                    // each requested key takes the value previously
                                                    // stored under "Prm." plus the key for the placed
                                                    // part, defaulting to the part's current value.
                                                    // Otherwise the requested parameters are copied when
                                                    // there are any.
                                                    if (temppartsId.ItemID != d) {
                                                        SettingsProvider spotPartsParameters = fEntity.GetSpotPartsParameters();
                                                        foreach (string key in tempParameters.Keys) {
                                                            string target = "Prm.";
                                                            spotPartsParameters[key] = Arg.GetPreviousValue(fEntity.PartsID.FullID, target + key, spotPartsParameters[key]);
                                                        }
                                                        fEntity.SetSpotPartsParameters(spotPartsParameters, false);
                                                    } else {
                                                        if (tempParameters != null && 0 < tempParameters.Count) {
                                                            fEntity.SetSpotPartsParameters(tempParameters, false);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Machine dialog requests copy chained items, the properties
                                    // cache and the parts codes onto the placed entity.
                                    if (Arg.IsMachineDlg)
                                    {
                                        var chainedItems = createArg.ChainedItems;
                                        if (chainedItems != null)
                                        {
                                            foreach (string key in chainedItems.Keys)
                                            {
                                                fEntity.SetParameter(key, createArg.ChainedItems[key]);
                                            }
                                        }
                                    }
                                    if (Arg.IsMachineDlg)
                                    {
                                        var properties = createArg.Properties;
                                        if (properties != null)
                                        {
                                            fEntity.SetPropertiesCache(properties);
                                        }
                                    }
                                    if (Arg.IsMachineDlg)
                                    {
                                        fEntity.PartsCode = createArg.PartsCode;
                                        fEntity.PartsSubCode = createArg.PartsSubCode;
                                    }

                                    // DMoveAlign starts as the part's alignment offset in its own
                                    // frame and ends as the move used for alignment.
                                    Point DMoveAlign = GetAlignmentPoint(fEntity);
                                    // For an exact AirVolume whose reverse display disagrees with
                                    // its purpose's flow direction, the offset is mirrored along
                                    // the part's vector. A component of 50 subtracts Vector times
                                    // 100, and reverseAirVolume records the flip.
                                    if (fEntity.GetType() == typeof(AirVolume))
                                    {
                                        Purpose purpose = fEntity.GetPurpose();
                                        if (purpose != null)
                                        {
                                            if (fEntity.ReverseFlowDirectionDisplay != purpose.IsFlowReverse())
                                            {
                                                double len = DMoveAlign.ComponentsOfVector(fEntity.Vector);
                                                Point offset = fEntity.Vector * len * 2.0;
                                                DMoveAlign -= offset;
                                                reverseAirVolume = true;
                                            }
                                        }
                                        // With the shape parameter defaulting to "Rect", a part
                                        // with both chained ends present but not both rectangular
                                        // takes its spiral circle type from the CAV or VAV
                                        // setting, default true.
                                        if (createArg.Parameter.GetString("形状", "Rect") == "Rect")
                                        {
                                            var ci1 = fEntity.get_ChainedItem(1);
                                            var ci2 = fEntity.get_ChainedItem(2);
                                            if (ci1 != null && ci2 != null)
                                            {
                                                if (!(ci1.Size.IsRectDuctCategory() && ci2.Size.IsRectDuctCategory()))
                                                {
                                                    AirVolume air = fEntity as AirVolume;
                                                    string keyName = "Cmd.Parts.SpotParts.ダクト[部材].スパイラルダクト部材.VAVCircleType";
                                                    if (air.IsCAV()) { keyName = "Cmd.Parts.SpotParts.ダクト[部材].スパイラルダクト部材.CAVCircleType"; }
                                                    air.IsSpiralDuctCircleType = Parameters.GetBoolean(keyName, true);
                                                }
                                            }
                                        }
                                    }
                                    // Re-expresses the offset from the part's frame into the
                                    // connect node's frame.
                                    Matrix newMatrix = Matrix.FromPlane(fEntity.Normal, fEntity.Vector);
                                    DMoveAlign *= newMatrix;
                                    newMatrix = Matrix.ToPlane(connectNode.Movement.Normal, connectNode.Movement.Vector);
                                    DMoveAlign *= newMatrix;
                                    Point separation = Point.Empty;
                                    bool isRouteAlignment = true;
                                    // Outside connect mode, route alignment is off unless the spot
                                    // is not a joint, the placed entity is not branchEnt and its
                                    // shape is not "J".
                                    if (!createArg.IsConnectMode)
                                    {
                                        if (!(isSpotJoint == false && fEntity.ID != branchEnt.ID && fEntity.PartsShapeType != "J"))
                                        {
                                            isRouteAlignment = false;
                                            // A connecting duct separates by the offset's
                                            // projection on the base route vector.
                                            if (fEntity.IsConnectingDuct()) {
                                                Point branchVector = DBaseEnt.Vector;
                                                separation = Line.Project(Point.Empty, branchVector, DMoveAlign);
                                            }
                                            //チャンバの場合は接続ルートの方向でオフセットする
                                            else if (typeof(ValleLia.Entities.Facility.Chamber) == fEntity.GetType() && connectNode.NodeCount == 1 && connectNode.GetRouteNode(0) != null)
                                            {
                                                ValleLia.Entities.Facility.FacilityEntity DChamberBaseEnt = FindEntity(connectNode.GetRouteNode(0).ID) as ValleLia.Entities.Facility.FacilityEntity;
                                                if (DChamberBaseEnt != null && DChamberBaseEnt.IsRoute())
                                                {
                                                    Point chamberVec = DChamberBaseEnt.get_ChainedItem(2).Point - DChamberBaseEnt.get_ChainedItem(1).Point;
                                                    if (DChamberBaseEnt.Vector.IsSameDirection(chamberVec))
                                                    {
                                                        chamberVec = Point.Empty;
                                                    }
                                                    else if (connectNode.GetRouteNode(0).GetPortNo(connectNode) == 2)
                                                    {
                                                        chamberVec = -chamberVec;
                                                    }
                                                    separation = chamberVec;
                                                }
                                            }
                                        }
                                    }
                                    if (isRouteAlignment)
                                    {
                                        // On a proxy node a non-zero offset is discarded. With the
                                        // PackingBaseCenter setting off, the move instead brings
                                        // chained item 2 onto the proxy origin. A near-zero offset
                                        // gives the proxy origin minus the base point.
                                        if (proxyNode != null)
                                        {
                                            if (DMoveAlign.IsNear() == false)
                                            {
                                                DMoveAlign = Point.Empty;
                                                string key9 = "PackingBaseCenter";

                                                if (Settings.GetBoolean(key9, true) == false && fEntity.get_ChainedItem(2) != null)
                                                {
                                                    DMoveAlign = proxyNode.Movement.OrignPoint - fEntity.get_ChainedItem(2).Point;
                                                }
                                            }
                                            else
                                            {
                                                Point separation9 = fEntity.BasePoint - DMoveAlign;
                                                DMoveAlign = proxyNode.Movement.OrignPoint - separation9;
                                            }
                                        }
                                        {
                                            //ルート方向への移動量を求める
                                            Point gap = DBaseEnt.Vector;
                                            // Only the part of the move along the base route
                                            // matters. A near-zero base point uses the whole
                                            // projection; a projection of length 120 against a
                                            // base point of length 80 uses their difference;
                                            // otherwise separation is left as is.
                                            Point reach = Line.Project(Point.Empty, gap, DMoveAlign);
                                            if (reach.IsNear() == false)
                                            {
                                                if (basePoint.IsNear())
                                                {
                                                    separation = reach;
                                                }
                                                else if (reach.Length() > basePoint.Length())
                                                {
                                                    separation = reach - basePoint;
                                                }
                                            }
                                        }
                                        // For an edge "S(H)" node that can change parts but cannot
                                        // turn, a chained item numbered 2 is pulled onto the
                                        // route's lower line.
                                        if (connectNode.IsEdgeNode() && connectNode.Movement.CanChangeParts() && !connectNode.Movement.CanTurn())
                                        {
                                            string key_type = "S(H)";
                                            if (connectNode.ShapeType == key_type)
                                            {
                                                ValleLia.Entities.Facility.ContainerNode routeNode = connectNode.GetRouteNode(0);
                                                short portNo = (short)connectNode.GetPortNo(connectNode.get_Node(0));
                                                ValleLia.Entities.FacilityItems.ChainedItem chained = fEntity.get_ChainedItem(portNo);
                                                if (chained != null && chained.No == 2 && routeNode != null)
                                                {
                                                    Line route = routeNode.Movement.GetLowerVectorLine();
                                                    Point prjPoint = route.Project(chained.Point) - chained.Point;
                                                    separation += prjPoint;
                                                }
                                            }
                                        }
                                    }
                                    string overLapKey = "StaticSettings.Facility.NgOverLap";
                                    // The setting defaults to true and is forced true for spot
                                    // joints; a matching lighting definition is checked last, so
                                    // it forces false.
                                    bool ngOverLap = base.DrawingSettings.GetBoolean(overLapKey, true);
                                    if (isSpotJoint == true)
                                    {
                                        ngOverLap = true;
                                    }
                                    if (isDefSameLighting == true)
                                    {
                                        ngOverLap = false;
                                    }
                                    {
                                        temp.MoveSpotPartsAlignment(fEntity, connectNode, separation, ngOverLap, cmdSelectedPoint.Viewport);
                                    }

                                    // Returns false, with the part placed and branchEnt not
                                    // deleted, when size change is off, not both parts are Notch,
                                    // a fix size is valid and the parts IDs differ; isTryFixSize
                                    // tells the caller a size fit may follow.
                                    if (createArg.IsChangeSize == false && !(DBaseEnt != null && DBaseEnt.IsEqualsPartsData("動作タイプ", "Notch") && branchEnt.IsEqualsPartsData("動作タイプ", "Notch") == true) && temp.IsValidSpotPartsFixSize(fEntity, branchEnt) == true && branchEnt.PartsID.IsEqual(fEntity.PartsID) == false)
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                                else
                                {
                                    // With no part kept, a non-route neighbour on node 0 becomes
                                    // fEntity and placement still succeeds; without one it returns
                                    // false.
                                    if (connectNode != null && connectNode.get_Node(0) != null && connectNode.get_Node(0).Movement.IsRoute() == false && connectNode.get_Node(0).ID != 0)
                                    {
                                        {
                                            if (fEntity == null && connectNode != null && connectNode.get_Node(0) != null && connectNode.get_Node(0).Movement.IsRoute() == false && connectNode.get_Node(0).ID != 0)
                                            {
                                                fEntity = FindEntity(connectNode.get_Node(0).ID) as ValleLia.Entities.Facility.FacilityEntity;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                                // Both success paths delete branchEnt, since the container now
                                // holds the placed part; GC.KeepAlive keeps this command object
                                // alive until this point.
                                branchEnt.Delete();
                                GC.KeepAlive(this);
                                return true;
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(error))
                                {
                                    addSpotError = error;
                                }
                                return false;
                            }
                        }
                        else
                        {
                            createArg.IsSpot = false;
                            return false;
                        }
                    }
                    else
                    {
                        createArg.IsSpot = false;
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// パネルに表示するメッセージテキストを設定する
        /// <para>単線記号の場合は指定されたメッセージ、それ以外は部材名を表示する</para>
        /// </summary>
        protected void SetMsgText()
        {
            // While the parts-code point is the active selection item, the message names the base
            // entity for machine-number linked creation instead of fEntity.
            ValleLia.Entities.Facility.FacilityEntity msgEntity = fEntity;
            if (SelectItem == cmdSelectPartsCodePoint)
            {
                msgEntity = GetBaseEntityForMachineNumberLinkedCreate();
            }
            if (msgEntity != null)
            {
                // For the two single-line symbol trees, an explicit panel message takes priority;
                // otherwise the entity's appellation is shown.
                if (Arg.SelectTreeDialog.Name == "単線記号[部材]" || Arg.SelectTreeDialog.Name == "電気単線記号[部材]")
                {
                    if (!string.IsNullOrEmpty(createArg.PanelMsgText))
                    {
                        panel.MsgText = createArg.PanelMsgText;
                    }
                    else
                    {
                        panel.MsgText = msgEntity.Appellation;
                    }
                }
                else
                {
                    panel.MsgText = msgEntity.Appellation;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 選択された部材のツールチップテキストを更新する
        /// </summary>
        /// <param name="tempItem">現在のマウスポインタ位置情報</param>
        protected void UpdateToolTipText(SelectedPoint tempItem)
        {
            // The tooltip entity is chosen in the same way as in SetMsgText.
            ValleLia.Entities.Facility.FacilityEntity tipEntity = fEntity;
            if (SelectItem == cmdSelectPartsCodePoint)
            {
                tipEntity = GetBaseEntityForMachineNumberLinkedCreate();
            }
            if (tipEntity != null)
            {
                string toolTipText = GetTooltipText(tipEntity, tempItem);
                // A non-empty room name is appended on its own line.
                if (!string.IsNullOrEmpty(toolTipRoomName))
                {
                    toolTipText = toolTipText + "\n";
                    toolTipText = toolTipText + toolTipRoomName;
                }
                // The text goes to whichever selection point is active; the base and general
                // points keep their tooltip unchanged when they hide height.
                if (cmdSelectPartsCodePoint == SelectItem)
                {
                    cmdSelectPartsCodePoint.ToolTipText = toolTipText;
                }
                else if (cmdSelectBasePoint == SelectItem)
                {
                    if (!cmdSelectBasePoint.HideHeightOfToolTip)
                    {
                        cmdSelectBasePoint.ToolTipText = toolTipText;
                    }
                }
                else
                {
                    if (!cmdSelectPoint.HideHeightOfToolTip)
                    {
                        cmdSelectPoint.ToolTipText = toolTipText;
                    }
                }
            }
        }

        /// <summary>
        /// 部材のツールチップテキストを構築する
        /// <para>位置情報と高さ情報を含む文字列を返す</para>
        /// </summary>
        /// <param name="fEntity">対象の設備部材エンティティ</param>
        /// <param name="tempItem">現在のマウスポインタ位置情報</param>
        /// <returns>ツールチップ表示用の文字列</returns>
        protected string GetTooltipText(ValleLia.Entities.Facility.FacilityEntity fEntity, SelectedPoint tempItem)
        {
            // The parameter fEntity hides the field, so the text describes the entity passed in;
            // it is empty when there is no point and no height.
            string Comment = "";
            //基準線からの位置情報
            if (tempItem != null)
            {
                Viewport m_Viewport = tempItem.Viewport;
                if (m_Viewport != null)
                {
                    // The position line needs both a point and its viewport, whose ID picks the
                    // base line list.
                    Comment = Comment + base.get_ArchiBaseLineList(m_Viewport.ID).GetPositionText(tempItem.Point, 2) + "\n";
                }
            }

            //高さ情報
            if (HeightPanel != null)
            {
                // With a height panel, the entity's floor and its height from that floor are
                // shown.
                Comment += StringConvert.ToStringFromHeight(fEntity.BaseFloor, fEntity.HeightFromBaseFloor);
            }
            else
            {
                Point basePoint = fEntity.BasePoint;
                double Height = basePoint.Z;
                string AttributeValue = "";
                // Without one, panel height type 1 uses the BottomHeight parameter when present;
                // otherwise Z is revised against the floor height setting before Calc.Round with
                // 1.
                if (createArg.SpotInfo.PanelTypeHeight == 1 && fEntity.GetParameter("BottomHeight", ref AttributeValue))
                {
                    Height = StringConvert.ToDouble(AttributeValue);
                }
                else
                {
                    Height = base.FloorHeightSetting.GetReviceHeightFromFloor(Height, fEntity.BaseFloorName);
                }
                Height = Calc.Round(Height, 1);
                Comment += StringConvert.ToStringFromHeight(fEntity.BaseFloorName, Height);
            }
            GC.KeepAlive(this);
            return Comment;
        }
    }
}
