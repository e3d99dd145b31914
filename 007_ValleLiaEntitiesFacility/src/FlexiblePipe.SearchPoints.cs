/*
 * Handles a flexible pipe entity's per-viewport data, snap targets, drawing extras and vertical
 * base points. When entity IDs are replaced, singleMarkOffsets and markHideViewIDs are rebuilt
 * under the new viewport IDs, and settings held by the copy viewport are spread to its same-name
 * viewports. CreateSearchPoints gives flow in/out points plus center or segment lines, and only
 * for plan-view surfaces. CreateDrawEntity adds the search range and optional debug marks to the
 * base drawing entity. GetVerticalBasePoints answers only for Z-normal viewports where both
 * chained ends run along Z.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    ///  フレキシブル配管線図形
    /// </summary>
    public partial class FlexiblePipe : FacilityEntity, IModifyPoint, IRoute
    {
        /// <summary>
        /// 再設定処理
        /// </summary>
        /// <param name="info">新しいIDの情報</param>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            // The base remap runs first, and Backup runs before either per-viewport collection
            // below is rewritten.
            base.ReplacedEntityID(info);
            Backup();

            //  図形オフセット値の再設定
            Dictionary<uint, Point> newDictionary = new Dictionary<uint, Point>();
            // The offsets are rebuilt into a new dictionary, so any key missing from
            // info.Dictionary is dropped. A null or empty source also ends up as an empty
            // dictionary at the assignment below.
            if (singleMarkOffsets != null && singleMarkOffsets.Count > 0)
            {
                Point splitSpot = new Point();
                bool copyToBase = false;
                foreach (uint n in singleMarkOffsets.Keys)
                {
                    // The copy viewport is matched by its old ID before remapping, so its offset
                    // is captured even if the viewport itself gets no new key.
                    if (n == info.CopyViewportID)
                    {
                        splitSpot = singleMarkOffsets[n];
                        copyToBase = true;
                    }
                    if (info.Dictionary.ContainsKey(n))
                    {
                        newDictionary[info.Dictionary[n]] = singleMarkOffsets[n];
                    }
                }
                // A CopyViewportID of 0 skips the spreading step. Example: offsets {5:A, 7:B},
                // mapping {5→15, 7→17}, CopyViewportID 5 and same-name IDs {20, 0} give {15:A,
                // 17:B, 20:A}.
                if (info.CopyViewportID != 0)
                {
                    if (copyToBase)
                    {
                        foreach (uint v in info.ViewportSameNameIDs)
                        {
                            // ID 0 in the same-name list is skipped, so no offset is ever stored
                            // under key 0 here.
                            if (v == 0)
                            {
                                continue;
                            }
                            newDictionary[v] = splitSpot;
                        }
                    }
                    else
                    {
                        // The copy viewport had no offset, so any offset that the remap gave a
                        // same-name viewport is removed to match it.
                        foreach (uint v in info.ViewportSameNameIDs)
                        {
                            if (v == 0)
                            {
                                continue;
                            }
                            if (newDictionary.ContainsKey(v))
                            {
                                newDictionary.Remove(v);
                            }
                        }
                    }
                }
            }
            // Replaces the field even when the source was null, leaving a non-null dictionary
            // afterwards.
            singleMarkOffsets = newDictionary;

            //  マーク非表示リストの再設定
            if (markHideViewIDs != null)
            {
                bool hideInCopyView = false;
                // Each hidden ID is checked against CopyViewportID before it is replaced, since
                // the comparison uses old IDs.
                for (int i = 0; i < markHideViewIDs.Count; i++)
                {
                    if (markHideViewIDs[i] == info.CopyViewportID)
                    {
                        hideInCopyView = true;
                    }
                    if (info.Dictionary.ContainsKey(markHideViewIDs[i]))
                    {
                        markHideViewIDs[i] = info.Dictionary[markHideViewIDs[i]];
                    }
                    else
                    {
                        // Unmapped IDs are removed in place, and i is stepped back so the element
                        // that shifted into slot i is not skipped.
                        markHideViewIDs.RemoveAt(i);
                        i--;
                    }
                }
                // Same rule as the offsets: the copy viewport's hidden state is forced onto every
                // nonzero same-name viewport.
                if (info.CopyViewportID != 0)
                {
                    if (hideInCopyView)
                    {
                        foreach (uint v in info.ViewportSameNameIDs)
                        {
                            if (v == 0)
                            {
                                continue;
                            }
                            // The Contains check keeps each ID listed once.
                            if (!markHideViewIDs.Contains(v))
                            {
                                markHideViewIDs.Add(v);
                            }
                        }
                    }
                    else
                    {
                        foreach (uint v in info.ViewportSameNameIDs)
                        {
                            // The list is walked backwards so RemoveAt does not shift unvisited
                            // entries, and every duplicate of v is removed.
                            for (int i = markHideViewIDs.Count - 1; i >= 0; i--)
                            {
                                if (markHideViewIDs[i] == v)
                                {
                                    markHideViewIDs.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
            }
            // Keeps this instance reachable until the method has finished using its fields.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// サーチポイントを作成する
        /// </summary>
        /// <param name="drawingSurface">描画プレーン</param>
        /// <returns>サーチポイント</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Search points exist only on plan-view surfaces; every other surface type gets null.
            if (drawingSurface.Type != DrawingSurfaceType.PlanView)
            {
                GC.KeepAlive(this);
                return null;
            }

            SearchPoints searchPoints = new SearchPoints();
            //  流れ方向
            //  for flow in and flow out
            Point fromPoint = StartPoint;
            Point toPoint = EndPoint;
            // When the linked Purpose reports reversed flow, start and end are swapped, so
            // FlowInPoint becomes EndPoint.
            if (FindEntity(PurposeID) is Purpose purpose)
            {
                if (purpose.IsFlowReverse())
                {
                    Point p = fromPoint;
                    fromPoint = toPoint;
                    toPoint = p;
                }
            }
            searchPoints.AddPoint("FlowInPoint", fromPoint, drawingSurface);
            searchPoints.AddPoint("FlowOutPoint", toPoint, drawingSurface);

            //  芯々 OnLines
            ChainedItem chainedItem1 = items[1];
            ChainedItem chainedItem2 = items[2];
            if (chainedItem1 != null && chainedItem2 != null)
            {
                // With no vertices the pipe is treated as straight. It gets one center line
                // between the chained item points and two ridge lines on opposite sides.
                if (VertexCount == 0)
                {
                    Point fittingPoint1 = StartChainedItemPoint;
                    Point fittingPoint2 = EndChainedItemPoint;
                    searchPoints.AddOnLine("OnLine", fittingPoint1, fittingPoint2, drawingSurface);

                    // Without a surface, the item's own YVector is used. With a surface, the axis
                    // is moved into surface space, its perpendicular is taken there, and the
                    // result is mapped back so the ridges face the viewer.
                    Point yvector = items[1].YVector;
                    //  yvector to surface
                    if (drawingSurface != null)
                    {
                        Point vector = items[1].Vector;
                        Matrix tr = drawingSurface.TransformMatrix;
                        vector *= tr;
                        yvector = vector.Vertical();
                        Matrix trr = drawingSurface.TransformReverseMatrix;
                        yvector *= trr;
                    }
                    Point parentYVector = items[1].YVector;
                    // d1 is the angle Plane.GetAngle gives between the item's YVector and the
                    // surface-derived one around items[1].Vector. d2 is the opposite side, 180
                    // degrees further on.
                    double d1 = Plane.GetAngle(Point.Empty, items[1].Vector, parentYVector, yvector);
                    d1 = Angle.Revise360(d1);
                    double d2 = Angle.Revise360(d1 + 180);
                    // The angles are rounded because they also become part of the ridge
                    // search-point names.
                    d1 = Calc.Round(d1);
                    d2 = Calc.Round(d2);

                    //  稜線1
                    //  direction of ridges ridge1
                    Point upperUp = get_OnLineCircumOfUpper(d1);
                    // Each ridge joins the lower and upper circumference points at one angle.
                    Point lowerUp = get_OnLineCircumOfLower(d1);
                    Line ridge1 = new Line(lowerUp, upperUp);
                    searchPoints.AddOnLine(PrmName.get_OnLineRidges(d1), ridge1, drawingSurface);

                    //  稜線2
                    //  direction of ridges ridge2
                    Point upperDown = get_OnLineCircumOfUpper(d2);
                    Point lowerDown = get_OnLineCircumOfLower(d2);
                    Line ridge2 = new Line(lowerDown, upperDown);
                    searchPoints.AddOnLine(PrmName.get_OnLineRidges(d2), ridge2, drawingSurface);
                }
                else
                {
                    // Segments are named by loop index. For VertexCount 4 that gives Start→v1 (1),
                    // v1→v2 (2) and v2→End (3). For VertexCount 2 only Start→v1 is added, because
                    // the i == 1 branch wins. For VertexCount 1 nothing is added.
                    for (int i = 1; i < VertexCount; ++i)
                    {
                        if (i == 1)
                        {
                            Point p2 = get_VertexPoint(1);
                            Point p3 = StartPoint;
                            searchPoints.AddOnLine(PrmName.get_OnLines(1), p3, p2, drawingSurface);
                        }
                        else if (i == VertexCount - 1)
                        {
                            Point p = EndPoint;
                            Point p21 = get_VertexPoint(i - 1);
                            searchPoints.AddOnLine(PrmName.get_OnLines(i), p21, p, drawingSurface);
                        }
                        else
                        {
                            Point p = get_VertexPoint(i);
                            Point p2 = get_VertexPoint(i - 1);
                            searchPoints.AddOnLine(PrmName.get_OnLines(i), p2, p, drawingSurface);
                        }
                    }
                }
                GC.KeepAlive(this);
                return searchPoints;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="drawingSurface">描画プレーン</param>
        /// <returns>描画アイテム</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // Extras are added only on top of a base drawing entity; a null base is passed
            // straight through.
            DrawEntity drawEntity = base.CreateDrawEntity(drawingSurface);

            if (drawEntity == null)
            {
                return null;
            }

            // The search range is added only when the surface has no hide areas covering this
            // entity.
            if (!ContainsHideAreas(drawingSurface))
            {
                //  サーチ範囲設定
                Point p1 = StartPoint;
                Point p2 = EndPoint;
                if (drawingSurface != null)
                {
                    // Points are moved into surface coordinates first and then scaled, the same
                    // order used for the debug geometry below.
                    p1 *= drawingSurface.TransformMatrix;
                    p1 *= drawingSurface.TransformScale;
                    p2 *= drawingSurface.TransformMatrix;
                    p2 *= drawingSurface.TransformScale;
                }
                drawEntity.AddSearchRange((PointF)p1);
                drawEntity.AddSearchRange((PointF)p2);
            }

            // A debug switch draws a cross at every vertex, index 0 through VertexCount−1, in the
            // pipe's pen color.
            if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("フレキのデバッグ"))
            {
                for (int i = 0; i < VertexCount; ++i)
                {
                    Point p = get_VertexPoint(i);
                    if (drawingSurface != null)
                    {
                        p *= drawingSurface.TransformMatrix;
                        p *= drawingSurface.TransformScale;
                    }
                    GdiPointItem pitem = new GdiPointItem
                    {
                        PenColor = PenColor,
                        Point = (PointF)p,
                        Type = PointMark.Type.Cross
                    };
                    drawEntity.AddGdiItem(pitem);
                }
            }

            //  Debug 芯々表示
            if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("芯々の表示") && IsRoute())
            {
                //  芯々表示用芯補助線
                Point p0 = get_ChainedItem(1).Point + get_ChainedItem(1).Vector;
                Point p1 = get_ChainedItem(1).Point;
                Line centerLine1 = new Line(p1, p0);

                p0 = get_ChainedItem(2).Point + get_ChainedItem(2).Vector;
                p1 = get_ChainedItem(2).Point;
                Line centerLine2 = new Line(p1, p0);

                ContainerNode node = GetContainerNode();
                if (node != null)
                {
                    //  芯交点位置
                    Point crossPoint1 = GetRouteCenterLinePoint(centerLine1.S, node, GetPortNode(1, node));
                    // Each line's end is moved to the projection of the route center crossing
                    // point, so it stops where the center lines meet.
                    Point projectPoint1 = centerLine1.Project(crossPoint1);
                    centerLine1.E = projectPoint1;

                    Point crossPoint2 = GetRouteCenterLinePoint(centerLine2.S, node, GetPortNode(2, node));
                    Point projectPoint2 = centerLine2.Project(crossPoint2);
                    centerLine2.E = projectPoint2;

                    // The debug lines are transformed after the geometry is computed, because the
                    // projection above works in model coordinates.
                    centerLine1 *= drawingSurface.TransformMatrix;
                    centerLine1 *= drawingSurface.TransformScale;
                    centerLine2 *= drawingSurface.TransformMatrix;
                    centerLine2 *= drawingSurface.TransformScale;

                    // Every debug item is created with Hide set.
                    GdiItem line = new GdiItem
                    {
                        Hide = true
                    };
                    line.AddLine(centerLine1);
                    line.AddLine(centerLine2);
                    drawEntity.AddGdiItem(line);

                    GdiPointItem sp1 = new GdiPointItem
                    {
                        Hide = true
                    };
                    // Crosses mark the start of each center line, which is the chained item's
                    // point after the transform.
                    System.Drawing.PointF mark1 = (PointF)centerLine1.S;
                    sp1.Point = mark1;
                    sp1.Type = PointMark.Type.Cross;
                    drawEntity.AddGdiItem(sp1);

                    GdiPointItem sp2 = new GdiPointItem
                    {
                        Hide = true
                    };
                    PointF mark2 = (PointF)centerLine2.S;
                    sp2.Point = mark2;
                    sp2.Type = PointMark.Type.Cross;
                    drawEntity.AddGdiItem(sp2);
                }
            }

            GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// 垂直方向基準点を取得する
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        /// <returns>垂直方向基準点の配列</returns>
        public override PointArray GetVerticalBasePoints(Viewport viewport)
        {
            // Vertical base points are produced only for viewports whose normal is parallel to the
            // Z axis.
            Point vnormal = Point.ZVector;
            Point n = viewport.Normal;
            if (!n.IsParallel(vnormal))
            {
                GC.KeepAlive(this);
                return null;
            }

            ChainedItem chainedItem = get_ChainedItem(1);
            if (chainedItem != null)
            {
                // Both chained items' vectors must run along Z, and item 2 supplies the points.
                // Any other combination returns null.
                if (chainedItem.Vector.IsParallel(Point.ZVector))
                {
                    chainedItem = get_ChainedItem(2);
                    if (chainedItem != null)
                    {
                        if (chainedItem.Vector.IsParallel(Point.ZVector))
                        {
                            PointArray basePoints = new PointArray();
                            Point yvector = chainedItem.YVector;
                            Point normal = chainedItem.Normal;
                            // The two cross-section axes are swapped when needed, so yvector is
                            // the one with the larger component along the global Y axis.
                            if (System.Math.Abs(Point.YVector.ComponentsOfVector(yvector))
                               < System.Math.Abs(Point.YVector.ComponentsOfVector(normal)))
                            {
                                normal = chainedItem.YVector;
                                yvector = chainedItem.Normal;
                            }
                            // The points are ordered as center, +yvector, +normal, −yvector,
                            // −normal, each taken from the item's GetSidePoint.
                            basePoints.Add(chainedItem.Point);
                            Point sp = chainedItem.GetSidePoint(yvector);
                            basePoints.Add(sp);
                            Point sp2 = chainedItem.GetSidePoint(normal);
                            basePoints.Add(sp2);
                            Point sp3 = chainedItem.GetSidePoint(-yvector);
                            basePoints.Add(sp3);
                            Point sp4 = chainedItem.GetSidePoint(-normal);
                            basePoints.Add(sp4);
                            GC.KeepAlive(this);
                            return basePoints;
                        }
                    }
                    GC.KeepAlive(this);
                    return null;
                }
            }

            GC.KeepAlive(this);
            return null;
        }
    }
}
