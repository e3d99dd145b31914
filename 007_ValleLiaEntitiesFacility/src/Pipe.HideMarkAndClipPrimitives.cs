/*
 * Builds display primitives for a pipe in one view: hide marks where the pipe's run meets hide
 * areas, an X-shaped cap at a single point, a sphere marker near a penetration or bend, and pipe
 * bodies split by viewport clipping and by hide areas. GetPrimitivesHideMarks reads the hide areas
 * stored for the surface's base viewport and flattens the pipe direction into the screen plane. It
 * chooses a mark width, using the item size directly or its apparent projected size for
 * refrigerant types, and then builds each mark with GetPrimitivesHideMark, rotating it with
 * RotateHideMark when the apparent size was used. GetPrimitivesClipPipeOther clips the pipe line
 * to the viewport, colours pieces in zone-check mode, and adds the segments between hide areas
 * when any hide area covers the pipe. Throughout, ChainedItems[1] is paired with the start side
 * and ChainedItems[2] with the end side, and points move between model and view space through the
 * surface's TransformMatrix and TransformReverseMatrix.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia;
using ValleLia.Math;
using System.Drawing;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using FacilityItems = ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    using Point = ValleLia.Math.Point;
    using Line = ValleLia.Math.Line;
    using Arc = ValleLia.Primitives.Arc;
    using Sphere = ValleLia.Primitives.Sphere;
    using Size = ValleLia.Entities.FacilityItems.Size;
    using Primitives = ValleLia.Primitives.Primitives;
    using Color = System.Drawing.Color;

	/// <summary>
	/// 空調配管および衛生配管
	/// </summary>
	public partial class Pipe:
        FacilityEntity,
        IModifyOnAxis,
        IRoute,
        IRotate,
        IReverse,
        IShowSectionMark,
        IDordeNoExport,
        IIFCExportInsulationThickness
	{
        /// <summary>
        /// Returns null when the base viewport has no hide areas, when either chained item is
        /// missing, or when the pipe points straight at the viewer. Otherwise it returns marks
        /// keyed by the arc name plus "S" or "E" plus the area's index, so keys from different
        /// areas do not collide. s_OK and e_OK suppress marks at the start and end connectors for
        /// zero-length areas.
        /// </summary>
        private Primitives GetPrimitivesHideMarks(double radius, double insulationThickness, IDrawingSurface drawingSurface, bool s_OK, bool e_OK, Line dispLine)
        {
            if (hideAreas != null && hideAreas.ContainsKey(drawingSurface.BaseViewportID) && hideAreas.Count != 0 && ChainedItems[1] != null && ChainedItems[2] != null)
            {
                Primitives mark = new Primitives();
                // dispNormal is the view's Z axis expressed in model space, meaning the direction
                // the screen faces.
                Point dispNormal = Point.ZVector * drawingSurface.TransformReverseMatrix;
                // The pipe direction is moved into view space and its depth is dropped. A pipe
                // seen end-on then has a zero projection and cannot be marked.
                Point vector = ChainedItems[2].Point - ChainedItems[1].Point;
                vector = vector * drawingSurface.TransformMatrix;
                vector.Z = 0;
				vector = vector.UnitVector();
				if (vector.IsEmpty())
				{
					GC.KeepAlive(this);
					return null;
				}
                // The flattened direction is taken back to model space, so the marks lie in the
                // screen plane but use model coordinates.
                vector = vector * drawingSurface.TransformReverseMatrix;
                bool isRefrigerantPipeType = false;
                Point newVector = default(Point);
                // The default mark width is the pipe diameter. Insulation is added on both sides
                // later, as insulationThickness * 2 + width.
                double width = radius * 2;//メモ冷媒用でWidthかHeightで判定
                if (ChainedItems[1].Size != null && ChainedItems[1].Size.IsRefrigerantPipeType())
                {
                    //冷媒管マークWidthかHeight判定
                    if (IsDispParallelHideMarksForRefrigerantPipeType(dispNormal))
                    {
                        //平行on
                        width = ChainedItems[1].Size.Width;//Width、Height同じはWidthがのる
                        // Width is measured along YVector and Height along Normal. When YVector
                        // faces the viewer more than Normal does, the visible side runs along
                        // Normal, so Height is used.
                        Point normal = ChainedItems[1].YVector;
                        if (System.Math.Abs(ChainedItems[1].Normal.ComponentsOfVector(dispNormal)) < System.Math.Abs(normal.ComponentsOfVector(dispNormal)))
                            width = ChainedItems[1].Size.Height;
                    }
                    else
                    {
                        //平行off
                        isRefrigerantPipeType = true;
                        // Non-parallel case: the width is the projected length of the longer side,
                        // and newVector is its on-screen direction. The flag makes each mark
                        // rotate to match that direction. Both chained item 1 and its size were
                        // checked above, so the tuple is not null here.
                        Tuple<double, Point> tuple = GetRefrigerantPipeLongerInfoByApparence(drawingSurface);
                        width = tuple.Item1;//見た目のWidthかHeightを入力
                        newVector = tuple.Item2;//こっちのVectorに取る
                    }
                }
                int no = 0;
                foreach (HideArea area in hideAreas[drawingSurface.BaseViewportID].Areas)
                {
                    Point cS = area.S;
                    Point cE = area.E;
                    // A zero-length area is a single point at a connector. A mark is made only at
                    // a pipe end that coincides with that point and whose OK flag is false.
                    if (cS.IsNear(cE))
                    {
                        //コネクタチェック
                        if (!s_OK)
                        {
                            if (ChainedItems[1].Point.IsNear(area.S))
                            {
                                // Points off the displayed line are skipped, so no mark is drawn
                                // on parts that are not shown.
                                if (dispLine.IsOnLine(area.S))
                                {
                                    Primitives temp = GetPrimitivesHideMark(area.S, dispNormal, vector, insulationThickness * 2 + width);
                                    if (temp != null)
                                    {
                                        if (isRefrigerantPipeType) RotateHideMark(temp, area.S, dispNormal, vector, newVector);
                                        foreach (String key in temp.Keys)
                                        {
                                            mark.Add(key + "S" + no, temp[key]);
                                        }
                                    }
                                }
                            }
                        }
                        //コネクタチェック
                        if (!e_OK)
                        {
                            if (ChainedItems[2].Point.IsNear(area.E))
                            {
                                if (dispLine.IsOnLine(area.E))
                                {
                                    // At the end connector the direction is reversed relative to
                                    // the start connector. For non-degenerate areas below the
                                    // signs swap, so each mark's orientation depends on which side
                                    // of the area it sits.
                                    Primitives temp = GetPrimitivesHideMark(area.E, dispNormal, -vector, insulationThickness * 2 + width);
                                    if (temp != null)
                                    {
                                        if (isRefrigerantPipeType) RotateHideMark(temp, area.E, dispNormal, -vector, newVector);
                                        foreach (String key in temp.Keys)
                                        {
                                            mark.Add(key + "E" + no, temp[key]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // For an area with length, an edge that coincides with the pipe's own end
                        // point gets no mark.
                        if (!ChainedItems[1].Point.IsNear(area.S))
                            if (dispLine.IsOnLine(area.S))
                            {
                                Primitives temp = GetPrimitivesHideMark(area.S, dispNormal, -vector, insulationThickness * 2 + width);
                                if (temp != null)
                                {
                                    if (isRefrigerantPipeType) RotateHideMark(temp, area.S, dispNormal, -vector, newVector);
                                    foreach (String key in temp.Keys)
                                    {
                                        mark.Add(key + "S" + no, temp[key]);
                                    }
                                }
                            }
                        if (!ChainedItems[2].Point.IsNear(area.E))
                            if (dispLine.IsOnLine(area.E))
                            {
                                Primitives temp = GetPrimitivesHideMark(area.E, dispNormal, vector, insulationThickness * 2 + width);
                                if (temp != null)
                                {
                                    if (isRefrigerantPipeType) RotateHideMark(temp, area.E, dispNormal, vector, newVector);
                                    foreach (String key in temp.Keys)
                                    {
                                        mark.Add(key + "E" + no, temp[key]);
                                    }
                                }
                            }
                    }
                    // The index advances for every area, including areas that produced no mark, so
                    // a key suffix always matches the area's position.
                    no++;
                }
                GC.KeepAlive(this);
                return mark;
            }
            return null;
        }

        /// <summary>
        /// Draws the mark as three 90-degree arcs of radius len·√2 with len = width / 4. For
        /// example, width 100 gives len 25 and a radius of about 35.36. Each centre is offset by
        /// len along both vector and cross, so when those are perpendicular unit vectors each arc's
        /// circle passes through point.
        /// </summary>
        private Primitives GetPrimitivesHideMark(Point point, Point normal, Point vector, double width)
        {
            double len = width * 0.25;
            double l = len * System.Math.Sqrt(2);
            Primitives mark = new Primitives();
            // cross is the in-plane direction perpendicular to the pipe. Together with vector it
            // spans the screen plane defined by normal.
            Point cross = Point.Cross(vector, normal);
            Arc arc;

            arc = new Arc();
            arc.Shape.Radius = l;
            Point p1 = vector * len,
                  p2 = cross * len;
            // The first arc is centred on the opposite diagonal side from the other two and starts
            // at -45 degrees, while the other two start at 135 degrees.
            Point center1 = point + p2 - p1;
            arc.Shape.Center = center1;
            arc.Shape.StartAngle = -45;
            arc.Shape.SweepAngle = 90;
            arc.Shape.Normal = normal;
            arc.Shape.Vector = vector;
            arc.HL_NotHiddenInEntity = true;
            mark.Add("arc1", arc);

            arc = new Arc();
            arc.Shape.Radius = l;
            Point x = vector * len,
                  q = cross * len;
            Point center2 = point - q + x;
            arc.Shape.Center = center2;
            arc.Shape.StartAngle = 135;
            arc.Shape.SweepAngle = 90;
            arc.Shape.Normal = normal;
            arc.Shape.Vector = vector;
            arc.HL_NotHiddenInEntity = true;
            mark.Add("arc2", arc);

            arc = new Arc();
            arc.Shape.Radius = l;
            Point r1 = vector * len,
                  r2 = cross * len;
            Point center3 = point + r2 + r1;
            arc.Shape.Center = center3;
            arc.Shape.StartAngle = 135;
            arc.Shape.SweepAngle = 90;
            arc.Shape.Normal = normal;
            arc.Shape.Vector = vector;
            arc.HL_NotHiddenInEntity = true;
            mark.Add("arc3", arc);

            GC.KeepAlive(this);
            return mark;
        }

        /// <summary>
        /// Returns the projected length and direction of the refrigerant item's longer
        /// cross-section side. When Width &gt; Height it uses Width along YVector; otherwise,
        /// including equal sizes, it uses Height along Normal. The code builds a segment of that
        /// length centred on the item point, then flattens it in view space.
        /// </summary>
        private Tuple<double, Point> GetRefrigerantPipeLongerInfoByApparence(IDrawingSurface drawingSurface)
        {
            ChainedItem chainedItem1 = this.ChainedItems[1];
            // Returns null when there is no item or size. The caller reaches this method only
            // after both have been checked.
            if (chainedItem1 == null) return null;
            Size chainedItem1Size = chainedItem1.Size;
            if (chainedItem1Size == null) return null;
            
            //見た目のSizeのVectorが欲しい
            Point newVector;
            Line temp = new Line();
            if (chainedItem1Size.Width > chainedItem1Size.Height)
            {
                Point A = chainedItem1.YVector * (chainedItem1Size.Width * 0.5);
                Point B = chainedItem1.Point + A;
                temp.S = B;
                Point C = chainedItem1.YVector * (chainedItem1Size.Width * 0.5);
                Point D = chainedItem1.Point - C;
                temp.E = D;
            }
            else
            {
                //大体ここ
                double halfHeight = chainedItem1Size.Height * 0.5;
                Point A = chainedItem1.Normal * halfHeight;
                Point B = chainedItem1.Point + A;
                temp.S = B;
                double halfHeight2 = chainedItem1Size.Height * 0.5;
                Point C = chainedItem1.Normal * halfHeight2;
                Point D = chainedItem1.Point - C;
                temp.E = D;
            }
                        
            // The segment is taken to view space, its depth is zeroed, and it is taken back. Under
            // a rigid view transform, a 40-long side tilted 60 degrees out of the screen plane
            // therefore becomes 20 long.
            temp *= drawingSurface.TransformMatrix;
            temp.S.Z = 0;
            temp.E.Z = 0;
            temp *= drawingSurface.TransformReverseMatrix;
            
            newVector = temp.Vector;

            Tuple <double, Point> tuple = new Tuple<double, Point>(temp.Length(), newVector);

            GC.KeepAlive(this);
            return tuple;
        }

        /// <summary>
        /// Changes the mark's primitives in place. It turns them about point, around normal, by the
        /// angle from cross to newVector, so the mark's cross direction follows the pipe's apparent
        /// size direction. Each primitive is moved so point sits at the origin, rotated, and moved
        /// back, because the rotation matrix turns about the origin.
        /// </summary>
        private void RotateHideMark(Primitives mark,Point point, Point normal, Point vector,Point newVector)
        {
            Point cross = Point.Cross(vector, normal);
            double angle = Plane.GetRotateAngle(normal, cross, newVector);
            Matrix mat = Matrix.RotationV(normal, angle);
            foreach (Primitive primitive in mark.Values)
            {
                Point init = -point;
                primitive.Move(init);
                primitive.Rotate(mat);
                primitive.Move(point);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A true result makes the caller read the item's Width or Height directly, and a false
        /// result makes it use the apparent projected size with rotation. True applies when the
        /// pipe lies in the screen plane, or when the view looks along world Z and the pipe is not
        /// tilt-vertical.
        /// </summary>
        private bool IsDispParallelHideMarksForRefrigerantPipeType(Point dispNormal)
        {
            //垂直
            Point pipeVector = this.ChainedItems[1].Vector;
            if (Point.IsVertical(dispNormal, pipeVector))
            {
                GC.KeepAlive(this);
                return true;
            }

            //平行
            Point targetNormal = Point.ZVector;
            if (Point.IsParallel(dispNormal, targetNormal))
            {
                if (!Movement.IsTiltVertical(pipeVector.UnitVector()))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Draws an X of two diagonals centred on point in screen space. For example, drawOutSize 5
        /// joins p+(5,5) to p+(-5,-5) and p+(-5,5) to p+(5,-5), and both lines are mapped back to
        /// model space. In zone-check mode the lines are recoloured. If any hide area covers the
        /// point, hide-area mode is applied.
        /// </summary>
        private Primitives GetPrimitivesCeilingCap(Line line, Point point, IDrawingSurface drawingSurface, ViewportClipBox.ClipLineResultList clipLineResults)
        {
            Primitives basePrimitives = new Primitives();
            Color color;
            //配管径を取得
            double drawOutSize = GetDrawOutSize();
            Matrix transformDrawingMatrix = drawingSurface.TransformMatrix;
            // Corners are computed in view space so the X stays square on screen at any view
            // angle.
            Point p = point * transformDrawingMatrix;
            Point e = new Point(drawOutSize, drawOutSize, 0);
            Point corner1 = p + e;
            double Size = -drawOutSize;
            Point s = new Point(Size, Size, 0);
            Point corner2 = p + s;
            Primitive firstLine = GetPrimitiveLine(
                corner1 * drawingSurface.TransformReverseMatrix,
                corner2 * drawingSurface.TransformReverseMatrix);
            firstLine.HL_NotHiddenInEntity = true;
            basePrimitives.Add("cross1", firstLine);

            Point e2 = new Point(Size, drawOutSize, 0);
            corner1 = p + e2;
            Point s2 = new Point(drawOutSize, Size, 0);
            corner2 = p + s2;

            Primitive secondLine = GetPrimitiveLine(
                corner1 * drawingSurface.TransformReverseMatrix,
                corner2 * drawingSurface.TransformReverseMatrix);
            secondLine.HL_NotHiddenInEntity = true;
            basePrimitives.Add("cross2", secondLine);
            //HideArea
            HideAreaList hideAreaList = GetCoverPipeHideAreaList(point, point,
                drawingSurface, this, clipLineResults);

            if (CheckModeSetting.IsZoneCheckMode())
            {
                color = GetDisplayCheckColor(point);
                foreach (Primitive item in basePrimitives.Values)
                {
                    item.SetPenColor(color);
                    item.SetCGColor(color);
                }
            }

            if (hideAreaList != null) //重なってたら
            {
                foreach (Primitive item in basePrimitives.Values)
                {
                    SetHideAreaMode(item);
                }
            }

            return basePrimitives;
        }

        /// <summary>
        /// Returns a screen-facing sphere whose radius is 1.5 times the draw-out size. If point is
        /// off segment s–e, it is taken as lying at a neighbouring bend, and it moves to that
        /// bend's arc middle. When the bend can use single-line depiction, it moves to the middle
        /// of the shortened arc instead.
        /// </summary>
        private Primitive GetPrimitivesUBpenet(Point s, Point e, Point point, IDrawingSurface drawingSurface, ViewportClipBox.ClipLineResultList clipLineResults, List<uint> ids,int no)
        {
            HideAreaList hideAreaList = GetCoverPipeHideAreaList(point, point, drawingSurface, this, clipLineResults);
            PipeBend item = null;
            if (!Line.IsOnLine(s, e, point))
            {
                Point normal = Vector;
                Point vec = point - s;
                // A positive component means point lies ahead of s along the pipe, so the next id
                // is tried; zero or negative tries the previous one. For example, with five ids,
                // no = 2 and a positive component selects ids[3].
                double valvavan = normal.ComponentsOfVector(vec); 
                if (valvavan > 0)
                {
                    // The bounds checks leave item null at either end of the id list, in which
                    // case point is used unchanged.
                    if (no < ids.Count - 1)
                        item = FindEntity(ids[no + 1]) as PipeBend;
                }
                else
                {
                    if (no > 0)
                        item = FindEntity(ids[no - 1]) as PipeBend;
                }
                if (item != null)
                {
                    ValleLia.Math.Arc tempArc = item.BendArc;
                    point = tempArc.Middle;
                    if (item.canSingleDepiction(drawingSurface))
                    {
                        double singleLength = item.GetSingleLength(1, drawingSurface);
                        ValleLia.Math.Arc drawArc;
                        drawArc = ValleLia.Math.Arc.GetArc(item.BendArc, singleLength);
                        point = drawArc.Middle;
                    }
                }
            }

            Sphere primitivesUBpenet = new Sphere();
            primitivesUBpenet.Shape.Center = point;

            // The sphere's normal and reference vector are the view's Z and X axes in model space,
            // so it is oriented to the screen.
            Point Normal = Point.ZVector * drawingSurface.TransformReverseMatrix;
            primitivesUBpenet.Shape.Normal = Normal;
            Point XVec = Point.XVector * drawingSurface.TransformReverseMatrix;
            primitivesUBpenet.Shape.Vector = XVec;
            primitivesUBpenet.Shape.Radius = (GetDrawOutSize()) * 1.5;
            if (CheckModeSetting.IsZoneCheckMode())
            {
                Color color = GetDisplayCheckColor(point);
                primitivesUBpenet.SetPenColor(color);
                primitivesUBpenet.SetCGColor(color);
            }
            primitivesUBpenet.HL_NoneHideMeshInEntity = true;
            primitivesUBpenet.HL_NoneCrossLineMeshInEntity = true;
            primitivesUBpenet.HL_NoneHideMesh = true;
            primitivesUBpenet.HL_NoneCrossLineMesh = true;
            primitivesUBpenet.HL_NotHiddenInEntity = true;
            // Hide-area mode applies when the point is covered or when the bend used contains hide
            // areas.
            if (hideAreaList != null || item != null && item.ContainsHideAreas(drawingSurface)) //重なってたら
            {
                SetHideAreaMode(primitivesUBpenet);
            }
            return primitivesUBpenet;
        }

        /// <summary>
        /// Uses this pipe for the hide-area lookup; the Other variant lets a different pipe be
        /// passed.
        /// </summary>
        private PrimitiveList GetPrimitivesClipPipe(Point s, double len, double radius, Point vector, bool sflag, bool eflag, IDrawingSurface drawingSurface, bool clipCheck)
        {
            return GetPrimitivesClipPipeOther(s, len, radius, vector, sflag, eflag, drawingSurface, clipCheck, this);
        }

        /// <summary>
        /// Builds body primitives for the run from s to s + vector·len. It returns null when the
        /// viewport clipping leaves nothing. Each clip piece becomes one body, and any hide-area
        /// gap pieces are appended after those bodies.
        /// </summary>
        private PrimitiveList GetPrimitivesClipPipeOther(Point s, double len, double radius, Point vector, bool sflag, bool eflag, IDrawingSurface drawingSurface, bool clipCheck, Pipe pipe)
        {
            Color penColor, cgColor;
            Primitives moves;
            List<int> zoneNoList = null;
            Point se = vector * len;
            Point e = s + se;
            Point vec = vector * len,
                    se2 = s + vec;
            Line line = new Line(s, se2),
                clipLine = line;

            bool isClipLine = false;
            bool isOutside = false;
            // GetClipLine also reports through ref whether the line was clipped or lies outside.
            // isClipLine is later passed on to the clip marks.
            ViewportClipBox.ClipLineResultList clipLines = GetClipLine(drawingSurface, clipCheck, line, ref isClipLine, ref isOutside);
            if (clipLines.Count == 0)
            {
                //画面外の場合
                GC.KeepAlive(this);
                return null;
            }
            ZoneLines nowZoneList = null;
            // Zone lines and colours are computed only in zone-check mode, and not for the
            // viewport id 0x80000003u.
            if (CheckModeSetting.IsZoneCheckMode() && drawingSurface.ViewportID != 0x80000003u)
            {
                nowZoneList = GetZoneInnerLines(clipLine.S, clipLine.E, true);
            }

            List<Color> colors = null;
            zoneNoList = null;
            if (CheckModeSetting.IsZoneCheckMode()
                && drawingSurface.ViewportID != 0x80000003u)
            {
                // colors is filled in parallel with clipLines, so colors[i] belongs to clip piece
                // i.
                colors = GetZoneColors(nowZoneList, clipLines, ref zoneNoList);
            }

            HideAreaList hideAreaList = GetCoverPipeHideAreaList(
                s,
                e,
                drawingSurface,
                pipe,
                clipLines);

            PrimitiveList newPrimitives = new PrimitiveList();
            int i = 0;
            for (; i < clipLines.Count; i++)
            {
                bool sof = sflag,
                     eof = eflag;
                ViewportClipBox.ClipLineResult clipLine1 = clipLines[i];
                // SW 1 clips the start, SW 2 clips the end, and SW 3 clips both. The end-face
                // flags are turned off on clipped sides only, otherwise they keep the caller's
                // values.
                switch (clipLine1.SW)
                {
                    case 1:
                    case 3:
                        sof = false;
                        break;
                }
                switch (clipLine1.SW)
                {
                    case 2:
                    case 3:
                        eof = false;
                        break;
                }
                Primitive primitivesPipe = GetPrimitivesPipe(clipLine1.S, clipLine1.Line.Length(), radius, vector, sof, eof, drawingSurface);
                if (CheckModeSetting.IsZoneCheckMode() && colors != null)
                {
                    cgColor = colors[i];
                    primitivesPipe.SetPenColor(cgColor);
                    penColor = colors[i];
                    primitivesPipe.SetCGColor(penColor);
                }
                if (hideAreaList != null) //重なってたら
                {
                    SetHideAreaMode(primitivesPipe);
                }
                newPrimitives.Add(primitivesPipe);
            }

            int no = 0;
            int markNo = 0;
            // When hide areas cover the pipe, the visible gaps between them are also drawn. For n
            // areas there are n + 1 gaps: from the clip start to area 0's S, from each area's E to
            // the next area's S, and from the last area's E to the clip end.
            if (hideAreaList != null)
            {
                moves = new Primitives();
                //クリップ線を求める
                ChainedItem sItem = items[1],
                            eItem = items[2];
                Line clipSLine;
                Point se3 = vector * len;
                Point se4 = s + se3;
                Line line1 = new Line(s, se4);
                clipSLine = new Line(line1.S, line1.E);
                for (i = 0; i < clipLines.Count; i++)
                {
                    ViewportClipBox.ClipLineResult clipLineResult = clipLines[i];
                    #region エリアチェック
                    //エリアチェックを含めた線の長さを求める
                    for (int k = 0; k <= hideAreaList.Count; k++)
                    {
                        Line nLine;
                        if (k == hideAreaList.Count)
                        {
                            Point point4 = hideAreaList[k - 1].E;
                            Line line2 = new Line(point4, clipSLine.E);
                            nLine = line2;
                        }
                        else if (k == 0)
                        {
                            Point point3 = hideAreaList[0].S;
                            Line line2 = new Line(clipSLine.S, point3);
                            nLine = line2;
                        }
                        else
                        {
                            Point point2 = hideAreaList[k].S;
                            Point point1 = hideAreaList[k - 1].E;
                            Line line2 = new Line(point1, point2);
                            nLine = line2;
                        }
                        // Zero-length gaps are skipped, for example when an area begins exactly at
                        // the pipe start.
                        if (ValleLia.Math.Calc.IsNearZero(nLine.Length())) continue;
                        bool isSChanged = false,
                            isEChanged = false;

                        // A gap counts as touching the pipe's start only when it begins there and
                        // the start was not clipped (SW 0 or 2). The end side uses SW 0 or 1.
                        if (clipLineResult.SW == 0 || clipLineResult.SW == 2)
                        {
                            if (nLine.S.IsNear(clipSLine.S))
                            {
                                isSChanged = true;
                            }
                        }
                        if (clipLineResult.SW == 0 || clipLineResult.SW == 1)
                        {
                            if (nLine.E.IsNear(clipSLine.E))
                            {
                                isEChanged = true;
                            }
                        }
                        bool isNormalS = !isSChanged,
                             isNormalE = !isEChanged;
                        var trans = drawingSurface.TransformReverseMatrix;
                        Point normal = Point.ZVector * trans;
                        if (clipLineResult.SW != 0)
                        {
                            Line ll = clipLineResult.Line;
                            // For clipped pieces, AddPrimitivesClipMarks may adjust nLine and the
                            // normal-end flags through ref. A false result drops this gap.
                            bool rtn = AddPrimitivesClipMarks(moves, radius, 0, ref nLine, ll, sItem, eItem
                                , ref isNormalS, ref isNormalE, isClipLine, ref markNo, i, drawingSurface, normal,
                                colors, zoneNoList);
                            if (rtn == false)
                            {
                                continue;
                            }
                        }
                        // Interior gaps get numbered keys such as pipe1 and pipe2. A gap touching
                        // only the start gets "S", one touching only the end gets "E", and one
                        // touching both gets an empty suffix.
                        string no2 = "";
                        if (isSChanged == false)
                        {
                            if (isEChanged == false)
                            {
                                no++;
                                no2 = no.ToString();
                            }
                            else
                            {
                                no2 = "E";
                            }
                        }
                        else if (isEChanged == false)
                        {
                            no2 = "S";
                        }
                        // The start-side flag given to GetPrimitivesPipe is DivS || isNormalS, and
                        // the end-side flag is DivE || isNormalE.
                        bool divs = clipLineResult.DivE || isNormalE;
                        bool dive = clipLineResult.DivS || isNormalS;
                        Primitive primitivesPipe = GetPrimitivesPipe(nLine.S, nLine.Length(), radius, vector, dive, divs, drawingSurface);
                        // colors is non-null only in zone-check mode, so no separate mode test is
                        // needed here.
                        if (colors != null)
                        {
                            cgColor = colors[i];
                            primitivesPipe.SetPenColor(cgColor);
                            penColor = colors[i];
                            primitivesPipe.SetCGColor(penColor);
                        }
                        moves.Add("pipe" + no2, primitivesPipe);
                    }
                    #endregion
                }
                // Gap pieces are appended after all clip pieces, keeping the clip pieces at the
                // front of the returned list.
                foreach (Primitive stringpipes in moves.Values)
                {
                    newPrimitives.Add(stringpipes);
                }
            }
            GC.KeepAlive(this);
            return newPrimitives;
        }
    }
}
