/*
 * Decides whether a pipe-creation tracker is shown for an aperture, and builds the cross marks
 * that show how each end of an aperture is connected. The public
 * GetCheckApertureCrossMarkPrimitives finds the aperture's end points, asks
 * GetPrimitives_RouteAreaDivisionInformation for viewport clipping and zone lines, and picks an
 * end colour from the zone lines. It then hands this to the protected overload, which asks the
 * container which ends get a mark and tints each mark. The flex and neck zone-line getters both
 * forward to GetZoneInnerLines with the same flag.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Size = ValleLia.Entities.FacilityItems.Size;
using Point = ValleLia.Math.Point;
using SystemColors = ValleLia.Tools.SystemColors;

using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 機器エンティティの基本クラス
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        /// <summary>
        /// 配管トラッカーコマンドの場合、口元表示の要素なら削除
        /// </summary>
        /// <param name="trackerCommand">配管トラッカーコマンド</param>
        /// <returns>配管トラッカー表示可否(true=表示)</returns>
        public bool RemovePipeCreateTracker(string trackerCommand)
        {
            // Any command without the piping-create prefix returns false at once, before any
            // parsing.
            if (!trackerCommand.StartsWith("Cmd.Facility.PipingCreate"))
            {
                GC.KeepAlive(this);
                return false;
            }
            const int TRKINFO         = 1;      // トラッカー情報キーワード
            const int ID              = 4;      // 判定項目：機器ID
            const int INDEX           = 5;      // 判定項目：口元番号
            char[] delimiter = { '|' };
            // Fields are split on '|'; field 1 must read "TrackerInfo" and at least seven fields
            // must exist, or the method falls through to true.
            string[] strArray = trackerCommand.Split(delimiter);
            if (strArray.Length >= 7 
                    && strArray[TRKINFO] == "TrackerInfo") {
                // For "Cmd.Facility.PipingCreate|TrackerInfo|a|b|12|3|c", field 4 gives id 12 and
                // field 5 gives index 3.
                uint id = StringConvert.ToUInt32(strArray[ID]);
                short index = StringConvert.ToInt16(strArray[INDEX]);
                ChainedItem ci = null;
                // An index of zero or below skips the lookup, so ci stays null and the tracker is
                // shown.
                if (index > 0) {
                    // The own ID is resolved without a search; other IDs go through FindEntity,
                    // and a result that is not a FacilityEntity leaves ci null.
                    if (this.ID == id) {
                        ci = this.get_ChainedItem(index);
                    } else {
                        FacilityEntity entity = FindEntity(id) as FacilityEntity;
                        if (entity != null) {
                            ci = entity.get_ChainedItem(index);
                        }
                    }
                }
                if (ci != null) {
                    Size size = ci.Size;
                    // Only a chained item whose size is in the El category hides the tracker; a
                    // null size or another category keeps it shown.
                    if (size != null && size.IsElCategory()) {
                        GC.KeepAlive(this);
                        return false;    // 非表示
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// 開口部の配管接続状態の確認表示
        /// </summary>
        /// <param name="drawingSurface">ドローイング面</param>
        /// <param name="sCheck">開始点側の接続状態確認表示</param>
        /// <param name="eCheck">終了点側の接続状態確認表示</param>
        /// <param name="dispLine">表示する作図線分</param>
        /// <param name="sColor">開始点側モードカラー</param>
        /// <param name="eColor">終了点側モードカラー</param>
        /// <returns>×印プリミティブ</returns>
        protected Primitives.Primitives GetCheckApertureCrossMarkPrimitives(
                        IDrawingSurface drawingSurface, 
                        bool sCheck, bool eCheck,
                        Line dispLine,
                        Color sColor, Color   eColor)
        {
            bool extendS = false;
            bool extendE = false;
            Primitives.Primitives primitives = new Primitives.Primitives();
            // The container is fetched at most once and shared by both ends, because one call sets
            // both extend flags.
            Container container = null;
            if (sCheck) {
                if (container == null) {
                    container = GetContainer();
                    if (container != null) {
                        // This call fills extendS and extendE together, so when sCheck is true the
                        // eCheck branch below reuses its result without calling again.
                        container.DuctCheckApertureDisplayOfCrossMark(this, ref extendS, ref extendE);
                    }
                }
                if (extendS) {
                    PartsAlignmentInfo ali = PartsAlignmentInfo;
                    // The overlap cross is built at the start point of the drawn line with the
                    // entity's own alignment data.
                    ali.Point = dispLine.S;
                    Primitives.Primitives prim = GetOverLapCrossPrimitives(drawingSurface, ali);
                    foreach (string key in prim.Keys) {
                        Primitive p = prim[key];
                        // An empty colour leaves the primitive's own pen and fill colours
                        // unchanged.
                        if (!sColor.IsEmpty) {
                            p.SetPenColor(sColor);
                            p.SetCGColor(sColor);
                        }
                        // The "WedgeS" and "WedgeE" prefixes keep the start and end marks from
                        // clashing when both land in one collection.
                        primitives.Add("WedgeS" + key, p);
                    }
                }
            }
            if (eCheck) {
                // Reached with a null container only when sCheck was false, so the extend flags
                // are set here for the first time.
                if (container == null) {
                    container = GetContainer();
                    if (container != null) {
                        container.DuctCheckApertureDisplayOfCrossMark(this, ref extendS, ref extendE);
                    }
                }
                if (extendE) {
                    PartsAlignmentInfo ali = PartsAlignmentInfo;
                    ali.Point = dispLine.E;
                    Primitives.Primitives prim = GetOverLapCrossPrimitives(drawingSurface, ali);
                    foreach (string key in prim.Keys) {
                        Primitive p = prim[key];
                        if (!eColor.IsEmpty) {
                            p.SetPenColor(eColor);
                            p.SetCGColor(eColor);
                        }
                        primitives.Add("WedgeE" + key, p);
                    }
                }
            }
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// 開口部の配管接続状態の確認表示
        /// </summary>
        /// <param name="drawingSurface">ドローイング面</param>
        /// <param name="clipCheck">クリッピングチェック可否</param>
        /// <param name="start">開始点側の接続状態確認表示</param>
        /// <param name="end">終了点側の接続状態確認表示</param>
        /// <returns>×印プリミティブ</returns>
        public  Primitives.Primitives GetCheckApertureCrossMarkPrimitives(
                        IDrawingSurface drawingSurface, 
                        bool clipCheck,
                        bool start, bool end)
        {
            ViewportClipBox.ClipLineResultList allViewportClipLineResult = null;
            ZoneLines zoneLines                                  = null;
            bool hexagonOnDuctRoute                              = false;
            List<int>               dataRowsIndex                = null;
            HideAreaList            hideAreaList                 = null;
            List<Color>             colorList                    = null;
            Primitives.Primitives   primitives                   = new Primitives.Primitives();
            Line line = new Line();
            // A route uses chained items 1 and 2 as its start and end; if either is missing, an
            // empty collection is returned.
            if (IsRoute()) {
                ChainedItem c1 = items[1];
                ChainedItem c2 = items[2];
                if (c1 != null && c2 != null) {
                    line.S = c1.Point;
                    line.E = c2.Point;
                }
                else {
                    GC.KeepAlive(this);
                    return primitives;
                }
            }
            else {
                // A non-route entity is marked at its base point alone: start is forced on and end
                // off, so only one mark can be drawn.
                line.S = BasePoint;
                line.E = BasePoint;
                start = true;
                end   = false;
            }
            zoneLines                                            = null;
            hideAreaList                                         = null;
            allViewportClipLineResult                            = null;
            bool routeCheck                                      = false;
            colorList                                            = null;
            dataRowsIndex                                        = null;
            // When the area-division data cannot be obtained, no marks are drawn and the empty
            // collection is returned.
            if (GetPrimitives_RouteAreaDivisionInformation(
                                        drawingSurface,
                                        line,
                                        clipCheck,
                                        ref allViewportClipLineResult,
                                        ref routeCheck,
                                        ref hexagonOnDuctRoute,
                                        ref zoneLines,
                                        ref hideAreaList,
                                        ref colorList,
                                        ref dataRowsIndex) == false)
                return primitives;
            // The start mark needs the requested start plus clip code 0 or 2 in the viewport
            // results; the end mark needs the requested end plus code 0 or 1.
            bool check1 = start && (   allViewportClipLineResult.ContainsSW(0) 
                                    || allViewportClipLineResult.ContainsSW(2));
            bool check2 = end   && (   allViewportClipLineResult.ContainsSW(0) 
                                    || allViewportClipLineResult.ContainsSW(1));
            // A default Color is empty, so without zone lines the protected overload keeps the
            // primitives' own colours.
            Color sColor = new Color();
            if (zoneLines != null) {
                Color checkModeUnsetEntity = Application.SystemColors.CheckModeUnsetEntity;
                // Each end takes its colour from the zone it lies in, falling back to the
                // check-mode unset-entity colour.
                sColor = zoneLines.GetColor(line.S, checkModeUnsetEntity);
            }
            Color eColor = new Color();
            if (zoneLines != null) {
                Color checkModeUnsetEntity = Application.SystemColors.CheckModeUnsetEntity;
                eColor = zoneLines.GetColor(line.E, checkModeUnsetEntity);
            }
            GC.KeepAlive(this);
            return GetCheckApertureCrossMarkPrimitives(
                        drawingSurface, 
                        check1, check2, 
                        line, 
                        sColor, eColor);
        }


        /// <summary>
        /// ゾーン分け表示のためのフレックスコネクター内部線情報を取得
        /// </summary>
        /// <param name="s">開始位置を指す座標</param>
        /// <param name="e">終了位置を指す座標</param>
        /// <returns>内部線情報</returns>
        public virtual ZoneLines GetZoneInnerLinesFlex(Point s, Point e)
        {
            // Uses the same GetZoneInnerLines call and flag as the neck variant; being virtual, a
            // derived entity can give flex connectors other zone lines.
            return GetZoneInnerLines(s, e, true);
        }


        /// <summary>
        /// ゾーン分け表示のためのネックの内部線情報を取得
        /// </summary>
        /// <param name="s">開始位置を指す座標</param>
        /// <param name="e">終了位置を指す座標</param>
        /// <returns>内部線情報</returns>
        public virtual ZoneLines GetZoneInnerLinesNeck(Point s, Point e)
        {
            // Same forwarding as the flex variant, kept as a separate virtual so a derived entity
            // can change neck zone lines alone.
            return GetZoneInnerLines(s, e, true);
        }

    }
}
