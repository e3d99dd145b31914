/*
 * Keeps a support's dimensions and its links to route entities (pipes, ducts, cable routes and
 * similar) in step with each other. StickerToFrame measures how far a picked point lies from a
 * part's insert point along that insert's Z or X vector. It lengthens the matching selection
 * parameters, moves BasePoint by the same amount, and then calls UpdateLinkRouteEntities. That
 * method rewrites each route linkage item from the current geometry and re-adjusts linked UBolt
 * entities. SetMaxLengthToSupport and SetSupportParameterForRouteEdit both drive StickerToFrame,
 * while the route-key helpers map entities to nine kind indexes and narrow a selection to one
 * enabled kind.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Support : SteelParts, IModifyOnAxis,
        IModifyOnPlane, IModifyRectangleEdge, IMeasure, ISupport
    {
        #region Methods
        /// <summary>
        /// Link処理線を選択可能な設備配管であるかを検査する。
        /// </summary>
        /// <param name="entities">エンティティ群。</param>
        /// <param name="isFit">未リンクで寸法合わせが行われていたかどうか、 代表エンティティを操作して寸法合わせするため、 true の時は未リンクで寸法合わせではない。</param>
        /// <returns>Link処理線エンティティ群。</returns>
        private DbEntities CanLinkRouteEntities(DbEntities entities, bool isFit,
            Dictionary<uint, bool> fitInslationFlagsForUrethane,
            ref Dictionary<uint, Tuple<double, double>> linkRouteDistanceAndYDots)
        {
            // Width, height and the main projected point only receive the out arguments of the
            // full overload; callers of this overload get back just the entity set and the
            // distance map.
            double width = 0, height = 0;
            var mainPrrojectPoint = default(Point);
            return this.CanLinkRouteEntities(entities, isFit, fitInslationFlagsForUrethane,
                out linkRouteDistanceAndYDots, out mainPrrojectPoint, out height, out width);
        }

        /// <summary>
        /// Link処理線を選択可能な設備配管であるかを検査する。
        /// </summary>
        /// <param name="entities">エンティティ群。</param>
        /// <returns>Link処理線エンティティ群。</returns>
        private DbEntities CanLinkRouteEntities(DbEntities entities)
        {
            // After the loop value holds the ID of the last entity enumerated, or 0 when the set
            // is empty; that ID is handed on as the main route ID, with -1 as the last argument.
            uint value = 0;
            foreach (DbEntity entity in entities)
            {
                value = entity.ID;
            }
            GC.KeepAlive(this);
            return this.CanLinkRouteEntities(entities, value, -1);
        }

        /// <summary>
        /// オフセットZの上下位置の検査を行う。
        /// </summary>
        /// <param name="offsetZ1">Z負方向の位置。</param>
        /// <param name="offsetZ2">Z正方向の位置。</param>
        /// <returns>true の時は可能。</returns>
        private bool IsInsideRoutePlaneZ(double offsetZ1, double offsetZ2)
        {
            // Only surround-type supports restrict the Z range; every other kind accepts any
            // offsets.
            if (this.IsSurroundSupport == false)
            {
                return true;
            }
            double value;
            // The allowed band is centred on zero and its total width is Length_d for this kind
            // and Length_w otherwise.
            if (this.IsSupportSteelVerticalSteelToSlab2)
            {
                // 奥行
                value = this.GetSupportSelectionParameterDouble("Length_d");
            }
            else
            {
                // 横幅
                value = this.GetSupportSelectionParameterDouble("Length_w");
            }
            // 統合誤差の補正
            if (offsetZ1 + 0.001 < -value * 0.5)
            {
                // With a length of 200 the band runs from -100 to 100: offsetZ1 = -100.0005 still
                // passes because -100.0005 + 0.001 is above -100, while -100.002 is rejected here.
                return false;
            }
            // The upper side mirrors the lower one, so offsetZ2 may exceed half the length by at
            // most 0.001.
            if (offsetZ2 - 0.001 > value * 0.5)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Link処理線群から情報を取得して更新する。
        /// 基準点の移動時と移動完了後に処理が必要であるため、 isFitIfUnlink 判定を用いる。
        /// </summary>
        /// <param name="isFitIfUnlink">未リンクで寸法合わせが行われていたかどうか、 代表エンティティを操作して寸法合わせするため、 true の時は未リンクで寸法合わせではない。</param>
        private void UpdateLinkRouteEntities(bool isFitIfUnlink, Dictionary<uint, bool> fitInslationFlagsForUrethane)
        {
            // replacedIDs maps a linkage item's stored ID to the entity that now stands for it,
            // with 0 meaning the route was removed; dummyValues maps an entity ID to the pair of
            // distances that is written into Parameter2.
            Dictionary<uint, uint> replacedIDs = null;
            Dictionary<uint, Tuple<double, double>> dummyValues = null;
            Tuple<double, double> distanceOfProcessLineArea = null;
            string value = null;
            // Nothing is updated when the support has no route primitive; its Z and X vectors
            // define the plane in which positions along each route are measured.
            XYZAxisAndSize supportXYZ = this.GetSupportRoutePrimitive();
            if (supportXYZ != null)
            {
                replacedIDs = null;
                dummyValues = null;
                // The first call fills both maps from the current links. The second call refreshes
                // the linked routes and refills the maps using the urethane insulation flags, and
                // it runs only for an unlinked fit on a non-vertical support whose base point must
                // follow steel size changes.
                this.GetLinkedRouteEntitiesReplaced(ref replacedIDs, ref dummyValues);
                if (isFitIfUnlink && this.IsSupportForVerticalRoute == false && this.IsNeedMoveBasePointWhenSteelSizeChanged)
                {
                    this.GetLinkedRouteEntities();
                    this.GetLinkedRouteEntitiesReplaced(ref replacedIDs, ref dummyValues, true, fitInslationFlagsForUrethane);
                }
                foreach (var linkItem in this.GetLinkageItems())
                {
                    // Only linkage items whose name begins with the route linkage prefix are
                    // treated as route links; any other item is left as it is.
                    if (linkItem.Name.StartsWith(SupportRouteEntityLinkageName))
                    {
                        uint currentProsessLineId;
                        // A mapped ID replaces the stored one for the rest of this item's
                        // processing.
                        if (replacedIDs.TryGetValue(linkItem.ID, out currentProsessLineId))
                        {
                            if (currentProsessLineId == 0)
                            {
                                //寸法が大きくて消されているケースがある
                                this.DeleteLinkageItem(linkItem.Name);
                                continue;
                            }
                        }
                        else
                        {
                            // 取得できない時のみ登録なしであるから、 存在している場合に上書きしてはならない。
                            currentProsessLineId = linkItem.ID;
                        }
                        distanceOfProcessLineArea = null;
                        // A route that is missing from the distance map is written as "0,0".
                        if (dummyValues.TryGetValue(currentProsessLineId, out distanceOfProcessLineArea) == false)
                        {
                            distanceOfProcessLineArea = new Tuple<double, double>(0, 0);
                        }
                        var foundEntity = this.FindEntity(currentProsessLineId);
                        if (foundEntity == null)
                        {
                            // 見つからない時は、 代表図形から消えてしまっている。
                            this.DeleteLinkageItem(linkItem.Name);
                            continue;
                        }
                        var mainPrrojectPoint = default(Point);
                        // TryGetSupportRoutePoint supplies the point on the route that the support
                        // projects to; a link whose route cannot be found, or that yields no
                        // point, is deleted rather than kept stale.
                        if (this.TryGetSupportRoutePoint(foundEntity, false, ref mainPrrojectPoint) == false)
                        {
                            // 取得できない時は、 代表図形から消えてしまっている。
                            this.DeleteLinkageItem(linkItem.Name);
                            continue;
                        }
                        // Entities that are not IRoute have no start and end point to measure
                        // against, so their links are removed in the else branch.
                        var routePrimitive = foundEntity as IRoute;
                        if (routePrimitive != null)
                        {
                            // Both route ends and the projected point are moved into the support's
                            // plane so that GetProjectInterpolaterXY works in that plane's X and
                            // Y; its result is stored in Parameter1 as OnLine[ratio].
                            var matrix = Matrix.ToPlane(supportXYZ.ZVector, supportXYZ.XVector);
                            var prrojectPoint = mainPrrojectPoint * matrix;
                            var point = routePrimitive.EndPoint * matrix;
                            var interpolateRatio = Line.GetProjectInterpolaterXY(routePrimitive.StartPoint * matrix, point, prrojectPoint);

                            // The rebuilt item is named prefix(ID), for example prefix(1234) for
                            // entity 1234. Its Parameter2 is the two distances joined with a
                            // comma, such as "150,20".
                            var linkageName = string.Concat(
                                SupportRouteEntityLinkageName,
                                "(",
                                foundEntity.ID,
                                ")");
                            var parameter2 = string.Concat(
                                distanceOfProcessLineArea.Item1,",",distanceOfProcessLineArea.Item2);
                            var parameter1 = string.Concat("OnLine[", interpolateRatio,"]");
                            // An item that already matches in name, ID and both parameter strings
                            // is left untouched.
                            if (linkItem.Name != linkageName ||
                                linkItem.ID != foundEntity.ID ||
                                linkItem.Parameter1 != parameter1 ||
                                linkItem.Parameter2 != parameter2)
                            {
                                // When only the parameter strings differ, text alone does not
                                // force a rewrite. The points read through GetParameter for the
                                // old and new Parameter1 strings are compared with IsNear, and
                                // both distances are compared with Calc.IsNearValue. A difference
                                // that these tolerance checks accept keeps the existing item.
                                if (linkItem.Name == linkageName &&
                                    linkItem.ID == foundEntity.ID)
                                {
                                    value = null;
                                    var pointInLinkItem = Point.Empty;
                                    if (foundEntity.GetParameter(linkItem.Parameter1, ref value))
                                    {
                                        pointInLinkItem = Point.Parse(value);
                                    }
                                    var pointInFoundEntity = Point.Empty;
                                    if (foundEntity.GetParameter(parameter1, ref value))
                                    {
                                        pointInFoundEntity = Point.Parse(value);
                                    }
                                    var isEqualPosition = pointInLinkItem.IsNear(pointInFoundEntity);
                                    var strs = StringConvert.SplitToDouble(linkItem.Parameter2, ',');
                                    var strs2 = StringConvert.SplitToDouble(parameter2, ',');
                                    var isEqualDistanceRoot = false;
                                    var isEqualDistanceY = false;
                                    // If either Parameter2 does not split into exactly two
                                    // numbers, both distance flags stay false and the item is
                                    // rewritten.
                                    if (strs.Length==2 && strs2.Length==2)
                                    {
                                        isEqualDistanceRoot = Calc.IsNearValue(strs[0], strs2[0]);
                                        isEqualDistanceY = Calc.IsNearValue(strs[1], strs2[1]);
                                    }
                                    if (isEqualPosition && isEqualDistanceRoot && isEqualDistanceY)
                                    {
                                        // 点がほとんど同じであれば、 置換していないから更新を行う必要はない。
                                        continue;
                                    }
                                }
                                // Replacing means deleting by the old name and adding under the
                                // new one, so an item whose route ID changed ends up named after
                                // the new entity.
                                this.DeleteLinkageItem(linkItem.Name);
                                this.AddLinkageItem(linkageName, foundEntity, parameter1, parameter2);
                            }
                        }
                        else
                        {
                            this.DeleteLinkageItem(linkItem.Name);
                        }
                    }
                }
                // Once the links are settled, each linked entity that is a UBolt is asked to
                // readjust itself to the updated support.
                var linkIds = this.GetLinkedList();
                if (linkIds != null && 0 < linkIds.Count)
                {
                    foreach (uint id in linkIds)
                    {
                        var uSupport = this.FindEntity(id) as UBolt;
                        if (uSupport != null)
                        {
                            uSupport.AdjustmentByLink();
                        }
                    }
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Link処理線群から情報を取得して更新する。
        /// </summary>
        private void UpdateLinkRouteEntities()
        {
            // Passing false skips the second, fit-time pass, so the urethane flags are not read on
            // this path.
            UpdateLinkRouteEntities(false, null);
        }

        /// <summary>
        /// パラメータを設定する。
        /// </summary>
        /// <param name="supportRoutePrimitive">処理線情報。</param>
        /// <param name="offsetOfRoute">オフセット量。</param>
        private void SetSupportParameterForRouteEdit(XYZAxisAndSize supportRoutePrimitive, Point offsetOfRoute)
        {
            // The insert list is read before BasePoint moves; each insert's position is later
            // looked up in it by ID.
            var supportInsertList = this.GetSupportInsertItems();
            if (supportInsertList != null)
            {
                // In single-route mode the support is first fitted to its route size, and the
                // route link is deleted when fitting fails.
                if (this.IsEnabledSupportMultiRoute() == false)
                {
                    if (this.FitSupportRouteSize() == false)
                    {
                        this.DeleteSupportRouteEntityLink();
                    }
                }
                // サポートの基準点を移動処理指示線（処理線）の基準点へ移動する。
                this.BasePoint += offsetOfRoute;
                var supportInsertSubList = this.GetSupportInsertItems();
                if (supportInsertSubList != null)
                {
                    double deltaZ;
                    foreach (SupportInsertItem item in supportInsertSubList)
                    {
                        var supportInsert = supportInsertList[item.ID];
                        if (supportInsert == null)
                        {
                            continue;
                        }
                        var partsPosition = supportInsert.Point;
                        deltaZ = this.GetParameterDouble("パラメータ⑮");
                        // 振止金具Ⅱ形 又は 天井形鋼吊Ⅰ足場用 又は 天井形鋼吊Ⅰ梁用(単管配管) 又は ダクト天井吊り金具Ⅰ足場用 又は ダクト天井吊り金具Ⅰ梁用(単管配管)　の場合
                        if (this.IsSupportSteelHangingBracketToBeam || this.IsSupportSteelHangingBracketToBeam_Duct1
                            || this.IsSupportSteelHangingBracketToBeam1 || this.IsSupportSteelHangingBracketToBeam_Duct2
                            || this.IsSupportSteelHangingBracketToBeam2 || this.IsSupportSteelOneVerticalMemberToBeam)
                        {
                            // For these beam-mounted kinds the position is pushed along the
                            // insert's X vector by パラメータ⑮, and StickerToFrame's beam branch
                            // subtracts the same value from its X offset. For example, with パラメータ⑮
                            // = 15 the +15 here and the -15 there cancel, leaving the raw X
                            // offset.
                            var offsetPoint = supportInsert.XVector * deltaZ;
                            partsPosition += offsetPoint;
                        }
                        // Passing -1 for both limits turns off the maximum-length clamp and the
                        // beam-under allowance.
                        this.StickerToFrame(item.ID, partsPosition, -1, -1);
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// サポート部品の寸法を更新する。
        /// </summary>
        /// <param name="insertID">部品の挿入図形のID。</param>
        /// <param name="point">指定点。</param>
        /// <param name="maxLength">最大寸法。</param>
        /// <param name="beamUnderLength">梁下寸法。</param>
        public void StickerToFrame(short insertID, Point point, double maxLength, double beamUnderLength)
        {
            double distance;
            var info = this.GetSupportInsertItem(insertID);
            // Steel-frame kinds and the three slab-mounted vertical steel kinds are never resized
            // here, and they also skip the link update.
            if (info != null && this.IsSupportSteelSteel == false && this.IsSupportSteelVerticalSteelToSlab1 == false
            && this.IsSupportSteelVerticalSteelToSlab2 == false && this.IsSupportSteelVerticalSteelForDuctToSlab == false)
            {
                var zAxis = info.ZVector;
                var point2 = info.Point;
                // distance is Point.Valvavan of the vector from the insert point to the picked
                // point against the insert's Z vector, rounded. offsetX is the same measure
                // against the X vector and is used only by the beam branch.
                distance = Calc.Round(Point.Valvavan(point - point2, zAxis));

                var xAxis = info.XVector;
                var point3 = info.Point;
                var offsetX = Calc.Round(Point.Valvavan(point - point3, xAxis));

                var H = this.GetSupportSelectionParameterDouble("Length_h");
                var D = this.GetSupportSelectionParameterDouble("Length_d");
                var W = this.GetSupportSelectionParameterDouble("Length_w");
                // Each kind grows one selection length by the measured amount, and a non-negative
                // maxLength caps the new length. For example, H = 500, distance = 120 and
                // maxLength = 600 would give 620, so distance becomes 100 and Length_h becomes
                // 600.
                if (this.IsHangingBand)
                {
                    if (maxLength >= 0 && H + distance > maxLength)
                    {
                        distance = maxLength - H;
                    }
                    this.SetSupportSelectionParameter("Length_h", H + distance);
                }
                else if (this.IsHangingBandTwoPointHanger)
                {
                    // The two-point, steady-rest and hanger kinds delegate to helpers that branch
                    // on the insert name and do not move BasePoint.
                    this.StickerToFrameForHangingBandTwoPointHanger(insertID, point, maxLength);
                }
                else if (this.IsHangingBandWithSteadyRest)
                {
                    this.StickerToFrameForHangingBandWithSteadyRest(insertID, point, maxLength);
                }
                else if (this.IsHanger || this.IsHangerWithSteadyRest)
                {
                    this.StickerToFrameForHanger(insertID, point, maxLength);
                }
                else if (this.IsSupportSteelCounter || this.IsSupportSteelHangingBracket
                    || this.IsSupportSteelHangingBracket_Duct1 || this.IsSupportSteelHangingBracket1
                    || this.IsSupportSteelHangingBracket_Duct2 || this.IsSupportSteelHangingBracket2
                    || this.IsSupportSteelOneVerticalMember)
                {
                    // カウンタ部材、 吊り金物、 ダクト裏吊り金物Ⅰ、 ダクト裏吊り金物Ⅰ２型・３型の寸法を更新する。
                    if (maxLength >= 0 && H + distance > maxLength)
                    {
                        distance = maxLength - H;
                    }
                    this.SetSupportSelectionParameter("Length_h", H + distance);
                    // BasePoint moves along Z by the same, possibly clamped, distance that was
                    // added to the length.
                    this.BasePoint += info.ZVector * distance;
                }
                else if (this.IsSupportSteelHangingBracketToBeam || this.IsSupportSteelHangingBracketToBeam_Duct1
                    || this.IsSupportSteelHangingBracketToBeam1 || this.IsSupportSteelHangingBracketToBeam_Duct2
                    || this.IsSupportSteelHangingBracketToBeam2 || this.IsSupportSteelOneVerticalMemberToBeam)
                {
                    // 天井形鋼吊Ⅰ足場用 又は 天井形鋼吊Ⅰ梁用(単管配管) 又は ダクト天井吊り金具Ⅰ足場用 又は ダクト天井吊り金具Ⅰ梁用(単管配管) 又は 槽類上部サポート水平調整形
                    if (beamUnderLength >= 0)
                    {
                        // A given beam-under length is added to the X offset before パラメータ⑮ is
                        // removed. With offsetX = 300, beamUnderLength = 50, パラメータ⑮ = 20, H = 400
                        // and maxLength = 700, the offset becomes 330 and then 300, and Length_h
                        // ends at 700.
                        offsetX = offsetX + beamUnderLength;
                    }
                    offsetX = offsetX - this.GetParameterDouble("パラメータ⑮");
                    if (maxLength >= 0 && H + offsetX > maxLength)
                    {
                        offsetX = maxLength - H;
                    }
                    this.SetSupportSelectionParameter("Length_h", H + offsetX);
                    this.BasePoint += info.XVector * offsetX;
                }
                else if (this.IsStandingBand || this.IsSupportSteelBracket
                    || this.IsSupportSteelVerticalBracket || this.IsSupportSteelVerticalBracketForDuct)
                {
                    // 自立バンド又は壁面取付金物又は柱用垂直金物、 ダクト用垂直金物の寸法を更新する。
                    if (this.IsStandingBand)
                    {
                        if (maxLength >= 0 && D + distance > maxLength)
                        {
                            distance = maxLength - D;
                        }
                        this.SetSupportSelectionParameter("Length_d", D + distance);
                        this.BasePoint += info.ZVector * distance;
                    }
                    else if (this.IsSupportSteelBracket)
                    {
                        if (maxLength >= 0 && W + distance > maxLength)
                        {
                            distance = maxLength - W;
                        }
                        // For this bracket, width and height are both set to W + distance.
                        var delta = W + distance;
                        this.SetSupportSelectionParameter("Length_w", delta);
                        this.SetSupportSelectionParameter("Length_h", delta);
                        this.BasePoint += info.ZVector * distance;
                    }
                    else if (this.IsSupportSteelVerticalBracket || this.IsSupportSteelVerticalBracketForDuct)
                    {
                        if (maxLength >= 0 && D + distance > maxLength)
                        {
                            distance = maxLength - D;
                        }
                        // Vertical brackets tie Length_h to the new Length_d.
                        double delta = D + distance;
                        this.SetSupportSelectionParameter("Length_d", delta);
                        this.SetSupportSelectionParameter("Length_h", delta);
                        this.BasePoint += info.ZVector * distance;
                    }
                }
                // Links are rebuilt after every resize so that stored projections and distances
                // follow the new geometry; kinds that match no branch still pass through this
                // call.
                this.UpdateLinkRouteEntities();
            }
        }

        /// <summary>
        /// サポートの寸法を最大寸法まで伸ばして更新する。
        /// </summary>
        public void SetMaxLengthToSupport(short insertID, Point point, double maxLength, double beamUnderLength)
        {
            // Without a non-negative limit there is nothing to stretch to, so the call does
            // nothing.
            if (maxLength < 0)
            {
                return;
            }
            var info = this.GetSupportInsertItem(insertID);
            if (info != null
                && this.IsSupportSteelSteel == false
                && this.IsSupportSteelVerticalSteelToSlab1 == false
                && this.IsSupportSteelVerticalSteelToSlab2 == false
                && this.IsSupportSteelVerticalSteelForDuctToSlab == false)
            {
                if (this.IsHangingBand || this.IsHangingBandTwoPointHanger || this.IsHangingBandWithSteadyRest
                    || this.IsHanger || this.IsHangerWithSteadyRest
                    || this.IsSupportSteelCounter || this.IsSupportSteelHangingBracket
                    || this.IsSupportSteelHangingBracket_Duct1 || this.IsSupportSteelHangingBracket1
                    || this.IsSupportSteelHangingBracket_Duct2 || this.IsSupportSteelHangingBracket2
                    || this.IsSupportSteelOneVerticalMember)
                {
                    // The point is pushed 1e+06 along the axis that the matching StickerToFrame
                    // branch measures on, so the measured distance is far past any limit and the
                    // clamp sets the length to maxLength. For a plain hanging band with H = 500
                    // and maxLength = 800, Length_h ends at 800.
                    var offsetPoint = info.ZVector * 1e+06;
                    point += offsetPoint;
                }
                else if (this.IsSupportSteelHangingBracketToBeam || this.IsSupportSteelHangingBracketToBeam_Duct1
                    || this.IsSupportSteelHangingBracketToBeam1 || this.IsSupportSteelHangingBracketToBeam_Duct2
                    || this.IsSupportSteelHangingBracketToBeam2 || this.IsSupportSteelOneVerticalMemberToBeam)
                {
                    var offsetPoint = info.XVector * 1e+06;
                    point += offsetPoint;
                }
                else if (this.IsStandingBand || this.IsSupportSteelBracket
                    || this.IsSupportSteelVerticalBracket || this.IsSupportSteelVerticalBracketForDuct)
                {
                    var offsetPoint = info.ZVector * 1e+06;
                    point += offsetPoint;
                }
                // Kinds outside these three groups pass the point through unchanged.
                this.StickerToFrame(insertID, point, maxLength, beamUnderLength);
            }
        }

        /// <summary>
        /// 調整バンド取付位置を設定する。
        /// </summary>
        public void SetSteadyRestInterval()
        {
            // Intervals are recomputed only for the two steady-rest kinds, but the links are
            // updated for every kind.
            if (this.IsHangerWithSteadyRest)
            {
                this.SetSteadyRestIntervalForHanger();
            }
            else if (this.IsHangingBandWithSteadyRest)
            {
                this.SetSteadyRestIntervalForHangingBandWithSteadyRest();
            }
            this.UpdateLinkRouteEntities();
        }
        /// <summary>
        /// 挿入位置をスティカーサーフェースの基準点へ補正した点を求める。
        /// </summary>
        /// <param name="insertItem">挿入位置。</param>
        public Point ReviseInsertItemPointForStickerToFrame(SupportInsertItem insertItem)
        {
            // The insert point is moved back against the axis StickerToFrame measures on, by the
            // length that axis controls. Steel-frame kinds, brackets and unmatched kinds keep the
            // insert point as it is.
            var value = insertItem.Point;
            var lengthH = this.GetSupportSelectionParameterDouble("Length_h");
            var lengthD = this.GetSupportSelectionParameterDouble("Length_d");
            if (this.IsSupportSteelSteel || this.IsSupportSteelVerticalSteelToSlab1 || this.IsSupportSteelVerticalSteelToSlab2
                || this.IsSupportSteelVerticalSteelForDuctToSlab)
            {
                return value;
            }
            else if (this.IsSupportSteelBracket)
            {
                return value;
            }
            else if (this.IsHangingBand || this.IsSupportSteelCounter || this.IsSupportSteelHangingBracket
                || this.IsSupportSteelHangingBracket_Duct1 || this.IsSupportSteelHangingBracket1
                || this.IsSupportSteelHangingBracket_Duct2 || this.IsSupportSteelHangingBracket2
                || this.IsSupportSteelOneVerticalMember)
            {
                value -= insertItem.ZVector * lengthH;
            }
            else if (this.IsHangingBandTwoPointHanger)
            {
                var offsetHeight = this.GetOffsetHeightForHangingBandTwoPointHanger(insertItem);
                // For the hanger-style kinds the shift is Length_h less the insert's own offset
                // parameter. For example, Length_h = 1000 and パラメータ① = 300 for insert A shift the
                // point 700 against Z, while an insert with offset 0 shifts by the full Length_h.
                value -= insertItem.ZVector * (lengthH - offsetHeight);
            }
            else if (this.IsHangingBandWithSteadyRest)
            {
                var offsetHeight = this.GetOffsetHeightForHangingBandWithSteadyRest(insertItem);
                value -= insertItem.ZVector * (lengthH - offsetHeight);
            }
            else if (this.IsHanger || this.IsHangerWithSteadyRest)
            {
                var offsetHeight = this.GetOffsetHeightForHanger(insertItem);
                value -= insertItem.ZVector * (lengthH - offsetHeight);
            }
            else if (this.IsSupportSteelHangingBracketToBeam || this.IsSupportSteelHangingBracketToBeam_Duct1
                || this.IsSupportSteelHangingBracketToBeam1 || this.IsSupportSteelHangingBracketToBeam_Duct2
                || this.IsSupportSteelHangingBracketToBeam2 || this.IsSupportSteelOneVerticalMemberToBeam)
            {
                value -= insertItem.XVector * lengthH;
            }
            else if (this.IsStandingBand || this.IsSupportSteelVerticalBracket || this.IsSupportSteelVerticalBracketForDuct)
            {
                value -= insertItem.ZVector * lengthD;
            }
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 調整バンド付きサポートの計算を行う。
        /// </summary>
        /// <param name="insertID">部品の挿入図形のID</param>
        /// <param name="point">指定点。</param>
        /// <param name="maxLength">最大寸法値。</param>
        private void StickerToFrameForHanger(short insertID, Point point, double maxLength)
        {
            double newParameter, distance;
            var info = this.GetSupportInsertItem(insertID);
            if (info != null)
            {
                double lengthH = this.GetSupportSelectionParameterDouble("Length_h");
                var p1 = this.GetParameterDouble("パラメータ①");
                var p6 = this.GetParameterDouble("パラメータ⑥");
                var p7 = this.GetParameterDouble("パラメータ⑦");
                var zAxis = info.ZVector;
                var origin = info.Point;
                // This is the same rounded Z measure that StickerToFrame uses.
                distance = Calc.Round(Point.Valvavan(point - origin, zAxis));
                if (info.Name == "A")
                {
                    // Insert A lowers パラメータ① by the distance. When a limit is set, the value is
                    // kept at least Length_h - maxLength: with Length_h = 1000, maxLength = 700
                    // and a new value of 200, the result 1000 - 200 = 800 is too large, so the
                    // value is raised to 300.
                    var temp = p1 - distance;
                    if (maxLength >= 0 && lengthH - temp >= maxLength)
                    {
                        temp = lengthH - maxLength;
                    }
                    this.SetParameter("パラメータ①", temp.ToString());
                }
                else if (info.Name == "B")
                {
                    // Insert B lengthens Length_h and shifts パラメータ① (plus ⑥ and ⑦ on the
                    // steady-rest kind) by the same clamped distance. This keeps each parameter's
                    // difference to Length_h unchanged.
                    if (maxLength >= 0 && distance + lengthH > maxLength)
                    {
                        distance = maxLength - lengthH;
                    }
                    this.SetSupportSelectionParameter(
                        "Length_h", distance + lengthH);
                    this.SetParameter("パラメータ①", (distance + p1).ToString());
                    if (this.IsHangerWithSteadyRest)
                    {
                        this.SetParameter("パラメータ⑥", (distance + p6).ToString());
                        this.SetParameter("パラメータ⑦", (distance + p7).ToString());
                    }
                }
                else if (info.Name == "a")
                {
                    // Inserts a and b apply the same lower bound to パラメータ⑥ and ⑦, and only on the
                    // steady-rest kind; any other insert name changes nothing.
                    if (this.IsHangerWithSteadyRest)
                    {
                        newParameter = p6 - distance;
                        if (maxLength >= 0 && lengthH - newParameter >= maxLength)
                        {
                            newParameter = lengthH - maxLength;
                        }
                        this.SetParameter("パラメータ⑥", newParameter.ToString());
                    }
                }
                else if (info.Name == "b" && this.IsHangerWithSteadyRest)
                {
                    newParameter = p7 - distance;
                    if (maxLength >= 0 && lengthH - newParameter >= maxLength)
                    {
                        newParameter = lengthH - maxLength;
                    }
                    this.SetParameter("パラメータ⑦", newParameter.ToString());
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 調整バンド付き吊りバンドの計算を行う。
        /// </summary>
        /// <param name="insertID">部品の挿入図形のID</param>
        /// <param name="point">指定点。</param>
        /// <param name="maxLength">最大寸法。</param>
        private void StickerToFrameForHangingBandWithSteadyRest(short insertID, Point point, double maxLength)
        {
            var info = this.GetSupportInsertItem(insertID);
            if (info != null)
            {
                var H = this.GetSupportSelectionParameterDouble("Length_h");
                var p2 = this.GetParameterDouble("パラメータ②");
                var p3 = this.GetParameterDouble("パラメータ③");
                var zAxis = info.ZVector;
                var origin = info.Point;
                var distance = Calc.Round(Point.Valvavan(point - origin, zAxis));
                // Insert A writes its clamped length to パラメータＺ rather than Length_h, and it shifts
                // パラメータ② and ③ by the same distance.
                if (info.Name == "A")
                {
                    if (maxLength >= 0 && distance + H > maxLength)
                    {
                        distance = maxLength - H;
                    }
                    this.SetParameter("パラメータＺ", (distance + H).ToString());
                    this.SetParameter("パラメータ②", (distance + p2).ToString());
                    this.SetParameter("パラメータ③", (distance + p3).ToString());
                }
                else if (info.Name == "a")
                {
                    // Inserts a and b lower パラメータ② or ③ by the distance, and the bound keeps each
                    // value at least H - maxLength when a limit is set.
                    var offsetA = p2 - distance;
                    if (maxLength >= 0 && H - offsetA >= maxLength)
                    {
                        offsetA = H - maxLength;
                    }
                    this.SetParameter("パラメータ②", offsetA.ToString());
                }
                else if (info.Name == "b")
                {
                    var offsetB = p3 - distance;
                    if (maxLength >= 0 && H - offsetB >= maxLength)
                    {
                        offsetB = H - maxLength;
                    }
                    this.SetParameter("パラメータ③", offsetB.ToString());
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 一点吊りの計算を行う。
        /// </summary>
        /// <param name="insertID">部品の挿入図形のID</param>
        /// <param name="point">指定点。</param>
        /// <param name="maxLength">最大寸法。</param>
        private void StickerToFrameForHangingBandTwoPointHanger(short insertID, Point point, double maxLength)
        {
            var info = this.GetSupportInsertItem(insertID);
            if (info != null)
            {
                var H = this.GetSupportSelectionParameterDouble("Length_h");
                var p1 = this.GetParameterDouble("パラメータ①");
                var zAxis = info.ZVector;
                var origin = info.Point;
                var distance = Calc.Round(Point.Valvavan(point - origin, zAxis));
                // Insert A changes only パラメータ①, and insert B changes Length_h and パラメータ① by the
                // same amount; any other name changes nothing.
                if (info.Name == "A")
                {
                    var offsetA = p1 - distance;
                    if (maxLength >= 0 && H - offsetA >= maxLength)
                    {
                        offsetA = H - maxLength;
                    }
                    this.SetParameter("パラメータ①", offsetA.ToString());
                }
                else if (info.Name == "B")
                {
                    if (maxLength >= 0 && distance + H > maxLength)
                    {
                        distance = maxLength - H;
                    }
                    this.SetSupportSelectionParameter("Length_h", distance + H);
                    this.SetParameter("パラメータ①", (distance + p1).ToString());
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ハンガーの調整バンド取付位置を等ピッチで決定する。
        /// </summary>
        private void SetSteadyRestIntervalForHanger()
        {
            var H = this.GetSupportSelectionParameterDouble("Length_h");
            var p6 = this.GetParameterDouble("パラメータ⑥");
            var p7 = this.GetParameterDouble("パラメータ⑦");
            // Each interval is half the span from the offset parameter up to Length_h, rounded to
            // two decimals. For example, Length_h = 1000 and パラメータ⑥ = 215.555 give 392.2225,
            // stored as 392.22.
            var interval1 = Calc.Round((H - p6) * 0.5, 2);
            this.SetParameter("パラメータ④", interval1.ToString());
            var interval2 = Calc.Round((H - p7) * 0.5, 2);
            this.SetParameter("パラメータ⑤", interval2.ToString());
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 調整バンド付き吊りバンドの調整バンド取付位置を等ピッチで決定する。
        /// </summary>
        private void SetSteadyRestIntervalForHangingBandWithSteadyRest()
        {
            var H = this.GetSupportSelectionParameterDouble("Length_h");
            var p2 = this.GetParameterDouble("パラメータ②");
            var p3 = this.GetParameterDouble("パラメータ③");
            // This uses the same rule as the hanger version, with ② and ③ feeding ④ and ⑤.
            var interval1 = Calc.Round((H - p2) * 0.5, 2);
            this.SetParameter("パラメータ④", interval1.ToString());
            var interval2 = Calc.Round((H - p3) * 0.5, 2);
            this.SetParameter("パラメータ⑤", interval2.ToString());
            GC.KeepAlive(this);
        }
        /// <summary>
        /// スティカーサーフェースの基準点へ補正するⅠを求める。
        /// </summary>
        /// <param name="insertItem">挿入位置情報。</param>
        /// <returns>値。</returns>
        private double GetOffsetHeightForHanger(SupportInsertItem insertItem)
        {
            // Insert A gives パラメータ①, and on the steady-rest kind inserts a and b give ⑥ and ⑦. A
            // null item or any other name gives 0, so the caller backs off by the full Length_h.
            if (insertItem != null)
            {
                if (insertItem.Name == "A")
                {
                    GC.KeepAlive(this);
                    return this.GetParameterDouble("パラメータ①");
                }
                if (this.IsHangerWithSteadyRest)
                {
                    if (insertItem.Name == "a")
                    {
                        GC.KeepAlive(this);
                        return this.GetParameterDouble("パラメータ⑥");
                    }
                    if (insertItem.Name == "b")
                    {
                        GC.KeepAlive(this);
                        return this.GetParameterDouble("パラメータ⑦");
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// スティカーサーフェースの基準点へ補正するⅡを求める。
        /// </summary>
        /// <param name="insertItem">挿入位置。</param>
        /// <returns>値。</returns>
        private double GetOffsetHeightForHangingBandWithSteadyRest(SupportInsertItem insertItem)
        {
            // Only inserts a and b carry an offset here; A and any other name give 0.
            if (insertItem != null)
            {
                if (insertItem.Name == "a")
                {
                    GC.KeepAlive(this);
                    return this.GetParameterDouble("パラメータ②");
                }
                if (insertItem.Name == "b")
                {
                    GC.KeepAlive(this);
                    return this.GetParameterDouble("パラメータ③");
                }
            }
            return 0;
        }
        /// <summary>
        /// スティカーサーフェースの基準点へ補正するⅢを求める。
        /// </summary>
        /// <param name="insertItem">挿入位置。</param>
        /// <returns>値。</returns>
        private double GetOffsetHeightForHangingBandTwoPointHanger(SupportInsertItem insertItem)
        {
            // Only insert A carries an offset for this kind.
            if (insertItem != null && insertItem.Name == "A")
            {
                GC.KeepAlive(this);
                return this.GetParameterDouble("パラメータ①");
            }
            return 0;
        }
        /// <summary>
        /// Link処理線の設定有効情報群を取得する。
        /// 若い番号順位別名：サポート情報（配管）、 ダクト情報（矩形ダクト）、 ダクト情報（スパイラルダクト）、 電線ブリッジ情報(FIP)、 電線ブリッジ情報(Re)、 電線ブリッジ情報(Du)、ダクト情報(床置き)、バスダクト情報、ケーブル配管
        /// </summary>
        /// <returns>設定有効情報群。</returns>
        /// <param name="entities">有効情報を取得する、 エンティティ群。</param>
        private static bool[] GetEnabledRouteKeyFiltersOfEntities(DbEntities entities, bool[] keyFilters)
        {
            // result marks which of the nine kinds present in entities are also allowed by
            // keyFilters. keyFilters needs at least nine entries, because it is indexed by every
            // valid key.
            bool[] result = new bool[9];
            foreach (DbEntity entity in entities)
            {
                int index = GetRouteKeyIndex(entity);
                if (0 <= index && keyFilters[index])
                {
                    result[index] = true;
                }
            }
            // The lowest marked index wins and is returned alone: with an enabled pipe (0) and
            // rectangular duct (1) both present, only index 0 is set. When nothing matches,
            // keyFilters itself is returned, so an earlier narrowing survives an entity set that
            // adds nothing.
            for (int i = 0, n = result.Length; i < n; ++i)
            {
                if (result[i])
                {
                    var returnValue = new bool[9];
                    returnValue[i] = true;
                    return returnValue;
                }
            }
            return keyFilters;
        }

        /// <summary>
        /// Link処理線の設定有効情報群を取得する。
        /// 若い番号順位別名：サポート情報（配管）、 ダクト情報（矩形ダクト）、 ダクト情報（スパイラルダクト）、 電線ブリッジ情報(FIP)、 電線ブリッジ情報(Re)、 電線ブリッジ情報(Du)、ダクト情報(床置き)、バスダクト情報、ケーブル配管
        /// </summary>
        /// <returns>設定有効情報群。</returns>
        private bool[] GetEnabledRouteKeyFiltersOfEntities(DbEntities entities)
        {
            var partsFolder = this.GetPartsFolder();
            if (partsFolder == null)
            {
                // With no parts folder every kind is disabled, which later makes
                // FilterRouteEntities return an empty set.
                return new bool[9];
            }
            // Each slot index must equal the value GetRouteKeyIndex returns for that kind, because
            // lower slots take priority when several kinds are present.
            var keyFilters = new bool[9];
            // なるべく加える順番を番号と一致するように加筆していく。
            keyFilters[0] = partsFolder.IsEnabledSupportPipe;
            keyFilters[1] = partsFolder.IsEnabledSupportRectDuct;
            keyFilters[2] = partsFolder.IsEnabledSupportSpiralDuct;

            keyFilters[3] = partsFolder.IsEnabledSupportElPipe;
            keyFilters[4] = partsFolder.IsEnabledSupportElRack;
            keyFilters[5] = partsFolder.IsEnabledSupportElDuct;

            keyFilters[6] = partsFolder.IsEnabledSupportRaceway;
            keyFilters[7] = partsFolder.IsEnabledSupportBusduct;
            keyFilters[8] = partsFolder.IsEnabledSupportCable;

            // The linked or selected entities then cut these settings down to a single kind, if
            // any of them matches.
            var resultKeyFilters = GetEnabledRouteKeyFiltersOfEntities(entities, keyFilters);
            GC.KeepAlive(this);
            return resultKeyFilters;
        }

        /// <summary>
        /// 処理線の識別子を返す。
        /// 未サポート処理線は-1を返す。
        /// </summary>
        /// <param name="entity">エンティティ。</param>
        private static int GetRouteKeyIndex(DbEntity entity)
        {
            var feent = entity as FacilityEntity;
            if (feent == null)
            {
                // Entities that are not a FacilityEntity have no kind.
                return -1;
            }
            // The checks run in index order, so an entity that matches more than one predicate
            // gets the lowest index.
            if (feent.IsPipe())
            {
                return 0;
            }
            if (feent.IsRectDuct())
            {
                return 1;
            }
            if (feent.IsSpiralDuct() || feent.IsCircleDuct()
                 || feent.IsPolygonCardboardDuct() || feent.IsPipeDuct()
                 || feent.IsFlexibleDuct())
            {
                // Five duct predicates share index 2.
                return 2;
            }
            if (feent.IsElPipe()) { return 3; }
            if (feent.IsElRack()) { return 4; }
            if (feent.IsElDuct()) { return 5; }
            if (feent.IsElLaceway()) { return 6; }
            if (feent.IsElBusduct()) { return 7; }
            if (feent.IsElCablePipe()) { return 8; }

            return -1;
        }

        /// <summary>
        /// サポートで対応する設備配管のフィルタリングを行う。
        /// </summary>
        /// <param name="entities">選択したエンティティ群。</param>
        /// <param name="mainRouteID">代表図形のID。</param>
        /// <returns>エンティティ群。</returns>
        private DbEntities FilterRouteEntities(DbEntities entities, uint mainRouteID)
        {
            // The filter is narrowed in up to three stages: by the kinds of the currently linked
            // routes, then by the main route when it is in the selection, then by the selection
            // itself. Each stage keeps the earlier filter when it finds no allowed kind.
            var ketFiltersOfLinkRoutes = GetEnabledRouteKeyFiltersOfEntities(this.GetLinkedRouteEntities());
            // A mainRouteID of 0 means there is no main route.
            if (mainRouteID != 0 && entities.Contains(mainRouteID))
            {
                var mainEntities = new DbEntities();
                mainEntities.Add(entities[mainRouteID]);
                // 代表に設定があれば残す。
                ketFiltersOfLinkRoutes = GetEnabledRouteKeyFiltersOfEntities(mainEntities, ketFiltersOfLinkRoutes);
            }
            // 選択されたエンティティ群の優先されるものを選び出す。
            ketFiltersOfLinkRoutes = GetEnabledRouteKeyFiltersOfEntities(entities, ketFiltersOfLinkRoutes);
            // If the linked routes hold only rectangular ducts, the filter becomes index 1 alone,
            // and a selection of pipes then matches nothing, so the result is empty.
            var result = new DbEntities();
            foreach (DbEntity item in entities)
            {
                // Unknown kinds and kinds outside the final filter are dropped, and the remaining
                // entities keep their order.
                int index = GetRouteKeyIndex(item);
                if (index < 0)
                {
                    continue;
                }
                if (ketFiltersOfLinkRoutes[index] == false)
                {
                    continue;
                }
                result.Add(item);
            }
            GC.KeepAlive(this);
            return result;
        }
        #endregion Methods
    }
}
