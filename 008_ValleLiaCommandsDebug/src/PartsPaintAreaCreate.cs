/*
 * Rebuilds or edits PaintArea fill entities in a drawing, choosing the action from the fourth
 * command-line token: "Create", "Delete" or an attribute keyword. Creation deletes the existing
 * PaintArea entities and groups zero-width lines, arcs, ellipse arcs, polylines, circles,
 * rectangles and regular polygons by layer. Each of these becomes a point list tagged with an
 * EntityType, and lists whose ends lie within 0.1 of each other are joined. Two spatial passes
 * then mark some closed lists NONE, and each list still unmarked becomes one new PaintArea on its
 * layer, with PenColor numbered from 0 within that layer. OnInitialize stores the keyword, and
 * OnStart later does all the work in one call and ends the command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Commands.Common;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using Line = ValleLia.Entities.General.Line;
using Arc = ValleLia.Entities.General.Arc;
using EllipseArc = ValleLia.Entities.General.EllipseArc;
using Polyline = ValleLia.Entities.General.Polyline;
using Circle = ValleLia.Entities.General.Circle;
using Rectangle = ValleLia.Entities.General.Rectangle;
using RegularPolygon = ValleLia.Entities.General.RegularPolygon;

namespace ValleLia.Commands.Debug
{
    /// <summary>
    /// Command class definition.
    /// </summary>
    public class PartsPaintAreaCreate : Command
    {
        /// <summary>
        /// Keyword taken from the fourth command-line token by OnInitialize and read once by
        /// OnStart; it stays empty when the command line has three or fewer tokens.
        /// </summary>
        string operationType;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartsPaintAreaCreate()
        {
        }
        void PanelChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// コマンド起動直後の処理を行います。
        /// </summary>
        /// <param name="cmd">コマンドラインを構成する文字列の配列。</param>
        /// <param name="args">コマンド引数を格納している文字列の配列。</param>
        /// <return>
        /// 初期化に成功した場合は true, それ以外の場合は false。
        /// </return>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Reset before reading, so a short command line leaves the keyword empty; OnStart then
            // passes the empty string to ChengePaintAreaAttribute, where no keyword matches and no
            // PaintArea is changed.
            operationType = "";
            if (cmd.Length > 3 )
                operationType = cmd[3];
            // Initialization never fails; an unknown keyword only takes effect in OnStart, where
            // it falls into the attribute branch and changes nothing.
            return( true );
        }

        /// <summary>
        /// コマンドが実行を開始すると呼び出される処理を行います。
        /// </summary>
        public override void OnStart()
        {
            // Keywords are compared case-sensitively with ==, so "create" is not "Create" and goes
            // to the attribute branch instead.
            if( operationType == "Create" )
            {
                // Create removes the existing PaintArea entities itself before it builds new ones.
                CreatePaintArea();
            }
            else if (operationType == "Delete")
            {
                // The overload without a layer list is used because deletion needs only the
                // entities, across all layers.
                DbEntities paintAreas = GetPaintAreaEntities();
                DeleteEntities(paintAreas);
            }
            else
            {
                // Every other keyword, including the empty one, ends up here; only CororON,
                // CororOFF, PaintON and PaintOFF have an effect.
                ChengePaintAreaAttribute(operationType);
            }
            // Runs after whichever branch was taken and before CommandEnd, so the command finishes
            // inside OnStart without waiting for further input.
            FlushUpdateEntities();
            CommandEnd();
        }

        /// <summary>
        /// コマンドが終了するとき呼び出されます。
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// コマンドが開始されたとき呼び出されます。
        /// </summary>
        public override void OnEnter()
        {
        }
        
        /// <summary>
        /// OnEnter() の直前にフレームワークから呼び出されます。
        /// </summary>
        /// <param name="status">
        /// フレームワークが呼び出し元から渡された CommandStatus オブジェクトに必要な設定を行った後の値。
        /// </param>
        public override void OnEnterStatus( CommandStatus status )
        {
	        // GC.KeepAlive in the finally block keeps this command object reachable until the
	        // status has been set, even if the assignment throws; the same call closes most
	        // methods below.
	        try
	        {
		        status.Enabled = true;	// true のとき有効, false のとき無効
	        }
	        finally
	        {
	            GC.KeepAlive( this );
	        }
        }

        /// <summary>
        /// コマンドが動作状態である状態での処理。
        /// </summary>
        public override void OnBack()
        {
        }
        
        /// <summary>
        /// コマンドが動作状態であるとき繰り返し呼び出されます。
        /// </summary>
        /// <param name="status">フレームワークから渡された CommandStatus オブジェクト。</param>
        public override void OnBackStatus( CommandStatus status )
        {
	        try
	        {
		        status.Enabled = true;	// true のとき有効, false のとき無効
	        }
	        finally
	        {
	            GC.KeepAlive( this );
	        }
        }
        
        /// <summary>
        /// 上塗り領域のドローイングエンティティを取得
        /// </summary>
        private DbEntities GetPaintAreaEntities(List<uint> layerIDs)
        {
            // Scans every drawing entity returned by FindEntities and keeps only PaintArea
            // instances. As a side output, it appends the layer ID of each one to layerIDs once,
            // in first-seen order.
            DbEntities findEntities = FindEntities(); //全ドローイングエンティティ取得
            DbEntities paintAreas = new DbEntities();
            foreach (DbEntity entity in findEntities)
            {
                if (entity is PaintArea )
                {
                    paintAreas.Add(entity);
                    // Contains keeps the list distinct: three PaintAreas on layer 2 and one on
                    // layer 7 give the list [2, 7], and an ID already passed in is not added
                    // again.
                    if (!layerIDs.Contains(entity.LayerID))
                        layerIDs.Add(entity.LayerID);
                }
            }
            GC.KeepAlive(this);
            return paintAreas;
        }

        /// <summary>
        /// 上塗り領域のドローイングエンティティを取得
        /// </summary>
        private DbEntities GetPaintAreaEntities()
        {
            // This overload is for callers that only need the entities; the layer list is built
            // and then discarded.
            List<uint> layerIDs = new List<uint>();
            return GetPaintAreaEntities(layerIDs);
        }

        /// <summary>
        /// 上塗り領域のドローイングエンティティの属性を変更
        /// </summary>
        private void ChengePaintAreaAttribute(string operationType)
        {
            // The layer list is filled as a by-product, so that CororON can number the areas layer
            // by layer.
            List<uint> layerIDs = new List<uint>();
            DbEntities paintAreas = GetPaintAreaEntities(layerIDs);
            // CororON sets Paint to INSIDE and gives each PaintArea on a layer its own PenColor
            // index, counting from 0 within each layer in the order FindEntities returned them;
            // layer 2 with three areas and layer 7 with one give 0, 1, 2 and 0.
            if (operationType == "CororON")
            {
                foreach (uint layerID in layerIDs)
                {
                    // The counter restarts for each layer, so the same colour indices repeat on
                    // different layers.
                    int ii = 0;
                    foreach (DbEntity entity in paintAreas)
                    {
                        // The outer loop visits each layer once, so this full scan over all areas
                        // runs once per layer and picks out only that layer's areas.
                        if (entity.LayerID != layerID)
                            continue;
                        PaintArea paintArea = entity as PaintArea;
                        if (paintArea != null )
                        {
                            paintArea.Paint = PaintFlags.INSIDE;
                            paintArea.PenColor = (short)ii;
                            ii++;
                        }
                    }
                }
                GC.KeepAlive(this);
            }
            else
            {
                // A single pass does the rest: CororOFF sets INSIDE and PenColor 0, PaintON sets
                // only INSIDE and keeps the colour, PaintOFF sets NONE and keeps the colour, and
                // any other keyword touches nothing.
                foreach (DbEntity entity in paintAreas)
                {
                    PaintArea paintArea = entity as PaintArea;
                    if (paintArea != null)
                    {
                        if (operationType == "CororOFF")
                        {
                            paintArea.Paint = PaintFlags.INSIDE;
                            paintArea.PenColor = 0;
                        }
                        else if (operationType == "PaintON")
                        {
                            paintArea.Paint = PaintFlags.INSIDE;
                        }
                        else if (operationType == "PaintOFF")
                        {
                            paintArea.Paint = PaintFlags.NONE;
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 上塗り領域のドローイングエンティティを作成
        /// </summary>
        private void CreatePaintArea()
        {
            // Builds the new areas layer by layer. It deletes the old areas, gathers the target
            // outlines per layer and joins touching pieces. It then drops some closed outlines
            // through two spatial passes and creates one PaintArea for each outline not marked
            // NONE.
            List<uint> excLayerIDs = new List<uint>();
            //パーツの上塗り領域のドローイングエンティティを削除
            DbEntities paintAreas = GetPaintAreaEntities();
            // The existing areas are removed before any new ones are created, so each Create run
            // rebuilds the areas from the current outlines.
            DeleteEntities(paintAreas);

            DbEntities findEntities = FindEntities(); //全ドローイングエンティティ取得
            // Qualifying entities are grouped by layer, so outlines are joined and tested only
            // against others on the same layer, and each new PaintArea gets the layer of its
            // source entities.
            Dictionary<uint, DbEntities> layerIDToEntiites = new Dictionary<uint, DbEntities>();
            foreach (DbEntity entity in findEntities)
            {
                if (excLayerIDs.Contains(entity.LayerID))
                    continue;
                if (!IsParts2DTarget(entity))
                    continue;
                
                if (layerIDToEntiites.ContainsKey(entity.LayerID))
                    layerIDToEntiites[entity.LayerID].Add(entity);
                else
                {
                    DbEntities entities = new DbEntities();
                    entities.Add(entity);
                    layerIDToEntiites.Add(entity.LayerID, entities);
                }
            }
            foreach (uint layerID in layerIDToEntiites.Keys)
            {
                // Each entry pairs an outline's points with its EntityType. An entry is dropped
                // later by changing its type to NONE rather than by removing it, which keeps the
                // indices used by the two test loops stable.
                List<KeyValuePair<PointArray, EntityType>> pointslist = new List<KeyValuePair<PointArray, EntityType>>();
                foreach (DbEntity entity in layerIDToEntiites[layerID].Values)
                {
                    EntityType type = EntityType.NONE;
                    PointArray pointsarray = GetPointArray(entity, out type);
                    // Null and empty arrays are left out, so the endpoint look-ups in IsNearPoint
                    // always have a point at index 0; entities of unsupported types come back
                    // empty and are dropped here.
                    if( pointsarray != null )
                    {
                        if( pointsarray.Count > 0 )
                        {
                            KeyValuePair<PointArray, EntityType> pair = new KeyValuePair<PointArray, EntityType>(pointsarray, type);
                            pointslist.Add(pair);
                        }
                    }
                }
                // Joining happens before the spatial tests, so lines and arcs that chain together
                // are tested as one outline; this call also reorders the list.
                ConnctPointsList(pointslist);
                // 取り出しポリゴンと重なるポリゴンが存在する場合は取り出し
                for (int ii = 0; ii < pointslist.Count ; ii++ )
                {
                    // First pass: a CLOSEDENTITY entry is marked NONE as soon as any other entry
                    // not yet marked NONE returns OUTSIDE from Spatial against it. Entries marked
                    // earlier in this loop are already skipped in later comparisons, so the
                    // outcome depends on list order.
                    if (pointslist[ii].Value == EntityType.NONE)
                        continue;
                    if (pointslist[ii].Value != EntityType.CLOSEDENTITY )
                        continue;
                    Point2DArray pointArray2D = new Point2DArray(pointslist[ii].Key);
                    for (int jj = 0; jj < pointslist.Count; jj++)
                    {
                        if (pointslist[jj].Value == EntityType.NONE)
                            continue;
                        if (ii == jj)
                            continue;
                        // Spatial is called on the other entry, with the outline under test as its
                        // argument.
                        if (new Point2DArray(pointslist[jj].Key).Spatial(pointArray2D) == SpatialResult.OUTSIDE)
                        {
                            // The key is kept and only the type changes; break stops the scan
                            // after the first OUTSIDE result.
                            pointslist[ii] = new KeyValuePair<PointArray, EntityType>(pointslist[ii].Key, EntityType.NONE);
                            break;
                        }
                    }
                }
                // 中にポリゴンが内包されている場合は穴あけとする
                for (int ii = 0; ii < pointslist.Count; ii++)
                {
                    // Second pass: the vertices of the closed outline plus its centre form a set
                    // of probe points. Each other remaining entry removes from that set every
                    // probe point it reports as OUTSIDE, and the outline is marked NONE once no
                    // probe point is left.
                    if (pointslist[ii].Value == EntityType.NONE)
                        continue;
                    if (pointslist[ii].Value != EntityType.CLOSEDENTITY)
                        continue;
                    Point2DArray pointArray2D = new Point2DArray(pointslist[ii].Key);
                    Point2D center2D = pointArray2D.CenterPoint;
                    // The centre is an extra probe point; a rectangle, for example, gives its four
                    // corners plus its centre, five points in all.
                    pointArray2D.Add(center2D);
                    for (int jj = 0; jj < pointslist.Count; jj++)
                    {
                        if (pointslist[jj].Value == EntityType.NONE)
                            continue;
                        if (ii == jj)
                            continue;
                        // Removal is cumulative across jj: if the first other outline removes
                        // three of the five points, the next one checks only the remaining two.
                        Point2DArray pointArray2D2 = new Point2DArray(pointslist[jj].Key);
                        for (int kk = 0; kk < pointArray2D.Count; kk++)
                        {
                            if (pointArray2D2.Spatial(pointArray2D[kk]) == SpatialResult.OUTSIDE)
                            {
                                pointArray2D.RemoveAt(kk);
                                // Stepping back after RemoveAt makes sure the element that shifted
                                // into position kk is still tested.
                                kk--;
                            }
                        }
                        if (pointArray2D.Count == 0)
                        {
                            pointslist[ii] = new KeyValuePair<PointArray, EntityType>(pointslist[ii].Key, EntityType.NONE);
                            break;
                        }
                    }
                }
                PaintArea paintArea;
                // This is a per-layer colour counter: the first area created on a layer gets 0 and
                // the next gets 1, and the counter advances only when an area is actually created.
                int penColor = 0;
                // Every entry not marked NONE becomes a PaintArea, whatever its type, so joined
                // open chains and lone lines are included as well as closed outlines.
                for (int ii = 0; ii < pointslist.Count; ii++)
                {
                    if (pointslist[ii].Value != EntityType.NONE)
                    {
                        paintArea = CreatePartsPaintArea(layerID);
                        if (paintArea != null)
                        {
                            for (int jj = 0; jj < pointslist[ii].Key.Count; jj++ )
                            {
                                Point pointsarray = pointslist[ii].Key[jj];
                                paintArea.AddPoint(pointsarray, false);
                            }
                            paintArea.PenColor = (short)penColor;
                            penColor++;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 2次元簡略化の場合の処理対象ルールチェック
        /// </summary>
        private bool IsParts2DTarget(DbEntity entity)
        {
            // Accepts an entity only if it is one of the seven outline types and its PenWidth is
            // 0. The types are tried in turn, so an entity with a non-zero width falls through the
            // remaining casts and ends at false, unless a later cast also matches it; any other
            // type returns false.
            Line line = entity as Line;
            if (line != null)
            {
                if (line.PenWidth == 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            Arc arc = entity as Arc;
            if (arc != null)
            {
                if (arc.PenWidth == 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            EllipseArc ellipseArc = entity as EllipseArc;
            if (ellipseArc != null)
            {
                if (ellipseArc.PenWidth == 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            Polyline polyline = entity as Polyline;
            if (polyline != null)
            {
                if (polyline.PenWidth == 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            Circle circle = entity as Circle;
            if (circle != null)
            {
                if (circle.PenWidth == 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            Rectangle rectangle = entity as Rectangle;
            if (rectangle != null)
            {
                if (rectangle.PenWidth == 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            RegularPolygon regularPolygon = entity as RegularPolygon;
            if (regularPolygon != null)
            {
                if (regularPolygon.PenWidth == 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 種別
        /// </summary>
        public enum EntityType
        {
            /// <summary>
            /// Tags a point list by how it may be joined: NONE for an empty or dropped entry,
            /// POLYLINE for an open polyline, CAN_CONNECT_POLYLINE for an arc or ellipse arc,
            /// UN_CONNECT_POLYLINE for a line, and CLOSEDENTITY for a circle, rectangle, regular
            /// polygon or polyline whose ends meet. Only CLOSEDENTITY entries are tested in the two
            /// spatial passes.
            /// </summary>
            NONE,
            POLYLINE,
            CAN_CONNECT_POLYLINE,
            UN_CONNECT_POLYLINE,
            CLOSEDENTITY
        }

        /// <summary>
        /// エンティティから座標リストを取得
        /// </summary>
        private PointArray GetPointArray(DbEntity entity, out EntityType type)
        {
            // Converts a supported entity to points and reports its joining type through the out
            // parameter; an unsupported entity yields NONE and an empty array, which
            // CreatePaintArea then drops.
            type = EntityType.NONE;
            Line line = entity as Line;
            if (line != null)
            {
                // A line becomes two points, start then end, and in ConnctPointsList it is only
                // ever joined onto an arc chain.
                type = EntityType.UN_CONNECT_POLYLINE;
                PointArray points = new PointArray();
                Point sPoint = line.StartPoint;
                points.Add(sPoint);
                Point ePoint = line.EndPoint;
                points.Add(ePoint);
                GC.KeepAlive(this);
                return points;
            }

            Arc arc = entity as Arc;
            if (arc != null)
            {
                type = EntityType.CAN_CONNECT_POLYLINE;
                // The arc is rebuilt as a math arc from its centre, normal, reference vector,
                // radius and angles, and Divide turns it into a point sequence.
                ValleLia.Math.Arc mathArc = new ValleLia.Math.Arc();
                Point center = arc.BasePoint;
                mathArc.Center = center;
                Point normal = arc.Normal;
                mathArc.Normal = normal;
                Point vector = arc.Vector;
                mathArc.Vector = vector;
                mathArc.Radius = arc.Radius;
                mathArc.StartAngle = arc.StartAngle;
                mathArc.SweepAngle = arc.SweepAngle;
                PointArray points = mathArc.Divide();
                GC.KeepAlive(this);
                return points;
            }

            EllipseArc ellipseArc = entity as EllipseArc;
            if (ellipseArc != null)
            {
                type = EntityType.CAN_CONNECT_POLYLINE;
                ValleLia.Math.EllipseArc mathellipseArc = new ValleLia.Math.EllipseArc();
                Point center = ellipseArc.BasePoint;
                mathellipseArc.Center = center;
                Point normal = ellipseArc.Normal;
                mathellipseArc.Normal = normal;
                Point vector = ellipseArc.Vector;
                mathellipseArc.Vector = vector;
                mathellipseArc.XRadius = ellipseArc.RadiusX;
                mathellipseArc.YRadius = ellipseArc.RadiusY;
                mathellipseArc.StartAngle = ellipseArc.StartAngle;
                mathellipseArc.SweepAngle = ellipseArc.SweepAngle;
                PointArray points = mathellipseArc.Divide();
                GC.KeepAlive(this);
                return points;
            }

            Polyline polyline = entity as Polyline;
            if (polyline != null)
            {
                // An open polyline can join other polylines and arcs; if its start and end points
                // are near each other it is treated as closed instead.
                type = EntityType.POLYLINE;
                Point ePoint = polyline.EndPoint;
                Point sPoint = polyline.StartPoint;
                if (sPoint.IsNear(ePoint))
                {
                    type = EntityType.CLOSEDENTITY;
                }
                PointArray points = polyline.Points.Clone();
                GC.KeepAlive(this);
                return points;
            }

            Circle circle = entity as Circle;
            if (circle != null)
            {
                // A circle is always closed, and it is divided into points the same way as an arc.
                type = EntityType.CLOSEDENTITY;
                ValleLia.Math.Circle mathCircle = new ValleLia.Math.Circle();
                Point center = circle.BasePoint;
                mathCircle.Center = center;
                Point normal = circle.Normal;
                mathCircle.Normal = normal;
                Point vector = circle.Vector;
                mathCircle.Vector = vector;
                mathCircle.Radius = circle.Radius;
                PointArray points = mathCircle.Divide();
                GC.KeepAlive(this);
                return points;
            }

            Rectangle rectangle = entity as Rectangle;
            if (rectangle != null)
            {
                // 右上
                // 左上
                // 左下
                // 右下
                type = EntityType.CLOSEDENTITY;
                // The corners are listed right-top, left-top, left-bottom, right-bottom, so
                // consecutive points follow the rectangle's edges; the first point is not repeated
                // at the end.
                PointArray points = new PointArray();
                Point point = rectangle.RightTopPoint;
                points.Add(point);
                point = rectangle.LeftTopPoint;
                points.Add(point);
                point = rectangle.LeftBottomPoint;
                points.Add(point);
                point = rectangle.RightBottomPoint;
                points.Add(point);
                GC.KeepAlive(this);
                return points;
            }

            RegularPolygon regularPolygon = entity as RegularPolygon;
            if (regularPolygon != null)
            {
                type = EntityType.CLOSEDENTITY;
                PointArray points = new PointArray();
                // One pass point is taken per corner, for indices 0 up to Corners - 1.
                for (int ii = 0; ii < regularPolygon.Corners; ii++ )
                {
                    Point point = regularPolygon.get_PassPoint(ii);
                    points.Add(point);
                }
                
                GC.KeepAlive(this);
                return points;
            }

            // Fallback for an entity of none of these types; type stays NONE.
            return new PointArray();
        }

        /// <summary>
        /// 座標リストの連結
        /// </summary>
        /// <param name="pointslist"></param>
        private void ConnctPointsList( List<KeyValuePair< PointArray, EntityType>> pointslist)
        {
            // With fewer than two entries there is nothing to join.
            if (pointslist.Count < 2)
            {
                GC.KeepAlive(this);
                return;
            }
            // First phase: each arc chain (CAN_CONNECT_POLYLINE) tries to absorb another arc chain
            // or a line at a shared endpoint.
            for (int ii = 0; ii < pointslist.Count; ii++)
            {
                KeyValuePair<PointArray, EntityType> basePair = pointslist[ii];
                if (basePair.Value == EntityType.CAN_CONNECT_POLYLINE)
                {
                    for (int jj = 0; jj < pointslist.Count; jj++)
                    {
                        if (ii == jj)
                            continue;
                        KeyValuePair< PointArray, EntityType> connectPair = pointslist[jj];
                        if (connectPair.Value != EntityType.UN_CONNECT_POLYLINE && connectPair.Value != EntityType.CAN_CONNECT_POLYLINE)
                            continue;
                        // A line whose endpoint already meets an end of an open polyline is not
                        // joined to the arc.
                        if (connectPair.Value == EntityType.UN_CONNECT_POLYLINE)
                        {
                            bool isNear = false;
                            for (int kk = 0; kk < pointslist.Count; kk++)
                            {
                                KeyValuePair<PointArray, EntityType> cancandidatePair = pointslist[kk];
                                if (cancandidatePair.Value != EntityType.POLYLINE)
                                    continue;
                                if (IsNearPoint(connectPair, cancandidatePair)) {
                                    // 既にシェイプラインに接続されている場合
                                    isNear = true;
                                    break;
                                }
                            }
                            if (isNear)
                                continue;
                        }

                        // 接続先、最小、最大、最近傍点
                        if (ConnectPoints(ref basePair, connectPair))
                        {
                            // Both source entries are removed and the merged one is appended. When
                            // jj < ii, removing jj shifts the base entry down one place, hence ii
                            // - 1; with ii = 3 and jj = 1, for example, the base sits at index 2
                            // after index 1 is removed.
                            pointslist.RemoveAt(jj);
                            if (jj > ii)
                                pointslist.RemoveAt(ii);
                            else
                                pointslist.RemoveAt(ii - 1);
                            // The merged entry keeps the base entry's type, CAN_CONNECT_POLYLINE,
                            // even if its ends now meet, so it can absorb further pieces.
                            pointslist.Add(basePair);
                            // Restarts from index 0, because the loop's increment turns -1 into 0,
                            // since the removals changed later indices; each join shortens the
                            // list by one, so there are at most Count - 1 restarts.
                            ii = -1;
                            break;
                        }
                    }
                }
            }
            // Second phase: each open polyline chain absorbs other polylines or arc chains in the
            // same way, and the merged entry keeps the type POLYLINE; lines are not joined in this
            // phase.
            for (int jj = 0; jj < pointslist.Count; jj++)
            {
                KeyValuePair<PointArray, EntityType> candidatepair = pointslist[jj];
                if (candidatepair.Value != EntityType.POLYLINE)
                    continue;
                for (int kk = 0; kk < pointslist.Count; kk++)
                {
                    if (jj == kk)
                        continue;
                    KeyValuePair<PointArray, EntityType> connectPair = pointslist[kk];
                    if (connectPair.Value != EntityType.POLYLINE && connectPair.Value != EntityType.CAN_CONNECT_POLYLINE)
                        continue;

                    // 接続先、最小、最大、最近傍点
                    if (ConnectPoints(ref candidatepair, connectPair))
                    {
                        // Same index correction and restart as in the first phase.
                        pointslist.RemoveAt(kk);
                        if (kk > jj)
                            pointslist.RemoveAt(jj);
                        else
                            pointslist.RemoveAt(jj - 1);
                        pointslist.Add(candidatepair);
                        jj = -1;
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パーツの穴あけ属性のドローイングエンティティを作成
        /// </summary>
        /// <param name="layerID"></param>
        private PaintArea CreatePartsPaintArea(uint layerID)
        {
            // Creates an empty PaintArea on the given layer, with zero pen colour, width and
            // pattern, hatch style and pitch 0, hatch width 1 and inside painting; ClearPoints
            // leaves the point list empty for the caller to fill.
            PaintArea paintArea = (PaintArea) CreateEntity(typeof(PaintArea));
            paintArea.LayerID = layerID;
            paintArea.PenColor = 0;
            paintArea.PenWidth = 0;
            paintArea.PenPattern = 0;
            paintArea.HatchStyleType = 0;
            paintArea.HatchPitch = 0;
            paintArea.HatchWidth = 1;
            paintArea.Paint = PaintFlags.INSIDE;
            paintArea.ClearPoints();
            GC.KeepAlive(this);
            return paintArea;
        }

        /// <summary>
        /// 接続先、最小、最大、最近傍点
        /// </summary>
        /// <param name="pair"></param>
        /// <param name="pair2"></param>
        private bool ConnectPoints(ref KeyValuePair<PointArray, EntityType> pair, KeyValuePair<PointArray, EntityType> pair2)
        {
            // 接続可能かを判定し、必用あれば配列を入れ替え
            bool add = false;
            // Joins pair2's points onto pair at the first matching pair of ends found by
            // IsNearPoint. pair2's touching endpoint is dropped so the shared point appears only
            // once, and pair2 is reversed when needed so that the result runs continuously. pair
            // is then replaced by the joined array while keeping its own type, and pair2's array
            // is changed in place.
            bool removeEnd = false;
            bool reverse = false;
            if (!IsNearPoint(pair, pair2, ref add, ref removeEnd, ref reverse))
            {
                // 接続不能
                return false;
            }
            // 接続範囲にある場合
            if (removeEnd)
            {
                // removeEnd picks the end of pair2 that touched pair: the last point for the
                // start-end and end-end matches, the first point for the start-start and end-start
                // matches.
                pair2.Key.RemoveAt(pair2.Key.Count - 1);
            }
            else
            {
                pair2.Key.RemoveAt( 0);
            }
            // Reversal happens after the removal, so "first" and "last" above refer to pair2's
            // original order.
            if (reverse)
            {
                pair2.Key.Reverse();
            }
            // 接続
            if (add)
            {
                // End-start example: pair (0,0),(10,0) and pair2 (10,0),(15,5),(20,0); pair2 drops
                // (10,0), and pair becomes (0,0),(10,0),(15,5),(20,0).
                pair.Key.Add(pair2.Key);
                pair = new KeyValuePair<PointArray, EntityType>(pair.Key, pair.Value);
            }
            else
            {
                // Start-start example: pair2 (0,0),(0,5) against pair (0,0),(10,0) becomes (0,5)
                // after the removal and reversal, then (0,5),(0,0),(10,0).
                pair2.Key.Add(pair.Key);
                // pair now refers to pair2's array but keeps its own type.
                pair = new KeyValuePair<PointArray, EntityType>(pair2.Key, pair.Value);
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// 接続先、最小、最大、最近傍点
        /// </summary>
        /// <param name="pair"></param>
        /// <param name="pair2"></param>
        private bool IsNearPoint(KeyValuePair<PointArray, EntityType> pair, KeyValuePair<PointArray, EntityType> pair2, ref bool add, ref bool removeEnd, ref bool reverse)
        {
            // Checks the four end combinations in a fixed order, start-start, start-end,
            // end-start, end-end, with tolerance 0.1, and returns at the first hit after setting
            // the three flags ConnectPoints needs. The flags are left unchanged when nothing
            // matches, and both arrays must hold at least one point.
            Point p20 = pair2.Key[0];
            Point p1 = pair.Key[0];
            // 先端－先端
            if (p1.IsNear(p20, 0.1))
            {
                add = false;
                removeEnd = false;
                reverse = true;
                GC.KeepAlive(this);
                return true;
            }
            // 先端－終端
            int pe2 = pair2.Key.Count - 1;
            Point pe20 = pair2.Key[pe2];
            Point p11 = pair.Key[0];
            if (p11.IsNear(pe20, 0.1))
            {
                add = false;
                removeEnd = true;
                reverse = false;
                GC.KeepAlive(this);
                return true;
            }
            // 終端－先端
            Point p10 = pair2.Key[0];
            int pe = pair.Key.Count - 1;
            Point pe10 = pair.Key[pe];
            if (pe10.IsNear(p10, 0.1))
            {
                add = true;
                removeEnd = false;
                reverse = false;
                GC.KeepAlive(this);
                return true;
            }
            // 終端－終端
            int pee = pair.Key.Count - 1;
            Point pee0 = pair.Key[pee];
            int pee2 = pair2.Key.Count - 1;
            Point pee20 = pair2.Key[pee2];
            if (pee0.IsNear(pee20, 0.1))
            {
                add = true;
                removeEnd = true;
                reverse = true;
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 接続先、最小、最大、最近傍点
        /// </summary>
        /// <param name="pair"></param>
        /// <param name="pair2"></param>
        private bool IsNearPoint(KeyValuePair<PointArray, EntityType> pair, KeyValuePair<PointArray, EntityType> pair2)
        {
            // This overload is for callers that only ask whether two entries touch, so the flags
            // are discarded.
            bool add = false;
            bool removeEnd = false;
            bool reverse = false;
            return IsNearPoint(pair, pair2, ref add, ref removeEnd, ref reverse);
        }

    }
}
