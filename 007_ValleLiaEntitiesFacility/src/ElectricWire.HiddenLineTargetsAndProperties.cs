/*
 * Implements the electric wire's hidden-line targets, route-information text handover, conversion
 * to an older save format, its overridden properties, and cloning. Both kinds of hidden-line
 * target are entity IDs stored in the one autoHiddenLineTargets list. Each ID is paired with a
 * linkage item named from a mark name, a dot and the ID, so the add and remove methods must build
 * the same name. Route-information texts are found through GetLinkedList and, when a wire is
 * replaced, sorted by the XY distance that GetProjectPointDistanceXY measures from each text's
 * anchor to the old and the new wire. Every setter and mutating method here calls Backup before it
 * changes state, and Clone relies on Copy to fill a fresh wire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 電線を表現したクラスです。
    /// </summary>
    public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
    {
        /// <summary>
        /// 自動配線の非表示線の目標として有効２次元エンティティ且つ投影方法と
        /// 表示階が設定の投影方法と表示階であった時Trueを返却します。
        /// </summary>
        /// <remarks>
        /// 戻り値がTrueの場合でもAddAutoWiringHiddenLineTargetが正常に動作するとは限りません。
        /// </remarks>
        /// <param name="entity">目標の候補になる図面要素です。</param>
        /// <returns>自動配線の非表示線目標となり得る条件に当て嵌まっているかを返却します。</returns>
        public bool EnableAutoWiringHiddenLineTarget(ElectricWire entity)
        {
            // Gap vectors and link points for this wire and for the candidate are computed only
            // when a current viewport exists; with a null viewport the code still goes on to the
            // mark lookup below with that null viewport.
            Point point1, point2, gapVector1, gapVector2;
            Viewport viewport;
            viewport = CurrentViewport;
            if (viewport != null)
            {
                gapVector2 = GetEndGapVector(viewport);
                gapVector1 = GetStartGapVector(viewport);
                GetLinkPoints(viewport, gapVector1, gapVector2);
                point2 = entity.GetEndGapVector(viewport);
                point1 = entity.GetStartGapVector(viewport);
                entity.GetLinkPoints(viewport, point1, point2);
            }

            // The mark index starts at -16 and is passed by reference; the result depends only on
            // whether the lookup returns at least one mark view item, not on the index written
            // back.
            short markIndex = -16;
            bool result = GetAutoWiringHiddenLineMarkViewItems(viewport, entity, ref markIndex).Count > 0;
            // GC.KeepAlive keeps this object reachable up to this point; the same call closes most
            // members in this class.
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 自動配線の非表示線の目標を追加します。
        /// </summary>
        /// <remarks>
        /// 原本に存在したが自動配線非表示線の省略対象とするには引数が足らません。
        /// </remarks>
        /// <param name="entityID">図面要素IDです。</param>
        public void AddAutoWiringHiddenLineTarget(uint entityID)
        {
            string str1, str2;

            // A duplicate ID is ignored: no backup is taken and no second linkage item is added.
            if (!autoHiddenLineTargets.Contains(entityID))
            {
                // Backup runs before the list and the linkage item change, the same order every
                // mutating member here follows.
                Backup();
                autoHiddenLineTargets.Add(entityID);
                str1 = AutoHiddenLineMarkName;
                str2 = ".";
                // The linkage name is the mark name, a valvavan and the ID;
                // RemoveAutoWiringHiddenLineTarget deletes by building the same string, so both
                // must keep this form.
                AddLinkageItem(str1 + str2 + entityID, FindEntity(entityID), null, null);
            }
        }

        /// <summary>
        /// 記号非表示線記号を追加します。
        /// </summary>
        /// <param name="entityID">図面要素IDです。</param>
        public void AddSymbolHiddenLineTarget(uint entityID)
        {
            string name1, str2;

            // This method checks and fills the same autoHiddenLineTargets list as the auto-wiring
            // method, so an ID already present from either kind is skipped. Only the linkage name
            // prefix, SymbolHiddenLineName, differs between the two kinds.
            if (!autoHiddenLineTargets.Contains(entityID))
            {
                Backup();
                autoHiddenLineTargets.Add(entityID);
                name1 = SymbolHiddenLineName;
                str2 = ".";
                AddLinkageItem(name1 + str2 + entityID, FindEntity(entityID), null, null);
            }
        }

        /// <summary>
        /// 自動配線の非表示線の目標を削除します。
        /// </summary>
        /// <param name="entityID">図面要素IDです。</param>
        public void RemoveAutoWiringHiddenLineTarget(uint entityID)
        {
            AutoHiddenLineDiffItem diffItem;
            ElectricWire elWire;

            // When the ID is not a target, nothing happens, not even a backup; this check is also
            // what ends the two-way removal below.
            if (autoHiddenLineTargets.Contains(entityID))
            {
                Backup();
                autoHiddenLineTargets.Remove(entityID);
                // The linkage name is rebuilt as mark name, dot and ID, the same form
                // AddAutoWiringHiddenLineTarget used when it created the item.
                DeleteLinkageItem(AutoHiddenLineMarkName + "." + entityID);

                // Diff items whose EntityID matches the removed target are deleted; diff items
                // recorded against other entities stay.
                foreach (Int16 id in GetAutoHiddenLineDiffIDs())
                {
                    diffItem = GetAutoHiddenLineDiffItem(id);
                    if (diffItem != null && diffItem.EntityID == entityID)
                    {
                        RemoveAutoHiddenLineDiffItem(id);
                    }
                }

                // When the target is itself a wire, this wire's ID is removed from that wire's
                // targets too. That call looks this wire up and calls back here, but this wire
                // already dropped the target ID above, so the callback finds nothing and returns
                // at once.
                elWire = FindEntity(entityID) as ElectricWire;
                if (elWire != null)
                {
                    elWire.RemoveAutoWiringHiddenLineTarget(ID);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 記号非表示線の目標を削除します。
        /// </summary>
        /// <param name="entityID">図面要素IDです。</param>
        public void RemoveSymbolHiddenLineTarget(uint entityID)
        {
            // Only the list entry and the symbol-named linkage item are removed; unlike the
            // auto-wiring removal, diff items and the target entity are left as they are.
            if (autoHiddenLineTargets.Contains(entityID))
            {
                Backup();
                autoHiddenLineTargets.Remove(entityID);
                DeleteLinkageItem(SymbolHiddenLineName + "." + entityID);
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// 自動配線情報の非表示線の情報をクリアします。
        /// </summary>
        public void ClearAutoWiringHiddenLine()
        {
            // The list is copied to an array first because RemoveAutoWiringHiddenLineTarget takes
            // entries out of autoHiddenLineTargets while the loop runs.
            Backup();
            uint[] targetCopy;
            targetCopy = autoHiddenLineTargets.ToArray();

            for (int i = 0; i < targetCopy.Length; i++)
            {
                uint entityID = targetCopy[i];
                ElectricWire targetEntity = FindEntity(entityID) as ElectricWire;

                // Only IDs that resolve to an ElectricWire are removed; IDs of missing entities or
                // of other entity types stay in the list.
                if (targetEntity != null)
                {
                    RemoveAutoWiringHiddenLineTarget(entityID);
                }
            }
            // After the loop every remaining diff item is deleted, including items tied to IDs
            // that were not wires.
            foreach (Int16 id in GetAutoHiddenLineDiffIDs())
            {
                RemoveAutoHiddenLineDiffItem(id);
            }
        }

        /// <summary>
        /// 記号非表示線の情報をクリアします。
        /// </summary>
        public void ClearSymbolHiddenLine()
        {
            // Uses the same array snapshot, because RemoveSymbolHiddenLineTarget also changes
            // autoHiddenLineTargets during the loop.
            Backup();
            uint[] targetCopy;
            targetCopy = autoHiddenLineTargets.ToArray();

            for (int i = 0; i < targetCopy.Length; i++)
            {
                uint entityID = targetCopy[i];
                FacilityEntity targetEntity = FindEntity(entityID) as FacilityEntity;

                // Here an ID is removed when it resolves to any FacilityEntity; the removal
                // deletes the symbol-named linkage item for that ID.
                if (targetEntity != null)
                {
                    RemoveSymbolHiddenLineTarget(entityID);
                }
            }
        }

        /// <summary>
        /// ビュー座標系で近い線分の位置を返却します。
        /// </summary>
        /// <param name="point">計算点位置です。</param>
        /// <returns></returns>
        public int GetRouteInfomationLinkLineNo(Point point)
        {
            // Returns the index of the link-point segment nearest to the point, or -1 when there
            // are fewer than two link points and the loop never runs.
            int result = -1;
            double distance, min;
            PointArray points;
            Line viewLine;
            Point point1, point2, gapVector1, gapVector2, direction;
            // Link points are taken on OwnerDrawingSurface with the start and end gap vectors
            // applied, which is the same set of points GetLinkPoints builds elsewhere in this
            // class.
            gapVector2 = GetEndGapVector(OwnerDrawingSurface);
            gapVector1 = GetStartGapVector(OwnerDrawingSurface);
            points = GetLinkPoints(OwnerDrawingSurface, gapVector1, gapVector2);
            min = Double.MaxValue;
            for (int i = 0; i < points.Count - 1; i++)
            {
                point2 = points[i + 1];
                point1 = points[i];
                viewLine = new Line(point1, point2);
                direction = viewLine.ProjectOnSegment(point) - point;
                distance = direction.Length();
                // A later segment wins only when it is more than 0.001 closer than the best so
                // far, so on near ties the earlier index stays. Example: distances 5.0 then 4.9995
                // keep index 0, while 5.0 then 4.99 pick index 1, since 4.99 + 0.001 = 4.991 is
                // below 5.0.
                if (min > distance + 0.001)
                {
                    min = distance;
                    result = i;
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ビュー座標系で近い線分の平均値を用いてモデル座標位置の点を返却します。
        /// </summary>
        /// <param name="drawingSurface">描画面です。</param>
        /// <param name="point">描画単位座標系の点です。</param>
        /// <returns></returns>
        public Point GetRouteInfomationLinkPoint(IDrawingSurface drawingSurface, Point point)
        {
            PointArray points;
            int index;
            // The index is chosen from link points on OwnerDrawingSurface and then passed to
            // GetLine together with the search points of the given drawingSurface; the result is
            // the middle of the line that GetLine returns.
            index = GetRouteInfomationLinkLineNo(point);
            points = GetSearchPoints(drawingSurface);
            Line temp = GetLine(points, index);
            Point result = temp.Middle;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// モデル座標位置の点から配管，配線，管ダクト，ダクトの点へＸｙ平面投影した距離を返却します。
        /// </summary>
        /// <param name="drawingSurface">描画面です。</param>
        /// <param name="point">描画単位座標系の点です。</param>
        /// <returns></returns>
        public double GetProjectPointDistanceXY(IDrawingSurface drawingSurface, Point point)
        {
            double result, distance, min;
            double linkSearchPosition = 0;
            bool hasLinePoint;
            Point interpolationPoint;
            int lineNo = 0;

            // First the point is projected onto the wire to find a position along it; when that
            // succeeds, PointsLerp turns the position into a point and the XY distance to that
            // point is returned.
            if (GetPointsProjectInterpolater(drawingSurface, point, true, ref linkSearchPosition, true, true))
            {
                interpolationPoint = new Point();

                interpolationPoint = PointsLerp(drawingSurface, linkSearchPosition, true, ref interpolationPoint, ref lineNo);

                distance = point.DistanceXY(interpolationPoint);
                GC.KeepAlive(this);
                return distance;
            }
            // Fallback when projection fails: the smallest XY distance from the point to any
            // search point of Line type.
            min = double.MaxValue;
            hasLinePoint = false;
            foreach (SearchPoint searchPoint in CreateSearchPoints(drawingSurface).List)
            {
                if (searchPoint.PointType == SearchPointType.Line)
                {
                    hasLinePoint = true;
                    distance = point.DistanceXY(searchPoint.Point);
                    min = System.Math.Min(distance, min);
                }
            }
            GC.KeepAlive(this);
            if (hasLinePoint)
            {
                result = min;
            }
            else
            {
                // -1 means no Line search point exists; AssignRouteInfomationTexts treats any
                // negative value as "not measurable".
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// 経路情報を削除時引継ぎます。
        /// </summary>
        /// <param name="database">データベースです。</param>
        /// <param name="drawingSurface">描画面です。</param>
        /// <param name="oldElWire">変更前の電線です。</param>
        /// <param name="newElWire">変更後の電線です。</param>
        public static void AssignRouteInfomationTexts(Database database, IDrawingSurface drawingSurface, ElectricWire oldElWire, ElectricWire newElWire)
        {
            double oldDistance, newDistance;
            List<RouteInfomationText> oldTexts, newTexts;
            List<uint> connectedList;
            List<RouteInfomationText> targetTexts = new List<RouteInfomationText>();
            // The old wire's linked IDs are matched against every route-information text in the
            // database. Each match is removed from the list, and the scan stops once every linked
            // ID has been found.
            connectedList = oldElWire.GetLinkedList();
            if (connectedList != null && connectedList.Count > 0)
            {
                foreach (RouteInfomationText targetText in database.get_Entities(typeof(RouteInfomationText)))
                {
                    if (connectedList.Contains(targetText.ID))
                    {
                        targetTexts.Add(targetText);
                        connectedList.Remove(targetText.ID);
                        if (connectedList.Count == 0)
                        {
                            break;
                        }
                    }
                }
            }
            // Nothing is handed over when no linked text is found.
            if (targetTexts.Count == 0)
            {
                return;
            }
            Point point;
            newTexts = new List<RouteInfomationText>();
            oldTexts = new List<RouteInfomationText>();
            foreach (RouteInfomationText targetText in targetTexts)
            {
                // The anchor is the text's base point plus its lead-line offset when it has a lead
                // line, and plus its plain offset otherwise.
                point = targetText.BasePoint;
                if (targetText.HaveLine)
                {
                    Point leadLineOffset = targetText.LeadLineOffset;
                    point += leadLineOffset;
                }
                else
                {
                    Point offset = targetText.Offset;
                    point += offset;
                }
                oldDistance = oldElWire.GetProjectPointDistanceXY(drawingSurface, point);
                newDistance = newElWire.GetProjectPointDistanceXY(drawingSurface, point);
                // When the old wire is at least as close, or only the old wire is measurable, the
                // text goes to newTexts and is kept. When the new wire is closer, or only the new
                // wire is measurable, it goes to oldTexts and is relinked. Example: old 3.0 with
                // new 5.0 keeps the text, old 5.0 with new 3.0 relinks it, and two values of -1
                // put it in neither list.
                if (oldDistance >= 0)
                {
                    if (newDistance >= 0)
                    {
                        if (oldDistance <= newDistance)
                        {
                            newTexts.Add(targetText);
                            continue;
                        }
                        else if (oldDistance > newDistance)
                        {
                            oldTexts.Add(targetText);
                            continue;
                        }
                    }
                    else
                    {
                        newTexts.Add(targetText);
                        continue;
                    }
                }
                else if (newDistance >= 0)
                {
                    oldTexts.Add(targetText);
                    continue;
                }
            }
            // Each text in oldTexts has its link changed from the old wire's ID to the new wire's
            // ID; both IDs are cast to int for that call.
            foreach (RouteInfomationText targetText in oldTexts)
            {
                targetText.ReplaceElWireLink((int)oldElWire.ID, (int)newElWire.ID);
            }
            // Each text in newTexts keeps its position relative to its linked wire.
            foreach (RouteInfomationText targetText in newTexts)
            {
                targetText.KeepPositionLinkedElWire();
            }
        }

        /// <summary>
        /// 経路情報を削除時引継ぎます。
        /// </summary>
        /// <param name="deleteElWire">削除された電線です。</param>
        public void AssignRouteInfomationTextsForConnect(ElectricWire deleteElWire)
        {
            // Hands texts over when two wires are joined: texts linked to the deleted wire are
            // relinked to this wire, and texts linked to this wire keep their position. Unlike
            // AssignRouteInfomationTexts, no distances are measured.
            List<uint> ids, linkIDs;
            List<RouteInfomationText> usedTexts = new List<RouteInfomationText>();
            List<RouteInfomationText> returnTexts = new List<RouteInfomationText>();
            linkIDs = deleteElWire.GetLinkedList();
            ids = GetLinkedList();
            // The scan runs when either wire has links. Each found ID is removed from its list,
            // and the scan ends early once both lists are empty or null.
            if ((linkIDs != null && linkIDs.Count > 0) ||
                (ids != null && ids.Count > 0))
            {
                foreach (RouteInfomationText targetText in FindEntities(typeof(RouteInfomationText)))
                {
                    // A text linked to both wires passes both checks and ends up in both lists, so
                    // it is relinked and also kept in position.
                    if (linkIDs != null && linkIDs.Contains(targetText.ID))
                    {
                        usedTexts.Add(targetText);
                        linkIDs.Remove(targetText.ID);
                        if (linkIDs.Count == 0 && (ids == null || ids.Count == 0))
                        {
                            break;
                        }
                    }
                    if (ids != null && ids.Contains(targetText.ID))
                    {
                        returnTexts.Add(targetText);
                        ids.Remove(targetText.ID);
                        if (ids.Count == 0 && (linkIDs == null || linkIDs.Count == 0))
                        {
                            break;
                        }
                    }
                }
            }
            // When no text matched either wire, the method returns without changing anything.
            if (usedTexts.Count == 0 && returnTexts.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            foreach (RouteInfomationText targetText in usedTexts)
            {
                targetText.ReplaceElWireLink((int)deleteElWire.ID, (int)ID);
            }
            foreach (RouteInfomationText targetText in returnTexts)
            {
                targetText.KeepPositionLinkedElWire();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 物品記号のスケール値を2024以下互換のため、旧バージョンに変換します。
        /// </summary>
        /// <remarks>
        /// メモ：電線要素存在に2024で物品記号スケール値を０とした場合、変換します。
        /// </remarks>
        public void DownConvertArticleMarkScaleTo2024()
        {
            List<uint> cellProcess;
            uint articleMarkInfoID = this.articleMarkInfoID;
            // Nothing changes when this wire's article mark info ID is not registered in
            // ArticleMarkSetting.
            if (!this.ArticleMarkSetting.Infos.Contains(articleMarkInfoID))
            {
                GC.KeepAlive(this);
            }
            else
            {
                foreach (ArticleMarkItem item in this.articleMarkItems)
                {
                    if (item.Scales != null)
                    {
                        // Division IDs needing a change are collected during the scan of the Keys
                        // and written only after it has finished.
                        cellProcess = new List<uint>();
                        foreach (uint constructDivisionID in item.Scales.Keys)
                        {
                            // The negated test catches zero, negative values and NaN, and each
                            // such scale becomes 1.0. Example: scales {1: 0.0, 2: 2.5} become {1:
                            // 1.0, 2: 2.5}.
                            if (!(item.Scales[constructDivisionID] > 0.0))
                            {
                                cellProcess.Add(constructDivisionID);
                            }
                        }
                        if (cellProcess.Count != 0)
                        {
                            // Backup runs once for each item that has something to change, and
                            // never for items whose scales are all positive.
                            Backup();
                            foreach (uint constructDivisionID in cellProcess)
                            {
                                item.Scales[constructDivisionID] = 1.0;
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 省略記号タイプの変換（Normalに戻す）
        /// </summary>
        /// <remarks>
        /// メモ：2024にて新規タイプを設定することで、配管線分岐値＋１の仕様が抹消されました。
        /// 2024で保存したファイルが以前のバージョンでは再現しない為ダウンコンバートする。
        /// </remarks>
        public void DownConvertOmitMarkTypeTo2024()
        {
            // Only the value 13 of the mark type, at either end, is reset to Normal. The
            // properties rather than the fields are assigned here, so their setters run.
            if (omitMarkTypeS == (ElectricWireMark.Type)13)
            {
                OmitMarkTypeS = ElectricWireMark.Type.Normal;
            }
            if (omitMarkTypeE == (ElectricWireMark.Type)13)
            {
                OmitMarkTypeE = ElectricWireMark.Type.Normal;
            }
        }

        /// <summary>
        /// ユーザーコードのフィールドを集約対象とするかどうかを返却します。
        /// </summary>
        public override bool EnableAggregate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// エンティティ型を返却します。
        /// </summary>
        public override string EntityType
        {
            get
            {
                // A fixed type string, so every ElectricWire reports the same entity type.
                return "Facility.ElectricWire.ElectricWire";
            }
        }

        /// <summary>
        /// 図面要素ＧＵＩＤを対象とするかを返却します。
        /// </summary>
        public override bool EnableGUID
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 図形のペン色を参照／更新します。
        /// </summary>
        public override short PenColor
        {
            get
            {
                return penColor;
            }
            set
            {
                // Backup is taken only when the value actually changes; assigning the current
                // color records nothing. PenWidth, CGColor and BaseFloorName follow the same rule.
                if (penColor != value)
                {
                    Backup();
                    penColor = value;
                }
            }
        }

        /// <summary>
        /// 図形のペン太さを参照／更新します。
        /// </summary>
        public override short PenWidth
        {
            get
            {
                return penWidth;
            }
            set
            {
                if (penWidth != value)
                {
                    Backup();
                    penWidth = value;
                }
            }
        }

        /// <summary>
        /// 図形のペンパターンを返却します。
        /// </summary>
        public override short PenPattern
        {
            get
            {
                // The pattern comes from the construct division setting for this wire's division
                // and is 0 when the division is not registered; there is no setter.
                if (ConstructDivisionSetting.Infos.Contains(this.constructDivisionID))
                {
                    var result = ConstructDivisionSetting.Infos[this.constructDivisionID].PatternID;
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return 0;
            }
        }

        /// <summary>
        /// 中製作色コードを参照／更新します。
        /// </summary>
        public override uint CGColor
        {
            get
            {
                return cgColor;
            }
            set
            {
                if (cgColor != value)
                {
                    Backup();
                    cgColor = value;
                }
            }
        }

        /// <summary>
        /// 配線情報の代表点を参照／更新します。
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                // The base point is the center of pointArray. Setting it moves every point by the
                // difference, so the wire is shifted, not reshaped. Example: a center of (10,10)
                // set to (12,15) shifts every point by (2,5).
                Point result = pointArray.CenterPoint;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // The comparison is against the computed center, so setting the same center takes
                // no backup and moves nothing.
                if (BasePoint != value)
                {
                    Backup();
                    Point direction;
                    direction = value - BasePoint;
                    pointArray.Move(direction);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 図面要素のツールチップメッセージを参照／更新します。
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                string message = null;
                List<LinkageItem> linkageItems;
                List<uint> linkedList;
                int index;
                string format;
                string name;
                uint linkID;
                string parameter1, parameter2;

                // The message starts as the article mark name when a mark is set; otherwise it
                // stays null, and the concatenations below treat null as empty.
                if (ArticleMarkInfoID != 0 && ArticleMarkSetting.Infos[ArticleMarkInfoID] != null)
                {
                    message = ArticleMarkSetting.Infos[ArticleMarkInfoID].Name;
                }

                // Entity, class and link details are appended only when the extended tooltip
                // option is on.
                if (ValleLia.Application.PartsOptionSettings.ExtendedInfoToolTip)
                {
                    message += "\n情報拡張 -------------------------------------\n";
                    message += "Entity\t\t:" + EntityType + "[" + ID + "]\n";
                    message += "Class\t\t:" + this.GetType() + "\n";
                    linkageItems = GetLinkageItems();
                    if (linkageItems != null && linkageItems.Count > 0)
                    {
                        message += "リンク情報\n";
                        // Each linkage item adds one line: its name, then its ID and both
                        // parameters in parentheses.
                        for (index = 0; index < linkageItems.Count; index++)
                        {
                            parameter2 = linkageItems[index].Parameter2;
                            parameter1 = linkageItems[index].Parameter1;
                            linkID = linkageItems[index].ID;
                            format = "( ID:{0}, Parameter1:{1} Parameter2:{2})\n";
                            name = linkageItems[index].Name;
                            message += String.Format(name + format, linkID, parameter1, parameter2);
                        }
                    }
                    linkedList = GetLinkedList();
                    if (linkedList != null && linkedList.Count > 0)
                    {
                        message += "リンク先ID = ";
                        // Each linked ID is followed by a comma, including the last one, before
                        // the closing newline.
                        for (index = 0; index < linkedList.Count; index++)
                        {
                            format = ",";
                            message += linkedList[index] + format;
                        }
                        message += "\n";
                    }
                }
                GC.KeepAlive(this);
                return message;
            }
        }
        #region IBaseFloorName メンバー

        /// <summary>
        /// ベースフロア名を参照／更新します。
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                return baseFloorName;
            }
            set
            {
                // The same backup-on-change rule as the pen properties applies to the base floor
                // name.
                if (baseFloorName != value)
                {
                    Backup();
                    baseFloorName = value;
                }
                GC.KeepAlive(this);
            }
        }

        #endregion

        /// <summary>
        /// ゾーン情報設定対象かどうかを返却します。
        /// </summary>
        public override bool EnableZoneProperty
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 描画単位ツールのF5画面再表示で同じ内容をアップデートするかを返却します。
        /// </summary>
        public override bool UpdateDrawEntityInUpdateDrawLayer
        {
            get
            {
                return true;
            }
        }

        #region メソッド
        /// <summary>
        /// 複製を行い返却します。
        /// </summary>
        /// <returns>複製により生成されたエンティティです。</returns>
        public override DbEntity Clone()
        {
            // A new wire is filled through Copy, so a field that Copy does not copy does not reach
            // the clone.
            ElectricWire clonedEntity = new ElectricWire();
            clonedEntity.Copy(this);
            return clonedEntity;
        }

        /// <summary>
        /// 指定されたエンティティをコピーします。
        /// </summary>
        /// <param name="sourceEntity">複写元のエンティティです。</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base fields are copied first. The wire-specific part runs only when the source is an
            // ElectricWire; any other source leaves these fields unchanged.
            base.Copy(sourceEntity);
            ElectricWire clonenEntity = sourceEntity as ElectricWire;
            if (clonenEntity != null)
            {
                penColor = clonenEntity.penColor;
                penWidth = clonenEntity.penWidth;
                cgColor = clonenEntity.cgColor;
                baseFloorName = clonenEntity.baseFloorName;
                normal = clonenEntity.normal;
                disableAutoOffsetS = clonenEntity.disableAutoOffsetS;
                disableAutoOffsetE = clonenEntity.disableAutoOffsetE;
                // Every collection is cleared before it is refilled, so entries from this wire's
                // previous state do not survive. The gap dictionaries are rebuilt key by key.
                gapSs.Clear();
                foreach (uint id in clonenEntity.gapSs.Keys)
                {
                    gapSs.Add(id, clonenEntity.gapSs[id]);
                }
                gapEs.Clear();
                foreach (uint id in clonenEntity.gapEs.Keys)
                {
                    gapEs.Add(id, clonenEntity.gapEs[id]);
                }
                omitMarkTypeS = clonenEntity.omitMarkTypeS;
                omitMarkTypeE = clonenEntity.omitMarkTypeE;
                bendRadius = clonenEntity.bendRadius;
                isCurve = clonenEntity.isCurve;
                pointArray.Clear();
                pointArray.Add(clonenEntity.pointArray);
                constructDivisionID = clonenEntity.constructDivisionID;
                articleMarkInfoID = clonenEntity.articleMarkInfoID;
                // Article mark detail, article mark items, diff items and manual ranges are copied
                // through their Clone methods; autoHiddenLineTargets holds plain IDs.
                articleMarkDetail = clonenEntity.articleMarkDetail.Clone();
                articleMarkItems.Clear();
                foreach (ArticleMarkItem item in clonenEntity.articleMarkItems)
                {
                    articleMarkItems.Add(item.Clone());
                }
                articleMarkBackground = clonenEntity.articleMarkBackground;
                articleMarkSubscriptBackground = clonenEntity.articleMarkSubscriptBackground;
                subscriptAngleMode = clonenEntity.subscriptAngleMode;
                autoHiddenLineTargets.Clear();
                autoHiddenLineTargets.AddRange(clonenEntity.autoHiddenLineTargets);
                autoHiddenLineDiffItems.Clear();
                foreach (AutoHiddenLineDiffItem item in clonenEntity.autoHiddenLineDiffItems.Values)
                {
                    // Diff items and manual ranges are stored under each item's own ID as the key.
                    autoHiddenLineDiffItems[item.ID] = item.Clone();
                }
                manualHiddenLineRanges.Clear();
                foreach (ManualHiddenLineItem item in clonenEntity.manualHiddenLineRanges.Values)
                {
                    manualHiddenLineRanges[item.ID] = item.Clone();
                }
                boardName = clonenEntity.boardName;
                boardNameS = clonenEntity.boardNameS;
                boardNameE = clonenEntity.boardNameE;
                circuitType = clonenEntity.circuitType;
                circuitNumberName = clonenEntity.circuitNumberName;
                circuitNumberSubScript = clonenEntity.circuitNumberSubScript;
                circuitNumberSubScript2 = clonenEntity.circuitNumberSubScript2;
                circuitNumberSubScript3 = clonenEntity.circuitNumberSubScript3;
            }
        }
        #endregion
    }
}
