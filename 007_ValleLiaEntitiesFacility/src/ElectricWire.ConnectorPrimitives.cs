/*
 * Builds the drawing primitives for an electric wire. GetPrimitive_Connector and
 * GetPrimitiveVerticalLine_Connector split a wire into subdivided segments and clip each segment
 * against the view. They then join the surviving pieces into polylines, which the zone check may
 * recolour. The connector path also decides whether the end marks and the hidden-line strokes
 * passed in are kept; it drops them when the wire's real end is clipped away.
 * GetPrimitives_HiddenLine builds one such short stroke, and AddRubberPolylinePrimitive appends
 * dashed preview polylines. Every method returns or fills a PrimitiveList and does no drawing
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using MarkTypes = ValleLia.Drawing.ElectricWireMark.Type;

namespace ValleLia.Entities.Facility
{
    public partial class ElectricWire: CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
    {
        #region 描画
        //----------------------------------------------------------------------------------

        /// <summary>
        ///配線を描画する
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="wire"></param>
        /// <param name="hiddenLineS"></param>
        /// <param name="hiddenLineE"></param>
        /// <param name="clipCheckMode"></param>
        /// <param name="clipped"></param>
        private PrimitiveList GetPrimitive_Connector(IDrawingSurface drawingSurface, ValleLia.Primitives.ElectricWire wire, ValleLia.Primitives.Line hiddenLineS, ValleLia.Primitives.Line hiddenLineE, bool clipCheckMode, ref bool clipped,
            /* 引数指定チェックの追加関連 */
            bool zoneCheckMode, Color fixZoneColor, Color outSizeZoneColor)
        {
            // Collects the result: polyline runs, end marks as they are met, and any surviving
            // hidden lines appended at the end.
            PrimitiveList primitiveList = new PrimitiveList();

            /* 表示チェック対応 */
            double scaleDenominator = 1.0;
            // Without a surface the scale stays 1.0, so end marks are sized as at unit scale.
            if (drawingSurface != null)
            {
                scaleDenominator = drawingSurface.TransformScale;
            }

            // zoneCheck starts as the mode flag and is switched off once one colour is chosen for
            // the whole wire, so later segments skip the per-piece zone lookup.
            bool zoneCheck = zoneCheckMode;
            if (zoneCheckMode)
            {
                // A non-empty fixed colour wins over the zone test, and the whole wire takes that
                // colour.
                if (!fixZoneColor.IsEmpty)
                {
                    wire.SetPenColor(fixZoneColor);
                    wire.SetCGColor(fixZoneColor);
                    zoneCheck = false;
                }
                else
                {
                    // Bounding-box test: if the box from the wire's minimum and maximum points
                    // does not meet the check zone, the whole wire gets the out-of-size colour
                    // instead of per-piece colouring.
                    ValleLia.Math.Point minimum = wire.Points.Minimum();
                    ValleLia.Math.Point maximum = wire.Points.Maximum();
                    if (!IntersectsZoneOfCheckMode(maximum, minimum))
                    {
                        wire.SetPenColor(outSizeZoneColor);
                        wire.SetCGColor(outSizeZoneColor);
                        zoneCheck = false;
                    }
                }

                // Hidden lines take the wire's current colour here; the piece touching each end
                // may recolour them again below.
                if (hiddenLineS != null) hiddenLineS.PenColor = wire.PenColor;
                if (hiddenLineE != null) hiddenLineE.PenColor = wire.PenColor;
            }
            // With neither clipping nor per-piece zone colouring needed, the wire primitive is
            // emitted unchanged, and no mark primitives are added on this path.
            if(!clipCheckMode && !zoneCheck)
            {
                /* クリップチェック、図面サイズ線では未表示とする */
                primitiveList.Add(wire);
            }
            else
            {
                // Works on the subdivided points, so N points give N-1 segments with index 0 to
                // N-2; for example, 3 points give segments 0 and 1, and 1 is the last.
                PointArray pointArray = wire.GetSubDivisionPointArray();

                Polyline polyline = null;
                bool newLine = true;
                // Colour of the open run, compared with each new piece so that a colour change
                // closes the run.
                System.Drawing.Color runZoneColor = System.Drawing.Color.Empty;
                int count = 0;

                int loopEndC = pointArray.Count - 1;
                for (; count < loopEndC; count++)
                {
                    // Each segment is clipped on its own, and the result may hold zero, one or
                    // several visible pieces. Each piece reports whether clipping moved its start
                    // or its end.
                    ValleLia.Math.Line line = GetLine(pointArray, count);
                    ValleLia.Drawing.ViewportClipBox.ClipLineResultList clipLineResultList
                        = GetClipLineResult(ClipCutType, false, line, drawingSurface, clipCheckMode, ref clipped);
                    if (clipLineResultList.Count > 0)
                    {
                        /* 引数指定チェック追加 */
                        ZoneLines zoneLines = null;
                        if (zoneCheck)
                        {
                            zoneLines = GetZoneInnerLines(line.S, line.E, true);
                        }

                        List<System.Drawing.Color> zoneColors = null;
                        if (zoneLines != null)
                        {
                            // zoneColors is indexed in step with clipLineResultList, with one
                            // colour for each visible piece.
                            zoneColors = GetZoneColors(zoneLines, clipLineResultList);
                        }


                        // Pieces are joined into one polyline across segments. A run closes when
                        // a piece's end was moved by clipping or when the zone colour changes.
                        int clipCount = 0;
                        int clipEndC = clipLineResultList.Count;
                        for (; clipCount < clipEndC;clipCount++)
                        {
                            // A colour change matters only while a run is open; a closed run
                            // simply starts again in the new colour.
                            if (!newLine && zoneColors != null && zoneColors[clipCount] != runZoneColor)
                            {
                                primitiveList.Add(polyline);
                                polyline = null;
                                newLine = true;
                            }
                            if (newLine)
                            {
                                // A new run starts at the piece's start point and takes the wire's
                                // erase setting plus this entity's pen width and pattern.
                                polyline = new Polyline();

                                polyline.EraseBackground = wire.EraseBackground;
                                /* 引数指定チェック時は色を上書きする */
                                if (zoneColors != null)
                                {
                                    polyline.SetPenColor(zoneColors[clipCount]);
                                    polyline.SetCGColor(zoneColors[clipCount]);
                                    runZoneColor = zoneColors[clipCount];
                                }
                                else
                                {
                                    // Without zone colours the pen colour comes from the wire
                                    // primitive, but the CG colour comes from this entity.
                                    polyline.PenColor = wire.PenColor;
                                    polyline.CGColor = this.CGColor;
                                }

                                polyline.PenWidth = PenWidth;
                                polyline.PenPattern = PenPattern;

                                polyline.Points.Add(clipLineResultList[clipCount].S);
                                polyline.Points.Add(clipLineResultList[clipCount].E);
                            }
                            else
                            {
                                // A continuing run adds only the end point, because the start
                                // equals the previous piece's end.
                                polyline.Points.Add(clipLineResultList[clipCount].E);
                            }
                            // The first piece of the first segment decides the fate of the start
                            // mark and the start hidden line.
                            if (count == 0&& clipCount==0)
                            {
                                /* 配線の始点始点部分(干渉範囲内) */
                                if (clipLineResultList[0].IsChangeS())
                                {
                                    // Clipping moved the start, so the real wire start is outside
                                    // the view: the start hidden line is dropped and no start mark
                                    // is drawn.
                                    hiddenLineS = null;
                                }
                                else
                                {
                                    /* 【説明】屋外配線の始点マーク表示および見えないから線表示
                                     * 干渉範囲外の判定を行っている
                                     */
                                    if (wire.MarkTypeS != MarkTypes.None)
                                    {
                                        // The wire's pen colour is set to the run colour first so
                                        // the mark comes out in the colour of the line it sits on.
                                        // This changes the wire primitive that was passed in.
                                        wire.PenColor = polyline.PenColor;
                                        primitiveList.AddRange(wire.GetMarkPrimitiveList(false, scaleDenominator));
                                    }
                                    if (hiddenLineS != null) hiddenLineS.PenColor = polyline.PenColor;
                                }
                            }
                            // The last piece of the last segment makes the same decision for the
                            // end mark (GetMarkPrimitiveList with true) and for the end hidden
                            // line.
                            if (count == pointArray.Count - 2 && clipCount == clipLineResultList.Count - 1)
                            {
                                /* 配線の最終点部分(干渉範囲内) */
                                if (clipLineResultList[clipCount].IsChangeE())
                                {
                                    /* 【説明】屋外配線の終点見えない線
                                     * 干渉範囲内の場合の判定を行っている
                                     */
                                    hiddenLineE = null;
                                }
                                else
                                {
                                    /* 【説明】屋外配線の終点マーク表示
                                     * 干渉範囲外の場合の判定を行っている
                                     */
                                    if (wire.MarkTypeE != MarkTypes.None)
                                    {
                                        wire.PenColor = polyline.PenColor;
                                        primitiveList.AddRange(wire.GetMarkPrimitiveList(true, scaleDenominator));
                                    }
                                    if (hiddenLineE != null) hiddenLineE.PenColor = polyline.PenColor;
                                }
                            }

                            // A piece whose end was moved by clipping leaves the view, so the run
                            // is closed. Otherwise the next piece, possibly in the next segment,
                            // extends the same run.
                            if (clipLineResultList[clipCount].IsChangeE()) {
                                primitiveList.Add(polyline);
                                polyline = null;
                                newLine = true;
                            }
                            else
                            {
                                newLine = false;
                            }

                        }
                    }
                    else
                    {
                        // A segment with no visible piece drops the matching hidden line when it
                        // is the first or last segment. A one-segment wire can lose both hidden
                        // lines here.
                        if (count == 0)
                        {
                            /* 配線の始点始点部分(干渉範囲外) */
                            hiddenLineS = null;
                        }
                        if (count == pointArray.Count - 2)
                        {
                            /* 配線の終点部分(干渉範囲外) */
                            hiddenLineE = null;
                        }
                    }
                }
                // Flushes the run that is still open after the last segment.
                if (polyline != null)
                {
                    primitiveList.Add(polyline);
                }
            }
            /* 【説明】見えない線の追加
             * 干渉範囲外の場合の条件にしかない
             */
            if (hiddenLineS != null)
            {
                // Reached from both branches; when the wire was emitted whole, every non-null
                // hidden line passed in is kept.
                primitiveList.Add(hiddenLineS);
            }
            if (hiddenLineE != null)
            {
                primitiveList.Add(hiddenLineE);
            }
            // Keeps this entity reachable until this point, after the last use of its members.
            GC.KeepAlive(this);
            return primitiveList;
        }

        /// <summary>
        /// 垂直の配線を描画する
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="verticalWire"></param>
        /// <param name="wire"></param>
        /// <param name="clipCheckMode"></param>
        /// <param name="clipped"></param>
        /// <param name="isStart"></param>
        private PrimitiveList GetPrimitiveVerticalLine_Connector(IDrawingSurface drawingSurface, ValleLia.Primitives.ElectricWire verticalWire, ValleLia.Primitives.ElectricWire wire, bool clipCheckMode, ref bool clipped,
            /* 引数指定チェックの追加関連 */
            bool zoneCheckMode, Color fixZoneColor, Color outSizeZoneColor,
            bool isStart)
        {
            // Without zone checking, the vertical wire goes through the general connector path
            // with no hidden lines. That path also adds marks if the vertical wire has any.
            if (!zoneCheckMode)
            {
                return GetPrimitive_Connector(drawingSurface, verticalWire, null, null, clipCheckMode, ref clipped,
                    false, fixZoneColor, outSizeZoneColor);
            }

            PrimitiveList primitiveList = new PrimitiveList();

            bool zoneCheck = zoneCheckMode;
            // This is the same fixed-colour or out-of-zone decision as the connector path, but the
            // bounding box comes from the main wire, not from the vertical wire being drawn.
            if (!fixZoneColor.IsEmpty)
            {
                verticalWire.SetPenColor(fixZoneColor);
                verticalWire.SetCGColor(fixZoneColor);
                zoneCheck = false;
            }
            else
            {
                ValleLia.Math.Point minimum = wire.Points.Minimum();
                ValleLia.Math.Point maximum = wire.Points.Maximum();
                if (!IntersectsZoneOfCheckMode(maximum, minimum))
                {
                    verticalWire.SetPenColor(outSizeZoneColor);
                    verticalWire.SetCGColor(outSizeZoneColor);
                    zoneCheck = false;
                }
            }

            if (!clipCheckMode && !zoneCheck)
            {
                /* クリップチェック、図面サイズ線では未表示とする */
                primitiveList.Add(verticalWire);
            }
            else
            {
                PointArray pointArray = verticalWire.GetSubDivisionPointArray();

                Polyline polyline = null;
                bool newLine = true;
                int count = 0;

                int loopEndC = pointArray.Count - 1;
                for (;count < loopEndC; count++)
                {
                    ValleLia.Math.Line line = GetLine(pointArray, count);
                    ValleLia.Drawing.ViewportClipBox.ClipLineResultList clipLineResultList
                        = GetClipLineResult(ClipCutType, false, line, drawingSurface, clipCheckMode, ref clipped);

                    if (clipLineResultList.Count > 0)
                    {
                        // Gives one colour per segment, read at the main wire's first point when
                        // isStart is set and at its last point otherwise. It stays empty when the
                        // zone check is off, which falls back to the vertical wire's pen colour.
                        Color zoneColor = new Color();
                        /* 引数指定チェック追加 */
                        if (zoneCheck)
                        {
                            if (isStart)
                            {
                                zoneColor = this.GetDisplayCheckColor(wire.Points[0]);
                            }
                            else
                            {
                                zoneColor = this.GetDisplayCheckColor(wire.Points[wire.Count - 1]);
                            }
                        }

                        int clipCount = 0;
                        int clipEndC = clipLineResultList.Count;
                        for (; clipCount < clipEndC; clipCount++)
                        {
                            // Runs join as in the connector path but break only where clipping
                            // moved a piece's end. There is no colour-change break and no mark or
                            // hidden-line handling.
                            if (newLine)
                            {
                                polyline = new Polyline();

                                // The erase setting comes from the main wire, while the fallback
                                // pen colour comes from the vertical wire.
                                polyline.EraseBackground = wire.EraseBackground;
                                /* 引数指定チェック時は色を上書きする */
                                if (!zoneColor.IsEmpty)
                                {
                                    polyline.SetPenColor(zoneColor);
                                    polyline.SetCGColor(zoneColor);
                                }
                                else
                                {
                                    polyline.PenColor = verticalWire.PenColor;
                                    polyline.CGColor = this.CGColor;
                                }

                                polyline.PenWidth = PenWidth;
                                polyline.PenPattern = PenPattern;

                                polyline.Points.Add(clipLineResultList[clipCount].S);
                                polyline.Points.Add(clipLineResultList[clipCount].E);
                            }
                            else
                            {
                                polyline.Points.Add(clipLineResultList[clipCount].E);
                            }

                            if (clipLineResultList[clipCount].IsChangeE())
                            {
                                primitiveList.Add(polyline);
                                polyline = null;
                                newLine = true;
                            }
                            else
                            {
                                newLine = false;
                            }
                        }
                    }
                }
                if (polyline != null)
                {
                    primitiveList.Add(polyline);
                }
            }
            GC.KeepAlive(this);
            return primitiveList;
        }

        /// <summary>
        /// ラバー表示のポリライン作成
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="primitiveList"></param>
        /// <param name="points"></param>
        private void AddRubberPolylinePrimitive(IDrawingSurface drawingSurface, PrimitiveList primitiveList, PointArray points)
        {
            // The move preview appears only in Move create mode and only when there are at least
            // two points to join. A null list or a null surface adds nothing.
            if (primitiveList != null && drawingSurface != null && drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.Move)
            {
                if (points != null && points.Count > 1)
                {
                    /* 作成中の表示 */
                    var polyline = new Polyline();

                    polyline.PenColor = 1003; // 水色.ゴム線表示用の色を決め打ちにしている
                    polyline.PenWidth = 1;
                    polyline.PenPattern = 0x18; // 線種( -----  )
                    polyline.CGColor = this.CGColor;


                    // The preview follows the points passed in, which need not be this entity's
                    // stored points.
                    polyline.Points.Add(points);

                    primitiveList.Add(polyline);
                }
            }

            // This check is independent of the move check: with the debug switch on, a second
            // dashed polyline through this entity's own points is added in any mode, so both can
            // appear together.
            if (ValleLia.Application.get_Debug("電気配線_ラバー表示"))
            {
                /* デバッグ用に作成中以外でも表示させるようにする */
                if (primitiveList != null && drawingSurface != null)
                {
                    var polyline = new Polyline();

                    polyline.PenColor = 0x000B; // 水色(スカイブルー)
                    polyline.PenWidth = 1;
                    polyline.PenPattern = 0x18; // 線種( -----  )
                    polyline.CGColor = this.CGColor;

                    polyline.Points.Add(this.Points);

                    primitiveList.Add(polyline);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 見えない線を表示するラインを取得 
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="markDenominator"></param>
        /// <param name="point"></param>
        /// <param name="sizeVector"></param>
        /// <param name="penColor"></param>
        /// <returns></returns>
        private ValleLia.Primitives.Line GetPrimitives_HiddenLine(IDrawingSurface drawingSurface, double markDenominator, ValleLia.Math.Point point, ValleLia.Math.Point sizeVector, short penColor)
        {
            string setKey = "HiddenLineMark";
            // Looks up the mark width for the "HiddenLineMark" setting at the given denominator.
            double circleWidth = WiringMarkSetting.GetMarkWidth(setKey,markDenominator);

            /* 表示チェック対応 */
            if (drawingSurface != null)
            {
                // Divided by the surface's transform scale; for example, a width of 4 at scale 2
                // gives 2.
                circleWidth = circleWidth / drawingSurface.TransformScale;
            }

            ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
            // The pen colour comes from the caller, while the pen width and CG colour come from
            // this entity.
            line.PenColor = penColor;
            line.PenWidth = this.PenWidth;
            line.PenPattern = 1; /* 実線 */
            line.CGColor = this.CGColor;

            // The stroke is centred on point along sizeVector: S = point + v·w/2 and E = point −
            // v·w/2. For example, a unit sizeVector (0,1) with width 2 runs from point+(0,1) to
            // point−(0,1), length 2, and a longer sizeVector lengthens the stroke in proportion.
            ValleLia.Math.Point vectorHalf = sizeVector * circleWidth * 0.5;
            ValleLia.Math.Point sPoint = point + vectorHalf;
            line.Shape.S = sPoint;

            ValleLia.Math.Point eVectorHalf = sizeVector * circleWidth * 0.5;
            ValleLia.Math.Point ePoint = point - eVectorHalf;
            line.Shape.E = ePoint;
            GC.KeepAlive(this);
            return line;
        }
        // --------------------------------------------
        #endregion
    }
}
