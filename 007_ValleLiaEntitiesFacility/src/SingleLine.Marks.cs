/*
 * Places purpose marks along a single-line route, builds the mark graphics, splits the route's
 * line areas around the marks, and draws cut marks where connected entities hide parts of the
 * line. IsMarkDivide spaces mark points along one segment at a drawing-space pitch and keeps them
 * clear of both ends. AddMarkAreas cuts each SingleLine area at the mark points into Mark pieces
 * and surrounding line pieces, then removes an off-direction piece lying between a mark and a
 * same-direction line. GetPrimitivesMark builds either a parts-path symbol or a centred code text
 * for one area; when a doubleEntity is passed, its mark sizes and ratios replace this entity's.
 * GetLineType and GetHideAreaList classify connected entities and fetch their hidden areas, which
 * GetPrimitivesCutMark matches against the Hide areas of the line list to draw cut marks in the
 * neighbouring colours.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Primitives;

using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Text = ValleLia.Drawing.Text;
using TT = ValleLia.Primitives.Text;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 単線で表示する配管経路設備のクラス
    /// </summary>
    public partial class SingleLine : FacilityEntity, IRoute
    {

        /// <summary>
        /// 収納図記号、重要施設の識別色、距離マーキング等を引くかどうかをチェックして区分けをする
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="changePoints"></param>
        /// <returns></returns>
        protected bool IsMarkDivide(Point start, Point end, IDrawingSurface drawingSurface, ref PointArray changePoints, FacilityEntity doubleEntity)
        {

            // The output array is emptied first, so every false return below leaves it empty and a
            // true return leaves only the points found in this call.
            changePoints.Clear();

            // Hiding is judged on the base viewport, while the mark offsets further down are read
            // for ViewportID.
            if (IsMarkHide(drawingSurface.BaseViewportID))
            {
                return false;
            }

            // s and e are the end points in drawing coordinates; the pitch division works on them,
            // and the ratios it finds are applied back to the model points start and end.
            Point s = start * drawingSurface.TransformMatrix;

            Point e = end * drawingSurface.TransformMatrix;

            // A segment whose ends coincide in drawing XY, for example one running along the
            // viewing direction, gets no marks.
            if (s.DistanceXY(e) == 0)
            {
                return false;
            }

            // 収納設置区間を決める為の目度
            double divide = SingleLineSetting.PurposeMarkDistance;

            // A pitch setting below 0.001 counts as unset and falls back to 80; the value is then
            // divided by TransformScale, e.g. 80 at a scale of 2 gives a pitch of 40.
            if (divide < 0.001)
            {
                divide = 80;
            }

            divide = divide / drawingSurface.TransformScale;

            // 収納設置区間の対象となる最低距離
            double minDivide = SingleLineSetting.PurposeMarkMinDistance;

            // Same fallback for the minimum length: a setting below 0.001 becomes 25, which is
            // then divided by TransformScale.
            if (minDivide < 0.001)
            {
                minDivide = 25;
            }

            minDivide = minDivide / drawingSurface.TransformScale;


            // Without a code there is nothing to place, and the method falls through to return
            // false.
            if (!string.IsNullOrEmpty(Code))
            {

                // rangeS and rangeE are the clearances kept free at the start and the end; a
                // candidate point closer than these to an end is dropped.
                double rangeS;
                double rangeE;

                if (!this.CodePartsPathMode)
                {

                    // In text mode the clearance is half of (paper mark size + two units per code
                    // character), divided by TransformScale and multiplied by the mark scale,
                    // using doubleEntity's values when one is given. For example a paper size of 4
                    // and a three-character code give (4 + 6) * 0.5 = 5 before scaling.
                    if (doubleEntity != null)
                    {
                        double length2 = Code.Length * 2;
                        double value = (doubleEntity.GetPaperMarkSize(drawingSurface) + length2) * 0.5;
                        double markSize1 = value / drawingSurface.TransformScale;

                        rangeS = doubleEntity.GetMarkScale(drawingSurface) * markSize1;
                    }
                    else
                    {
                        double length1 = Code.Length * 2;
                        double value1 = (GetPaperMarkSize(drawingSurface) + length1) * 0.5;
                        double markSize = value1 / drawingSurface.TransformScale;

                        rangeS = GetMarkScale(drawingSurface) * markSize;
                    }

                    // The text mark is centred on its point, so both ends use the same clearance.
                    rangeE = rangeS;

                } else { 

                    // 収納図記号(連続)をパーツパスで描画する場合
                    var partsItem = GetSymbolPartsItem();

                    // Parts-path mode needs the symbol parts item; without it no marks are placed.
                    if (partsItem == null)
                    { 
                        return false;
                    }

                    // 収納間距離を計算する
                    GetPurposeMarkRatio(drawingSurface);

                    double scale;

                    // The purpose-mark ratio comes from doubleEntity when given, the same choice
                    // GetPrimitivesMark makes when it draws the symbol.
                    if (doubleEntity != null)
                    {
                        scale = doubleEntity.GetPurposeMarkRatio(drawingSurface);
                    }
                    else
                    {
                        scale = GetPurposeMarkRatio(drawingSurface);
                    }

                    // The two end clearances come from the parts item's two distance properties,
                    // scaled by the ratio and divided by TransformScale, so start and end can
                    // differ.
                    rangeS = (StringConvert.ToDouble(partsItem.GetPropertyValue("単線距離①")) * scale) / drawingSurface.TransformScale;
                    rangeE = (StringConvert.ToDouble(partsItem.GetPropertyValue("単線距離②")) * scale) / drawingSurface.TransformScale;
                }


                Matrix m = drawingSurface.TransformMatrix;
                // The drawing length is taken from the transformed difference vector and compared
                // with the minimum distance and the pitch.
                Point vec = (end - start) * m;

                double drawingDistance = vec.LengthXY();

                // Segments shorter than the minimum distance get no mark at all.
                if (drawingDistance < minDivide)
                {
                    return false;
                }

                // 収納図記号を表示する間隔が中途半端だったら真ん中のみに記号を表示する
                if (drawingDistance < divide)
                {

                    // A segment at least the minimum length but shorter than one pitch gets at
                    // most one mark. When the stored offset tests IsNear it goes at the model
                    // midpoint; otherwise the offset point is projected onto the segment and used
                    // only if it falls strictly inside and clears both end ranges.
                    Point pt2 = get_SingleMarkOffset(drawingSurface.ViewportID);

                    if (pt2.IsNear())
                    {

                        Point mp2 = (start + end) * 0.5;

                        changePoints.Add(mp2);


                        return true;

                    } else {

                        Point pt1 = get_SingleMarkOffset(drawingSurface.ViewportID);

                        // ip is the projection parameter along start to end; 0 and 1 are the end
                        // points themselves, so an offset projecting onto or beyond an end yields
                        // no mark.
                        double ip = Line.GetProjectInterpolater(start, end, pt1);

                        if (ip > 0 && ip < 1)
                        {
                            Point mp1 = Line.Lerp(start, end, ip);

                            // The candidate is kept when it lies at least rangeS from start and at
                            // least rangeE from end; a point exactly on a boundary passes this
                            // test.
                            if (!(mp1.Distance(start) < rangeS || mp1.Distance(end) < rangeE))
                            {
                                changePoints.Add(mp1);

                                return true;
                            }
                            else
                            {
                                return false;
                            }

                        }
                        else
                        {
                            return false;
                        }

                    }
                }

                // Longer segments get marks at a regular pitch. The axis with the larger drawing
                // extent drives the division, so the ratio below is not computed from a tiny
                // coordinate difference; a 45-degree segment takes the Y branch.
                Point temp = new Point();

                double xWidth = e.X - s.X;
                double yWidth = e.Y - s.Y;

                if (System.Math.Abs(xWidth) > System.Math.Abs(yWidth))
                {
                    // X 座標を基準とする

                    List<double> xList;

                    // DividePitch gets the range in increasing order with the offset's X; for a
                    // segment running toward -X the list is reversed so the points run from s
                    // toward e.
                    if (s.X < e.X)
                    {
                        Point pt2 = get_SingleMarkOffset(drawingSurface.ViewportID);

                        xList = DividePitch(s.X, e.X, divide, pt2.X);
                    }
                    else
                    {
                        Point pt1 = get_SingleMarkOffset(drawingSurface.ViewportID);

                        xList = DividePitch(e.X, s.X, divide, pt1.X);
                        xList.Reverse();
                    }

                    foreach (double mPitch in xList)
                    {
                        double xD = s.X;

                        // ratio is the position of the pitch coordinate between s.X and e.X, e.g.
                        // s.X = 0, e.X = 200 and a pitch at 80 give 0.4.
                        double ratio = (mPitch - xD) / (e.X - xD);

                        temp = Line.Lerp(s, e, ratio);


                        // Here both clearances are strict and measured in drawing XY; the accepted
                        // ratio is applied to start and end to get the model point that is stored.
                        if (temp.DistanceXY(s) > rangeS && temp.DistanceXY(e) > rangeE)
                        {
                            Point pt = Line.Lerp(start, end, ratio);

                            changePoints.Add(pt);
                        }
                    }

                }
                else
                {
                    // Y 座標を基準とする

                    List<double> yList;

                    // The Y branch mirrors the X branch, using Y coordinates and the offset's Y.
                    if (s.Y < e.Y)
                    {
                        Point pt2 = get_SingleMarkOffset(drawingSurface.ViewportID);

                        yList = DividePitch(s.Y, e.Y, divide, pt2.Y);
                    }
                    else
                    {
                        Point pt1 = get_SingleMarkOffset(drawingSurface.ViewportID);

                        yList = DividePitch(e.Y, s.Y, divide, pt1.Y);
                        yList.Reverse();
                    }

                    foreach (double mPitch in yList)
                    {
                        double yD = s.Y;
                        double ratio = (mPitch - yD) / (e.Y - yD);

                        temp = Line.Lerp(s, e, ratio);

                        if (temp.DistanceXY(s) > rangeS && temp.DistanceXY(e) > rangeE)
                        {
                            Point pt = Line.Lerp(start, end, ratio);

                            changePoints.Add(pt);
                        }
                    }
                }

                // True only when at least one pitch point survived the clearance test.
                if (changePoints.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// 収納図記号を描画する図形のID
        /// </summary>
        /// <param name="area"></param>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        protected Primitives.Primitives GetPrimitivesMark(LineArea area, IDrawingSurface drawingSurface, FacilityEntity doubleEntity)
        {

            // Returns null when there is no code or when the mark is hidden at the current scale;
            // that hide check belongs to doubleEntity when one is given.
            if (string.IsNullOrEmpty(Code))
            {
                return null;
            }

            if (doubleEntity != null)
            {
                if (doubleEntity.IsHideMarkScale(drawingSurface, 1))
                {
                    return null;
                }
            }
            else
            {
                if (IsHideMarkScale(drawingSurface, 1))
                {
                    return null;
                }
            }

            // In parts-path mode the symbol comes from the parts item, positioned through a
            // PartsAlignmentInfo; otherwise the code itself is drawn as centred text.
            if (codePartsPathMode)
            {

                var res = new ValleLia.Databases.PartsAlignmentInfo();

                // パーツパスで描画

                var partsItem = GetSymbolPartsItem();

                if (partsItem == null)
                { 
                    return null;
                }

                double markScale;

                if (doubleEntity != null)
                {
                    markScale = doubleEntity.GetPurposeMarkRatio(drawingSurface);
                } 
                else
                {
                    markScale = GetPurposeMarkRatio(drawingSurface);
                }

                // The scale is the purpose-mark ratio divided by TransformScale, the same factor
                // that turns the first distance property into a model length below.
                res.Scale = markScale / drawingSurface.TransformScale;

                // 収納間距離を計算する
                double mark = (StringConvert.ToDouble(partsItem.GetPropertyValue("単線距離①")) * markScale) / drawingSurface.TransformScale;

                // The symbol is anchored mark units from area.S toward area.E rather than at the
                // midpoint, e.g. S = (0,0), E = (10,0) and mark = 2 give (2,0).
                Point sLocal = area.E - area.S;
                Point length1 = sLocal.UnitVector() * mark;
                Point pp = area.S + length1;

                res.Point = pp;

                Point vec;

                // The area direction is taken into drawing space; for a unit direction, a Z
                // component near 1 leaves no in-plane part to orient the symbol by, so null is
                // returned.
                vec = area.Vector * drawingSurface.TransformMatrix;

                if (Calc.IsNearValue(vec.Z, 1))
                {                     
                    return null;
                }

                // Dropping Z and normalising gives the in-plane direction; rotating it -90 degrees
                // about Z gives the in-plane perpendicular, which the reverse matrix brings back
                // to model space.
                vec.Z = 0;

                vec = vec.UnitVector();


                vec.RotateZ(-90);

                vec = vec * drawingSurface.TransformReverseMatrix;

                // The normal is perpendicular to both that perpendicular and the area direction.
                Point normal = Point.Cross(vec, area.Vector);

                res.Normal = normal; 
                res.Vector = area.Vector;


                // The alignment and ValueParameter are handed to the parts item, which builds the
                // symbol primitives.
                var partsPrimitives = partsItem.GetPrimitives(res, ValueParameter, drawingSurface);

                return partsPrimitives;

            } else {

                Primitives.Primitives primitives = new Primitives.Primitives();

                Primitives.Text txt = new Primitives.Text();

                txt.PenColor = PenColor;

                // The normal is built exactly as in the parts-path branch, with the same null
                // return for a direction whose transformed Z is near 1.
                Point vec = area.Vector * drawingSurface.TransformMatrix;

                if (Calc.IsNearValue(vec.Z, 1))
                {
                    return null;
                }

                vec.Z = 0;

                vec = vec.UnitVector();


                vec.RotateZ(-90);

                vec = vec * drawingSurface.TransformReverseMatrix;

                Point normal = Point.Cross(vec, area.Vector);

                txt.Normal = normal;

                txt.Vector = area.Vector;

                // The text's Y direction is taken into drawing space to decide whether the text
                // direction is reversed.
                Matrix m = drawingSurface.TransformMatrix;

                var vec1 = txt.YVector * m;

                double vecX = vec1.X;
                double vecY = vec1.Y;

                // tan(75°) is about 3.73, so comparing |x| with |y| * 3.73 tests whether the Y
                // direction lies within 15 degrees of the X axis.
                double line30 = System.Math.Tan(Angle.ToRadian(75));


                // The direction is reversed when the Y direction has x >= 0 and y <= 0, when it
                // has both positive and lies within 15 degrees of +X, or when it has both negative
                // and lies more than 15 degrees away from -X; x < 0 with y > 0 never flips. For
                // example (1, 0.2) flips because 1 > 0.2 * 3.73 = 0.75, while (1, 0.5) keeps its
                // direction because 1 < 1.87.
                if (vecX >= 0 && vecY <= 0)
                {
                    txt.Vector *= -1;
                }
                else if (vecX > 0 && vecY > 0)
                {
                    double divVal1 = System.Math.Abs(vecY) * line30;

                    if (System.Math.Abs(vecX) > divVal1)
                    {
                        txt.Vector *= -1;
                    }
                }
                else if (vecX < 0 && vecY < 0)
                {
                    double divVal2 = System.Math.Abs(vecY) * line30;

                    if (System.Math.Abs(vecX) < divVal2)
                    {
                        txt.Vector *= -1;
                    }
                }

                // The text sits at the midpoint of the area and is centred both ways by the
                // setting.
                Point pt = (area.S + area.E) / 2;

                txt.Point = pt;

                txt.TypeOfText = TT.DrawingType.Replace;
                txt.Decoration = TT.DecorationType.None;

                Text.Setting mSet = new Text.Setting();
                mSet.FamilyName = SingleLineSetting.PurposeMarkFont;
                mSet.Fitting = Text.Alignment.Center;
                mSet.Position = Text.Alignment.Center;
                mSet.Scaling = true;


                // The text size is the paper mark size of doubleEntity when given, the same size
                // IsMarkDivide uses for its clearance.
                if (doubleEntity != null)
                {
                    mSet.Size = doubleEntity.GetPaperMarkSize(drawingSurface);
                } 
                else
                {
                    mSet.Size = GetPaperMarkSize(drawingSurface);
                }

                mSet.String = code;
                // The ratio setting is treated as a percentage, e.g. 150 gives a magnification of
                // 1.5.
                mSet.Magnification = SingleLineSetting.PurposeMarkRatio / 100;

                txt.Setting = mSet;

                primitives.Add(@"text", txt);



                return primitives;

            }
        }

        /// <summary>
        /// 断面区分線を描画する
        /// </summary>
        /// <param name="areaList"></param>
        /// <returns></returns>
        protected void AddMarkAreas(List<LineArea> areaList, double markSize, IDrawingSurface drawingSurface, PointArray markPoints, FacilityEntity doubleEntity)
        {

            // Center-line mode, neck and flexible duct entities get no mark pieces, and areaList
            // is left as it is.
            if (CenterLineMode || IsNeck() || IsFlexibleDuct())
            {
                return;
            }

            // When the caller passes no points they are computed from the areas; a null or empty
            // result leaves areaList unchanged.
            if (markPoints == null)
            {
                markPoints = GetAutoPurposeMarkPoints(areaList, doubleEntity, drawingSurface);
                
                if (markPoints == null)
                {
                    return;
                }
            }
            
            if (markPoints.Count == 0)
            {
                return;
            }

            List<LineArea> newList = new List<LineArea>();


            //--------------------------------------------------------
            
            // 距離区分線を描画する交点の配列を作成する

            foreach (LineArea area in areaList)
            {
                // Only SingleLine areas are split; every other area is copied across unchanged.
                if (area.Type == LineArea.LineType.SingleLine)
                {
                    // changePoints are the mark points that project onto this area in drawing XY.
                    var changePoints = markPoints.GetOnLineXYProjectPoints(area.S, area.E, drawingSurface.TransformMatrix);

                    if (changePoints != null)
                    {
                        var pS = area.S;

                        foreach (Point pt  in changePoints)
                        {
                            // Each used point is removed from markPoints, so a point splits at
                            // most one area; a markPoints array supplied by the caller is consumed
                            // by this call.
                            markPoints.RemovePointXY(pt, drawingSurface.TransformMatrix);

                            LineArea newArea1 = new LineArea();
                            newArea1.Type = LineArea.LineType.Mark;

                            Point aVec = area.Vector;
                            // The Mark piece is centred on the point and, for a unit area.Vector,
                            // is markSize long, e.g. markSize 10 at (50,0) along (1,0) spans
                            // (45,0) to (55,0).
                            double markRadius = markSize * 0.5;

                            var mS = pt - aVec * markRadius;
                            newArea1.S = mS;

                            var mE = pt + area.Vector * markRadius;
                            newArea1.E = mE;

                            newArea1.Color = area.Color;
                            newArea1.ID = area.ID;

                            // Hatching lines are clipped to each new piece by keeping only their
                            // overlap with it.
                            if (area.HatchingLines != null)
                            {
                                Line mLine = new Line(newArea1.S, newArea1.E);

                                foreach (Line hLine in area.HatchingLines)
                                {
                                    Line lap = new Line();

                                    if (hLine.IsCrossOverLine(mLine) && hLine.GetOverlapLine(mLine, ref lap))
                                    {
                                        if (newArea1.HatchingLines == null)
                                        {
                                            newArea1.HatchingLines = new List<Line>();
                                        }

                                        newArea1.HatchingLines.Add(lap);
                                    }
                                }
                            }

                            // newArea2 is the line piece from the previous cut (at first area.S)
                            // up to the mark start; adding it before the mark keeps the pieces
                            // running from S to E, provided changePoints are ordered from S toward
                            // E.
                            LineArea newArea2 = new LineArea();
                            newArea2.Type = area.Type;
                            newArea2.S = pS;
                            newArea2.E = newArea1.S;
                            newArea2.Color = area.Color;
                            newArea2.ID = area.ID;

                            if (area.HatchingLines != null)
                            {
                                Line nLine = new Line(newArea2.S, newArea2.E);

                                foreach (Line hLine in area.HatchingLines)
                                {
                                    Line lap = new Line();

                                    if (hLine.IsCrossOverLine(nLine) && hLine.GetOverlapLine(nLine, ref lap))
                                    {
                                        if (newArea2.HatchingLines == null)
                                        {
                                            newArea2.HatchingLines = new List<Line>();
                                        }

                                        newArea2.HatchingLines.Add(lap);
                                    }
                                }
                            }

                            newList.Add(newArea2);
                            newList.Add(newArea1);

                            // The next line piece starts where this mark ends.
                            pS = newArea1.E;
                        }

                        // The remaining piece from the last mark to area.E is added in every case,
                        // however short.
                        LineArea newArea3 = new LineArea();
                        newArea3.Type = area.Type;
                        newArea3.S = pS; 
                        newArea3.E = area.E;
                        newArea3.Color = area.Color;
                        newArea3.ID = area.ID;

                        if (area.HatchingLines != null)
                        {
                            Line eLine = new Line(newArea3.S, newArea3.E);

                            foreach (Line hLine in area.HatchingLines)
                            {
                                Line lap = new Line();

                                if (hLine.IsCrossOverLine(eLine) && hLine.GetOverlapLine(eLine, ref lap))
                                {
                                    if (newArea3.HatchingLines == null)
                                    {
                                        newArea3.HatchingLines = new List<Line>();
                                    }

                                    newArea3.HatchingLines.Add(lap);
                                }
                            }
                        }

                        newList.Add(newArea3);

                    }
                    else
                    {
                        newList.Add(area);
                    }

                }
                else
                {
                    newList.Add(area);
                }

            }

            //--------------------------------------------------------

            if (newList.Count > 0)
            {

                // Second pass: each Mark is checked against the two areas before it
                // (compare1index1 and compare2index1, at current-1 and current-2) and the two
                // after it (compare1index2 and compare2index2, at current+1 and current+2); all
                // five indices move together.
                int currentIndex = 0;

                if (0 < newList.Count)
                {
                    // 比較対象予防的箇所
                    int compare1index2 = 1;
                    int compare2index2 = 2;

                    int compare1index1 = -1;
                    int compare2index1 = -2;

                    do { 

                        if (newList[currentIndex].Type == LineArea.LineType.Mark)
                        {
                            // Requiring compare2index1 >= 0 means two areas precede the mark. When
                            // the adjacent SingleLine runs in a different direction from the mark
                            // and the one before it runs the same way, TrimPointAndHatchingLine is
                            // called on that earlier line with the adjacent piece's end point, and
                            // the adjacent piece is removed.
                            if (compare2index1 >= 0 && newList[compare1index1].Type == LineArea.LineType.SingleLine)
                            {

                                Point v1 = newList[currentIndex].Vector;
                                Point v2 = newList[compare1index1].Vector;


                                // 順方向と逆方向が異なっていたら

                                if (!v2.IsSameDirection(v1) && newList[compare2index1].Type == LineArea.LineType.SingleLine)
                                {
                                    // 前の項目の終点をY分ずらして比較する

                                    Point v3 = newList[currentIndex].Vector;
                                    Point v4 = newList[compare2index1].Vector;

                                    if (v4.IsSameDirection(v3))
                                    {
                                        byte clipNone = (newList[compare1index1].Type == LineArea.LineType.None ? (byte)1 : (byte)0);

                                        Point depthPt1 = newList[compare1index1].E;

                                        newList[compare2index1].TrimPointAndHatchingLine(false, depthPt1, clipNone != 0);

                                        newList.RemoveAt(compare1index1);

                                        // All indices drop by 2; with the +1 at the end of the
                                        // loop the walk moves to the old current-1, where the mark
                                        // now sits after the removal, so it is examined again.
                                        currentIndex = currentIndex - 2;
                                        compare2index1 = compare2index1 - 2;
                                        compare1index1 = compare1index1 - 2;
                                        compare2index2 = compare2index2 - 2;
                                        compare1index2 = compare1index2 - 2;

                                    }


                                }
                            }


                            // The mirror case after the mark uses the next two areas, calling
                            // TrimPointAndHatchingLine on the area two ahead with the start point
                            // of the adjacent piece before removing that piece.
                            if (compare2index2 < newList.Count && newList[compare1index2].Type == LineArea.LineType.SingleLine)
                            {
                                Point v1 = newList[currentIndex].Vector;
                                Point v2 = newList[compare1index2].Vector;

                                // 順方向と逆方向が異なっていたら

                                if (!v2.IsSameDirection(v1) && newList[compare2index2].Type == LineArea.LineType.SingleLine)
                                {
                                    // 前の項目の終点をY分ずらして比較する

                                    Point v3 = newList[currentIndex].Vector;
                                    Point v4 = newList[compare2index2].Vector;

                                    if (v4.IsSameDirection(v3))
                                    {
                                        byte clipNone = (newList[compare1index2].Type == LineArea.LineType.None ? (byte)1 : (byte)0);

                                        Point depthPt1 = newList[compare1index2].S;

                                        newList[compare2index2].TrimPointAndHatchingLine(true, depthPt1, clipNone != 0);

                                        newList.RemoveAt(compare1index2);

                                        // Indices drop by 1; with the +1 below, the walk returns
                                        // to the mark's index, which removing a later item does
                                        // not change.
                                        currentIndex = currentIndex - 1;
                                        compare2index1 = compare2index1 - 1;
                                        compare1index1 = compare1index1 - 1;
                                        compare2index2 = compare2index2 - 1;
                                        compare1index2 = compare1index2 - 1;

                                    }

                                }

                            }


                        }

                        currentIndex = currentIndex + 1;
                        compare2index1 = compare2index1 + 1;
                        compare1index1 = compare1index1 + 1;
                        compare2index2 = compare2index2 + 1;
                        compare1index2 = compare1index2 + 1;

                    } while (currentIndex < newList.Count);
                }


                // areaList is refilled in place, so the caller's list object now holds the split
                // pieces.
                areaList.Clear();
                areaList.AddRange(newList);

            }

            return;

        }

        /// <summary>
        ///  取り合い線色
        /// </summary>
        /// <param name="fent"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        protected LineArea.LineType GetLineType(FacilityEntity fent, uint id)
        {
            // Outside center-line mode an entity with hidden areas in viewport id is a Hide line;
            // a single-drawn entity is a SingleLine; either becomes None when the entity shows its
            // own single mark, and any other entity is None.
            if (!CenterLineMode && fent.ContainsHideAreas(Database.Viewports[id]))
            {
                return fent.IsShowSingleMark() ? LineArea.LineType.None : LineArea.LineType.Hide;
            }
            else if (fent.IsSingle(id))
            {
                return fent.IsShowSingleMark() ? LineArea.LineType.None : LineArea.LineType.SingleLine;
            }

            return LineArea.LineType.None;
        }

        /// <summary>
        /// 取り合い線色
        /// </summary>
        /// <param name="fent"></param>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        protected LineArea.LineType GetLineType(FacilityEntity fent, IDrawingSurface drawingSurface)
        {
            // Same rules as the viewport-id overload, judged through the drawing surface, with one
            // extra case: packing while FlangeDisplay is on gives None.
            if (!CenterLineMode && fent.ContainsHideAreas(drawingSurface))
            {
                return fent.IsShowSingleMark() ? LineArea.LineType.None : LineArea.LineType.Hide;
            }
            else if (fent.canSingleDepiction(drawingSurface))
            {
                if (fent.IsPacking() && SingleLineSetting.FlangeDisplay)
                {
                    return LineArea.LineType.None;
                }
                else
                {
                    return fent.IsShowSingleMark() ? LineArea.LineType.None : LineArea.LineType.SingleLine;
                }
            }

            return LineArea.LineType.None;

        }

        /// <summary>
        /// 取り合い線の座標情報
        /// </summary>
        /// <param name="fent"></param>
        /// <param name="viewID"></param>
        /// <returns></returns>
        protected HideAreaList GetHideAreaList(FacilityEntity fent, uint viewID)
        {
            
            // Hidden areas are looked up only outside center-line mode, for a non-null entity that
            // can hide areas and has an entry for viewID; every other case gives null.
            if (CenterLineMode)
            {
                return null;
            }
            
            if (fent == null)
            {
                return null;
            }

            if (!fent.CanHideAreas())
            {
                return null;
            }

            if (fent.HideAreas != null && fent.HideAreas.ContainsKey(viewID))
            {
                // The stored entry is returned without cloning; GetPrimitivesCutMark clones it
                // before overwriting area end points.
                return fent.HideAreas[viewID];
            }

            return null;
        }

        /// <summary>
        /// 断面区分線図記号図形のID
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="lineAreaList"></param>
        /// <returns></returns>
        protected Primitives.Primitives GetPrimitivesCutMark(IDrawingSurface drawingSurface, List<LineArea> lineAreaList)
        {

            // Nothing is drawn in center-line mode or without line areas.
            if (this.CenterLineMode)
            {
                return null;
            }

            if (lineAreaList == null || lineAreaList.Count == 0)
            {
                return null;
            }

            Primitives.Primitives primitives = new Primitives.Primitives();

            // keyNo is appended to every key from the per-area results so keys stay unique, e.g.
            // key "a" from the result built while keyNo is 3 becomes "a3".
            int keyNo = 0;

            FacilityEntity rootEntity = null;

            // Each entity on the line that exists, is a FacilityEntity and can be drawn single
            // goes through the hidden-area matching below.
            foreach (uint nValue in OnLineIDs)
            {

                Databases.DbEntity entity = FindEntity(nValue);

                // 下流に繋がっているエンティティ
                if (entity == null)
                {
                    continue;
                }

                FacilityEntity fent = entity as FacilityEntity;

                if (fent == null || !fent.canSingleDepiction(drawingSurface))
                {
                    continue;
                }
                else
                {
                    // 検索を楽にする為に一番上流のエンティティを登録しておく
                    if (fent.IsRoute() && rootEntity == null)
                    {
                        // rootEntity is the first route entity in OnLineIDs order that passes the
                        // filter; the clip-flag pass at the end draws with it.
                        rootEntity = fent;
                    }
                }

                // 取り合い線
                HideAreaList list = GetHideAreaList(fent, drawingSurface.BaseViewportID);

                // An entity without hidden areas for the base viewport adds no cut marks.
                if (list == null)
                {
                    continue;
                }

                string flanggeSymbol1 = null;
                string flangeSymbol2 = null;

                // Flange symbols are read only when FlangeDisplay is on; otherwise both stay null
                // and no area is skipped for a flange.
                if (SingleLineSetting.FlangeDisplay)
                {
                    flanggeSymbol1 = fent.GetPropertyValue("管端記号①");
                    flangeSymbol2 = fent.GetPropertyValue("管端記号②");
                }

                bool flagCheck1;
                bool flagCheck2;

                // Area end points are overwritten below, on the areas reached through this clone.
                list = list.Clone();

                foreach (HideArea area in list.Areas)
                {
                    Point endOwn = area.E;
                    Point startOwn = area.S;

                    // 自分がフランジを挿入している座標ならば飛ばす

                    if (startOwn.IsNear(endOwn))
                    { 

                        // A zero-length area lying on chained item 1 while a first-end flange
                        // symbol is set, or on chained item 2 while a second-end symbol is set, is
                        // skipped.
                        if (!string.IsNullOrEmpty(flanggeSymbol1) && fent.get_ChainedItem(1) != null)
                        {
                            if (fent.get_ChainedItem(1).Point.IsNear(area.S))
                            {
                                continue;
                            }
                        }

                        if (!string.IsNullOrEmpty(flangeSymbol2) && fent.get_ChainedItem(2) != null)
                        {
                            if (fent.get_ChainedItem(2).Point.IsNear(area.E))
                            {
                                continue;
                            }

                        }

                    }

                    flagCheck1 = false;
                    flagCheck2 = false;

                    Color leftLineColor = new Color();
                    Color rightLineColor = new Color();

                    // The line areas are scanned from the start for Hide areas whose ends line up
                    // with the hidden area; the scan stops at the first end match or at the end of
                    // the list.
                    int lineCount = 0;

                    if (0 < lineAreaList.Count)
                    {

                        while (!flagCheck2)
                        {

                            LineArea lineArea = lineAreaList[lineCount];

                            if (lineArea.Type == LineArea.LineType.Hide)
                            {
                                if (!flagCheck1)
                                {
                                    // area.S matches when its projection onto the line through
                                    // lineArea.S lands on lineArea.S, that is, area.S lies on the
                                    // perpendicular through that start point. Only the first match
                                    // counts, and the left colour is taken from the area before
                                    // it, or from the Hide area itself when it is first.
                                    Point temp = area.S;

                                    Point vec = lineArea.Vector;

                                    Point lineTemp = lineArea.S + vec;

                                    Line check = new Line(lineArea.S, lineTemp);

                                    Point answer = check.Project(temp);

                                    if (lineArea.S.IsNear(answer))
                                    {
                                        flagCheck1 = true;
                                        leftLineColor = lineArea.Color;

                                        if (lineCount >= 1)
                                        {
                                            leftLineColor = lineAreaList[lineCount - 1].Color;

                                        }
                                    }

                                }

                                // The end is matched the same way against lineArea.E, taking the
                                // colour of the following area when there is one; this match also
                                // ends the scan.
                                Point temp2 = area.E;
                                Point vec2 = lineArea.Vector;
                                Point lineTemp2 = lineArea.E + vec2;

                                Line check2 = new Line(lineArea.E, lineTemp2);

                                Point answer2 = check2.Project(temp2);

                                if (lineArea.E.IsNear(answer2))
                                {
                                    flagCheck2 = true;
                                    rightLineColor = lineArea.Color;

                                    if (lineCount < lineAreaList.Count - 1)
                                    {
                                        rightLineColor = lineAreaList[lineCount + 1].Color;
                                    }
                                }

                            }

                            lineCount = lineCount + 1;

                            if (lineCount >= lineAreaList.Count)
                            {

                                break;
                            }

                        }

                        // With neither end matched the hidden area is skipped; with one end
                        // unmatched, that end is moved to the entity's chained item point, item 1
                        // for the start and item 2 for the end.
                        if (!flagCheck1)
                        {
                            if (!flagCheck2)
                            {
                                continue;
                            }

                            area.S = fent.get_ChainedItem(1).Point;
                        }

                        if (!flagCheck2)
                        {
                            area.E = fent.get_ChainedItem(2).Point;
                        }


                        // The per-area overload builds the cut mark from the hidden area and the
                        // two neighbouring colours; a null result adds nothing and leaves keyNo
                        // unchanged.
                        Primitives.Primitives primi = GetPrimitivesCutMark(fent, area, leftLineColor, rightLineColor, drawingSurface);


                        if (primi != null)
                        {
                            string skey;

                            foreach (string key in primi.Keys)
                            {
                                skey = key;
                                primitives.Add(skey + keyNo, primi[skey]);
                            }

                            keyNo = keyNo + 1;
                        }


                    }

                }


            }


            // 上流のエンティティが飛び出し部分の場合は描画する
            if (rootEntity != null)
            {

                // Runs only when a route entity was found. SingleLine areas with a ClipFlag above
                // 10 get cut marks at their clipped ends, drawn with rootEntity and the line's own
                // colour on both sides; ClipFlag - 10 selects the ends, 1 for the start, 2 for the
                // end and 3 for both, e.g. 13 adds marks at S and at E.
                int currentIndex = 0;

                if (0 < lineAreaList.Count)
                {
                    LineArea lineArea;


                    do
                    {

                        lineArea = lineAreaList[currentIndex];

                        if (lineArea.Type == LineArea.LineType.SingleLine)
                        {
                            int clipFlag = lineArea.ClipFlag;

                            if (clipFlag > 10)
                            { 
                                int clips = clipFlag - 10;

                                // One HideArea is reused; each end mark sets S and E to the same
                                // point, giving a zero-length area.
                                HideArea area = new HideArea();

                                if (clips == 1 || clips == 3)
                                {
                                    area.S = lineArea.S;
                                    area.E = lineArea.S;

                                    Primitives.Primitives primi1 = GetPrimitivesCutMark(rootEntity, area, lineArea.Color, lineArea.Color, drawingSurface);

                                    if (primi1 != null)
                                    {
                                        string key;

                                        foreach (string key1 in primi1.Keys)
                                        {
                                            key = key1;
                                            primitives.Add(key + keyNo, primi1[key]);
                                        }

                                        keyNo = keyNo + 1;
                                    }

                                }

                                if (clips == 2 || clips == 3)
                                {
                                    area.S = lineArea.E;

                                    area.E = lineArea.E;

                                    Primitives.Primitives primi2 = GetPrimitivesCutMark(rootEntity, area, lineArea.Color, lineArea.Color, drawingSurface);

                                    if (primi2 != null)
                                    {
                                        string key;

                                        foreach (string key1 in primi2.Keys)
                                        {
                                            key = key1;
                                            primitives.Add(key + keyNo, primi2[key]);
                                        }

                                        keyNo = keyNo + 1;
                                    }
                                }
                            }
                        }

                        currentIndex = currentIndex + 1;

                    } while (currentIndex < lineAreaList.Count);
                }
            }

            // The result is an empty collection, not null, when no cut mark was built.
            return primitives;
        }

    }
}
