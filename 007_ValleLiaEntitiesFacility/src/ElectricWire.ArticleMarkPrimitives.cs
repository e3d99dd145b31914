/*
 * Builds the drawing primitives for the article marks placed along an electric wire, and trims the
 * wire's point lists where they run into the start and end symbol areas. The mark builder reads
 * the mark settings once, then for each mark ID finds a position and direction, and drops marks
 * that fail the clip or zone test or whose direction is degenerate. It then builds the shapes
 * through ValleLia.Primitives.ElectricWire.GetArticleMarkPrimitives and moves any subscript text
 * off those shapes. The trimmer walks the polylines from the front against the start-symbol
 * primitives and from the back against the end-symbol primitives. It changes pointsList,
 * articleMarkIDList and the hidden-line mark views in place, and it can also record how the
 * surviving point indices map back to the original ones.
 */
using static ValleLia.Application;



using ValleLia.Drawing;

using ValleLia.Drawing.Text;

using ValleLia.Math;

using ValleLia.Primitives;

using ValleLia.Tools;


using System;

using System.Collections.Generic;

using System.Runtime.InteropServices;
using Bezier = ValleLia.Math.Bezier;
using Calc = ValleLia.Math.Calc;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange
            , IRouteInfomation
    {
        #region 記号プリミティヴ作成

        /// <summary>電線記号プリミティヴ作成</summary>
        /// <param name="drawingSurface">対象ビューポート</param>
        /// <param name="markDenominator">記号表示分母</param>
        /// <param name="articleMarkIDList">記号ID</param>
        /// <param name="clipCheckMode">クリップチェックモード</param>
        /// <param name="zoneCheckMode">エリアチェックモード</param>
        /// <param name="articleMarkSubscripts">記号IDを要素とした、注記テキスト プリミティブを返します</param>
        /// <returns>プリミティヴ リスト</returns>
        PrimitiveList GetPrimitives_ArticleMarks(IDrawingSurface drawingSurface, double markDenominator,
            List<short> articleMarkIDList, [MarshalAs(UnmanagedType.U1)] bool clipCheckMode, [MarshalAs(UnmanagedType.U1)] bool zoneCheckMode, Dictionary<short, Text> articleMarkSubscripts)
        {
            // Stays empty and is returned as is when the info slot for ArticleMarkInfoID is null
            // or no ID list is given.
            var primsList = new PrimitiveList();
            if (ArticleMarkSetting.Infos[ArticleMarkInfoID] != null && articleMarkIDList != null)
            {
                // These settings do not depend on the mark, so they are read once before the loop;
                // lengths, pitches and end-piece sizes are scaled by markDenominator here, and
                // each mark multiplies them again by its own markScale further down.
                double articleMarkAngle = WiringMarkSetting.GetArticleMarkAngle();
                float articleMarkLength = WiringMarkSetting.GetArticleMarkLength(markDenominator);

                double articleMarkAngleB = WiringMarkSetting.GetArticleMarkAngleB();
                float articleMarkLengthB = WiringMarkSetting.GetArticleMarkLengthB(markDenominator);

                float articleMarkPitch1 = WiringMarkSetting.GetArticleMarkPitch1(markDenominator);
                float articleMarkPitch2 = WiringMarkSetting.GetArticleMarkPitch2(markDenominator);
                float articleMarkPitch3 = WiringMarkSetting.GetArticleMarkPitch3(markDenominator);

                float articleMarkEpWidth = WiringMarkSetting.GetArticleMarkEpWidth(markDenominator);
                float articleMarkEpHeight = WiringMarkSetting.GetArticleMarkEpHeight(markDenominator);
                float articleMarkEpInterval = WiringMarkSetting.GetArticleMarkEpInterval(markDenominator);

                string fontName = WiringMarkSetting.GetArticleMarkSubscriptFontName();
                bool subscriptBold = WiringMarkSetting.IsArticleMarkSubscriptBold();
                bool subscriptItalic = WiringMarkSetting.IsArticleMarkSubscriptItalic();

                // A pen width of 0 falls back to the draw layer's pen width; if that is also 0 or
                // the layer is missing, wiringLineWidth stays 0.
                short wiringPenWidth = PenWidth;
                double wiringLineWidth = 0;
                if (wiringPenWidth == 0)
                {
                    DrawLayer drawLayer = Database.GetDrawLayer(LayerID, drawingSurface);
                    if (drawLayer != null) wiringPenWidth = drawLayer.PenWidth;
                }
                // Half of the table width is kept, because it is later used as the clearance that
                // subscript text leaves on one side of the wire line.
                if (wiringPenWidth > 0) wiringLineWidth = Application.Widths[wiringPenWidth].Width * 0.5F;

                // Null when the surface is not a Viewport; in that case the entity's own Normal is
                // used and the parallel-to-view test further down is skipped.
                Viewport viewport = drawingSurface as Viewport;
                // Runs one step past the last ID on purpose: the extra pass at mIdx == Count draws
                // a preview mark, and the branch at the top of the body decides whether that pass
                // does anything.
                for (int mIdx = 0; mIdx <= articleMarkIDList.Count; mIdx++)
                {
                    // クリップ・エリアが対象の場合、
                    // クリップしている・重なりがある記号は表示しない

                    double articleMarkSubscriptFontSize = WiringMarkSetting.GetArticleMarkSubscriptFontSize(markDenominator);
                    // The magnification setting is multiplied by 100 before it is passed to the
                    // primitive builder.
                    double articleMarkSubscriptFontMagnification = WiringMarkSetting.GetArticleMarkSubscriptFontMagnification() * 100;

                    Point2D articleMarkSubscriptGap = new Point2D();
                    string subscriptSettingName = "ArticleMarkSubscript";
                    // The subscript gap is half the mark ratio on both axes; for example, a ratio
                    // of 2 gives a gap of (1, 1), which may be scaled again by fontScale below.
                    double markRatio = WiringMarkSetting.GetMarkRatio(subscriptSettingName, markDenominator);
                    double wRatio = markRatio * 0.5;
                    articleMarkSubscriptGap.X = wRatio;
                    articleMarkSubscriptGap.Y = wRatio;

                    double articleMarkSubscriptSpace = WiringMarkSetting.GetArticleMarkSubscriptSpace(markDenominator);
                    double articleMarkSubscriptLineSpace = WiringMarkSetting.GetArticleMarkSubscriptLineSpace(markDenominator);

                    // Starts from PenColor and is passed as the first of the pen arguments to the
                    // builder; the preview pass replaces it with a fixed value, and zone mode
                    // replaces it with the check colour.
                    short markPenWidth = PenColor;

                    Point wVector = new Point();
                    Point wNormal = new Point();
                    Point position = new Point();
                    // Both scales default to 1 so that a mark with no scale of its own keeps the
                    // setting sizes unchanged.
                    double markScale = 1;
                    double fontScale = 1;
                    Point subscriptVector = new Point();
                    bool subscriptReverse = false;
                    Alignment subscriptAlignment;

                    // Preview pass: it only goes on when the ID list is empty and the surface is
                    // creating an electric wire; in every other case the break below ends the
                    // loop.
                    if (mIdx == articleMarkIDList.Count)
                    {
                        if (drawingSurface == null || drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.ElectricWire
                            || mIdx != 0) break;

                        markPenWidth = 1003;
                        double markRatioA = 0.5;
                        // For a Bezier wire the mark stays at ratio 0.5; for any other wire it is
                        // moved to the projection of the middle of the longest segment.
                        if (!IsBezier)
                        {
                            // Starting at -1 makes the first segment always win; for points
                            // (0,0),(10,0),(10,2) the segment lengths are 10 and 2, so
                            // maxLengthPoint becomes (5,0).
                            double maxLength = -1;
                            Point maxLengthPoint = new Point();
                            for (int pIdx = 0; pIdx < Points.Count - 1; pIdx++)
                            {
                                Line line = GetLine(Points, pIdx);
                                double length = line.Length();
                                if (length > maxLength)
                                {
                                    maxLength = length;
                                    maxLengthPoint = line.Middle;
                                }
                            }

                            double wMarkRatioA = 0;
                            // The ratio is replaced only when the projection succeeds, so a failed
                            // projection leaves the mark at 0.5.
                            if (GetPointsProjectInterpolater(drawingSurface, maxLengthPoint, false, ref wMarkRatioA, false))
                                markRatioA = wMarkRatioA;
                        }

                        int clipIndex = 0;
                        // Interpolates a point at that ratio along the wire and returns the
                        // direction there through wVector.
                        position = PointsLerp(drawingSurface, markRatioA, false, ref wVector, ref clipIndex);

                        // A viewport's normal is preferred so the mark faces the view;
                        // GetArticleMarkVector may then adjust both vectors.
                        if (viewport != null)
                            wNormal = viewport.Normal;
                        else
                            wNormal = Normal;

                        GetArticleMarkVector(drawingSurface, ref wVector, ref wNormal);

                        subscriptAlignment = Alignment.LeftBottom;
                        subscriptReverse = false;
                        subscriptVector = GetSubscriptVector(drawingSurface, wVector, SubscriptAngleModeType, false, false);
                    }
                    else
                    {
                        // Normal pass: the stored mark supplies the position, direction and
                        // normal; when it cannot be placed, point stays false and the mark is
                        // skipped.
                        short articleMarkID = articleMarkIDList[mIdx];
                        bool point = false;
                        position = GetArticleMarkPoint(drawingSurface, articleMarkID, ref wVector, ref wNormal, ref point);
                        if (point == false) continue;

                        // A reversed mark is drawn with its direction flipped.
                        if (get_ArticleMarkReverse(articleMarkID)) wVector = -wVector;

                        // The subscript reads reversed only when exactly one of the two reverse
                        // flags is set; if both are true the flips cancel out and the result is
                        // false.
                        subscriptReverse = get_ArticleMarkReverse(articleMarkID) != get_ArticleMarkSubscriptReverse(articleMarkID);
                        subscriptVector = GetSubscriptVector(drawingSurface, wVector, SubscriptAngleModeType,
                            get_ArticleMarkReverse(articleMarkID), get_ArticleMarkSubscriptReverse(articleMarkID));

                        Point subscriptOffset = new Point();
                        // A stored subscript offset forces Center alignment, because the text is
                        // later placed by that offset and not by the overlap search.
                        if (TryGetArticleMarkSubscriptOffset(drawingSurface, articleMarkID, ref subscriptOffset))
                            subscriptAlignment = Alignment.Center;
                        else
                            subscriptAlignment = get_ArticleMarkSubscriptAlignment(articleMarkID);

                        TryGetArticleMarkScale(drawingSurface, articleMarkID, ref markScale);
                        // When the subscript has its own scale, it is multiplied by the mark scale
                        // unless that scale is near zero; for example, 2 × 1.5 gives 3, so a font
                        // size of 2.5 becomes 7.5 and the gap and spacings grow threefold.
                        if (TryGetArticleMarkSubscriptScale(drawingSurface, articleMarkID, ref fontScale))
                        {
                            if (!Calc.IsNearZero(markScale)) fontScale *= markScale;

                            articleMarkSubscriptFontSize = fontScale * articleMarkSubscriptFontSize;
                            articleMarkSubscriptGap.X = articleMarkSubscriptGap.X * fontScale;
                            articleMarkSubscriptGap.Y = articleMarkSubscriptGap.Y * fontScale;
                            articleMarkSubscriptSpace = fontScale * articleMarkSubscriptSpace;
                            articleMarkSubscriptLineSpace = fontScale * articleMarkSubscriptLineSpace;
                        }
                    }

                    if (clipCheckMode || zoneCheckMode)
                    {
                        // A zero-length line at the mark position tests the point alone: an empty
                        // clip result skips the mark, and in zone mode a non-empty result also
                        // recolours it.
                        Line line = new Line(position, position);
                        if (GetClipLineResult(ClipCutType, false, line, drawingSurface, clipCheckMode).Count > 0)
                        {
                            if (zoneCheckMode)
                                markPenWidth = Application.CustomColors.GetPenColor(GetDisplayCheckColor(position));
                        }
                        else continue;
                    }

                    // A mark whose direction is near zero, or parallel to the viewport normal, is
                    // skipped.
                    if (wVector.IsNear()) continue;
                    if (viewport != null)
                    {
                        Point normal = viewport.Normal;
                        if (wVector.IsParallel(normal)) continue;
                    }

                    ArticleMarkInfo articleMarkInfo = ArticleMarkSetting.Infos[ArticleMarkInfoID];
                    if (articleMarkInfo == null) continue;

                    // The shared setting entry is cloned so that setting Detail from this entity's
                    // articleMarkDetail does not change the entry that other wires use.
                    articleMarkInfo = articleMarkInfo.Clone();
                    articleMarkInfo.Detail = articleMarkDetail.Clone();

                    // Each size is multiplied by the mark's own scale; with markScale 2, a length
                    // setting of 3 becomes 6.
                    double wEpInterval = articleMarkEpInterval * markScale;
                    double wEpHeight = articleMarkEpHeight * markScale;
                    double wEpWidth = articleMarkEpWidth * markScale;
                    double wPitch3 = articleMarkPitch3 * markScale;
                    double wPitch2 = articleMarkPitch2 * markScale;
                    double wPitch1 = articleMarkPitch1 * markScale;
                    double wLengthB = articleMarkLengthB * markScale;
                    double wLength = articleMarkLength * markScale;

                    // Builds the mark shapes and any subscript Text primitives at the position,
                    // using the scaled sizes and the shared angles and font settings.
                    PrimitiveList pList = ValleLia.Primitives.ElectricWire.GetArticleMarkPrimitives(
                        true, markDenominator, articleMarkInfo
                        , position, wVector, wNormal
                        , subscriptVector, subscriptReverse
                        , wLength, wLengthB
                        , articleMarkAngle, articleMarkAngleB
                        , wPitch1, wPitch2, wPitch3, wEpWidth, wEpHeight, wEpInterval
                        , fontName, articleMarkSubscriptFontSize, articleMarkSubscriptFontMagnification
                        , subscriptAlignment, articleMarkSubscriptGap, articleMarkSubscriptSpace, articleMarkSubscriptLineSpace
                        , subscriptBold, subscriptItalic
                        , markPenWidth, PenWidth, 1, CGColor, viewport);

                    bool isHideAreaLineModeArticleMark = false;
                    ValleLia.Math.Matrix matrix = drawingSurface.TransformMatrix;

                    // The Z axis is sent through the surface transform; near-zero X and Y with a
                    // positive Z means the plane is seen face-on, and only then is the
                    // hidden-line-range test applied.
                    Point v = ValleLia.Math.Point.ZVector * matrix;
                    if (drawingSurface != null && v.IsNearXY() && v.Z > 0 && ContainsPointInHiddenLineRanges(drawingSurface, position))
                    {
                        isHideAreaLineModeArticleMark = true;

                        foreach (Primitive prim in pList)
                        {
                            SetHideAreaMode(prim);
                        }
                    }

                    // Subscript placement and backgrounds are done only for real mark IDs, never
                    // for the preview pass.
                    if (mIdx != articleMarkIDList.Count)
                    {
                        short articleMarkID = articleMarkIDList[mIdx];
                        Box articleMarkSubscriptBoxAll = new Box();
                        bool bgExists = false;

                        foreach (Primitive prim in pList)
                        {
                            // Text primitives are subscripts and are positioned below; every other
                            // primitive widens the mark's bounding box, so the box holds only the
                            // shapes that come before the text in pList.
                            Text primTest = prim as Text;
                            if (primTest != null)
                            {
                                // テキストを含んだ記号の場合、判定を実施。

                                primTest.Background = ArticleMarkSubscriptBackground && !isHideAreaLineModeArticleMark;

                                // 記号と重ならないように表示位置をずらす
                                Point articleMarkSubscriptOffset = new Point();
                                Point wVector1;
                                if (subscriptReverse) wVector1 = -wVector;
                                else wVector1 = wVector;
                                // The cross product of the normal with the (possibly flipped)
                                // direction gives the in-plane perpendicular, which is made unit
                                // length so vertical steps depend only on the box height.
                                Point wSubscriptNormal = Point.Cross(wNormal, wVector1);
                                Point normal1 = wSubscriptNormal.UnitVector();

                                // With an offset, X moves the text along wVector1 as it stands and
                                // Y moves it along the unit perpendicular, measured from where the
                                // builder put the text.
                                bool isOffset = TryGetArticleMarkSubscriptOffset(drawingSurface, articleMarkID, ref articleMarkSubscriptOffset);
                                if (isOffset)
                                {
                                    // 注記文字列座標位置オフセットが設定されている場合
                                    Point position1 = primTest.Point;
                                    Point offX = wVector1 * articleMarkSubscriptOffset.X;
                                    position1 += offX;
                                    Point offY = normal1 * articleMarkSubscriptOffset.Y;
                                    position1 += offY;
                                    primTest.Point = position1;
                                }
                                else
                                {
                                    // Up to 20 steps, each sized as box width or height times
                                    // EpsilonHiddenLineAuto, push the text until its box no longer
                                    // overlaps the mark box; if it still overlaps after 20 steps,
                                    // the text stays where the last step left it.
                                    int i;
                                    for (i = 0; i < 20; i++)
                                    {
                                        // 注記文字列と注記文字境界ボックスが重なっているかチェック
                                        Box plotBoxPrim1 = primTest.GetBoundingBox();
                                        if (!articleMarkSubscriptBoxAll.IsOverlap(plotBoxPrim1))
                                            break;

                                        // Left-aligned text moves back along the direction,
                                        // right-aligned text moves forward, Top moves against the
                                        // perpendicular, and Center or Bottom move with it;
                                        // alignments not listed leave the point unchanged.
                                        switch (subscriptAlignment)
                                        {
                                            case Alignment.LeftTop:
                                            case Alignment.Left:
                                            case Alignment.LeftBottom:
                                                primTest.Point = primTest.Point - wVector1 * articleMarkSubscriptBoxAll.Width * EpsilonHiddenLineAuto;
                                                break;

                                            case Alignment.Top:
                                                primTest.Point = primTest.Point - normal1 * articleMarkSubscriptBoxAll.Height * EpsilonHiddenLineAuto;
                                                break;

                                            case Alignment.RightTop:
                                            case Alignment.Right:
                                            case Alignment.RightBottom:
                                                primTest.Point = primTest.Point + wVector1 * articleMarkSubscriptBoxAll.Width * EpsilonHiddenLineAuto;
                                                break;

                                            case Alignment.Center:
                                            case Alignment.Bottom:
                                                primTest.Point = primTest.Point + (normal1 * articleMarkSubscriptBoxAll.Height * EpsilonHiddenLineAuto);
                                                break;
                                        }
                                    }

                                    // A second search of up to 20 steps moves the text off the
                                    // line through the mark position along wVector, until its box
                                    // has no crossing points with that line.
                                    for (i = 0; i < 20; i++)
                                    {
                                        // 注記文字列上の記号座標位置の垂線に重なっているかチェック
                                        Box plotBoxPrim1 = primTest.GetBoundingBox();
                                        // No crossing points means the text is clear of that line,
                                        // so the search stops.
                                        if (plotBoxPrim1.GetCrossPoints(position, wVector).Count == 0) break;

                                        switch (subscriptAlignment)
                                        {
                                            case Alignment.LeftTop:
                                            case Alignment.Top:
                                            case Alignment.RightTop:
                                                primTest.Point = primTest.Point - normal1 * articleMarkSubscriptBoxAll.Height * EpsilonHiddenLineAuto;
                                                break;

                                            default:
                                                primTest.Point = primTest.Point + normal1 * articleMarkSubscriptBoxAll.Height * EpsilonHiddenLineAuto;
                                                break;
                                        }
                                    }

                                    // Bottom alignments keep the text off an underline and top
                                    // alignments keep it off an overline; the other alignments
                                    // turn both flags off.
                                    switch (subscriptAlignment)
                                    {
                                        case Alignment.LeftBottom:
                                        case Alignment.Bottom:
                                        case Alignment.RightBottom:
                                            primTest.AvoidUnderline = true;
                                            break;
                                        default:
                                            primTest.AvoidUnderline = false;
                                            break;
                                    }
                                    switch (subscriptAlignment)
                                    {
                                        case Alignment.LeftTop:
                                        case Alignment.Top:
                                        case Alignment.RightTop:
                                            primTest.AvoidOverline = true;
                                            break;
                                        default:
                                            primTest.AvoidOverline = false;
                                            break;
                                    }

                                    // Both clearances are set to half the wire line width worked
                                    // out before the loop.
                                    if (primTest.AvoidUnderline || primTest.AvoidOverline)
                                    {
                                        float wLineWidth = (float)wiringLineWidth;
                                        primTest.AvoidUnderliningWidth = wLineWidth;
                                        primTest.AvoidOverliningWidth = wLineWidth;
                                        primTest.AvoidFrontAndRearline = true;
                                    }
                                }

                                // Dictionary.Add throws when the same key is added twice, so a
                                // repeated ID, or a mark that yields two Text primitives, fails
                                // here whenever a dictionary is supplied.
                                if (articleMarkSubscripts != null)
                                    articleMarkSubscripts.Add(articleMarkID, primTest);
                            }
                            else
                            {
                                // The background is only wanted when ArticleMarkBackground is set
                                // and the mark is not in a hidden-line area.
                                if (ArticleMarkBackground) bgExists = !isHideAreaLineModeArticleMark;

                                // The first shape seeds the box's centre and axes from the mark,
                                // so later expansions stay aligned with the mark direction.
                                if (articleMarkSubscriptBoxAll.IsEmpty())
                                {
                                    articleMarkSubscriptBoxAll.Center = position;
                                    articleMarkSubscriptBoxAll.Normal = wNormal;
                                    articleMarkSubscriptBoxAll.Vector = wVector;
                                }

                                Box boundBox = prim.GetBoundingBox();
                                articleMarkSubscriptBoxAll.ExpandArea(boundBox);
                            }
                        }

                        // The background is a line-painted area traced from the edges of plane 1
                        // of the combined box, and it is added after the mark's own primitives.
                        if (bgExists)
                        {
                            PaintArea wPaint = new PaintArea();
                            foreach (Point p in articleMarkSubscriptBoxAll.get_Plane(1).Edges)
                            {
                                wPaint.Points.Add(p);
                                wPaint.IsSplines.Add(false);
                            }
                            wPaint.NoneHidePart = true;
                            wPaint.Paint = PaintFlags.Line;

                            pList.Add(wPaint);
                        }
                    }

                    //記号を追加
                    primsList.AddRange(pList);
                }
            }
            // Keeps this instance reachable until this point, so it cannot be collected while the
            // work above is still running.
            GC.KeepAlive(this);

            return primsList;
        }

        // <param name="drawingSurface">対象ビューポート</param>
        // <param name="markDenominator">記号表示分母</param>
        // <param name="articleMarkIDList">記号ID</param>
        // <param name="clipCheckMode">クリップ しているものをチェックするモード</param>
        // <param name="zoneCheckMode">一致しているものをチェックするモード</param>
        // <returns>プリミティヴ リスト</returns>
        PrimitiveList GetPrimitives_ArticleMarks(IDrawingSurface drawingSurface, double markDenominator,
            List<short> articleMarkIDList, [MarshalAs(UnmanagedType.U1)] bool clipCheckMode, [MarshalAs(UnmanagedType.U1)] bool zoneCheckMode)
        {
            // Same as the full overload, but it passes a null dictionary, so the subscript texts
            // are not collected.
            return GetPrimitives_ArticleMarks(drawingSurface, markDenominator, articleMarkIDList, clipCheckMode, zoneCheckMode, null);
        }
        #endregion;

        #region シンボル描画範囲外のとき直線を分割してはずす

        /// <summary>
        /// Trims the leading points of pointsList that fall in the start-symbol area, then the
        /// trailing points that fall in the end-symbol area. The start side walks the lists forward
        /// and the end side walks them backward, and each side stops at the first list that keeps a
        /// segment. Along the way it removes article marks on the trimmed lines and clears mark
        /// types in hiddenLineMarkCreateViewList. When replaceLineNoList is given, one index map
        /// per list is appended to it.
        /// </summary>
        void SymbolTrimToLine(IDrawingSurface drawingSurface, ValleLia.Primitives.Primitives sPrims, ValleLia.Primitives.Primitives ePrims, List<PointArray> pointsList, List<bool> isBezierList,
            List<TagHiddenLineMarkCreateView> hiddenLineMarkCreateViewList, List<short> articleMarkIDList, List<Dictionary<int, int>> replaceLineNoList)
        {
            // Each polyline starts with an identity map from point index j to j; each trim from
            // the front takes 1 off every entry, so after k trims entry j holds j − k, and
            // negative values mark points that were cut away.
            List<Dictionary<int, int>> tempListReplaceLineNoList = null;
            if (replaceLineNoList != null)
            {
                tempListReplaceLineNoList = new List<Dictionary<int, int>>();
                for (int i = 0; i < pointsList.Count; i++)
                {
                    Dictionary<int, int> elementReplace = new Dictionary<int, int>();
                    for (int j = 0; j < pointsList[i].Count; j++)
                        elementReplace[j] = j;

                    tempListReplaceLineNoList.Add(elementReplace);
                }
            }
            // Start side: lists are visited from first to last, until one list still has a segment
            // after trimming.
            if (sPrims != null && sPrims.Count > 0)
            {
                for (int i = 0; i < pointsList.Count; i++)
                {
                    if (isBezierList != null && isBezierList[i] == true)
                    {
                        // ベジェ曲線

                        var points = pointsList[i];
                        if (points == null) continue;
                        // Only the first four points are read as start, control 1, control 2 and
                        // end, so a Bezier list with three or fewer points is left as it is.
                        if (points.Count <= 3) continue;

                        // 始点側の処理
                        {
                            Bezier bezier = new Bezier()
                            {
                                S = points[0],
                                C1 = points[1],
                                C2 = points[2],
                                E = points[3]
                            };

                            // The curve is tested as a chain of straight pieces from Divide(24),
                            // so the same front-trimming loop works for curves and polylines.
                            PointArray divPs = bezier.Divide(24);
                            if (divPs != null)
                            {
                                int divPsCount = divPs.Count;

                                Dictionary<int, int> makingTempArrDict = null;
                                if (tempListReplaceLineNoList != null)
                                    makingTempArrDict = tempListReplaceLineNoList[i];

                                if (divPs.Count > 1)
                                {
                                    while (true)
                                    {
                                        var p1 = divPs[1];
                                        Line line = GetSymbolHideAreaLine(drawingSurface, sPrims, divPs[0], p1);

                                        if (articleMarkIDList != null)
                                            RemoveOnLineArticleMark(drawingSurface, articleMarkIDList, line);

                                        // A result of 0 drops the leading point and tests the next
                                        // piece; any other result ends the walk, and a positive
                                        // result also clears the mark type of the previous view.
                                        int ret = TrimingPoints(line, divPs);

                                        if (ret == 0)
                                        {
                                            if (makingTempArrDict != null)
                                            {
                                                // Every entry is moved down by one, using the count
                                                // taken before any removal.
                                                for (int j = 0; j < divPsCount; j++)
                                                {
                                                    if (makingTempArrDict.ContainsKey(j))
                                                        makingTempArrDict[j] = makingTempArrDict[j] - 1;
                                                }
                                            }

                                            divPs.RemoveAt(0);
                                            if (divPs.Count <= 1) break;
                                        }
                                        else
                                        {
                                            // View i − 1 lines up with list i here, so the first
                                            // list never clears a view.
                                            if (hiddenLineMarkCreateViewList != null
                                            && ret > 0 && i > 0 && i - 1 < hiddenLineMarkCreateViewList.Count)
                                                hiddenLineMarkCreateViewList[i - 1].MarkTypeStart = ElectricWireMark.Type.None;
                                            break;
                                        }
                                    }
                                }
                                // When one point or fewer is left, the whole curve lies in the
                                // symbol area and the list is replaced by the empty division
                                // array.
                                if (divPs.Count <= 1)
                                {
                                    divPs.Clear();
                                    pointsList[i] = divPs;
                                }
                                else
                                {
                                    // The first surviving division point is projected back to a
                                    // curve parameter, and the curve is cut there, keeping the
                                    // side chosen by true; the four control points are rewritten
                                    // in place.
                                    var ps = divPs[0];
                                    double per = bezier.GetProjectInterpolaterXY(ps);
                                    bezier = bezier.Trim(per, true);
                                    points[0] = bezier.S;
                                    points[1] = bezier.C1;
                                    points[2] = bezier.C2;
                                    points[3] = bezier.E;
                                    pointsList[i] = points;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // 直線と曲線

                        var points = pointsList[i];
                        if (points == null) continue;

                        // The count is taken before any removal, so the decrement loop below
                        // covers every original index even after points are dropped.
                        int pointsCount = points.Count;
                        Dictionary<int, int> makingTempArrDict = null;
                        if (tempListReplaceLineNoList != null)
                            makingTempArrDict = tempListReplaceLineNoList[i];

                        if (points.Count > 1)
                        {
                            while (true)
                            {
                                var p1 = points[1];
                                Line line = GetSymbolHideAreaLine(drawingSurface, sPrims, points[0], p1);

                                if (articleMarkIDList != null)
                                    RemoveOnLineArticleMark(drawingSurface, articleMarkIDList, line);

                                int ret = TrimingPoints(line, points);

                                if (ret == 0)
                                {
                                    if (makingTempArrDict != null)
                                    {
                                        for (int j = 0; j < pointsCount; j++)
                                        {
                                            if (makingTempArrDict.ContainsKey(j))
                                                makingTempArrDict[j] = makingTempArrDict[j] - 1;
                                        }
                                    }

                                    points.RemoveAt(0);
                                    if (points.Count <= 1) break;
                                }
                                else
                                {
                                    if (hiddenLineMarkCreateViewList != null
                                        && ret > 0 && i > 0 && i - 1 < hiddenLineMarkCreateViewList.Count)
                                        hiddenLineMarkCreateViewList[i - 1].MarkTypeStart = ElectricWireMark.Type.None;
                                    break;
                                }
                            }
                        }
                        // A list left with a single point cannot form a segment, so it is emptied
                        // and the loop moves on to the next list.
                        if (points.Count < 2)
                            points.Clear();

                        pointsList[i] = points;
                        // Trimming stops at the first list that still has a segment, so only the
                        // leading lists that are wholly covered are emptied.
                        if (points.Count > 1) break;
                    }
                }
            }

            // End side: lists are visited from last to first, and each one is reversed so the same
            // front-trimming logic works on its tail.
            if (ePrims != null && ePrims.Count > 0)
            {
                for (int i = pointsList.Count - 1; i >= 0; i--)
                {
                    if (isBezierList != null && isBezierList[i] == true)
                    {
                        // ベジェ曲線

                        var points = pointsList[i];
                        if (points == null) continue;
                        if (points.Count <= 3) continue;

                        // 終点側の処理
                        {
                            Bezier bezier = new Bezier()
                            {
                                S = points[0],
                                C1 = points[1],
                                C2 = points[2],
                                E = points[3]
                            };

                            PointArray divPs = bezier.Divide(24);
                            if (divPs != null)
                            {
                                // Only the division points are reversed; the control points keep
                                // their order, and Trim(per, false) below cuts from the other end.
                                divPs.Reverse();
                                int revCount = 0;

                                Dictionary<int, int> makingTempArrDict = null;
                                if (tempListReplaceLineNoList != null)
                                    makingTempArrDict = tempListReplaceLineNoList[i];

                                if (divPs.Count > 1)
                                {
                                    while (true)
                                    {
                                        var p1 = divPs[1];
                                        Line line = GetSymbolHideAreaLine(drawingSurface, ePrims, divPs[0], p1);

                                        if (articleMarkIDList != null)
                                            RemoveOnLineArticleMark(drawingSurface, articleMarkIDList, line);

                                        int ret = TrimingPoints(line, divPs);

                                        if (ret == 0)
                                        {
                                            if (makingTempArrDict != null)
                                            {
                                                // With end trims the entries are lowered from the
                                                // back: for a map of 5 entries, the first trim
                                                // lowers entry 4 and the second lowers entry 3.
                                                int index = makingTempArrDict.Count - revCount - 1;
                                                if (makingTempArrDict.ContainsKey(index))
                                                    makingTempArrDict[index] = makingTempArrDict[index] - 1;
                                            }

                                            divPs.RemoveAt(0);
                                            revCount++;
                                            if (divPs.Count <= 1) break;
                                        }
                                        else
                                        {
                                            if (hiddenLineMarkCreateViewList != null
                                            && ret > 0 && i < hiddenLineMarkCreateViewList.Count)
                                                hiddenLineMarkCreateViewList[i].MarkTypeEnd = ElectricWireMark.Type.None;
                                            break;
                                        }
                                    }
                                }
                                if (divPs.Count <= 1)
                                {
                                    divPs.Clear();
                                    pointsList[i] = divPs;
                                }
                                else
                                {
                                    var ps = divPs[0];
                                    double per = bezier.GetProjectInterpolaterXY(ps);
                                    // Here the index is never below zero, so revCount can be at
                                    // most Count − 1.
                                    bezier = bezier.Trim(per, false);

                                    points[0] = bezier.S;
                                    points[1] = bezier.C1;
                                    points[2] = bezier.C2;
                                    points[3] = bezier.E;
                                    pointsList[i] = points;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // 直線と曲線

                        var points = pointsList[i];
                        if (points == null) continue;

                        // The points are reversed in place, so the tail becomes the head for the
                        // trimming loop; the order is restored afterwards unless the list is
                        // emptied.
                        points.Reverse();
                        int revCount = 0;

                        Dictionary<int, int> makingTempArrDict = null;
                        if (tempListReplaceLineNoList != null)
                            makingTempArrDict = tempListReplaceLineNoList[i];

                        if (points.Count > 1)
                        {
                            while (true)
                            {
                                var p1 = points[1];
                                Line line = GetSymbolHideAreaLine(drawingSurface, ePrims, points[0], p1);

                                if (articleMarkIDList != null)
                                    RemoveOnLineArticleMark(drawingSurface, articleMarkIDList, line);

                                int ret = TrimingPoints(line, points);

                                if (ret == 0)
                                {
                                    if (makingTempArrDict != null)
                                    {
                                        // Same index from the back as in the Bezier case: the
                                        // entry for the last not-yet-trimmed original point goes
                                        // down by one.
                                        int index = makingTempArrDict.Count - revCount - 1;
                                        makingTempArrDict[index] = makingTempArrDict[index] - 1;
                                    }

                                    points.RemoveAt(0);
                                    revCount++;
                                    if (points.Count <= 1) break;
                                }
                                else
                                {
                                    // Unlike the start side, list i lines up with view i here, and
                                    // its end mark type is cleared.
                                    if (hiddenLineMarkCreateViewList != null
                                        && ret > 0 && i < hiddenLineMarkCreateViewList.Count)
                                        hiddenLineMarkCreateViewList[i].MarkTypeEnd = ElectricWireMark.Type.None;
                                    break;
                                }
                            }
                        }
                        // Surviving points are put back in their original order before the list is
                        // stored.
                        if (points.Count < 2)
                            points.Clear();
                        else
                            points.Reverse();

                        pointsList[i] = points;
                        if (points.Count > 1) break;
                    }
                }
            }

            // Builds the final map for each list from the shifted entries; only the j below the
            // trimmed list's count are visited.
            if (replaceLineNoList != null)
            {
                for (int i = 0; i < pointsList.Count; i++)
                {
                    var oriArrDict = tempListReplaceLineNoList[i];
                    var replaceDict = new Dictionary<int, int>();
                    for (int j = 0; j < pointsList[i].Count; j++)
                    {
                        // Entries that went negative were trimmed away, so they get no mapping.
                        if (oriArrDict[j] >= 0)
                            replaceDict[oriArrDict[j]] = j;
                    }
                    replaceLineNoList.Add(replaceDict);
                }
            }
            // Keeps this instance reachable until the trimming above is finished.
            GC.KeepAlive(this);
        }

        void SymbolTrimToLine(IDrawingSurface drawingSurface, ValleLia.Primitives.Primitives sPrims, ValleLia.Primitives.Primitives ePrims, List<PointArray> pointsList, List<bool> isBezierList,
            List<TagHiddenLineMarkCreateView> hiddenLineMarkCreateViewList, List<short> articleMarkIDList)
        {
            // Same trimming, but with no index map.
            SymbolTrimToLine(drawingSurface, sPrims, ePrims, pointsList, isBezierList, hiddenLineMarkCreateViewList, articleMarkIDList, null);
        }
        #endregion
    }
}
