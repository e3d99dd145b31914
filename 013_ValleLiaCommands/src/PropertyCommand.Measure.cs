/*
 * Builds measurement data for a selected entity and the right-click menu for the current
 * selection. Both measurement builders follow the same steps. They gather snap points from the
 * entity, from architectural base lines, from floor lines and from one other selected entity. They
 * fit a box on the drawing plane around the entity, turn each snap point's line into an in-plane
 * direction with CreateVectorList, and keep the distinct directions. For each direction they
 * filter the snap points and emit trackers or point arrays, which go through SortSelectedPoints.
 * ShowContext builds its menu from GetContextMenuTypes, and both read the shared selectEntity
 * selection.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing.Text;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands {
    public partial class PropertyCommand : Command, IMainFormSelectBarValueListCreator {
        /// <summary>
        /// 計測値トラッカーの生成
        /// </summary>
        /// <param name="trackerParam"></param>
        /// <returns></returns>
        private Trackers CreateMeasureTrackers(TrackerParam trackerParam) {
            // Returns null if the parameter, its entity or its viewport is missing, if the entity
            // is not a measure target, or if it yields no snap points.
            if (trackerParam != null) {
                if ((trackerParam.Entity != null) && (trackerParam.Viewport != null)) {
                    if (IsMeasureTargetEntity(trackerParam.Entity)) {
                        var snapItems = CreateSelectedPoints(trackerParam.DrawingPanel, trackerParam.Viewport, trackerParam.Entity, trackerParam.SelectPoint);
                        if (snapItems.Count == 0) { return null; }
                        // External entities are positioned relative to ExternalBasePoint. The
                        // bounding box is moved by that base point, and unitAngle is measured from
                        // it.
                        var tmpBasePoint = trackerParam.Entity.IsExternal ? trackerParam.Entity.ExternalBasePoint : Point.Empty;
                        var trackersList = new Trackers();
                        // unitAngle is a position difference, not an angle: the first snap point
                        // minus the base point. It is passed to GetBoundingBoxForMeasureTracker.
                        var unitAngle = snapItems[0].Point - tmpBasePoint;
                        var tmpBox = trackerParam.Entity.GetBoundingBoxForMeasureTracker(trackerParam.Viewport, unitAngle);
                        tmpBox.Move(tmpBasePoint);
                        // The box starts centred on the first snap point, oriented to the
                        // viewport's drawing plane, and ExpandArea then grows it to take in the
                        // entity's bounding box.
                        var tmpPlane = new Box() {
                            Center = snapItems[0].Point,
                            Normal = trackerParam.Viewport.DrawingPlaneNormal,
                            Vector = trackerParam.Viewport.DrawingPlaneVector,
                        };
                        tmpPlane.ExpandArea(tmpBox);
                        // Base line and floor line points are looked up around snapItems[0].Point
                        // and appended after the entity's own points, so index 0 stays the
                        // entity's first snap point. Either lookup may return null, which is why
                        // both are guarded.
                        var archiBaseLineSnapItems = CreateArchiBaseLineSelectedPoints(trackerParam.DrawingPanel, trackerParam.Viewport, snapItems[0].Point);
                        if (archiBaseLineSnapItems != null) {
                            snapItems.AddRange(archiBaseLineSnapItems);
                        }
                        var floorLineSnapItems = CreateFloorLineSelectedPoints(trackerParam.DrawingPanel, trackerParam.Viewport, snapItems[0].Point);
                        if (floorLineSnapItems != null) {
                            snapItems.AddRange(floorLineSnapItems);
                        }
                        // Adds the snap points of the other selected entity found by
                        // GetMeasureTargetSelectedEntity, but only if it is a DbEntity that is
                        // also a measure target. This lets trackers measure between the two
                        // entities.
                        var selectedEntity = GetMeasureTargetSelectedEntity(trackerParam.Entity);
                        if (selectedEntity != null) {
                            if (selectedEntity.Entity is DbEntity entity2) {
                                if (IsMeasureTargetEntity(entity2)) {
                                    snapItems.AddRange(CreateSelectedPoints(trackerParam.DrawingPanel, trackerParam.Viewport, selectedEntity.Entity, selectedEntity.SelectPoint));
                                }
                            }
                        }
                        // toPlane turns line directions into drawing-plane coordinates so they can
                        // be compared in XY. fromPlane maps the chosen directions back to model
                        // space.
                        var toPlane = Matrix.ToPlane(tmpPlane.Normal, tmpPlane.Vector);
                        var fromPlane = Matrix.FromPlane(tmpPlane.Normal, tmpPlane.Vector);
                        // uAngleList is index-aligned with snapItems. Entry u is the in-plane
                        // direction of snap item u, or Point.Empty if it is not a line. snapItems
                        // must not change after this point.
                        var uAngleList = CreateVectorList(toPlane, snapItems);
                        var vAngleList = new List<Point>();
                        // If the first snap item's vector is not IsNearXY, it is the only
                        // direction used. Otherwise each vector that is not IsNearXY is kept
                        // unless it IsParallelXY to one already kept. For example, vectors A, B, C
                        // with B parallel to A give vAngleList = [A, C].
                        if (!uAngleList[0].IsNearXY()) {
                            vAngleList.Add(uAngleList[0]);
                        } else {
                            foreach (var angle in uAngleList) {
                                if (!angle.IsNearXY()) {
                                    var isParallel = false;
                                    foreach (var angle2 in vAngleList) {
                                        if (angle2.IsParallelXY(angle)) {
                                            isParallel = true;
                                            break;
                                        }
                                    }
                                    if (!isParallel) {
                                        vAngleList.Add(angle);
                                    }
                                }
                            }
                        }
                        // The margin is 10 / Scale * 2 in model units. At Scale 1 the box grows by
                        // 20, at Scale 2 by 10.
                        tmpPlane.Inflate(10 / trackerParam.Viewport.Scale * 2);
                        // Two candidate faces are fixed once: get_Plane(4) or get_Plane(2), chosen
                        // by whether tmpPlane.Vector is reversed on paper, and get_Plane(5) or
                        // get_Plane(3), chosen the same way for YVector. Each direction later
                        // picks one of them.
                        var normal = ValleLia.Drawing.Text.Calc.IsReverse(tmpPlane.Vector * trackerParam.Viewport.ToPaperMatrix) ?
                                     tmpPlane.get_Plane(4) : tmpPlane.get_Plane(2);
                        var plane = ValleLia.Drawing.Text.Calc.IsReverse(tmpPlane.YVector * trackerParam.Viewport.ToPaperMatrix) ?
                                    tmpPlane.get_Plane(5) : tmpPlane.get_Plane(3);
                        // Produces one tracker group per kept direction.
                        foreach (var aVector in vAngleList) {
                            // The measuring vector is perpendicular (Vertical) to the in-plane
                            // direction and mapped back by fromPlane. It is flipped when it points
                            // in reverse on paper, so every group reads the same way round.
                            var lengthVector = aVector.Vertical();
                            lengthVector *= fromPlane;
                            var paperMat = trackerParam.Viewport.ToPaperMatrix;
                            if (ValleLia.Drawing.Text.Calc.IsReverse(lengthVector * paperMat)) {
                                lengthVector.Reverse();
                            }
                            var sp = new List<SelectedPoint>();
                            // A group takes the snap items with no usable direction (IsNearXY) and
                            // those parallel to this direction. It depends on uAngleList[u]
                            // belonging to snapItems[u].
                            for (var u = 0; u < snapItems.Count; u++) {
                                if (uAngleList[u].IsNearXY() || aVector.IsParallelXY(uAngleList[u])) {
                                    sp.Add(snapItems[u]);
                                }
                            }
                            // Uses the candidate face whose normal gives the smaller absolute
                            // Point.Valvavan with lengthVector, and projects the first snap point
                            // onto that face to place the trackers.
                            var trackPoint = System.Math.Abs(Point.Valvavan(normal.Normal, lengthVector)) < System.Math.Abs(Point.Valvavan(plane.Normal, lengthVector)) ?
                                               normal.PlaneProject(snapItems[0].Point) : plane.PlaneProject(snapItems[0].Point);
                            trackersList.Add(CreateMeasureTrackers(sp, trackPoint, tmpPlane.Normal, lengthVector));
                        }
                        return trackersList;
                    }
                }
            }
            // Every failed precondition above ends here.
            return null;
        }

        /// <summary>
        /// SelecteEntity内の計測トラッカーの位置を取得する
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private SelectedEntity GetMeasureTargetSelectedEntity(DbEntity entity) {
            // Scans from the end, so the most recent entry for the entity is used as the
            // reference.
            var selectedEntityList = this.selectEntity.GetTotalSelectedEntityList();
            SelectedEntity baseSelectedEntity = null;
            for (var i = selectedEntityList.Count - 1; i >= 0; i--) {
                if (selectedEntityList[i].Entity == entity) {
                    baseSelectedEntity = selectedEntityList[i];
                    break;
                }
            }
            // The entity is not in the selection, so there is no partner to measure against.
            if (baseSelectedEntity == null) { return null; }
            // Returns the latest entry whose SelectNo differs from the reference. For [A#1, B#2,
            // A#3] with entity A, the reference is A#3 and the result is B#2. Because only
            // SelectNo is compared, [A#1, A#2] returns A#1. If every entry shares the reference's
            // SelectNo, the result is null.
            for (var i = selectedEntityList.Count - 1; i >= 0; i--) {
                if (selectedEntityList[i].SelectNo != baseSelectedEntity.SelectNo) {
                    return selectedEntityList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 計測値トラッカーで使用する基準点list作る
        /// </summary>
        /// <param name="toPlane">行列</param>
        /// <returns></returns>
        private List<Point> CreateVectorList(Matrix toPlane, List<SelectedPoint> selectedPoints) {
            var ret = new List<Point>();
            // Each input gives exactly one output, which keeps the result index-aligned with
            // selectedPoints. Items without a SearchPointItem, or whose item is not a line, give
            // Point.Empty.
            foreach (SelectedPoint sp0 in selectedPoints) {
                var d0 = Point.Empty;
                var sp = sp0.SearchPointItem;
                if (sp != null) {
                    if (sp.IsLine) {
                        var line = sp0.SearchPointItem.GetLine();
                        // The line is transformed before its Vector is read, so the direction is
                        // in drawing-plane coordinates.
                        line *= toPlane;
                        d0 = line.Vector;
                    }
                }
                ret.Add(d0);
            }
            return ret;
        }

        /// <summary>
        /// 寸法値表示名を生成する
        /// </summary>
        /// <param name="selectedPoint"></param>
        /// <returns></returns>
        private string CreateMeasureTrackerArg(SelectedPoint selectedPoint) {
            // Builds a key of the form "FullID|Type.Value", where Type is Floor, Xline, Line or
            // Point.
            string valName;
            string typeName;
            if (selectedPoint.SearchPointItem != null) {
                // Compares exact runtime types, so a subclass of SearchOnXLinePoint or
                // SearchOnLinePoint falls through to the "Point" branch.
                if (selectedPoint.SearchPointItem.GetType() == typeof(SearchOnXLinePoint)) {
                    // An external floor point with no owning entity is named after its floor
                    // height setting, looked up by the item's PropertyNamePrefix. Every other X
                    // line takes its name from the parameter name.
                    if (selectedPoint.SearchOSnapType == OSnapType.SearchExternalFloorPoint && selectedPoint.Entity == null) {
                        var searchOnXLinePoint = (SearchOnXLinePoint)selectedPoint.SearchPointItem;
                        typeName = "Floor";
                        var parameterName = searchOnXLinePoint.PropertyNamePrefix;
                        var v = Database.FloorHeightSetting.Find(parameterName);
                        valName = v.ToString();
                    } else {
                        typeName = "Xline";
                        valName = StringConvert.GetParameterName(selectedPoint.PropertyName);
                    }
                } else if (selectedPoint.SearchPointItem.GetType() == typeof(SearchOnLinePoint)) {
                    typeName = "Line";
                    valName = StringConvert.GetParameterName(selectedPoint.PropertyName);
                } else {
                    typeName = "Point";
                    valName = selectedPoint.PropertyName;
                }
            } else {
                typeName = "Point";
                valName = selectedPoint.PropertyName;
            }
            // SearchEntity takes precedence over SearchExternalEntity. If neither is set, a
            // default EntityKey supplies the FullID.
            var entityKey = new EntityKey();
            var e = selectedPoint.SearchEntity;
            if (e != null) {
                entityKey = e.EntityKey;
            }else{
                var e2 = selectedPoint.SearchExternalEntity;
                if (e2 != null) {
                    entityKey = e2.EntityKey;
                }
            }
            return $"{entityKey.FullID}|{typeName}.{valName}";
        }

        /// <summary>
        /// ベクトルで並び替えた配列を取得する
        /// </summary>
        /// <param name="selectedPoints"></param>
        /// <param name="point"></param>
        /// <param name="vec"></param>
        /// <returns></returns>
        private List<Tuple<SelectedPoint, double>> SortSelectedPoints(List<SelectedPoint> selectedPoints, Point point, Point vec) {
            // Insertion-sorts the points in ascending order of Point.Valvavan(vec, offset from
            // point). Values that are near each other share one slot. For example, values 5, 2 and
            // 5 give [2, 5], with the second 5 merged into the first.
            var ret = new List<Tuple<SelectedPoint, double>>();
            foreach (SelectedPoint sp in selectedPoints) {
                var pt = sp.Point - point;
                var valvavan = Point.Valvavan(vec, pt);
                var placed = false;
                for (var i = 0; i < ret.Count; i++) {
                    // When values are near: an external floor point already in the slot always
                    // gives way to the newcomer. Otherwise the point nearer to `point` is kept.
                    if (ValleLia.Math.Calc.IsNearValue(valvavan, ret[i].Item2)) {
                        if (ret[i].Item1.SearchOSnapType == OSnapType.SearchExternalFloorPoint) {
                            ret[i] = new Tuple<SelectedPoint,double>(sp, valvavan);
                        }else{
                            var distance = ret[i].Item1.Point.Distance(point);
                            var distance2 = sp.Point.Distance(point);
                            if (distance2 < distance) {
                                ret[i] = new Tuple<SelectedPoint,double>(sp, valvavan);
                            }
                        }
                        placed = true;
                        break;
                    }
                    // Inserts before the first strictly larger value. A value larger than all
                    // existing ones is appended below.
                    if (valvavan < ret[i].Item2) {
                        ret.Insert(i, new Tuple<SelectedPoint, double>(sp, valvavan));
                        placed = true;
                        break;
                    }
                }
                if (!placed) {
                    ret.Add(new Tuple<SelectedPoint, double>(sp, valvavan));
                }
            }
            // External floor points are kept only at the first and last positions. Count is
            // re-read on each pass, and i-- re-checks the shifted index. For example, [F, a, F, b,
            // F] becomes [F, a, b, F].
            for (var i = 1; i < ret.Count - 1; i++) {
                if (ret[i].Item1.SearchOSnapType == OSnapType.SearchExternalFloorPoint) {
                    ret.RemoveAt(i);
                    i--;
                }
            }
            return ret;
        }
        /// <summary>
        /// 寸法表示線作成のための座標リストを作る
        /// </summary>
        /// <param name="selectedPoints"></param>
        /// <param name="point"></param>
        /// <param name="normal"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        private List<PointArray> CreateShadingMeasureInfos(List<SelectedPoint> selectedPoints, Point point, Point normal, Point vector) {
            var ret = new List<PointArray>();
            var selectedList = SortSelectedPoints(selectedPoints, point, vector);
            // Each adjacent pair in sorted order gives one array, so n points give n-1 arrays.
            // Fewer than two points give an empty list.
            for (var i = 0; i < selectedList.Count - 1; i++) {

                var d0 = selectedList[i].Item1;
                var d1 = selectedList[i + 1].Item1;
                var list = new PointArray();
                // The first two entries are the pair's positions along `vector` from `point`,
                // using their sorted values.
                var o1 = point + vector * selectedList[i].Item2;
                var o2 = point + vector * selectedList[i + 1].Item2;
                list.Add(o1);
                list.Add(o2);
                // o1 and o2 are then moved to the actual snap positions: the on-line point nearest
                // `point` for lines, otherwise the item's Point or the SelectedPoint's own Point.
                // External floor points keep their position along the vector.
                if (d0.SearchOSnapType != OSnapType.SearchExternalFloorPoint) {
                    if (d0.SearchPointItem !=null && d0.SearchPointItem.IsLine) {
                        o1 = d0.SearchPointItem.GetOnLinePoint(point);
                    } else {
                        o1 = d0.SearchPointItem?.Point ?? d0.Point;
                    }
                }
                if (d1.SearchOSnapType != OSnapType.SearchExternalFloorPoint) {
                    if (d1.SearchPointItem !=null && d1.SearchPointItem.IsLine) {
                        o2 = d1.SearchPointItem.GetOnLinePoint(point);
                    } else {
                        o2 = d1.SearchPointItem?.Point ?? d1.Point;
                    }
                }
                // Both actual positions are projected onto the plane through `point` with
                // `normal`. Each array ends up holding six points: two along the vector, two
                // projected, two actual.
                var p1 = ValleLia.Math.Plane.Project(point, normal, o1);
                var p0 = ValleLia.Math.Plane.Project(point, normal, o2);
                list.Add(p1);
                list.Add(p0);
                list.Add(o1);
                list.Add(o2);
                ret.Add(list);
            }
            return ret;
        }

        /// <summary>
        /// シェイディング計測情報
        /// </summary>
        /// <param name="viewport"></param>
        /// <param name="entity"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private List<PointArray> CreateShadingMeasureInfos(Viewport viewport, DbEntity entity, Point point) {
            // Follows the same collection and direction steps as CreateMeasureTrackers, but
            // without a drawing panel. Tracker creation is replaced by point arrays for the
            // shading view.
            if (IsMeasureTargetEntity(entity) == false) { return null; }
            var snapItems = CreateSelectedPoints(null, viewport, entity, point);
            if (snapItems.Count == 0) { return null; }
            var tmpBasePoint = entity.IsExternal ? entity.ExternalBasePoint : Point.Empty;
            // Unlike the tracker path, the offset is taken from the `point` argument, not from the
            // first snap point.
            var unitAngle = point - tmpBasePoint;
            var tmpBox = entity.GetBoundingBoxForMeasureTracker(viewport, unitAngle);
            tmpBox.Move(tmpBasePoint);
            var tmpPlane = new Box() {
                Center = snapItems[0].Point,
                Normal = viewport.DrawingPlaneNormal,
                Vector = viewport.DrawingPlaneVector,
            };
            tmpPlane.ExpandArea(tmpBox);
            var archiBaseLineSnapItems = CreateArchiBaseLineSelectedPoints(null, viewport, snapItems[0].Point);
            if (archiBaseLineSnapItems != null) {
                snapItems.AddRange(archiBaseLineSnapItems);
            }
            var floorLineSnapItems = CreateFloorLineSelectedPoints(null, viewport, snapItems[0].Point);
            if (floorLineSnapItems != null) {
                snapItems.AddRange(floorLineSnapItems);
            }
            var selectedEntity = GetMeasureTargetSelectedEntity(entity);
            if (selectedEntity != null) {
                if (selectedEntity.Entity is DbEntity entity2) {
                    if (IsMeasureTargetEntity(entity2)) {
                        snapItems.AddRange(CreateSelectedPoints(null, viewport, selectedEntity.Entity, selectedEntity.SelectPoint));
                    }
                }
            }
            var toPlane = Matrix.ToPlane(tmpPlane.Normal, tmpPlane.Vector);
            var fromPlane = Matrix.FromPlane(tmpPlane.Normal, tmpPlane.Vector);
            var uAngleList = CreateVectorList(toPlane, snapItems);
            var vAngleList = new List<Point>();
            if (!uAngleList[0].IsNearXY()) {
                vAngleList.Add(uAngleList[0]);
            } else {
                foreach (var angle in uAngleList) {
                    if (!angle.IsNearXY()) {
                        var isParallel = false;
                        foreach (var angle2 in vAngleList) {
                            if (angle2.IsParallelXY(angle)) {
                                isParallel = true;
                                break;
                            }
                        }
                        if (!isParallel) {
                            vAngleList.Add(angle);
                        }
                    }
                }
            }

            var setLine = new List<PointArray>();
            // Grows the box by 400 on each axis, then shifts its centre back by 200 along its
            // normal. The faces chosen below are measured from that shifted box.
            tmpPlane.Inflate(400, 400, 400);
            var vec1 = tmpPlane.Normal * 200;
            tmpPlane.Center -= vec1;
            // The camera position comes from ShadingDocument.View. camVec is the unit vector from
            // the camera to the box centre, and it decides which faces are used.
            Point camP = ShadingDocument.View.Position;
            var vec2 = tmpPlane.Center - camP;
            var camVec = vec2.UnitVector();
            var yVec = tmpPlane.YVector;
            // Face choices depend on the sign of Point.Valvavan between camVec and each box axis,
            // with a tolerance of 0.001. allow and allow2 are the two candidate faces, and normal2
            // is a face centre used as the projection source.
            var allow = Point.Valvavan(camVec, yVec) > 0.001 ? tmpPlane.get_Plane(4) : tmpPlane.get_Plane(2);
            var allow2 = Point.Valvavan(camVec, tmpPlane.Vector) > -0.001 ? tmpPlane.get_Plane(3) : tmpPlane.get_Plane(5);
            var normal2 = Point.Valvavan(camVec, tmpPlane.Normal) > 0.001 ? tmpPlane.get_PlaneCenter(1) : tmpPlane.get_PlaneCenter(0);

            foreach (var aVector in vAngleList) {
                var lengthVector = aVector.Vertical();
                lengthVector *= fromPlane;
                var paperMat = viewport.ToPaperMatrix;
                if (ValleLia.Drawing.Text.Calc.IsReverse(lengthVector * paperMat)) {
                    lengthVector.Reverse();
                }
                var sp = new List<SelectedPoint>();
                for (var u = 0; u < snapItems.Count; u++) {
                    if (uAngleList[u].IsNearXY() || aVector.IsParallelXY(uAngleList[u])) {
                        sp.Add(snapItems[u]);
                    }
                }
                // Projects normal2 onto the candidate face whose normal has the smaller absolute
                // Point.Valvavan with lengthVector.
                var trackPoint = System.Math.Abs(Point.Valvavan(allow.Normal, lengthVector)) < System.Math.Abs(Point.Valvavan(allow2.Normal, lengthVector)) ?
                                   allow.PlaneProject(normal2) : allow2.PlaneProject(normal2);
                // Appends the arrays for this direction, so one result covers all directions.
                setLine.AddRange(CreateShadingMeasureInfos(sp, trackPoint, tmpPlane.Normal, lengthVector));
            }
            return setLine;
        }
        /// <summary>
        /// コンテキストメニュー表示
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="point"></param>
        private void ShowContext(DrawingPanel drawingPanel, System.Drawing.Point point) {
            // A menu is built only when something is selected, internally or externally. With no
            // selection, contextMenuStrip stays null and nothing is shown.
            System.Windows.Forms.ContextMenuStrip contextMenuStrip = null;
            var contextMenuTypes = this.GetContextMenuTypes();
            var externalCount = selectEntity.ExternalCount;
            if (selectEntity.Count + externalCount != 0) {
                if (contextMenuStrip == null) {
                    contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
                    // Layout is suspended while items are added and resumed only just before the
                    // menu is shown.
                    contextMenuStrip.SuspendLayout();
                }

                if (contextMenuTypes != null) {
                    // The bold fit item is added only when the whole selection resolves to the
                    // single menu type "Interference".
                    if (contextMenuTypes.Count == 1) {
                        var isShadingEntity = "Interference";
                        if (contextMenuTypes[0] == isShadingEntity) {
                            var commandName = "Cmd.Drawing.ShadingEntityFit";
                            var commandOption = "";
                            var title = "CG画面でフィット";
                            var menuItem = Application.MainForm.CreateCommandMenuItem(commandName, commandOption, title);
                            if (menuItem != null) {
                                menuItem.Font = new System.Drawing.Font(menuItem.Font, System.Drawing.FontStyle.Bold);
                                contextMenuStrip.Items.Add(menuItem);
                            }
                        }
                    }
                }
                // contextMenuStrip is passed by ref, so the callee can replace the strip instance.
                AddContextMenuItemMarkerShapesForViewer(contextMenuTypes, ref contextMenuStrip);
                // レイヤー非表示
                {
                    var commandName = "Cmd.Drawing.LayerInvisible";
                    var commandOption = "";
                    var title = "レイヤー非表示";
                    var menuItem = Application.MainForm.CreateCommandMenuItem(commandName, commandOption, title);
                    if (menuItem != null) {
                        contextMenuStrip.Items.Add(menuItem);
                    }
                }
                // A separator follows the first block, but only if that block added anything.
                if (contextMenuStrip.Items.Count > 0) {
                    contextMenuStrip.Items.Add(new ValleLia.Forms.Controls.ToolStripSeparator());
                }
                var ccxST = true;
                var vbShow = true;
                var showViewMenu = true;
                // View items are hidden when every menu type is ArchiBaseLine, ArchiBaseLineArc or
                // External. They come back if any external item's ContextMenuID is not a base
                // line. An empty type list also hides them, which happens when every selected
                // entity is filtered out.
                if (contextMenuTypes != null) {
                    var archihitoryLine = true;
                    foreach (var str in contextMenuTypes) {
                        if ( (str != "ArchiBaseLine") &&
                             (str != "ArchiBaseLineArc") &&
                             (str != "External") )  {
                            archihitoryLine = false;
                            break;
                        }
                    }
                    if (archihitoryLine) {
                        showViewMenu = false;
                        if (selectEntity.ExternalCount > 0) {
                            foreach (var item in selectEntity.ExternalItems) {
                                var entity = item.Entity;
                                // The lookup uses EntityType, while GetContextMenuTypes uses
                                // TargetEntityType.
                                var info = Application.EntityInfos[entity.EntityType];
                                if (info != null) {
                                    if (info.ContextMenuID != "ArchiBaseLine" &&
                                        info.ContextMenuID != "ArchiBaseLineArc")   {
                                        showViewMenu = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (showViewMenu) {
                    if (vbShow) {
                        // アラウンドビュー
                        {
                            var commandName = "Cmd.Drawing.ViewportBarShow";
                            var commandOption = null as string;
                            var title = "アラウンドビュー";
                            // The submenu holds add and hide commands, a separator and a hosted
                            // ViewportBarMenuPanel. The panel gets the menu and its host item, and
                            // its button clicks go to ViewMenuPanel_ButtonClicked.
                            var menuItem = Application.MainForm.CreateCommandMenuItem(commandName, commandOption, title, true);
                            if (menuItem != null) {
                                contextMenuStrip.Items.Add(menuItem);
                                var commandName2 = "Cmd.Drawing.ViewportBarShow.Add";
                                var commandOption2 = null as string;
                                var title2 = "追加表示";
                                var menuItem2 = Application.MainForm.CreateCommandMenuItem(commandName2, commandOption2, title2);
                                if (menuItem2 != null) {
                                    menuItem.DropDownItems.Add(menuItem2);
                                }
                                var commandName3 = "Cmd.Drawing.ViewportBarShow.Remove";
                                var commandOption3 = null as string;
                                var title3 = "非表示";
                                var menuItem3 = Application.MainForm.CreateCommandMenuItem(commandName3, commandOption3, title3);
                                if (menuItem3 != null) {
                                    menuItem.DropDownItems.Add(menuItem3);
                                }
                                menuItem.DropDownItems.Add(new ValleLia.Forms.Controls.ToolStripSeparator());
                                var panel = new ValleLia.Forms.ViewportBarMenuPanel(true);
                                var mainDropDown = new System.Windows.Forms.ToolStripControlHost(panel);
                                panel.Title = "";
                                var tcolor = System.Drawing.Color.Transparent;
                                panel.BackColor = tcolor;
                                panel.ContextMenu = contextMenuStrip;
                                panel.HostMenuItem = mainDropDown;
                                panel.ViewButtonClicked += this.ViewMenuPanel_ButtonClicked;
                                menuItem.DropDownItems.Add(mainDropDown);
                            }
                        }
                    }
                    if (ccxST) {
                        // ＣＧウィンドウ
                        {
                            var commandName = "Cmd.Drawing.ShadingFormOpen";
                            var commandOption = null as string;
                            var title = "ＣＧウィンドウ(視点指定)";
                            var menuItem = Application.MainForm.CreateCommandMenuItem(commandName, commandOption, title, false);
                            if (menuItem != null) {
                                contextMenuStrip.Items.Add(menuItem);
                            }
                        }
                    }
                }
                {
                    // The properties item is built by hand. It is added only when the command is
                    // enabled and not yet checked, and clicks go to the main form's shared
                    // handler.
                    var commandStatus = new CommandStatus();
                    var commandName = "Main.PropertyBar";
                    Application.MainForm.OnCommandStatus(commandName, commandStatus);
                    if (commandStatus.Enabled && commandStatus.Checked == false) {
                        var menuItem = new System.Windows.Forms.ToolStripMenuItem();
                        menuItem.Name = commandName;
                        menuItem.Text = "プロパティ";
                        menuItem.Image = Application.SmallImages[commandName];
                        menuItem.Click += Application.MainForm.ClickEventHandler;
                        contextMenuStrip.Items.Add(menuItem);
                    }
                }
                {
                    var commandName = "Cmd.Operation.Clear";
                    var commandOption = null as string;
                    var title = "選択の解除";
                    var menuItem = Application.MainForm.CreateCommandMenuItem(commandName, commandOption, title);
                    if (menuItem != null) {
                        contextMenuStrip.Items.Add(menuItem);
                    }
                }
            }
            // While a module is being edited, its end command and a separator are inserted at the
            // very top.
            if (contextMenuStrip != null) {
                if (Database.EditingModule) {
                    var commandName = "Cmd.Common.ModuleEdit.End";
                    var commandOption = null as string;
                    var title = null as string;
                    var menuItem = Application.MainForm.CreateCommandMenuItem(commandName, commandOption, title);
                    if (menuItem != null) {
                        contextMenuStrip.Items.Insert(0, menuItem);
                        contextMenuStrip.Items.Insert(1, new ValleLia.Forms.Controls.ToolStripSeparator());
                    }
                }
                // An empty menu is disposed instead of shown. A shown menu also gets a ContextBar
                // parented to it and set up from the selection.
                if (contextMenuStrip.Items.Count > 0) {
                    contextMenuStrip.ResumeLayout(false);
                    Application.ContextMenu.Show(contextMenuStrip, drawingPanel, point);

                    if (selectEntity.Count + selectEntity.ExternalCount > 0) {
                        var bar = new ContextBar();
                        bar.SetParent(contextMenuStrip);
                        bar.SetupButton(selectEntity);
                        bar.Show(drawingPanel as System.Windows.Forms.IWin32Window);
                    }
                } else {
                    contextMenuStrip?.Dispose();
                }
            }
        }
        /// <summary>
        /// コンテキストメニュー用のコマンド生成
        /// </summary>
        /// <returns></returns>
        private System.Collections.Specialized.StringCollection GetContextMenuTypes(){
            var ret = new System.Collections.Specialized.StringCollection();
            // Internal selections take precedence. "External" is used only when nothing internal
            // is selected, and "None" when nothing is selected at all.
            if(selectEntity.Count > 0){
                foreach (var selectedEntity in selectEntity.Items){
                    var entity = selectedEntity.Entity;
                    if (entity != null){
                        // Members of a module are skipped unless they are the module base.
                        if(entity.IsModule == false || selectedEntity.Entity.IsModuleBase){
                            var e = selectedEntity.Entity;
                            var info = Application.EntityInfos[e.TargetEntityType];
                            if(info != null){
                                string menuID;
                                // If either the electric option or electric mode is on, the
                                // electric menu ID is used. Otherwise the plan mode or normal ID
                                // is used.
                                if(Application.Info.ElectricOption == false && Application.ElectricMode == false){
                                    if(!Application.PlanMode){
                                        menuID = info.ContextMenuID;
                                    }else{
                                        menuID = info.ContextMenuID_PlanMode;
                                    }
                                }else{
                                    menuID = info.ContextMenuID_ElectricOption;
                                }
                                // Duplicates are dropped, so a count of 1 means every selected
                                // entity shares one menu ID.
                                if(!ret.Contains(menuID)){
                                    ret.Add(menuID);
                                }
                            }
                        }
                    }
                }
            }else if(selectEntity.ExternalCount > 0){
                ret.Add("External");
            }else{
                ret.Add("None");
            }
            return ret;
        }
    }
}
