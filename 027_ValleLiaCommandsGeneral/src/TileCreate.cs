/*
 * Builds a tiled hatch entity from a closed region in two stages. First the region is given,
 * either as picked points (at least three) or as a sequence of picked lines. Then a base point
 * places the hatch. The mode panel's radio state decides which selector is active, and
 * OnRadioChanged clears every selector, list and preview at start, on each mode change and after
 * each hatch is committed. While the base point is being chosen, each cursor move rebuilds a
 * preview Hatch through SetEntity, and picking the point flushes that entity; throughout, a dashed
 * closed polyline outlines the region. The pen color, width and pattern numbers in the tile panel
 * follow the design panel when its values are nonzero and the layer pen otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities.General;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Primitives;
using System;
using System.Windows.Forms;
using Hatch = ValleLia.Entities.General.Hatch;
using Layer = ValleLia.Drawing.Layer;
using Layout = ValleLia.Drawing.Layout;
using Point = ValleLia.Math.Point;
using Polyline = ValleLia.Primitives.Polyline;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// Stages run from selectPoint or selectLine to selectBasePoint. SelectItem holds the active
    /// selector, and most handlers branch on it.
    /// </summary>
    public sealed class TileCreate : MultiPointsCommand
    {
        /// <summary>
        /// Holds the tile pattern, angle and frame settings that SetEntity reads. Its PanelChanged
        /// event refreshes the outline.
        /// </summary>
        private TileCreatePanel panel;
        private TileCreateModePanel panelMode;
        /// <summary>
        /// Holds the region vertices in point mode. Enter accepts them once there are more than
        /// two.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Holds the single point that places the hatch. In SetEntity it becomes the pattern base
        /// point.
        /// </summary>
        private SelectPoint selectBasePoint;

        /// <summary>
        /// Preview hatch built by SetEntity. It is set back to null whenever pending updates are
        /// cancelled, and it is flushed only when the base point is picked.
        /// </summary>
        private Hatch entity = null;
        /// <summary>
        /// Dashed closed outline of the current region, drawn in the rubber color set in
        /// OnInitialize.
        /// </summary>
        private RubberOfPrimitive rubberItem = null;
        private SelectLine selectLine;
        /// <summary>
        /// Lines picked so far in entity mode, in pick order. CreateMultiPoints turns them into the
        /// region outline, and Back removes the last one.
        /// </summary>
        private List<TagSelectedLine> selectedLineList;

        /// <summary>
        /// Layout and viewport of the most recently picked line. The viewport is used to redraw the
        /// outline in entity mode.
        /// </summary>
        private Layout tempLayout;
        private Viewport tempViewport;

        /// <summary>
        /// Entity and viewport of the first line picked in entity mode. SetEntity uses them to
        /// shift the hatch base point along the viewport normal and to copy the entity's BaseFloor.
        /// Both are cleared when the line list empties or the mode resets.
        /// </summary>
        private Entity firstSelectedEntity;
        private Viewport firstSelectedViewport;

        /// <summary>
        /// Layer key passed both to the layer panel and to SetLayerInitial at start.
        /// </summary>
        private const string LayerInitialKey = @"図形\2D図形\";

        public TileCreate()
        {
        }

        /// <summary>
        /// Redraws the outline after a tile panel edit. It does nothing when RepeatTemp() returns
        /// true.
        /// </summary>
        private void PanelChanged(Object sender, EventArgs e)
        {
            if (RepeatTemp())
            {
                return;
            }
            // In point mode OnMovePoint(null) redraws the outline from the fixed vertices only. In
            // entity mode the outline is rebuilt from the picked lines.
            if (SelectItem == selectPoint)
            {
                OnMovePoint(null);
            }
            else if (SelectItem == selectLine)
            {
                rubberItem.Clear();
                SetRubberItem(tempViewport);
            }
            Invalidate();
        }

        #region メソッド

        #region OnInitialize ～ OnEnd 内部コマンドの呼出時

        /// <summary>
        /// 初期化作業 (パネルの作成) を行います｡
        /// </summary>
        public override Boolean OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any preselection is discarded, so the region always comes from this command's own
            // selectors.
            selectEntity.Clear();

            // パネル作成
            panel = new TileCreatePanel();

            //パネルに情報を渡します
            panel.AllColors = Colors;
            panel.AllWidths = Widths;
            panel.AllPatterns = Patterns;

            panelMode = new TileCreateModePanel();

            // Panels are added in this order: layer, design, mode, tile, height.
            AddLayerPanel(LayerPanelValueType.DrawingLayer, LayerInitialKey);
            AddDesignPanel(DesignPanelValueType.All, true, true, true, false, true);
            AddPanel(panelMode, 20);
            AddPanel(panel, 20);
            AddHeightPanel("Figure2D");            
            panel.PanelChanged += new EventHandler(PanelChanged);

            selectPoint = new SelectPoint();
            // Only the vertex selector checks layer and base floor; the base point selector keeps
            // its defaults.
            selectPoint.CheckLayerAndBaseFloor = true;
            selectBasePoint = new SelectPoint();

            // 作図対象が選択要素の場合の登録要素用
            selectedLineList = new List<TagSelectedLine>();
            selectLine = new SelectLine();
            // Bezier curves can also be picked as region edges, and their flag is kept in each
            // TagSelectedLine.
            selectLine.SelectBezier = true;

            // カーソル追尾表示作成
            rubberItem = new RubberOfPrimitive();
            System.Drawing.Color c = ValleLia.Application.SystemColors.Rubber;
            rubberItem.SetFixColor(c);

            // A mode switch in the panel runs OnRadioChanged, which discards all picked points and
            // lines.
            panelMode.RadioChanged += new EventHandler(OnRadioChanged);

            // レイヤ情報からパネルの設定値を取得します
            Layer lay = Layers.FindLayer(GetLayerID());
            // Layer pen values are the fallback for any design value that is 0, and the layer
            // panel defaults are used when no layer is found. For example, design color 0 with
            // layer color 3 gives tile color 3, while design color 5 gives 5.
            Int16 color, width, pattern;
            if (lay != null)
            {
                color = lay.PenColor;
                width = lay.PenWidth;
                pattern = lay.PenPattern;
            }
            else
            {
                color = (Int16)LayerPanel.DefaultLayerPenColor;
                width = (Int16)LayerPanel.DefaultLayerPenWidth;
                pattern = (Int16)LayerPanel.DefaultLayerPenPattern;
            }
            if (DesignPanel.Color != 0)
            {
                panel.EntityColorNo = DesignPanel.Color;
            }
            else
            {
                panel.EntityColorNo = color;
            }
            if (DesignPanel.Width != 0)
            {
                panel.EntityWidthNo = DesignPanel.Width;
            }
            else
            {
                panel.EntityWidthNo = width;
            }
            if (DesignPanel.Pattern != 0)
            {
                panel.EntityPatternNo = DesignPanel.Pattern;
            }
            else
            {
                panel.EntityPatternNo = pattern;
            }

            return true;
        }

        /// <summary>
        /// 開始時の処理を行います｡
        /// </summary>
        public override void OnStart()
        {
            // The rubber item is registered first. OnRadioChanged then clears it and chooses the
            // starting selector from the mode panel.
            AddRubberItem(rubberItem);
            OnRadioChanged(this, null);
            SetLayerInitial(LayerInitialKey);
        }

        /// <summary>
        /// 終了時の処理を行います｡
        /// </summary>
        public override void OnEnd()
        {
            rubberItem.Clear();
            selectPoint.Clear();
        }
        #endregion

        #region OnModeChanged ～ OnEnter ステップ変更時
        /// <summary>
        /// A mode change restarts selection from scratch.
        /// </summary>
        public override void OnModeChanged()
        {
            OnRadioChanged(this, null);
        }

        /// <summary>
        /// Once the region is complete (more than two points, or at least one line), Enter moves to
        /// the base point stage. With nothing picked it ends the command. With one or two points it
        /// does nothing, which matches OnEnterStatus.
        /// </summary>
        public override void OnEnter()
        {
            if ((SelectItem == selectPoint && selectPoint.Count > 2)
                || (SelectItem == selectLine && selectedLineList.Count != 0))
            {
                if (SelectItem == selectPoint)
                {
                    // While the base point is chosen, the outline shows only the fixed vertices,
                    // with no cursor point.
                    SetRubberItem(null, false);
                }
                else
                {
                    SetRubberItem(tempViewport);
                }
                OperationMessage = "作図する基準位置を指定します。";
                SelectItem = selectBasePoint;
            }
            else if ((SelectItem == selectPoint && selectPoint.Count == 0)
                || (SelectItem == selectLine && selectedLineList.Count == 0))
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// In point mode Enter is offered only with 0 points (to finish) or more than 2 (to close
        /// the region). In entity mode it is always offered.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = false;
            if (SelectItem == selectPoint)
            {
                if (selectPoint.Count == 0 || selectPoint.Count > 2)
                {
                    status.Enabled = true;
                }
            }
            else if (SelectItem == selectLine)
            {
                status.Enabled = true;
            }
        }
        #endregion

        #region OnBack ～ OnBackStatus Backキー押下時
        /// <summary>
        /// Back steps backward through the stages. From the base point stage it returns to region
        /// selection. Otherwise it removes the last picked line, then undoes while FlushCount is
        /// positive, and finally ends the command.
        /// </summary>
        public override void OnBack()
        {
            if (SelectItem == selectBasePoint)
            {
                // Only the preview hatch is dropped; the picked region stays, so picking can
                // continue.
                CancelUpdateEntities();
                entity = null;
                // The selector to return to is inferred from which list holds the region, not read
                // from the mode panel.
                if (selectPoint.Count != 0)
                {
                    SelectItem = selectPoint;
                    OnMovePoint(null);
                }
                else if (selectedLineList.Count != 0)
                {
                    SelectItem = selectLine;
                }
                Invalidate();
            }
            else if (SelectItem == selectLine && selectedLineList.Count != 0)
            {
                Int32 last = selectedLineList.Count - 1;
                selectedLineList.RemoveAt(last);
                SetRubberItem(tempViewport);
                // Emptying the list also forgets the first-entity reference that SetEntity uses
                // for height.
                if (selectedLineList.Count == 0)
                {
                    firstSelectedEntity = null;
                    firstSelectedViewport = null;
                }
            }
            else if (FlushCount > 0)
            {
                Undo();
                entity = null;
            }
            else
            {
                CommandEnd();
            }
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
        #endregion

        #region OnShownContextForm Context表示時
        /// <summary>
        /// The context menu mirrors the mode radio buttons plus a copy of the tile panel. Both
        /// radio buttons share the SelectMode group and route to OnCheckedChangedSelectEntity.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            ContextPanel contextPanel = new ContextPanel();
            contextPanel.AddRadioButton(
                "座標指定", "SelectPoint", "SelectMode",
                    !panelMode.IsSelectEntity, OnCheckedChangedSelectEntity);
            contextPanel.AddRadioButton(
                "要素選択", "SelectEntity", "SelectMode",
                    panelMode.IsSelectEntity, OnCheckedChangedSelectEntity);
            contextPanel.AddSeparator();
            var tileCreatePanel = new TileCreatePanel();
            tileCreatePanel.InitContextPanel(panel);
            contextPanel.AddControl(tileCreatePanel);
            contextPanel.AddSeparator();
            AddHeightPanelToContextPanel(contextPanel);
            contextForm.Panel = contextPanel;
        }
        #endregion

        #region OnMovePoint ～ カーソル移動時
        /// <summary>
        /// In point mode, once one point exists, the outline follows the cursor as a would-be next
        /// vertex. In the base point stage the outline is drawn from the fixed points or lines, and
        /// SetEntity rebuilds the preview hatch at the cursor.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            if (SelectItem == selectPoint)
            {
                rubberItem.Clear();
                if (selectPoint.Count > 0)
                {
                    SetRubberItem(tempItem, true);
                }
            }
            else
            {
                if (selectPoint.Count > 0)
                {
                    SetRubberItem(tempItem, false);
                }
                else
                {
                    // Entity mode has no points, so the outline comes from the picked lines in the
                    // cursor's viewport.
                    SetRubberItem(tempItem.Viewport);
                }
                SetEntity(tempItem);
            }
        }

        /// <summary>
        /// When the cursor leaves, only the fixed parts remain. In point mode the outline is drawn
        /// from the vertices only if there are at least two. In the base point stage the preview
        /// hatch is cancelled.
        /// </summary>
        public override void OnLeavePoint()
        {
            if (SelectItem == selectPoint)
            {
                rubberItem.Clear();
                if (selectPoint.Count > 1)
                {
                    SetRubberItem(null, false);
                }
            }
            else
            {
                if (selectPoint.Count > 0)
                {
                    SetRubberItem(null, false);
                }
                else
                {
                    SetRubberItem(tempViewport);
                }
                CancelUpdateEntities();
                entity = null;
            }
        }
        #endregion

        #region OnSelectChangedPoint ～ 図形の選択時
        /// <summary>
        /// Picking the base point commits the hatch. OnRadioChanged then resets the state so
        /// another region can be drawn in the same mode.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (SelectItem == selectBasePoint)
            {
                if (selectBasePoint.Count > 0)
                {
                    SetEntity(selectBasePoint[0]);
                    FlushUpdateEntities();
                    // The warning follows the flush, so the hatch is committed even when it cannot
                    // be drawn.
                    if (!entity.CanDraw())
                    {
                        ValleLia.Application.Message.Error("線が多すぎるため網掛けを表現できません。枠線のみが表示されます。\n表示するためには網掛けの間隔を広くするか、領域を分割してください。");
                    }
                    OnRadioChanged(this, null);
                }
            }
            else if (SelectItem == selectPoint)
            {
                // The last vertex becomes the selector's base point for the next pick. With no
                // vertices, the base point is reset.
                if (selectPoint.Count > 0)
                {
                    Int32 last = selectPoint.Count - 1;
                    selectPoint.SetBasePoint(selectPoint[last].Point);
                }
                else
                {
                    selectPoint.SetBasePoint();
                }
            }
        }

        /// <summary>
        /// Each pick is handled as a single line: it is appended to selectedLineList, and
        /// selectLine is cleared so the next pick starts fresh. Only the first pick records
        /// firstSelectedEntity; if that entity is not an Entity, the field stays null and the next
        /// pick tries again.
        /// </summary>
        public override void OnSelectChangedLine()
        {
            if (selectLine.Count == 1)
            {
                TagSelectedLine tag = new TagSelectedLine(selectLine[0].Points, selectLine[0].SelectPoint, selectLine[0].Bezier);
                selectedLineList.Add(tag);
                tempLayout = selectLine[0].Layout;
                tempViewport = selectLine[0].Viewport;
                if (firstSelectedEntity == null)
                {
                    DbEntity dbEntity= selectLine[0].Entity;
                    firstSelectedEntity = dbEntity as Entity;
                    firstSelectedViewport = selectLine[0].Viewport;
                }
                CancelUpdateEntities();
                entity = null;
                SetRubberItem(tempViewport);
                selectLine.Clear();
            }
        }
        #endregion

        #region OnDesignChanged ～ パネルの手動での変更時
        /// <summary>
        /// Only a change flagged as Color refreshes the panel, but then all three numbers are
        /// recomputed with the same fallback as OnInitialize.
        /// </summary>
        public override void OnDesignChanged(DesignPanel.DesignItemType type)
        {
            if ((type & DesignPanel.DesignItemType.Color) != 0)
            {
                Layer lay = Layers.FindLayer(GetLayerID());
                Int16 color, width, pattern;
                if (lay != null)
                {
                    color = lay.PenColor;
                    width = lay.PenWidth;
                    pattern = lay.PenPattern;
                }
                else
                {
                    color = (Int16)LayerPanel.DefaultLayerPenColor;
                    width = (Int16)LayerPanel.DefaultLayerPenWidth;
                    pattern = (Int16)LayerPanel.DefaultLayerPenPattern;
                }
                if (DesignPanel.Color != 0)
                {
                    panel.EntityColorNo = DesignPanel.Color;
                }
                else
                {
                    panel.EntityColorNo = color;
                }
                if (DesignPanel.Width != 0)
                {
                    panel.EntityWidthNo = DesignPanel.Width;
                }
                else
                {
                    panel.EntityWidthNo = width;
                }
                if (DesignPanel.Pattern != 0)
                {
                    panel.EntityPatternNo = DesignPanel.Pattern;
                }
                else
                {
                    panel.EntityPatternNo = pattern;
                }
            }
        }
        #endregion

        /// <summary>
        /// A new layer updates only the numbers whose design value is 0, so nonzero design choices
        /// survive a layer switch.
        /// </summary>
        public override void OnLayerChanged()
        {
            if (DesignPanel != null)
            {
                Layer lay = Layers.FindLayer(GetLayerID());
                Int16 color, width, pattern;
                if (lay != null)
                {
                    color = lay.PenColor;
                    width = lay.PenWidth;
                    pattern = lay.PenPattern;
                }
                else
                {
                    color = (Int16)LayerPanel.DefaultLayerPenColor;
                    width = (Int16)LayerPanel.DefaultLayerPenWidth;
                    pattern = (Int16)LayerPanel.DefaultLayerPenPattern;
                }
                if (DesignPanel.Color == 0)
                {
                    panel.EntityColorNo = color;
                }
                if (DesignPanel.Width == 0)
                {
                    panel.EntityWidthNo = width;
                }
                if (DesignPanel.Pattern == 0)
                {
                    panel.EntityPatternNo = pattern;
                }
            }
        }

        #region 追加メソッド

        /// <summary>
        /// 追跡表示線を登録します｡
        /// (領域を図示する線)
        /// </summary>
        /// <param name="viewport">最終図形のパース枠</param>
        public void SetRubberItem(Viewport viewport)
        {
            // Builds the entity-mode outline from the picked lines. If there are fewer than two
            // points, the outline stays cleared.
            rubberItem.Clear();
            PointArray array = CreateMultiPoints(selectedLineList, viewport);
            if (array.Count < 2)
            {
                return;
            }

            //カーソルに追跡表示する直線をレイヤに登録します。
            Polyline line = new Polyline();
            // The outline uses fixed pen values, whatever the panels say.
            line.PenColor = 7;
            line.PenPattern = 2;
            line.PenWidth = 1;
            line.Paint = PaintFlags.Rubber;
            line.Closed = true;
            line.Points.Add(array);
            rubberItem.Add(line);
            // An outline in a viewport uses layout ID 0 plus the viewport name; otherwise it uses
            // the current layout.
            if (viewport != null)
            {
                rubberItem.LayoutID = 0;
                rubberItem.ViewportName = viewport.Name;
            }
            else
            {
                rubberItem.LayoutID = CurrentLayoutID;
            }
            rubberItem.Visible = true;
        }

        /// <summary>
        /// 追跡表示線を登録します｡
        /// (領域を図示する線)
        /// </summary>
        public void SetRubberItem(SelectedPoint tempPoint, Boolean addTemp)
        {
            rubberItem.Clear();
            SelectedPoint p;
            // If tempPoint is null, the plane comes from the last vertex and no cursor point is
            // appended, whatever addTemp says.
            if (selectPoint.Count == 0)
            {
                return;
            }
            else if (tempPoint != null)
            {
                p = tempPoint;
            }
            else
            {
                Int32 last = selectPoint.Count - 1;
                p = selectPoint[last];
            }
            // The vertices are moved into the plane given by p's normal and vector, their Z is
            // cleared to the first vertex's Z, near points are removed, and the points are moved
            // back, so the outline lies in that plane.
            Point nv = p.Normal;
            Point bv = p.Vector;
            Matrix m1 = Matrix.ToPlane(nv, bv);
            Matrix m2 = Matrix.FromPlane(nv, bv);

            // 平面に変換
            PointArray array = new PointArray();
            for (Int32 i = 0; i < selectPoint.Count; i++)
            {
                array.Add(selectPoint[i].Point);
            }
            if (addTemp && tempPoint != null)
            {
                array.Add(tempPoint.Point);
            }
            array *= m1;
            array.ZClear(array[0].Z);

            //平面変換により、ほとんど近くにある点が残るため、もう一回近くの点を削除します
            array.RemoveNearPoint(true);
            //作図平面に変換
            array *= m2;

            // Near-point removal can leave fewer than two points, in which case nothing is drawn.
            if (array.Count < 2)
            {
                return;
            }

            //カーソルに追跡表示する直線をレイヤに登録します。
            Polyline line = new Polyline();
            line.PenColor = 7;
            line.PenPattern = 2;
            line.PenWidth = 1;
            line.Paint = PaintFlags.Rubber;
            line.Closed = true;
            line.Points.Add(array);
            rubberItem.Add(line);
            // The layout choice matches the viewport overload, except that the layout comes from p
            // rather than the current one.
            if (p.Viewport != null)
            {
                rubberItem.LayoutID = 0;
                rubberItem.ViewportName = p.Viewport.Name;
            }
            else
            {
                rubberItem.LayoutID = p.Layout.ID;
            }
            rubberItem.Visible = true;
        }

        /// <summary>
        /// 図形要素を作成します｡
        /// </summary>
        public void SetEntity(SelectedPoint tempPoint)
        {
            // Any earlier preview is cancelled first, so each call leaves at most one pending
            // hatch.
            CancelUpdateEntities();
            entity = null;

            if (tempPoint == null)
            {
                return;
            }

            // A hatch needs a region: at least three points or at least one picked line.
            if (selectedLineList.Count == 0 && selectPoint.Count < 3)
            {
                return;
            }

            // 網掛け図形要素を作成
            PointArray array;
            // Points take priority. Only when there are none is the region built from the lines in
            // the cursor's viewport.
            if (selectPoint.Count > 0)
            {
                array = new PointArray();
                for (Int32 i = 0; i < selectPoint.Count; i++)
                {
                    array.Add(selectPoint[i].Point);
                }
            }
            else
            {
                array = CreateMultiPoints(selectedLineList, tempPoint.Viewport);
            }
            entity = (Hatch)CreateEntity(typeof(Hatch));
            entity.SetCommonMode(tempPoint.Layout, tempPoint.Viewport,
                                DesignPanel.ModelMode, tempPoint.BaseFloor);
            entity.LayerID = GetLayerID();
            // Pen values come straight from the design panel, including 0.
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            // The region centre becomes the hatch base point, while the cursor point anchors the
            // pattern.
            entity.BasePoint = array.CenterPoint;
            entity.Normal = tempPoint.Normal;
            entity.Vector = tempPoint.Vector;
            entity.SetVertices(array);
            entity.PatternBasePoint = tempPoint.Point;
            entity.PatternAngle = panel.Angle;
            entity.FixedPattern = panel.FixedPattern;

            entity.FrameDisplay = panel.FrameDisplay;
            entity.FrameColor = panel.FrameColorNo;
            entity.FrameWidth = panel.FrameWidthNo;
            entity.FramePattern = panel.FramePatternNo;

            TilePatternInfo pinfo = panel.PatternInfo;

            entity.PatternCode = pinfo.Code;
            entity.HatchName = pinfo.Name;

            entity.SetPatternParameters(pinfo.Paramerters);

            // Each tile part becomes one pattern family. Lengths at odd indexes are negated, so
            // [5, 2, 1, 2] is passed as [5, -2, 1, -2], and a part with fewer than two lengths
            // gets an empty array.
            for (Int32 i = 0; i < pinfo.Parts.Count; i++)
            {
                TilePartInfo pi = pinfo.Parts[i];
                if (pi.Patterns.Count >= 2)
                {
                    double[] pat = new double[pi.Patterns.Count];
                    for (Int32 j = 0; j < pi.Patterns.Count; j++)
                    {
                        if ((j % 2) == 0)
                        {
                            pat[j] = pi.Patterns[j];
                        }
                        else
                        {
                            pat[j] = -pi.Patterns[j];
                        }
                    }
                    entity.AddPattern(pi.Angle, pi.Offset, pi.Pitch, pat);
                }
                else
                {
                    double[] nop = new double[0];
                    entity.AddPattern(pi.Angle, pi.Offset, pi.Pitch, nop);
                }
            }

            // If the viewport revises point height and the base floor is non-empty, the cursor Z
            // becomes the height. Otherwise, in entity mode, the base point moves along the first
            // viewport's normal by d. Point.Valvavan computes d from the offset to the first
            // entity's base point, and that entity's BaseFloor is copied.
            if (tempPoint.Viewport != null
                    && tempPoint.Viewport.EnabledPointReviseHeight == true
                    && String.IsNullOrEmpty(tempPoint.BaseFloor) == false)
            {
                entity.HeightFromZero = tempPoint.Point.Z;
            }
            else if (firstSelectedEntity != null)
            {
                Viewport v = firstSelectedViewport;
                if (v != null)
                {
                    Point np = v.Normal;
                    Point bp = entity.BasePoint;
                    double d = Point.Valvavan(firstSelectedEntity.BasePoint - bp, np);
                    Point p = firstSelectedViewport.Normal * d;
                    Point basePoint = entity.BasePoint + p;
                    entity.BasePoint = basePoint;
                    entity.BaseFloor = firstSelectedEntity.BaseFloor;
                }
            }

            // This runs last, after the base point may have been moved above.
            entity.AdjustPatternBasePoint();
        }
        #endregion
        #endregion

        /// <summary>
        /// 選択方法のラジオボタンの操作でイベントが実行された場合の､
        /// コマンドの現状態初期化処理を行います｡
        /// </summary>
        private void OnRadioChanged(Object sender, EventArgs e)
        {
            // This reset is shared by start, mode change and each committed hatch. It clears the
            // preview, all selections and their base points, the picked lines, the outline and the
            // first-entity references before choosing the selector.
            CancelUpdateEntities();
            entity = null;

            selectLine.Clear();
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            selectBasePoint.Clear();
            selectBasePoint.SetBasePoint();
            selectedLineList.Clear();
            rubberItem.Clear();
            firstSelectedEntity = null;
            firstSelectedViewport = null;

            Invalidate();
            if (panelMode.IsSelectEntity) // 選択要素
            {
                SelectItem = selectLine;
                OperationMessage = "領域となる要素を順に選択して､右クリックの｢確定(Enter)｣を選択します。";
            }
            else
            {
                SelectItem = selectPoint;
                OperationMessage = "作図する領域を指定します。";
            }
        }
        /// <summary>
        /// コンテキストのラジオボタンをクリック処理します
        /// </summary>
        private void OnCheckedChangedSelectEntity(Object sender, EventArgs e)
        {
            // Sets panelMode.IsSelectEntity from whichever context radio button changed, and the
            // mode panel's own event then triggers the reset. Both buttons fire on a switch and
            // compute the same value. A sender that is not a RadioButton is ignored.
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                if (rb.Name == "SelectPoint")
                {
                    panelMode.IsSelectEntity = !rb.Checked;
                }
                else if (rb.Name == "SelectEntity")
                {
                    panelMode.IsSelectEntity = rb.Checked;
                }
            }
        }
    }
}
