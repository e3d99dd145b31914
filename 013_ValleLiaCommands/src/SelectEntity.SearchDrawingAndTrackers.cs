/*
 * Part of the SelectEntity class: helpers that filter a selection by entity-tree folder, read pen
 * attributes, find the tracker's target among the selected entities, draw the temporary search
 * highlight and the range rubber band, and keep tracker state in step with the selection. Hit
 * testing at a mouse point finds a selected entity under the cursor, first in items and then in
 * externalItems, and passes it to the five-argument SetTrackerParam. That method swaps a module
 * child for its module base entity, writes every trackerParam field and notifies the Command.
 * GetExpandBaseItem, GetExpandBaseItemIndex and GetSelectBarType later read trackerParam.Entity
 * back. Both draw methods act only for the active drawing panel whose layout ID matches
 * searchLayout, and they save and restore the Graphics state around whatever they change.
 */
using static ValleLia.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using Point = System.Drawing.Point;
using PointF = ValleLia.Math.PointF;


namespace ValleLia.Commands
{
    /// <summary>
    /// オブジェクトを選択する機能を提供するクラスです。
    /// </summary>
    public partial class SelectEntity:SelectItem
    {
        /// <summary>
        /// Returns false when the entity belongs to one of the given entity-tree folder paths, and
        /// true otherwise. If the entity has no folder path at all, it returns false only when the
        /// list holds the fixed literal entry checked below. Example: the entity's paths are ["A",
        /// "B"] and the list contains "B", so the result is false. An empty list always gives true.
        /// </summary>
        private bool IsNarrowDownEntityTree(SelectedEntity selectedEntity, List<string> entityTreeFullPaths)
        {
            var list = new List<string>();

            List<string> fullPaths;
            // An ExternalID of 0 means the entity belongs to this database, so the lookup uses
            // external ID 0. Any other value sends the lookup through the parent database's
            // document and passes the external ID with the entity ID.
            if (selectedEntity.Entity.ExternalID == 0)
            {
                fullPaths = selectedEntity.Entity.Database.Document.GetEntityTreeFolderPathByEntityID(0, (int)selectedEntity.Entity.ID);
            }
            else
            {
                fullPaths = selectedEntity.Entity.Database.ParentDatabase.Document.GetEntityTreeFolderPathByEntityID((int)selectedEntity.Entity.ExternalID, (int)selectedEntity.Entity.ID);
            }

            if (fullPaths != null && fullPaths.Count > 0)
            {
                bool exists = false;
                for (int i = 0; i < fullPaths.Count; i++)
                {
                    if (entityTreeFullPaths.Contains(fullPaths[i]) == true)
                    {
                        exists = true;
                    }
                }
                if (exists == true)
                {
                    return false;
                }
            }
            else
            {
                // Only entities for which no folder path was found are matched against this
                // literal entry.
                if (entityTreeFullPaths.Contains("系統管理に未対応の要素") == true)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Reads the entity's "PenColor" parameter as a string and converts it to short. A value of
        /// 0 falls back to the pen color of the layer found by the entity's LayerID in
        /// this.Database. The result is 0 when the entity is not a ValleLia.Entities.Entity, when
        /// the parameter is absent, or when it is 0 and no layer is found.
        /// </summary>
        private short GetPenColor(DbEntity entity)
        {
            var penColor = (short)0;

            var dbEntity = entity as ValleLia.Entities.Entity;
            if (dbEntity != null)
            {
                var value = (string)null;
                if (dbEntity.GetParameter("PenColor", ref value) == true)
                {
                    penColor = StringConvert.ToInt16(value);

                    if (penColor == 0)
                    {
                        var layer = this.Database.Layers.FindLayer(dbEntity.LayerID);
                        if (layer != null)
                        {
                            penColor = layer.PenColor;
                        }
                    }
                }
            }

            return penColor;
        }
        /// <summary>
        /// Same lookup as GetPenColor, but for the "PenWidth" parameter; a 0 value falls back to
        /// the layer's PenWidth.
        /// </summary>
        private short GetPenWidth(DbEntity entity)
        {
            var penWidth = (short)0;

            var dbEntity = entity as ValleLia.Entities.Entity;
            if (dbEntity != null)
            {
                var value = (string)null;
                if (dbEntity.GetParameter("PenWidth", ref value) == true)
                {
                    penWidth = StringConvert.ToInt16(value);

                    if (penWidth == 0)
                    {
                        var layer = this.Database.Layers.FindLayer(dbEntity.LayerID);
                        if (layer != null)
                        {
                            penWidth = layer.PenWidth;
                        }
                    }
                }
            }

            return penWidth;
        }
        /// <summary>
        /// Same lookup as GetPenColor, but for the "PenPattern" parameter; a 0 value falls back to
        /// the layer's PenPattern.
        /// </summary>
        private short GetPenPattern(DbEntity entity)
        {
            var penPattern = (short)0;

            var dbEntity = entity as ValleLia.Entities.Entity;
            if (dbEntity != null)
            {
                var value = (string)null;
                if (dbEntity.GetParameter("PenPattern", ref value) == true)
                {
                    penPattern = StringConvert.ToInt16(value);

                    if (penPattern == 0)
                    {
                        var layer = this.Database.Layers.FindLayer(dbEntity.LayerID);
                        if (layer != null)
                        {
                            penPattern = layer.PenPattern;
                        }
                    }
                }
            }

            return penPattern;
        }
        /// <summary>
        /// 外形線：選択オブジェクトのインデックスを取得する。
        /// </summary>
        private int GetExpandBaseItemIndex(bool trackerOnly)
        {
            int index = -1;

            var entity = trackerParam.Entity;
            if (entity != null && entity.IsExternal == false)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Entity == trackerParam.Entity)
                    {
                        index = i;
                        break;
                    }
                }
            }

            if (trackerOnly == false)
            {
                if (index < 0)
                {
                    index = items.Count - 1;
                }
            }
            return index;
        }
        /// <summary>
        /// 外形線：外形線の選択情報を取得する。
        /// </summary>
        private SelectedEntity GetExpandBaseItem()
        {
            var entity = trackerParam.Entity;
            if (entity == null)
            {
                return null;
            }
            if (entity.IsExternal)
            {
                for (int i = 0; i < externalItems.Count; i++)
                {
                    if (externalItems[i].Entity == trackerParam.Entity)
                    {
                        return externalItems[i];
                    }
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Entity == trackerParam.Entity)
                    {
                        return items[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 相関バー：トラッカー対象からバーの種類を決定する。
        /// </summary>
        private SelectBarType GetSelectBarType()
        {
            var selectBarType = SelectBarType.None;

            // The tracker entity must be in a selection list; a tracker entity that is in neither
            // list yields None.
            var selectedEntity = GetExpandBaseItem();
            if (selectedEntity != null)
            {
                if (IsModule(selectedEntity.Entity) == false)
                {
                    selectBarType = selectedEntity.Entity.SelectBarType;
                }
            }

            if (this.Command.IsProperty)
            {
                if (selectBarType == SelectBarType.Other)
                {
                    selectBarType = SelectBarType.OtherProperty;
                }
                else if (selectBarType == SelectBarType.None)
                {
                    selectBarType = SelectBarType.NoneProperty;
                }
                else if (selectBarType == SelectBarType.Text)
                {
                    selectBarType = SelectBarType.TextProperty;
                }
                else if (selectBarType == SelectBarType.Point)
                {
                    selectBarType = SelectBarType.PointProperty;
                }
            }

            return selectBarType;
        }

        /// <summary>
        /// 移動先を案内する追加要素を削除します。
        /// </summary>
        private void ClearTrackerDirection()
        {
            if (trackerDirection != null)
            {
                Database.Document.RemoveTracker(trackerDirection);
                Database.Document.SetRedrawWindow();
                trackerDirection = null;
            }
        }
        /// <summary>
        /// 基点を案内する追加要素を削除します。
        /// </summary>
        private void ClearTrackerArrow()
        {
            if (trackerArrow != null)
            {
                Database.Document.RemoveTracker(trackerArrow);
                Database.Document.SetRedrawWindow();
                trackerArrow = null;
            }
        }

        /// <summary>
        /// 選択範囲のオブジェクトを一時表示を、再描画対象に加えます。
        /// </summary>
        private void ShowSearchEntity()
        {
            if (activeDrawingPanel != null && showSearchEntity == false)
            {
                showSearchEntity = true;
                activeDrawingPanel.SetRedrawRubber();

                UpdateToolTip();
            }
        }

        /// <summary>
        /// アクティブな描画パネルからステータスバーの点の情報を更新します。
        /// </summary>
        private void UpdateStatusBarPoint()
        {
            if (activeDrawingPanel != null)
            {
                if (GetSelectDrawingMode() == DrawingMode.Model)
                {
                    var layout = Database.Layouts[activeDrawingPanel.LayoutID];
                    if (layout != null)
                    {
                        var pointP = activeDrawingPanel.PointToPaper(activeMousePoint);
                        var viewport = layout.FindViewport(pointP, true);
                        if (viewport != null)
                        {
                            var point = viewport.PointToModel((ValleLia.Math.Point)pointP);
                            SetStatusBarPointText(DrawingMode.Model, viewport, point);
                        }
                        else
                        {
                            SetStatusBarPointText();
                        }
                    }
                    else
                    {
                        SetStatusBarPointText();
                    }
                }
                else
                {
                    var point = (ValleLia.Math.Point)activeDrawingPanel.PointToPaper(activeMousePoint);
                    SetStatusBarPointText(DrawingMode.Paper, null, point);
                }
            }
            else
            {
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// 選択範囲のオブジェクトを一時表示を、描画します。
        /// </summary>
        private void DrawSearchEntity(DrawingPanel drawingPanel, DrawingResource drawingResource)
        {
            if (showSearchEntity &&
                drawingResource.Cancel == false &&
                searchEntityIDs.Count > 0 &&
                activeDrawingPanel == drawingPanel)
            {
                // The search results belong to searchLayout, so a panel showing another layout
                // draws nothing.
                if (searchLayout.ID != drawingPanel.LayoutID)
                {
                    return;
                }

                // The layout's draw calls run between Save and Restore so that any transform or
                // clip they set does not leak. UpdateClipBounds then refreshes the resource's clip
                // bounds from the restored state.
                var state = drawingResource.Graphics.Save();

                // A non-null searchViewport means the search was made in model space, so model
                // drawing gets both the IDs and the external IDs; paper drawing uses only the IDs.
                if (searchViewport != null)
                {
                    searchLayout.DrawSearchModel(drawingResource, searchEntityIDs.IDs, searchEntityIDs.ExternalIDs);
                }
                else
                {
                    searchLayout.DrawSearchPaper(drawingResource, searchEntityIDs.IDs);
                }

                drawingResource.Graphics.Restore(state);
                drawingResource.UpdateClipBounds();
            }
        }
        /// <summary>
        /// 選択範囲を描画します。
        /// </summary>
        private void DrawSearchRange(DrawingPanel drawingPanel, Graphics graphics)
        {
            if (searchMethod == SelectedEntity.SelectMethod.Range &&
                activeDrawingPanel == drawingPanel)
            {
                if (searchLayout.ID != drawingPanel.LayoutID)
                {
                    return;
                }

                var state = graphics.Save();
                try
                {
                    RectangleF rangeRect = new RectangleF();
                    // An angle of 0 draws the axis-aligned searchRange. Otherwise searchAngleRange
                    // is drawn under a rotation about the window position of the paper origin.
                    if (searchAngleRangeAngle == 0)
                    {
                        rangeRect = this.searchRange;
                    }
                    else
                    {
                        rangeRect = searchAngleRange;
                        var basePoint = drawingPanel.PointToWindowF(PointF.Empty);
                        // Translating to the pivot, rotating by the negated angle and translating
                        // back rotates the drawing about that pivot rather than the window's
                        // top-left corner.
                        graphics.TranslateTransform(basePoint.X, basePoint.Y);
                        graphics.RotateTransform((float)-searchAngleRangeAngle);
                        var y = -basePoint.Y;
                        graphics.TranslateTransform(-basePoint.X, y);
                    }

                    var searchRange = drawingPanel.RectangleToWindow(rangeRect);

                    // The band depth is 16 logical pixels scaled to device pixels by the DPI
                    // helper.
                    var size = Application.DpiHelper.ToDevice(16);
                    var triangleSize = new Size(size, size);
                    // Caps each triangle dimension at half the rectangle so the bands from
                    // opposite edges do not overlap. Example: a range 20 pixels wide with size 16
                    // gives a triangle width of 10.
                    if (searchRange.Width < (triangleSize.Width * 2))
                    {
                        triangleSize.Width = searchRange.Width / 2;
                    }
                    if (searchRange.Height < (triangleSize.Height * 2))
                    {
                        triangleSize.Height = searchRange.Height / 2;
                    }

                    int alphawave;
                    // Maps the opacity setting 0 to 10 to an alpha in steps of 25, except that 10
                    // gives 255 rather than 250. Any value outside 0 to 10 gives 100. Example:
                    // setting 4 gives alpha 100.
                    switch (SelectEntitySettings.RangeRubberOpacity)
                    {
                        case 0:
                            alphawave = 0;
                            break;
                        case 1:
                            alphawave = 25;
                            break;
                        case 2:
                            alphawave = 50;
                            break;
                        case 3:
                            alphawave = 75;
                            break;
                        case 4:
                            alphawave = 100;
                            break;
                        case 5:
                            alphawave = 125;
                            break;
                        case 6:
                            alphawave = 150;
                            break;
                        case 7:
                            alphawave = 175;
                            break;
                        case 8:
                            alphawave = 200;
                            break;
                        case 9:
                            alphawave = 225;
                            break;
                        case 10:
                            alphawave = 255;
                            break;
                        default:
                            alphawave = 100;
                            break;
                    }

                    var points = new Point[4];
                    LinearGradientBrush brush = null;
                    var selectColor = Application.SystemColors.Rubber;
                    var color = Color.FromArgb(alphawave, selectColor);
                    var clearColor = Color.Transparent;
                    // The inner bands are drawn only when both triangle dimensions exceed 1 pixel.
                    // Each band is a trapezoid on one edge whose gradient runs from the rubber
                    // color at the edge to transparent one pixel past the triangle depth.
                    if (triangleSize.Width > 1 && triangleSize.Height > 1)
                    {
                        // 上・左
                        brush = new LinearGradientBrush(
                            new Point(searchRange.Left, searchRange.Top),
                            new Point(searchRange.Left, triangleSize.Height + searchRange.Top + 1),
                            color,
                            clearColor);

                        // Top band: the two top corners plus two points moved inward by the
                        // triangle size, so neighbouring bands meet along diagonal seams.
                        points[0] = new Point(
                            searchRange.Left,
                            searchRange.Top);
                        points[1] = new Point(
                            triangleSize.Width + searchRange.Left,
                            triangleSize.Height + searchRange.Top);
                        points[2] = new Point(
                            searchRange.Right - triangleSize.Width,
                            triangleSize.Height + searchRange.Top);
                        points[3] = new Point(
                            searchRange.Right,
                            searchRange.Top);

                        graphics.FillPolygon(brush, points);

                        // Each brush is disposed before the variable is reused for the next band.
                        brush?.Dispose();

                        // 下・左
                        brush = new LinearGradientBrush(
                            new Point(searchRange.Left, searchRange.Bottom),
                            new Point(searchRange.Left, searchRange.Bottom - triangleSize.Height - 1),
                            color,
                            clearColor);

                        points[0] = new Point(
                            searchRange.Left,
                            searchRange.Bottom);
                        points[1] = new Point(
                            triangleSize.Width + searchRange.Left,
                            searchRange.Bottom - triangleSize.Height);
                        points[2] = new Point(
                            searchRange.Right - triangleSize.Width,
                            searchRange.Bottom - triangleSize.Height);
                        points[3] = new Point(
                            searchRange.Right,
                            searchRange.Bottom);

                        graphics.FillPolygon(brush, points);

                        brush?.Dispose();

                        // 左・上
                        brush = new LinearGradientBrush(
                            new Point(searchRange.Left, searchRange.Top),
                            new Point(triangleSize.Width + searchRange.Left + 1, searchRange.Top),
                            color,
                            clearColor);

                        // Left band: the left corners and the two inner points whose x is moved
                        // inward by the triangle width.
                        points[0] = new Point(
                            searchRange.Left,
                            searchRange.Top);
                        points[1] = new Point(
                            triangleSize.Width + searchRange.Left,
                            triangleSize.Height + searchRange.Top);
                        points[2] = new Point(
                            triangleSize.Width + searchRange.Left,
                            searchRange.Bottom - triangleSize.Height);
                        points[3] = new Point(
                            searchRange.Left,
                            searchRange.Bottom);

                        graphics.FillPolygon(brush, points);

                        brush?.Dispose();

                        // 右・上
                        brush = new LinearGradientBrush(
                            new Point(searchRange.Right, searchRange.Top),
                            new Point(searchRange.Right - triangleSize.Width - 1, searchRange.Top),
                            color,
                            clearColor);

                        points[0] = new Point(
                            searchRange.Right,
                            searchRange.Top);
                        points[1] = new Point(
                            searchRange.Right - triangleSize.Width,
                            triangleSize.Height + searchRange.Top);
                        points[2] = new Point(
                            searchRange.Right - triangleSize.Width,
                            searchRange.Bottom - triangleSize.Height);
                        points[3] = new Point(
                            searchRange.Right,
                            searchRange.Bottom);

                        graphics.FillPolygon(brush, points);
                    }
                    // Disposes the right band's brush, the last one created in the inner block; if
                    // the block was skipped the brush is null and nothing happens.
                    brush?.Dispose();

                    // In intersects mode a second set of four trapezoids runs outward by the full,
                    // unclamped size. Each fades from the rubber color at the edge to transparent,
                    // so the band lies outside the rectangle.
                    if (SelectEntitySettings.IntersectsMode)
                    {
                        // 上・左
                        brush = new LinearGradientBrush(
                            new Point(searchRange.Left, searchRange.Top),
                            new Point(searchRange.Left, searchRange.Top + (-1 - size)),
                            color,
                            clearColor);

                        points[0] = new Point(
                            searchRange.Left,
                            searchRange.Top);
                        // The outer corners extend size pixels beyond both ends of the edge,
                        // giving the outer bands mitred corners.
                        points[1] = new Point(
                            searchRange.Left - (size),
                            (searchRange.Top - size));
                        points[2] = new Point(
                            searchRange.Right + (size),
                            (searchRange.Top - size));
                        points[3] = new Point(
                            searchRange.Right,
                            searchRange.Top);

                        graphics.FillPolygon(brush, points);

                        brush?.Dispose();

                        // 下・左
                        brush = new LinearGradientBrush(
                            new Point(searchRange.Left, searchRange.Bottom),
                            new Point(searchRange.Left, searchRange.Bottom + (size) + 1),
                            color,
                            clearColor);

                        points[0] = new Point(
                            searchRange.Left,
                            searchRange.Bottom);
                        points[1] = new Point(
                            searchRange.Left - (size),
                            (searchRange.Bottom + size));
                        points[2] = new Point(
                            searchRange.Right + (size),
                            (searchRange.Bottom + size));
                        points[3] = new Point(
                            searchRange.Right,
                            searchRange.Bottom);

                        graphics.FillPolygon(brush, points);

                        brush?.Dispose();

                        // 左・上
                        brush = new LinearGradientBrush(
                            new Point(searchRange.Left, searchRange.Top),
                            new Point(searchRange.Left + (-1 - size), searchRange.Top),
                            color,
                            clearColor);

                        points[0] = new Point(
                            searchRange.Left,
                            searchRange.Top);
                        points[1] = new Point(
                            searchRange.Left - (size),
                            (searchRange.Top - size));
                        points[2] = new Point(
                            searchRange.Left - (size),
                            (searchRange.Bottom + size));
                        points[3] = new Point(
                            searchRange.Left,
                            searchRange.Bottom);

                        graphics.FillPolygon(brush, points);

                        brush?.Dispose();

                        // 右・上
                        brush = new LinearGradientBrush(
                            new Point(searchRange.Right, searchRange.Top),
                            new Point(searchRange.Right + (size) + 1, searchRange.Top),
                            color,
                            clearColor);

                        points[0] = new Point(
                            searchRange.Right,
                            searchRange.Top);
                        points[1] = new Point(
                            searchRange.Right + (size),
                            (searchRange.Top - size));
                        points[2] = new Point(
                            searchRange.Right + (size),
                            (searchRange.Bottom + size));
                        points[3] = new Point(
                            searchRange.Right,
                            searchRange.Bottom);

                        graphics.FillPolygon(brush, points);

                        brush?.Dispose();
                    }

                    // The outline uses a 1-pixel rubber-color pen. A rectangle that has collapsed
                    // to zero height or zero width is drawn as a single line, and one with neither
                    // dimension positive is not drawn.
                    var pen = new Pen(Application.SystemColors.Rubber, 1);
                    if (searchRange.Width > 0 && searchRange.Height > 0)
                    {
                        graphics.DrawRectangle(pen, searchRange);
                    }
                    else if (searchRange.Width > 0)
                    {
                        graphics.DrawLine(pen, searchRange.Left, searchRange.Top, searchRange.Right, searchRange.Top);
                    }
                    else if (searchRange.Height > 0)
                    {
                        graphics.DrawLine(pen, searchRange.Left, searchRange.Top, searchRange.Left, searchRange.Bottom);
                    }
                    pen?.Dispose();
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    // The graphics state is always restored, so neither the rotation nor a failed
                    // drawing step carries over into later drawing on the same Graphics.
                    graphics.Restore(state);
                }
            }
        }

        /// <summary>
        /// 選択した要素が変更された時に呼び出されます。
        /// </summary>
        /// <param name="reset">トラッカーを更新するかどうかを指定します。</param>
        private void OnSelectChangedEntity(bool reset)
        {
            ClearTrackerDirection();
            ClearTrackerArrow();

            int count = externalItems.Count;
            if ((items.Count + count) <= 0)
            {
                cancelMode = false;
                expandSelectInfos = null;
            }

            if (this.Command != null)
            {
                Command.OnSelectChangedEntity();
            }

            if (reset)
            {
                // When GetLastSelectedEntity returns null, the SelectedEntity overload clears
                // every tracker field.
                SetTrackerParam(GetLastSelectedEntity());
            }
        }
        /// <summary>
        /// 選択した要素が変更された時に呼び出されます。
        /// </summary>
        private void OnSelectChangedEntity()
        {
            OnSelectChangedEntity(true);
        }
        /// <summary>
        /// Forwards the tracker change to the Command if one is set; the five-argument
        /// SetTrackerParam calls this after every update.
        /// </summary>
        private void OnChangedTrackerParam()
        {
            if (this.Command != null)
            {
                this.Command.OnChangedTrackerParam();
            }
        }
        /// <summary>
        /// 現在のトラッカーの情報を更新します。
        /// </summary>
        private bool SetTrackerParam(DrawingPanel drawingPanel, global::System.Drawing.Point point)
        {
            if (drawingPanel == null)
            {
                return false;
            }

            Viewport viewport = null;
            DbEntity entity = null;

            var layout = this.Database.Layouts[drawingPanel.LayoutID];
            if (layout == null)
            {
                return false;
            }

            // The window point is converted to paper coordinates. In model mode it becomes model
            // coordinates of the viewport below, so the stored select point is in model or paper
            // units depending on the mode.
            ValleLia.Math.Point pt = (ValleLia.Math.Point)drawingPanel.PointToPaper(point);

            if (GetSelectDrawingMode() == DrawingMode.Model)
            {
                viewport = layout.FindViewport((PointF)pt, true);
                if (viewport != null)
                {
                    pt = viewport.PointToModel(pt);
                }
                else
                {
                    return false;
                }
            }

            if (GetSelectDrawingMode() == DrawingMode.Model)
            {
                // The viewport-aware range is used in model mode. The first entry in items whose
                // drawn shape intersects the range wins, and items are tested before external
                // entries.
                var range = GetSearchRange(drawingPanel, point, viewport);

                foreach (var selectedEntity in items)
                {
                    var currEntity = selectedEntity.Entity;
                    var drawEntity = viewport.DrawEntities[currEntity.ID];
                    if (drawEntity != null && drawEntity.Intersects(range, drawingPanel.Scale))
                    {
                        entity = selectedEntity.Entity;
                        break;
                    }
                }

                if (entity == null)
                {
                    // For external entries the viewport's external entity sets are searched for
                    // one whose setting ID equals the entity's ExternalID. The range is shifted by
                    // that set's base point, transformed to paper and scaled by the viewport, so
                    // the test runs in the set's local coordinates. Example: a base paper point
                    // (10,5) moves a range at (12,7) to (2,2).
                    foreach (var selectedEntity in externalItems)
                    {
                        foreach (var item in viewport.ExternalDrawEntitiesList)
                        {
                            if (item.SettingItem.ID == selectedEntity.Entity.ExternalID)
                            {
                                var matrix = viewport.ToPaperMatrix;

                                var basePt = (item.SettingItem.BasePoint * matrix * viewport.Scale);

                                var basePaperPoint = (PointF)basePt;
                                var range2 = range;
                                range2.Offset(-basePaperPoint.X, -basePaperPoint.Y);

                                var drawEntity = item.DrawEntities[selectedEntity.Entity.ID];
                                if (drawEntity != null)
                                {
                                    if (drawEntity.Intersects(range2, drawingPanel.Scale))
                                    {
                                        entity = selectedEntity.Entity;
                                        // This break leaves only the inner loop, so the outer loop
                                        // goes on testing later external entries and a later hit
                                        // replaces this one.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // In paper mode the range comes from the base class without a viewport, and only
                // items are tested against the layout's drawn entities; external entries are not
                // tested.
                var range = SelectItem.GetSearchRange(drawingPanel, point);

                foreach (var selectedEntity in items)
                {
                    var currEntity = selectedEntity.Entity;
                    var drawEntity = layout.DrawEntities[currEntity.ID];
                    if (drawEntity!=null && drawEntity.Intersects(range, drawingPanel.Scale))
                    {
                        entity = selectedEntity.Entity;
                        break;
                    }
                }
            }

            if (entity == null)
            {
                return false;
            }
            SetTrackerParam(entity, layout, viewport, drawingPanel, pt);
            return true;
        }
        /// <summary>
        /// 現在のトラッカーの情報を更新します。
        /// </summary>
        private void SetTrackerParam(SelectedEntity selectedEntity)
        {
            if (selectedEntity != null)
            {
                SetTrackerParam(selectedEntity.Entity, selectedEntity.Layout, selectedEntity.Viewport, selectedEntity.DrawingPanel, selectedEntity.SelectPoint);
            }
            else
            {
                var selectPoint = ValleLia.Math.Point.Empty;
                SetTrackerParam(null, null, null, null, selectPoint);
            }
        }
        /// <summary>
        /// 現在のトラッカーの情報を更新します。
        /// </summary>
        private void SetTrackerParam(DbEntity entity, Layout layout, Viewport viewport, DrawingPanel drawingPanel, ValleLia.Math.Point point)
        {
            if (entity != null && IsModuleChild(entity))
            {
                entity = entity.GetModuleBaseEntity();
            }

            trackerParam.Entity = entity;
            trackerParam.Layout = layout;
            trackerParam.Viewport = viewport;
            trackerParam.DrawingPanel = drawingPanel;
            trackerParam.SelectPoint = point;

            OnChangedTrackerParam();
        }
        /// <summary>
        /// 干渉パネルを再表示、再描画の対象とします。
        /// </summary>
        private void OnUpdateInterferencePanel()
        {
            if (this.Command != null)
            {
                this.Command.OnUpdateInterferencePanel();
            }
        }
        /// <summary>
        /// マーカーパネル(配線配管)を再表示、再描画の対象とします。
        /// </summary>
        private void OnUpdateMarkerPanel()
        {
            if (this.Command != null)
            {
                this.Command.OnUpdateMarkerPanel();
            }
        }

        /// <summary>
        /// Comparison for sorting entries: ascending SelectNo first. Entries from the same kind of
        /// list then sort by Index, and a non-external entry sorts before an external one. Example:
        /// equal SelectNo, item1 non-external with Index 5 and item2 external with Index 0 gives
        /// -1, so item1 comes first.
        /// </summary>
        private int CompareSelectedEntityOrder(SelectEntity.SelectedEntityOrder item1, SelectEntity.SelectedEntityOrder item2)
        {
            var selNo1 = item1.SelectedEnt.SelectNo;
            var selNo2 = item2.SelectedEnt.SelectNo;
            if (selNo1 != selNo2)
            {
                return selNo1 - selNo2;
            }

            var item1IsExternal = item1.IsExternal;
            if (item1IsExternal == item2.IsExternal)
            {
                return item1.Index - item2.Index;
            }

            var order = -1;
            if (item1IsExternal)
            {
                order = -order;
            }
            return order;
        }

        /// <summary>
        /// Switching drawing mode is allowed only while the select mode is Auto.
        /// </summary>
        internal override bool IsEnableDrawingModeChange()
        {
            return (SelectMode == SelectModeFlags.Auto);
        }
    }
}
