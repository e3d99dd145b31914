/*
 * Keeps other entities' linkage items in step when this wire is reversed, gains points, or takes
 * over another wire's links, and copies a merged wire's hand-drawn hidden-line ranges into this
 * one. Each linkage rewrite scans the linked entities and deletes the items that refer to the
 * wire, then re-adds rewritten copies only after the scan. CalcMoveVector finds how both ends of
 * one segment move when it shifts sideways, inserting a point where an end cannot slide. Its
 * indices and vectors match the ref inputs of ReviseMoveVectorByBendRadius, which makes room for
 * bend radii. ProjectForConnectedHeight snaps a connection position to a height-change symbol's
 * levels.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;


namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配線の屈曲線を表すクラスです。
    /// </summary>
    public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
    {
        /// <summary>
        /// 手書きで敷線した手動隠線範囲をコピーして、対象の屈曲線に連結します
        /// </summary>
        /// <param name="electricWire1">連結元の屈曲線</param>
        private void ConnectManualHiddenLineRanges(ElectricWire electricWire1)
        {
            // A null source leaves this wire unchanged, and only the final GC.KeepAlive runs.
            if (electricWire1 != null)
            {
                Dictionary<short, ManualHiddenLineItem> dictionary = electricWire1.manualHiddenLineRanges;
                // A source with no ranges copies nothing, so no backup is taken and no linked
                // symbol is redrawn.
                if (dictionary != null && dictionary.Count != 0)
                {
                    // ここで紐付いているDbEntityをバックアップを行う。
                    // バックアップを行わないと、元の屈曲線を削除後、アンドゥを実行すると、
                    // 右側の屈曲線の手書き点線が削除できなくなる。
                    Backup();

                    // The smallest free ID at or above 1 is found, and copied ranges are then
                    // numbered from it, skipping any ID that is already taken further up.
                    short nextID = 1;
                    // When ID 1 is free the search is skipped and numbering starts at 1.
                    if (manualHiddenLineRanges.ContainsKey(1))
                    {
                        do
                        {
                            nextID += 1;
                        }
                        while (manualHiddenLineRanges.ContainsKey(nextID));
                    }

                    // Worked example: this wire holds IDs 1, 2 and 4, so the search above stops at
                    // 3. Copying two source ranges gives the first one ID 3; nextID 4 is then
                    // taken, so the second becomes 5, leaving nextID at 6. Source keys are never
                    // reused, so a copy cannot overwrite a range this wire already has.
                    foreach (short key in electricWire1.manualHiddenLineRanges.Keys)
                    {
                        // The source dictionary is only read here; its keys are not changed by
                        // this loop.
                        ManualHiddenLineItem item = electricWire1.manualHiddenLineRanges[key].Clone();
                        // This inner skip is still needed after the initial search, because a
                        // taken ID further up, such as 4 in the example, can lie in the way.
                        while (manualHiddenLineRanges.ContainsKey(nextID))
                        {
                            nextID += 1;
                        }
                        item.ID = nextID;
                        // The new ID is written both as the dictionary key and into the item's own
                        // ID field, so the two stay equal.
                        manualHiddenLineRanges[nextID] = item;
                        nextID += 1;
                    }

                    // After the copy, entities attached to this wire's own start or end linkage
                    // are redrawn through UpdateDrawEntity.
                    List<LinkageItem> linkageList = GetLinkageItems();
                    if (linkageList != null)
                    {
                        foreach (LinkageItem linkageItem in linkageList)
                        {
                            if (linkageItem.Name == WireStartPointLinkageName ||
                                linkageItem.Name == WireEndPointLinkageName)
                            {
                                DbEntity entity = FindEntity(linkageItem.ID);
                                FacilityEntity facilityEntity = entity as FacilityEntity;
                                ElectricWireHeightSymbol heightSymbol = entity as ElectricWireHeightSymbol;
                                // Only facility entities that move with the wire, or wire height
                                // symbols, are redrawn; an entity of any other type is left alone.
                                if ((facilityEntity != null && facilityEntity.IsElectricSymbolMoveWithWire()) ||
                                    heightSymbol != null)
                                {
                                    // 配線図シンボルが紐付いている拡張データを更新する。
                                    entity.UpdateDrawEntity();
                                }
                            }
                        }
                    }
                }
            }

            // GC.KeepAlive keeps this instance reachable up to here, so it cannot be collected or
            // finalized while the calls above are still running. The other methods end the same
            // way.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 対象の屈曲線が紐付いている線形へ、屈曲線の向きが反転したときの
        /// 線形の情報に変更します。
        /// </summary>
        private void ReverseLinkageItem()
        {
            // The IDs collected by GetLinkedItemParameters drive the loop below, and each one is
            // resolved to its entity with FindEntity.
            List<uint> linkedIDs = new List<uint>();
            StringCollection linkedParameters = new StringCollection();
            GetLinkedItemParameters(linkedIDs, linkedParameters);

            foreach (uint id in linkedIDs)
            {
                // Rewritten copies are gathered per entity and only added back after the scan. The
                // scan re-reads CountLinkageItem on every pass, so adding copies during it could
                // let the loop meet them again and, for example, turn a start back into an end.
                List<LinkageItem> linkageList = new List<LinkageItem>();
                DbEntity entity = FindEntity(id);

                for (int linkageIndex = 0; linkageIndex < entity.CountLinkageItem(); linkageIndex += 1)
                {
                    // An item is rewritten only if it refers to this wire by ID, has a non-empty
                    // Parameter1, and is not named as this wire's own start or end linkage. Every
                    // other item stays in place.
                    LinkageItem linkageItem = entity.GetLinkageItem(linkageIndex);

                    // 反転したのが始点と終点否か
                    if (linkageItem.Name != GetLinkageName(true) &&
                        linkageItem.Name != GetLinkageName(false) &&
                        linkageItem.ID == ID &&
                        string.IsNullOrEmpty(linkageItem.Parameter1) == false)
                    {
                        // Start and end swap because the point order is reversed: the old first
                        // point becomes the last one.
                        if (linkageItem.Parameter1.StartsWith("StartLinkedPoint"))
                        {
                            // 始点を紐付いている場合
                            LinkageItem copy = new LinkageItem(linkageItem);
                            copy.Parameter1 = "EndLinkedPoint";
                            linkageList.Add(copy);

                            // After the delete the index is stepped back, so the next pass
                            // re-reads this slot instead of moving past it.
                            entity.DeleteLinkageItem(linkageItem.Name);
                            linkageIndex -= 1;
                        }
                        else if (linkageItem.Parameter1.StartsWith("EndLinkedPoint"))
                        {
                            // 終点を紐付いている場合
                            LinkageItem copy = new LinkageItem(linkageItem);
                            copy.Parameter1 = "StartLinkedPoint";
                            linkageList.Add(copy);

                            entity.DeleteLinkageItem(linkageItem.Name);
                            linkageIndex -= 1;
                        }
                        else if (linkageItem.Parameter1.StartsWith("PassLinkedPoint"))
                        {
                            // 中間点を紐付いている場合
                            int pointIndex = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);

                            LinkageItem copy = new LinkageItem(linkageItem);
                            // Point indices mirror around the middle of the wire. With 5 points,
                            // PassLinkedPoint(1) becomes PassLinkedPoint(3) because 5 - 1 - 1 = 3,
                            // and index 2 stays at 2.
                            copy.Parameter1 = PrmName.get_PassLinkedPoints(GetPointCount() - 1 - pointIndex);
                            linkageList.Add(copy);

                            entity.DeleteLinkageItem(linkageItem.Name);
                            linkageIndex -= 1;
                        }
                        else if (linkageItem.Parameter1.StartsWith("PassLinkedCenterPoint"))
                        {
                            // 屈曲部点を紐付いている場合
                            int lineIndex = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);

                            LinkageItem copy = new LinkageItem(linkageItem);
                            // Centre points belong to segments, so they mirror by line count. With
                            // 4 lines, PassLinkedCenterPoint(0) becomes index 3.
                            copy.Parameter1 = PrmName.get_PassLinkedCenterPoints(GetLineCount() - 1 - lineIndex);
                            linkageList.Add(copy);

                            entity.DeleteLinkageItem(linkageItem.Name);
                            linkageIndex -= 1;
                        }
                        else if (linkageItem.Parameter1.StartsWith("OnLinkedLine"))
                        {
                            // 線上を紐付いている場合
                            int lineIndex = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);
                            double t = StringConvert.GetParameterBracketToDouble(linkageItem.Parameter1, 0);

                            LinkageItem copy = new LinkageItem(linkageItem);
                            // A position on a segment mirrors both the segment index and the
                            // bracketed parameter. With 4 lines, OnLinkedLine(0)[0.25] becomes
                            // OnLinkedLine(3)[0.75].
                            copy.Parameter1 = PrmName.get_OnLinkedLines(GetLineCount() - 1 - lineIndex) + "[" + (1.0 - t) + "]";
                            linkageList.Add(copy);

                            entity.DeleteLinkageItem(linkageItem.Name);
                            linkageIndex -= 1;
                        }
                        else if (linkageItem.Parameter1.StartsWith("OnLinkedBezier"))
                        {
                            // 曲線上を紐付いている場合
                            // 対策として、線形を削除する。
                            entity.DeleteLinkageItem(linkageItem.Name);
                            // No copy is queued for a Bezier position, so this linkage is dropped
                            // rather than rewritten.
                            linkageIndex -= 1;
                        }
                    }
                }

                foreach (LinkageItem item in linkageList)
                {
                    string appLinkageInfo = item.Parameter2;
                    string parameter = item.Parameter1;
                    string linkageKeyName = item.Name;

                    // Each copy is re-added under its original name, and Parameter2 is passed
                    // through unchanged. FindEntity(item.ID) resolves to this wire, because every
                    // queued item matched ID == ID.
                    entity.AddLinkageItem(linkageKeyName, FindEntity(item.ID), parameter, appLinkageInfo);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 屈曲点を追加したときに、線形のオフセットを行います。
        /// </summary>
        /// <param name="addIndex">追加した屈曲点</param>
        /// <param name="start">追加した屈曲点が屈曲点の始点側か終点側か</param>
        private void OffsetLinkageItem(int addIndex, bool start)
        {
            // Shifts linked positions after points were inserted. When start is true, addIndex is
            // added to every pass-point, centre-point and line index, and the start link becomes a
            // pass point. When start is false, only an end-point link is turned into a pass-point
            // link.
            List<uint> linkedIDs = new List<uint>();
            StringCollection linkedParameters = new StringCollection();
            GetLinkedItemParameters(linkedIDs, linkedParameters);

            foreach (uint id in linkedIDs)
            {
                List<LinkageItem> linkageList = new List<LinkageItem>();
                DbEntity entity = FindEntity(id);

                for (int linkageIndex = 0; linkageIndex < entity.CountLinkageItem(); linkageIndex += 1)
                {
                    // RouteInfomationText entities are excluded entirely. The check does not
                    // depend on the index, so none of their linkage items is read or rewritten
                    // here.
                    if (entity.GetType() != typeof(RouteInfomationText))
                    {
                        // 伝送路文字以外のとき
                        LinkageItem linkageItem = entity.GetLinkageItem(linkageIndex);

                        if (linkageItem.Name != GetLinkageName(true) &&
                            linkageItem.Name != GetLinkageName(false) &&
                            linkageItem.ID == ID &&
                            string.IsNullOrEmpty(linkageItem.Parameter1) == false)
                        {
                            if (start)
                            {
                                // With start true, the old start point is now
                                // PassLinkedPoint(addIndex), and every other index moves up by
                                // addIndex. For example, with addIndex 1, PassLinkedPoint(2)
                                // becomes PassLinkedPoint(3).
                                if (linkageItem.Parameter1.StartsWith("StartLinkedPoint"))
                                {
                                    // 始点を紐付いている場合
                                    LinkageItem copy = new LinkageItem(linkageItem);
                                    copy.Parameter1 = PrmName.get_PassLinkedPoints(addIndex);
                                    linkageList.Add(copy);

                                    entity.DeleteLinkageItem(linkageItem.Name);
                                    linkageIndex -= 1;
                                }
                                else if (linkageItem.Parameter1.StartsWith("PassLinkedPoint"))
                                {
                                    // 中間点を紐付いている場合
                                    int pointIndex = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);

                                    LinkageItem copy = new LinkageItem(linkageItem);
                                    copy.Parameter1 = PrmName.get_PassLinkedPoints(pointIndex + addIndex);
                                    linkageList.Add(copy);

                                    entity.DeleteLinkageItem(linkageItem.Name);
                                    linkageIndex -= 1;
                                }
                                else if (linkageItem.Parameter1.StartsWith("PassLinkedCenterPoint"))
                                {
                                    // 屈曲点を紐付いている場合
                                    int lineIndex = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);

                                    LinkageItem copy = new LinkageItem(linkageItem);
                                    copy.Parameter1 = PrmName.get_PassLinkedCenterPoints(lineIndex + addIndex);
                                    linkageList.Add(copy);

                                    entity.DeleteLinkageItem(linkageItem.Name);
                                    linkageIndex -= 1;
                                }
                                else if (linkageItem.Parameter1.StartsWith("OnLinkedLine"))
                                {
                                    // 線上を紐付いている場合
                                    int lineIndex = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);
                                    double t = StringConvert.GetParameterBracketToDouble(linkageItem.Parameter1, 0);

                                    LinkageItem copy = new LinkageItem(linkageItem);
                                    // Only the segment index shifts and the bracketed parameter t
                                    // is kept, so OnLinkedLine(1)[0.4] with addIndex 2 becomes
                                    // OnLinkedLine(3)[0.4].
                                    copy.Parameter1 = PrmName.get_OnLinkedLines(lineIndex + addIndex) + "[" + t + "]";
                                    linkageList.Add(copy);

                                    entity.DeleteLinkageItem(linkageItem.Name);
                                    linkageIndex -= 1;
                                }
                                else if (linkageItem.Parameter1.StartsWith("OnLinkedBezier"))
                                {
                                    // 曲線上を紐付いている場合
                                    // 対策として、線形を削除する。
                                    entity.DeleteLinkageItem(linkageItem.Name);
                                    linkageIndex -= 1;
                                }
                            }
                            else
                            {
                                // With start false, the indices before the end do not move, so
                                // only an end-point link changes, becoming
                                // PassLinkedPoint(addIndex). Pass, centre and line links keep
                                // their text.
                                if (linkageItem.Parameter1.StartsWith("EndLinkedPoint"))
                                {
                                    // 終点を紐付いている場合
                                    LinkageItem copy = new LinkageItem(linkageItem);
                                    copy.Parameter1 = PrmName.get_PassLinkedPoints(addIndex);
                                    linkageList.Add(copy);

                                    entity.DeleteLinkageItem(linkageItem.Name);
                                    linkageIndex -= 1;
                                }
                                else if (linkageItem.Parameter1.StartsWith("OnLinkedBezier"))
                                {
                                    // 曲線上を紐付いている場合
                                    // 対策として、線形を削除する。
                                    entity.DeleteLinkageItem(linkageItem.Name);
                                    linkageIndex -= 1;
                                }
                            }
                        }
                    }
                }

                // Copies are added back only after the whole scan, as in ReverseLinkageItem, so
                // the scan cannot meet a rewritten item and offset it a second time.
                foreach (LinkageItem item in linkageList)
                {
                    string appLinkageInfo = item.Parameter2;
                    string parameter = item.Parameter1;
                    string linkageKeyName = item.Name;

                    entity.AddLinkageItem(linkageKeyName, FindEntity(item.ID), parameter, appLinkageInfo);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 他の屈曲線の線形を対象の屈曲線に繋ぎます。
        /// </summary>
        /// <param name="electricWire1">線形の付け替え元の屈曲線</param>
        private void ConnectLinkageItem(ElectricWire electricWire1)
        {
            // The linked IDs come from electricWire1, not from this wire, so only entities tied to
            // the source wire are visited, and their items are matched on electricWire1.ID.
            List<uint> linkedIDs = new List<uint>();
            StringCollection linkedParameters = new StringCollection();
            electricWire1.GetLinkedItemParameters(linkedIDs, linkedParameters);

            foreach (uint id in linkedIDs)
            {
                List<LinkageItem> linkageList = new List<LinkageItem>();
                DbEntity entity = FindEntity(id);

                for (int linkageIndex = 0; linkageIndex < entity.CountLinkageItem(); linkageIndex += 1)
                {
                    if (entity.GetType() != typeof(RouteInfomationText))
                    {
                        // 伝送路文字以外のとき
                        LinkageItem linkageItem = entity.GetLinkageItem(linkageIndex);

                        // The name check still compares against this wire's own start and end
                        // linkage names, while the ID check looks for the source wire.
                        if (linkageItem.Name != GetLinkageName(true) &&
                            linkageItem.Name != GetLinkageName(false) &&
                            linkageItem.ID == electricWire1.ID &&
                            string.IsNullOrEmpty(linkageItem.Parameter1) == false)
                        {
                            if (linkageItem.Parameter1.StartsWith("StartLinkedPoint"))
                            {
                                // 始点を紐付いている場合
                                LinkageItem copy = new LinkageItem(linkageItem);
                                // Parameter1 is kept as it is and only the target ID is switched,
                                // so the link moves to this wire at the same textual position.
                                copy.ID = ID;
                                linkageList.Add(copy);

                                entity.DeleteLinkageItem(linkageItem.Name);
                                linkageIndex -= 1;
                            }
                            else if (linkageItem.Parameter1.StartsWith("EndLinkedPoint"))
                            {
                                // 終点を紐付いている場合
                                LinkageItem copy = new LinkageItem(linkageItem);
                                copy.ID = ID;
                                linkageList.Add(copy);

                                entity.DeleteLinkageItem(linkageItem.Name);
                                linkageIndex -= 1;
                            }
                            else if (linkageItem.Parameter1.StartsWith("PassLinkedPoint"))
                            {
                                // 中間点を紐付いている場合
                                int pointIndex = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0);

                                LinkageItem copy = new LinkageItem(linkageItem);
                                copy.ID = ID;
                                linkageList.Add(copy);
                                entity.DeleteLinkageItem(linkageItem.Name);
                                linkageIndex -= 1;
                            }
                            else if (linkageItem.Parameter1.StartsWith("PassLinkedCenterPoint"))
                            {
                                // 屈曲部点を紐付いている場合
                                LinkageItem copy = new LinkageItem(linkageItem);
                                copy.ID = ID;
                                linkageList.Add(copy);

                                entity.DeleteLinkageItem(linkageItem.Name);
                                linkageIndex -= 1;
                            }
                            else if (linkageItem.Parameter1.StartsWith("OnLinkedLine"))
                            {
                                // 線上を紐付いている場合
                                LinkageItem copy = new LinkageItem(linkageItem);
                                copy.ID = ID;
                                linkageList.Add(copy);

                                entity.DeleteLinkageItem(linkageItem.Name);
                                linkageIndex -= 1;
                            }
                            else if (linkageItem.Parameter1.StartsWith("OnLinkedBezier"))
                            {
                                // 曲線上を紐付いている場合
                                // 対策として、線形を削除する。
                                entity.DeleteLinkageItem(linkageItem.Name);
                                linkageIndex -= 1;
                            }
                        }
                    }
                }

                foreach (LinkageItem item in linkageList)
                {
                    string appLinkageInfo = item.Parameter2;
                    string parameter = item.Parameter1;
                    string linkageKeyName = item.Name;

                    // FindEntity(item.ID) now resolves to this wire, since every queued copy had
                    // its ID replaced.
                    entity.AddLinkageItem(linkageKeyName, FindEntity(item.ID), parameter, appLinkageInfo);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択した線に垂直の方向に移動させるポイント（PassPoint点）に対して、
        /// 移動すべき点の位置を計算します。
        /// </summary>
        /// <param name="electricwireEntity">屈曲線</param>
        /// <param name="vector">屈曲線に対して垂直の方向</param>
        /// <param name="baseVector">屈曲線に対して垂直の方向</param>
        /// <param name="p1Index">選択した線の始点側の屈曲点の位置</param>
        /// <param name="p2Index">選択した線の終点側の屈曲点の位置</param>
        /// <param name="p1MoveVector">選択した線の始点側の屈曲点を、移動移動先へ移動するベクトル</param>
        /// <param name="p2MoveVector">選択した線の終点側の屈曲点を、移動移動先へ移動するベクトル</param>
        /// <param name="backupArticleMarkPoints">屈曲点の追加を反映させる記号位置</param>
        private void CalcMoveVector(
            ElectricWire electricwireEntity,
            Point vector,
            ref Point baseVector,
            ref int p1Index,
            ref int p2Index,
            ref Point p1MoveVector,
            ref Point p2MoveVector,
            ArticleMarkPoints backupArticleMarkPoints)
        {
            // cur_s is the start point of the selected segment. next_s starts equal to it and only
            // becomes the preceding point when one exists, so at the first point next_s and cur_s
            // coincide.
            Point cur_s = electricwireEntity.Points[p1Index];
            Point next_s = electricwireEntity.Points[p1Index];
            Point unitLine_s = new Point();
            // unitLine_s points from the segment's start back toward the preceding point, the
            // direction along which that end can slide. The first point has no neighbour, so the
            // requested vector's direction is used instead.
            if (p1Index == 0)
            {
                unitLine_s = vector.UnitVector();
            }
            else
            {
                next_s = electricwireEntity.Points[p1Index - 1];
                unitLine_s = (next_s - cur_s).UnitVector();
            }
            Point cur_e = electricwireEntity.Points[p2Index];
            Point next_e = electricwireEntity.Points[p2Index];
            Point unitLine_e = new Point();
            // Likewise, unitLine_e points from the segment's end toward the following point, and
            // falls back to the vector's direction at the last point.
            if (p2Index == electricwireEntity.GetPointCount() - 1)
            {
                unitLine_e = vector.UnitVector();
            }
            else
            {
                next_e = electricwireEntity.Points[p2Index + 1];
                unitLine_e = (next_e - cur_e).UnitVector();
            }
            Point normal = Point.ZVector;
            // Crossing the Z axis with the segment gives a unit direction perpendicular to the
            // segment in the XY plane, and this is returned through baseVector. For a segment from
            // (0,0,0) to (10,0,0), Z × (10,0,0) = (0,10,0), so baseVector is (0,1,0).
            Point unitVector = Point.Cross(normal, cur_e - cur_s).UnitVector();
            baseVector = unitVector;
            // cos is the Point.Valvavan value of the requested vector with baseVector. len_s and
            // len_e are the values of each neighbour direction with baseVector, and they decide
            // below whether an end can slide along its neighbour.
            double cos = Point.Valvavan(vector, baseVector);
            double len_s = Point.Valvavan(baseVector, unitLine_s);
            double len_e = Point.Valvavan(baseVector, unitLine_e);

            IAddPoint addPoint = electricwireEntity as IAddPoint;
            // When len_s is not near zero, the start slides along its neighbour direction, scaled
            // by cos divided by len_s; a smaller len_s therefore gives a longer slide.
            if (Calc.IsNearZero(len_s) == false)
            {
                // 対象の始点に紐付いているPassPoint点を移動させます。
                p1MoveVector = unitLine_s * cos / len_s;
            }
            else if (addPoint != null && Calc.IsNearZero(cos) == false)
            {
                // 垂直方向に移動するPassPoint点がないとき

                // PassPoint点を始点に追加する。
                AddPointArg arg = new AddPointArg();
                // Otherwise a duplicate of cur_s is inserted as PassPoint(p1Index), so with
                // p1Index 2 the name is PassPoint(2). The increments below match the new point
                // being placed at p1Index: the old start and every later point move up one, so
                // p1Index + 1 is the start of the selected segment again, and p2Index follows when
                // it lies after it.
                arg.Name = "PassPoint" + "(" + p1Index + ")";
                arg.Point = cur_s;
                addPoint.AddPoint(arg);

                if (backupArticleMarkPoints != null)
                {
                    // The inserted index is recorded in the article mark backup, cast to short.
                    backupArticleMarkPoints.AddPointRevision((short)p1Index);
                }

                if (p2Index > p1Index)
                {
                    // PassPoint点を追加するので、垂直方向に移動させる終点側の点の
                    // インデックスに加算する。
                    p2Index += 1;
                }
                p1Index += 1;

                // Without a slide direction, the start moves straight along baseVector, scaled by
                // cos.
                p1MoveVector = baseVector * cos;
            }
            else
            {
                // With cos near zero, or an entity without IAddPoint, the start does not move.
                p1MoveVector = Point.Empty;
            }

            cos = Point.Valvavan(vector, baseVector);
            if (Calc.IsNearZero(len_e) == false)
            {
                // 対象の終点に紐付いているPassPoint点を移動させます。
                p2MoveVector = unitLine_e * cos / len_e;
            }
            else if (addPoint != null && Calc.IsNearZero(cos) == false)
            {
                // 垂直方向に移動するPassPoint点がないとき

                // PassPoint点を終点に追加する。
                AddPointArg arg = new AddPointArg();
                // No index update follows this insertion. With the new point at p2Index, the
                // selected segment still ends at p2Index, and the original end sits at p2Index + 1
                // next to the following segment.
                arg.Name = "PassPoint" + "(" + p2Index + ")";
                arg.Point = cur_e;
                addPoint.AddPoint(arg);

                if (backupArticleMarkPoints != null)
                {
                    backupArticleMarkPoints.AddPointRevision((short)p2Index);
                }

                p2MoveVector = baseVector * cos;
            }
            else
            {
                p2MoveVector = Point.Empty;
            }

            // The steps below turn each move vector into a target point (prev or next) and may
            // correct it. Both vectors are rebuilt from the targets afterwards, so an uncorrected
            // target gives back the same vector.
            bool isParallel = false;
            Point prev = cur_s + p1MoveVector;
            Point pmv = prev - next_s;
            Point v1 = cur_s - next_s;
            // IsParallel compares the start's old offset from next_s with its new one and also
            // sets isParallel through its ref argument. The correction runs only when both are
            // true.
            if (v1.IsParallel(pmv, ref isParallel))
            {
                Point unitLine = (cur_e - cur_s).UnitVector();
                Point crossProduct = Point.Cross(unitLine, normal);
                Point backUnitVec = crossProduct.UnitVector();

                if (isParallel)
                {
                    Point pp = prev - next_s;
                    // The correction applies only when the Point.Valvavan value of the new
                    // offset's direction with the segment direction is negative. prev is then
                    // replaced by the Middle of the crossing that Line.GetCrossPoint finds between
                    // the line through prev along the segment and the line from next_s through
                    // next_s + p0. When no crossing is found, prev is kept.
                    if (Point.Valvavan(pp.UnitVector(), unitLine) < 0)
                    {
                        double len1 = Point.Valvavan((cur_s - next_s).UnitVector(), unitLine);
                        double len2 = Point.Valvavan((cur_s - next_s).UnitVector(), backUnitVec);

                        Point ptmp = backUnitVec * len2;
                        // p0 is built from the unit vector of cur_s - next_s: its Valvavan value
                        // with unitLine times unitLine, minus its Valvavan value with backUnitVec
                        // times backUnitVec.
                        Point p0 = unitLine * len1 - ptmp;

                        Line line = new Line();
                        Point _p1 = next_s + p0;
                        Point _p2 = prev + unitLine;
                        if (Line.GetCrossPoint(prev, _p2, next_s, _p1, ref line))
                        {
                            prev = line.Middle;
                        }
                    }
                }
            }
            p1MoveVector = prev - cur_s;
            Point next = cur_e + p2MoveVector;
            Point pnv = next - next_e;
            Point v2 = cur_e - next_e;
            // The end gets the same check, with the segment direction reversed so that unitLine
            // points from cur_e toward cur_s.
            if (v2.IsParallel(pnv, ref isParallel))
            {
                Point unitLine = (cur_s - cur_e).UnitVector();
                Point crossProduct = Point.Cross(unitLine, normal);
                Point backUnitVec = crossProduct.UnitVector();

                if (isParallel)
                {
                    Point pp = next - next_e;
                    if (Point.Valvavan(pp.UnitVector(), unitLine) < 0)
                    {
                        double len1 = Point.Valvavan((cur_e - next_e).UnitVector(), unitLine);
                        double len2 = Point.Valvavan((cur_e - next_e).UnitVector(), backUnitVec);
                        Point ptmp = backUnitVec * len2;
                        Point p0 = unitLine * len1 - ptmp;

                        Line line = new Line();
                        Point _p1 = next_e + p0;
                        Point _p2 = next + unitLine;
                        if (Line.GetCrossPoint(next, _p2, next_e, _p1, ref line))
                        {
                            next = line.Middle;
                        }
                    }
                }
            }
            p2MoveVector = next - cur_e;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Pulls the moved ends of the selected segment back where needed, so every bend next to
        /// them has room for its radius. A bend of radius R at a corner whose edges meet at angle A
        /// uses R / tan(A / 2) of each edge: R 10 at 90 degrees uses 10, and at 60 degrees about
        /// 17.3. Only an ElectricWire is handled; for any other entity both vectors are left as
        /// passed.
        /// </summary>
        private void ReviseMoveVectorByBendRadius(DbEntity entity, ValleLia.Drawing.Viewport viewport, Point baseVector, int p1Index, int p2Index, ref Point p1MoveVector, ref Point p2MoveVector)
        {
            Point mv1, mv2;

            ElectricWire ew = entity as ElectricWire;
            if (ew != null)
            {
                // mv1 and mv2 are where the segment's start and end land after the moves passed
                // in. They track cur_s + p1MoveVector and cur_e + p2MoveVector throughout.
                Point cur_s = ew.Points[p1Index];
                Point cur_e = ew.Points[p2Index];

                mv1 = cur_s + p1MoveVector;
                mv2 = cur_e + p2MoveVector;

                Point normal = Point.ZVector;
                Point p2 = cur_s - cur_e;
                Point cross = Point.Cross(normal, p2);
                Point crPrev = cross.UnitVector();
                double s = 0.0;
                double e = 0.0;

                // At the first point, prev is just mv1 shifted by a unit perpendicular, and s and
                // e stay zero, so the start-side check below is skipped.
                Point prev = mv1 + crPrev;

                if (p1Index != 0)
                {
                    int previous = p1Index - 1;
                    prev = ew.Points[previous];
                    Point p1 = prev - mv1;
                    Point v1 = p1.UnitVector();
                    Point mv = mv2 - mv1;
                    Point v2 = mv.UnitVector();
                    // s is the length the bend at the moved start uses from each edge, taken from
                    // the bend radius at p1Index and half the angle between its edges. A near-zero
                    // tangent, as for edges folding back onto each other, leaves s at zero.
                    double rad = Angle.ToRadian(Point.Angle(v1, v2) * 0.5);

                    double tan = System.Math.Tan(rad);
                    if (!Calc.IsNearZero(tan))
                    {
                        s = ew.GetBendRadius(viewport, p1Index) / System.Math.Tan(rad);
                    }

                    // e is the same length for the bend at the previous point, measured with the
                    // new direction toward mv1. It needs a point before that one, so previous must
                    // not be the first point.
                    if (previous != 0)
                    {
                        Point p0 = ew.Points[previous - 1] - prev;
                        Point vp = p0.UnitVector();
                        Point p = mv1 - prev;
                        Point vmv = p.UnitVector();
                        rad = Angle.ToRadian(Point.Angle(vp, vmv) * 0.5);

                        tan = System.Math.Tan(rad);
                        if (!Calc.IsNearZero(tan))
                        {
                            e = ew.GetBendRadius(viewport, previous) / System.Math.Tan(rad);
                        }
                    }
                }

                Point p3 = cur_e - cur_s;
                Point cross1 = Point.Cross(normal, p3);
                Point crEnd = cross1.UnitVector();

                Point next = mv2 + crEnd;

                if (p2Index < ew.Points.Count - 1)
                {
                    next = ew.Points[p2Index + 1];
                }

                if (s != 0 || e != 0)
                {
                    // If the edge from prev to mv1 is shorter than s + e, the start is pushed away
                    // from prev to that distance along the same direction, or put onto prev when
                    // it is closer than half of it. Example: s 10 and e 5 give 15; at distance 12
                    // the start moves out to 15 from prev, and at distance 6 it is placed on prev.
                    if (mv1.Distance(prev) < s + e)
                    {
                        Point backPoint;
                        double div;

                        div = s + e;

                        if (mv1.Distance(prev) < (div) / 2)
                        {
                            backPoint = prev;
                        }
                        else
                        {
                            Point v = mv1 - prev;
                            Point vector = v.UnitVector() * div;

                            backPoint = prev + vector;
                        }
                        Point right = backPoint - mv1;
                        p1MoveVector += right;

                        Line line1 = new Line();
                        Point t = mv2 - mv1;
                        Point __p1 = backPoint + t;
                        Point __p2 = next;
                        // The end then slides along its neighbour edge, from mv2 toward next, to
                        // where a line through backPoint parallel to mv1-to-mv2 crosses it, so the
                        // segment keeps its direction. With no crossing, mv2 stays.
                        if (Line.GetCrossPoint(backPoint, __p1, mv2, __p2, ref line1))
                        {
                            mv2 = line1.Middle;
                        }

                        Point mmv = mv2 - cur_e;
                        // p2MoveVector is replaced rather than added to, because mv2 already
                        // includes the earlier move.
                        p2MoveVector = mmv;

                        // mv1 is updated so the end-side check measures from the revised start.
                        mv1 = backPoint;
                    }
                }

                double ss = 0.0;
                double ee = 0.0;

                // The end side mirrors the start side: ss is the bend length at p2Index, and ee is
                // the one at the following point, computed only when that point is not the last.
                if (p2Index < ew.Points.Count - 1)
                {
                    int nextV = p2Index + 1;

                    next = ew.Points[nextV];
                    Point vector = next - mv2;
                    Point v = vector.UnitVector();
                    Point p = mv1 - mv2;
                    Point vv = p.UnitVector();
                    double rad = Angle.ToRadian(Point.Angle(v, vv) * 0.5);
                    double tan = System.Math.Tan(rad);
                    if (!Calc.IsNearZero(tan))
                    {
                        ss = ew.GetBendRadius(viewport, p2Index) / System.Math.Tan(rad);
                    }

                    if (nextV < ew.Points.Count - 1)
                    {
                        Point next1 = ew.Points[nextV + 1] - next;
                        Point n = next1.UnitVector();
                        Point p1 = mv2 - next;
                        Point np = p1.UnitVector();
                        rad = Angle.ToRadian(Point.Angle(n, np) * 0.5);
                        tan = System.Math.Tan(rad);
                        if (!Calc.IsNearZero(tan))
                        {
                            ee = ew.GetBendRadius(viewport, nextV) / System.Math.Tan(rad);
                        }
                    }

                    if(ss != 0 || ee != 0)
                    {
                        double div = ee + ss;
                        // As for the start, if the edge from mv2 to next is shorter than ss + ee,
                        // the end is pushed to that distance from next, or put onto next when
                        // closer than half of it. The start then slides along its edge toward
                        // prev, keeping the segment parallel.
                        if (mv2.Distance(next) < div)
                        {
                            Point backPoint;

                            if (mv2.Distance(next) < div / 2)
                            {
                                backPoint = next;
                            }
                            else
                            {
                                Point diff = mv2 - next;
                                Point offset = diff.UnitVector() * div;
                                backPoint = next + offset;
                            }

                            Point mp = backPoint - mv2;
                            p2MoveVector += mp;

                            Line line1 = new Line();
                            Point mm = mv1 - mv2;
                            Point mmm = backPoint + mm;
                            Point mmm1 = prev;
                            if (Line.GetCrossPoint(backPoint, mmm, mv1, mmm1, ref line1))
                            {
                                mv1 = line1.Middle;
                            }

                            Point rep = mv1 - cur_s;
                            p1MoveVector = rep;

                            mv2 = backPoint;
                        }
                    }
                }

                // When there are bends at both ends, the segment itself must be at least s + ss
                // long, and a shorter one has both ends moved apart. IsNearValue lets a length
                // that already matches pass unchanged.
                if (s != 0 && ss != 0)
                {
                    double minimunDistance = ss + s;

                    if (!Calc.IsNearValue(mv1.Distance(mv2), minimunDistance))
                    {
                        if (mv1.Distance(mv2) < minimunDistance)
                        {
                            Point backMv1;
                            Point backMv2;
                            double dis = minimunDistance;

                            Line line1 = new Line();
                            // The crossing of lines prev-mv1 and next-mv2 is where the two
                            // neighbour edges would meet; when there is no crossing, nothing
                            // changes.
                            if (Line.GetCrossPoint(prev, mv1, next, mv2, ref line1))
                            {
                                // A segment shorter than half the needed length has both ends
                                // collapsed onto that crossing.
                                if (mv1.Distance(mv2) < dis / 2)
                                {
                                    backMv1 = line1.Middle;
                                    backMv2 = line1.Middle;
                                }
                                else
                                {
                                    // Otherwise, pt2 sits at fraction s / (s + ss) along the
                                    // segment, and p4 lies on the ray from the crossing through
                                    // pt2, scaled by s over pt2's distance from mv1. Example: s
                                    // 10, ss 10 and length 15 put pt2 7.5 from mv1, giving a scale
                                    // of about 1.33. backMv1 and backMv2 then sit s and ss from
                                    // p4, on either side along the segment's direction.
                                    Point p1 = (mv2 - mv1) * (s / dis);
                                    Point pt2 = mv1 + p1;
                                    double len = s / pt2.Distance(mv1);
                                    Point mid = line1.Middle;
                                    Point pt3 = (pt2 - mid) * len;
                                    Point p4 = line1.Middle + pt3;
                                    Point mv = mv1 - mv2;
                                    Point mmv = mv.UnitVector() * s;
                                    backMv1 = p4 + mmv;

                                    Point mmv1 = mv2 - mv1;
                                    Point backm = mmv1.UnitVector() * ss;
                                    backMv2 = p4 + backm;
                                }

                                Point mm = backMv1 - mv1;
                                Point mm1 = backMv2 - mv2;

                                // Adding the differences makes cur_s + p1MoveVector equal backMv1
                                // and cur_e + p2MoveVector equal backMv2, since mv1 and mv2 match
                                // the vectors at this point.
                                p1MoveVector += mm;
                                p2MoveVector += mm1;
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 高さ変更符号かどうかを取得します。
        /// </summary>
        /// <param name="entity">判定する設備図形</param>
        /// <returns>高さ変更符号のときはtrue, そうでないときはfalse</returns>
        private bool IsHeightChangeSymbol(FacilityEntity entity)
        {
            // The result is true only for a Machine that is an electric wire symbol with symbol
            // data whose SymbolType is HeightChange. A null entity, any other type, or missing
            // data gives false.
            if (entity == null)
            {
                return false;
            }

            if (entity.IsElectricWireSymbol() == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            // 配線図符号図形データを取得する。
            ElectricWireSymbolData electricWireSymbolData = null;
            Machine machine = entity as Machine;
            if (machine != null)
            {
                electricWireSymbolData = machine.ElectricWireSymbolData;
            }
            else
            {
                return false;
            }

            if (electricWireSymbolData == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            bool ret = electricWireSymbolData.SymbolType == ElectricWireSymbolData.SymbolShapeType.HeightChange;

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 高さ変更のシンボルのとき、
        /// 引数の位置を射影した位置を返します。
        /// </summary>
        /// <param name="entity">接続先の設備図形</param>
        /// <param name="p">射影する位置</param>
        /// <returns>高さ変更のシンボルのときは射影した位置</returns>
        private Point ProjectForConnectedHeight(FacilityEntity entity, Point p)
        {
            if (IsHeightChangeSymbol(entity) == false)
            {
                // 高さ変更のシンボルでないとき、基準点を通る平面へ射影します。
                Point ret = Plane.Project(entity.BasePoint, this.Normal, p);
                GC.KeepAlive(this);
                return ret;
            }

            // IsHeightChangeSymbol returned true, so entity is a Machine with symbol data, and the
            // cast and reads below have a value.
            Machine machine = entity as Machine;
            ElectricWireSymbolData symbolData = machine.ElectricWireSymbolData;

            // 入力位置を射影した位置と、上段側切替高さとの差を求める。
            double z = p.Z;
            // The allowed band runs from LowerLength below the machine's base height to
            // UpperLength above it. Example: base Z 100, UpperLength 50 and LowerLength 30 give an
            // upper height of 150 and a lower height of 70.
            double upperHeight = symbolData.UpperLength + machine.BasePoint.Z;
            if (Calc.IsNearValue(z, upperHeight))
            {
                GC.KeepAlive(this);
                return p;
            }

            // 入力位置を射影した位置と、下段側切替高さとの差を求める。
            double lowerHeight = machine.BasePoint.Z - symbolData.LowerLength;
            if (Calc.IsNearValue(z, lowerHeight))
            {
                GC.KeepAlive(this);
                return p;
            }

            // A point on either limit, within IsNearValue's tolerance, or strictly between them is
            // returned unprojected, so its height is kept as entered.
            if (z < upperHeight && z > lowerHeight)
            {
                // 切替高さの範囲内の位置が入力されているとき
                return p;
            }

            // 上段側切替高さと下段側切替高さの差が小さいほうの位置に移動させます。
            double upperGap = System.Math.Abs(z - upperHeight);
            double lowerGap = System.Math.Abs(z - lowerHeight);

            Point pm = machine.BasePoint;
            // Outside the band the nearer limit wins, and a tie goes to the upper one. With the
            // example band, z 160 has gaps 10 and 90 and goes to 150, while z 40 has gaps 110 and
            // 30 and goes to 70. The plane used passes through the machine's base point moved to
            // that height.
            if (upperGap <= lowerGap)
            {
                pm.Z = upperHeight;
            }
            else
            {
                pm.Z = lowerHeight;
            }

            Point ret0 = Plane.Project(pm, Normal, p);
            GC.KeepAlive(this);
            return ret0;
        }
    }
}
