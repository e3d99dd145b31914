/*
 * Runs an interactive command that builds a cloud mark entity from picked points, in one of three
 * shapes chosen by the panel's RadioType: a rectangle from two diagonal points, a band of set
 * width along a polyline, or a polygon. OnInitialize reads cmd[3] to decide whether the command
 * runs in marker mode. Marker mode adds a shape panel, uses its own layer key and takes a marker
 * ID from args[1]. Point events (move, leave, selection change, Enter) all feed SetEntity.
 * SetEntity creates the entity once, then rewrites its style and outline from the current points
 * on each call. The entity is then flushed or cancelled and the point selection is reset; in
 * marker mode a finished entity instead hands control to the marker edit command with its ID.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 雲マーク作成コマンド
    /// </summary>
    public class CloudMarkCreate : ValleLia.Commands.Command
    {
        /// <summary>
        /// 点指定
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// 雲マークデータ
        /// </summary>
        private ValleLia.Entities.General.CloudMark entity;
        /// <summary>
        /// 雲マークパネル
        /// </summary>
        private CloudMarkCreatePanel panel;
        /// <summary>
        /// マーカーコマンドのフラグ
        /// </summary>
        private bool isMarkerCommand = false;
        /// <summary>
        /// マーカーID(マーカーから呼ばれた場合にそのIDを保持する）
        /// </summary>
        private uint markerID;
        /// <summary>
        /// マーカー形状入力パネル
        /// </summary>
        private MarkerShapeCreatePanel markerShapeCreatePanel;
        /// <summary>
        /// 雲マークのレイヤー初期キー
        /// </summary>
        private const string LayerInitialKey = "図形\\雲マーク\\";
        /// <summary>
        /// マーカー用の雲マークのレイヤー初期キー
        /// </summary>
        private const string CloudMarkerLayerInitialKey = "図形\\図面マーカー\\図面マーカー(雲)";

        /// <summary>
        /// 雲マーク作成コマンドのコンストラクタ
        /// </summary>
        public CloudMarkCreate()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">コマンド引数</param>
        /// <param name="selectEntity">対象</param>
        /// <returns>成功したらtrue</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The incoming entity selection is cleared; the command works only from points picked
            // through selectPoint.
            selectEntity.Clear();

            this.panel = new CloudMarkCreatePanel();
            // The marker shape panel is created in both modes but added to the panel list only in
            // marker mode; SetEntity still reads IsVisibleMarkerNo from it either way.
            this.markerShapeCreatePanel = new MarkerShapeCreatePanel(MarkerShapeCreatePanel.ShapeTypes.Cloud);

            // Marker mode is chosen only when the command array has a fourth token equal to
            // "Marker"; shorter arrays fall through to the plain branch.
            if (cmd.Length >= 4 && cmd[3] == "Marker")
            {
                isMarkerCommand = true;
                // Marker mode uses the fixed marker layer key instead of LayerInitialKey; OnStart
                // passes the same key to SetLayerInitial, so the two branches must stay in step.
                AddLayerPanel(LayerPanelValueType.Figure2D, CloudMarkerLayerInitialKey);
                AddDesignPanel(DesignPanelValueType.Figure2D);
                this.AddPanel(panel, 20);
                this.AddHeightPanel("Figure2D");

                this.AddPanel(markerShapeCreatePanel, 20);

                // The marker ID is read from the second argument only when present; otherwise
                // markerID stays 0 and SetEntity attaches no marker link.
                if (args.Length >= 2)
                {
                    markerID = ValleLia.Math.StringConvert.ToUInt32(args[1]);
                }
            }
            else
            {
                AddLayerPanel(LayerPanelValueType.Figure2D, LayerInitialKey);
                AddDesignPanel(DesignPanelValueType.Figure2D);
                this.AddPanel(panel, 20);
                this.AddHeightPanel("Figure2D");
            }

            this.selectPoint = new SelectPoint();
            this.selectPoint.CheckLayerAndBaseFloor = true;

            return true;
        }

        /// <summary>
        /// コマンド開始
        /// </summary>
        public override void OnStart()
        {
            // Switching the cloud type on the panel now runs RadioChanged, which discards picked
            // points and any preview.
            this.panel.RadioChanged += new EventHandler(RadioChanged);
            this.SelectItem = this.selectPoint;
            // The message and the angle pitch both depend on panel.RadioType, so both are set from
            // its current value before the first point is picked.
            SetOperationMessage();
            SetReviseMode();

            if (isMarkerCommand)
            {
                // In marker mode the drawing mode is restored from a stored parameter (default
                // "Model") by issuing a mode-change command; OnEnd writes the mode in use back
                // under the same key.
                var drawingModeString = ValleLia.Application.Parameters.GetString("Cmd.Drawing.Marker.EditMarker.DrawingMode", "Model");
                ValleLia.Application.MainForm.OnCommand($"Doc.ModeChange|{drawingModeString}");
                SetLayerInitial(CloudMarkerLayerInitialKey);
            }
            else
            {
                SetLayerInitial(LayerInitialKey);
            }
        }

        /// <summary>
        /// コマンド終了
        /// </summary>
        public override void OnEnd()
        {
            this.selectPoint.Clear();

            if (isMarkerCommand)
            {
                ValleLia.Application.Parameters.SetValue("Cmd.Drawing.Marker.EditMarker.DrawingMode", this.DrawingMode.ToString());
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// モード変化
        /// </summary>
        public override void OnModeChanged()
        {
            // Points picked in the old mode are discarded, and any pending preview entity is
            // cancelled rather than flushed.
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            if (this.entity != null)
            {
                this.CancelUpdateEntities();
                this.entity = null;
                Invalidate();
            }
        }

        /// <summary>
        /// [Enter]キー
        /// </summary>
        public override void OnEnter()
        {
            // Enter with no picked points ends the command, except in marker mode while an entity
            // is still held, where it returns to marker editing for that entity's ID.
            if (this.selectPoint.Count == 0)
            {
                if (isMarkerCommand && entity != null)
                {
                    ValleLia.Application.MainForm.OnCommand($"Cmd.Drawing.Marker.EditMarker|{entity.ID.ToString()}|False");
                    GC.KeepAlive(this);
                    return;
                }

                CommandEnd();
                return;
            }

            // With two or more points the outline is rebuilt from the last picked point, without
            // the cursor, and flushed. With a single point nothing can be built, so the preview is
            // cancelled.
            if (this.selectPoint.Count >= 2)
            {
                SetEntity(null);
                this.FlushUpdateEntities();
            }
            else if (this.selectPoint.Count > 0)
            {
                this.CancelUpdateEntities();
            }

            // Every path that does not leave the command resets for the next cloud: points
            // cleared, base point reset, and the entity dropped so that SetEntity creates a new
            // one.
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            this.entity = null;
            Invalidate();
        }

        /// <summary>
        /// [Enter]キー状態
        /// </summary>
        /// <param name="status">状態</param>
        public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
        {
            // Enter is offered only while points are being picked and the count is 0 (ends the
            // command) or at least 2 (finishes the cloud); with exactly one point it is disabled,
            // which matches OnEnter's cancel-only case.
            status.Enabled = false;
            SelectPoint selectPoint = this.selectPoint;
            if (this.SelectItem == selectPoint)
            {
                if (selectPoint.Count == 0 || this.selectPoint.Count >= 2)
                {
                    status.Enabled = true;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// [BS]キー
        /// </summary>
        public override void OnBack()
        {
            // Backspace first undoes flushed clouds one at a time while FlushCount is positive.
            // Once none remain, it goes to marker editing with ID 0 in marker mode, or ends the
            // command otherwise.
            if (this.FlushCount > 0)
            {
                Undo();
                this.entity = null;
            }
            else if (isMarkerCommand)
            {
                ValleLia.Application.MainForm.OnCommand("Cmd.Drawing.Marker.EditMarker|0|True");
                GC.KeepAlive(this);
            }
            else
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// [BS]キー状態
        /// </summary>
        /// <param name="status">状態</param>
        public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテキストフォーム表示
        /// </summary>
        /// <param name="contextForm">コンテキストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets fresh panel instances copied from the command's panels through
            // InitContextPanel; the shape panel is added only in marker mode, as in OnInitialize.
            ContextPanel contextPanel = new ContextPanel();
            CloudMarkCreatePanel panel = new CloudMarkCreatePanel();
            panel.InitContextPanel(this.panel);
            contextPanel.AddControl(panel);
            this.AddHeightPanelToContextPanel(contextPanel);

            if (isMarkerCommand)
            {
                MarkerShapeCreatePanel shapeCreatePanel = new MarkerShapeCreatePanel(MarkerShapeCreatePanel.ShapeTypes.Cloud);
                shapeCreatePanel.InitContextPanel(markerShapeCreatePanel);
                contextPanel.AddControl(shapeCreatePanel);
            }

            contextForm.Panel = contextPanel;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// マウス移動
        /// </summary>
        /// <param name="tempItem">一時カーソル</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Once at least one point is picked, moving the cursor previews the outline with the
            // cursor as its last point; with no points there is nothing to draw.
            if (this.selectPoint.Count > 0)
            {
                SetEntity(tempItem);
                Invalidate();
            }
        }

        /// <summary>
        /// マウス離脱
        /// </summary>
        public override void OnLeavePoint()
        {
            if (selectPoint.Count > 0)
            {
                // When the cursor leaves, the preview is rebuilt from the picked points only.
                SetEntity(null);
                Invalidate();
            }
        }

        /// <summary>
        /// 選択点状態変化
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // An emptied selection cancels the preview entity and resets the base point.
            if (this.selectPoint.Count == 0)
            {
                if (this.entity != null)
                {
                    this.CancelUpdateEntities();
                    this.entity = null;
                    Invalidate();
                }
                this.selectPoint.SetBasePoint();
            }
            else
            {
                // Only the rectangle type (RadioType 0) finishes by itself, on its second point;
                // the band and polygon types keep collecting points until Enter.
                if (panel.RadioType == 0 && this.selectPoint.Count == 2)
                {
                    SetEntity(this.selectPoint[1]);
                    this.FlushUpdateEntities();

                    // マーカーコマンドの場合はマーカーに戻る
                    if (isMarkerCommand && entity != null)
                    {
                        // In marker mode the new entity's ID goes to the marker edit command, and
                        // the method returns early, skipping the reset and the message update.
                        ValleLia.Application.MainForm.OnCommand($"Cmd.Drawing.Marker.EditMarker|{entity.ID.ToString()}|False");
                        GC.KeepAlive(this);
                        return;
                    }

                    this.selectPoint.Clear();
                    this.selectPoint.SetBasePoint();
                    this.entity = null;
                    Invalidate();
                }
                else
                {
                    // Otherwise the preview is redrawn from the picked points, and the last picked
                    // point becomes the base point for the next input; after corners A and B are
                    // picked, B is the base.
                    SetEntity(null);
                    Invalidate();
                    var index = this.selectPoint.Count - 1;
                    var basePoint = this.selectPoint[index].Point;
                    this.selectPoint.SetBasePoint(basePoint);
                }
            }

            SetOperationMessage();
        }

        /// <summary>
        /// 雲の種類変化
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント引数</param>
        private void RadioChanged(object sender, System.EventArgs e)
        {
            // Changing the type discards the partial input, since the point count means something
            // different for each type (the rectangle finishes at two). The preview is cancelled
            // and the prompt and angle pitch are reloaded.
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            if (this.entity != null)
            {
                this.CancelUpdateEntities();
                this.entity = null;
                Invalidate();
            }
            SetOperationMessage();
            SetReviseMode();
        }

        /// <summary>
        /// 反転チェック
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント引数</param>
        private void ReverseChanged(object sender, System.EventArgs e)
        {
            // An existing preview is rebuilt from the picked points so that the new reverse
            // setting shows at once.
            if (this.entity != null)
            {
                if (this.selectPoint.Count > 0)
                {
                    SetEntity(null);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// 雲サイズ変化
        /// </summary>
        /// <param name="sender">イベント発生源</param>
        /// <param name="e">イベント引数</param>
        private void SizeChanged(object sender, System.EventArgs e)
        {
            // An existing preview is rebuilt from the picked points so that the new size shows at
            // once.
            if (this.entity != null)
            {
                if (this.selectPoint.Count > 0)
                {
                    SetEntity(null);
                    Invalidate();
                }
            }
        }
        
        /// <summary>
        /// 操作メッセージ設定
        /// </summary>
        private void SetOperationMessage()
        {
            // The rectangle prompt changes between first and second point depending on the count;
            // the other types keep one prompt throughout.
            if (panel.RadioType == 0)
            {
                if (this.selectPoint.Count == 1)
                {
                    OperationMessage = "雲の内側に長方形があると考えて､その対角点を２ヶ所､指定します。２点目を指定します";
                }
                else
                {
                    OperationMessage = "雲の内側に長方形があると考えて､その対角点を２ヶ所､指定します。１点目を指定します";
                }
            }
            else if (panel.RadioType == 1)
            {
                OperationMessage = "同じ幅の雲を連続線のように描きます。コーナーの位置を指定します";
            }
            else if (panel.RadioType == 2)
            {
                OperationMessage = "雲の内側に多角形があると考えて､その頂点を３ヶ所以上､指定します";
            }
        }

        /// <summary>
        /// 指定モード設定
        /// </summary>
        private void SetReviseMode()
        {
            // Each type gets its own AnglePitch string for the point panel; a RadioType outside 0
            // to 2 leaves the previous value in place.
            if (panel.RadioType == 0)
            {
                string sreviseMode;
                sreviseMode = "X,Y";
                this.selectPoint.Panel.AnglePitch = sreviseMode;
            }
            else if (panel.RadioType == 1)
            {
                string sreviseMode;
                sreviseMode = "45";
                this.selectPoint.Panel.AnglePitch = sreviseMode;
            }
            else if (panel.RadioType == 2)
            {
                string sreviseMode;
                sreviseMode = "15";
                this.selectPoint.Panel.AnglePitch = sreviseMode;
            }
            GC.KeepAlive(this);
        }
       
        /// <summary>
        /// エンテティ座標値設定
        /// </summary>
        /// <param name="tempItem">一時カーソル、Nullのとき選択点を使用</param>
        private void SetEntity(SelectedPoint tempItem)
        {
            // Nothing is built without a first point, since every shape starts from
            // selectPoint[0].
            if (this.selectPoint.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The entity is created once per cloud and reused by later calls, which only overwrite
            // its properties; callers set entity to null to start a new one.
            if (this.entity == null)
            {
                this.entity = (ValleLia.Entities.General.CloudMark)CreateEntity(typeof(ValleLia.Entities.General.CloudMark));

                // マーカーIDが設定されている場合はリンク情報にセットする。
                if (isMarkerCommand)
                {
                    // The marker link is added only when the entity is created, and only when the
                    // marker ID is non-zero and FindEntity returns an entity.
                    if (markerID != 0)
                    {
                        var marker = FindEntity(markerID);
                        if (marker != null)
                            this.entity.AddLinkageItem("Marker", marker, null, null);
                    }
                }
            }

            var sel = this.selectPoint[0];
            // sp is the point that ends the outline: the cursor during a preview, otherwise the
            // last picked point. Its base floor, viewport, layout, normal and vector drive all the
            // settings below.
            SelectedPoint sp;
            if (tempItem != null)
            {
                sp = tempItem;
            }
            else
            {
                sp = this.selectPoint[this.selectPoint.Count - 1];
            }

            //baseFloorを設定する
            string baseFloor = sp.BaseFloor;
            // ビューポート
            ValleLia.Drawing.Viewport viewport = sp.Viewport;
            //レイアウト
            ValleLia.Drawing.Layout layout = sp.Layout;
            // Mode, layer and pen settings are reapplied on every call, so a design panel change
            // reaches the preview on its next rebuild.
            entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode, baseFloor);
            // 線種レイヤーID設定
            this.entity.LayerID = GetLayerID();
            // 色番
            this.entity.PenColor = this.DesignPanel.Color;
            // 線幅
            this.entity.PenWidth = this.DesignPanel.Width;
            // 線種パターン
            this.entity.PenPattern = this.DesignPanel.Pattern;
            // 塗
            this.entity.Paint = this.DesignPanel.Paint;

            // normal and ex from sp define the working plane; m maps points into plane coordinates
            // and im maps them back.
            ValleLia.Math.Point normal = sp.Normal;
            ValleLia.Math.Point ex = sp.Vector;

            // マークサイズ
            var markSize = panel.MarkSize;
            // スケール
            double scaleValue = 1.0f;
            // The scale defaults to 1 and is replaced by the viewport's TransformScale when sp has
            // a viewport; it is passed to entity.Set together with the mark size.
            ValleLia.Drawing.Viewport v = sp.Viewport;
            if (v != null)
            {
                scaleValue = v.TransformScale;
            }

            // 点列作成
            ValleLia.Math.PointArray pts = new ValleLia.Math.PointArray();
            ValleLia.Math.Matrix m = ValleLia.Math.Matrix.ToPlane(normal, ex);
            ValleLia.Math.Matrix im = ValleLia.Math.Matrix.FromPlane(normal, ex);

            if (panel.RadioType == 0)
            {
                
                // Rectangle: the diagonal from the first point to sp is measured in plane
                // coordinates and split into an x edge vector and a y edge vector.
                bool isReverse = panel.IsReversed;
                ValleLia.Math.Point ps = this.selectPoint[0].Point;
                ValleLia.Math.Point p1 = sp.Point;
                ValleLia.Math.Point xp = p1 * m;
                ValleLia.Math.Point pp = ps * m;
                ValleLia.Math.Point xv = new ValleLia.Math.Point(xp.X - pp.X, 0.0, 0.0);
                ValleLia.Math.Point yv = new ValleLia.Math.Point(0.0, xp.Y - pp.Y, 0.0);

                // When the two components have opposite signs the order is flipped, so for a given
                // IsReversed the corners always run the same way round. In plane coordinates,
                // (0,0) to (4,3) gives (0,0),(0,3),(4,3),(4,0); (0,0) to (4,-3) flips to
                // (0,0),(4,0),(4,-3),(0,-3). Both are clockwise.
                if (xv.X > 0 && yv.Y < 0 ||
                    xv.X < 0 && yv.Y > 0)
                {
                    isReverse = !isReverse;
                }
                // The edge vectors are mapped back with im before they are added to ps, which is
                // in world coordinates.
                xv *= im;
                yv *= im;

                if (isReverse == true)
                {
                    pts.Add(ps);
                    pts.Add(ps + xv);
                    pts.Add(ps + xv + yv);
                    pts.Add(ps + yv);
                }
                else
                {
                    pts.Add(ps);
                    pts.Add(ps + yv);
                    pts.Add(ps + xv + yv);
                    pts.Add(ps + xv);
                }
            }
            else if (panel.RadioType == 1)
            {
                // 間隔
                double interval = panel.Breadth;

                // 座標点から2次元にして重複点閉じ点をとる
                ValleLia.Math.PointArray pts2d = new ValleLia.Math.PointArray();
                // Band: the picked points and the cursor are moved into plane coordinates,
                // flattened to the first point's Z, and cleared of near points before offsetting.
                for(int i = 0; i < this.selectPoint.Count; ++i)
                {
                    ValleLia.Math.Point p = this.selectPoint[i].Point;
                    pts2d.Add(p);
                }

                if(tempItem != null)
                {
                    pts2d.Add(tempItem.Point);
                }

                pts2d *= m;
                // 2次元化
                ValleLia.Math.Point bp = pts2d[0];
                pts2d.ZClear(bp.Z);
                pts2d.RemoveNearPoint(false);

                // outPts and ipts collect the two sides of the band; with fewer than two points
                // left after the near-point removal, the loop below never runs and the outline
                // stays empty.
                ValleLia.Math.PointArray outPts = new ValleLia.Math.PointArray();
                ValleLia.Math.PointArray ipts = new ValleLia.Math.PointArray();

                // 外形線と内形線の交点を求める
                ValleLia.Math.Line lnow = new ValleLia.Math.Line();
                ValleLia.Math.Line lprev = new ValleLia.Math.Line();
                // Each segment is shifted both ways by its Vertical() direction times Breadth. The
                // first segment adds the start points, each later segment adds the crossings of
                // its offset lines with the previous ones (lnow holds the previous outer line,
                // lprev the inner one), and the last adds the end points. For example, three
                // corners give three outer and three inner points.
                for (int i = 1; i < pts2d.Count; ++i)
                {
                    // 線分を求める 座標点→外形線の矩形→内線の矩形
                    ValleLia.Math.Point p1 = pts2d[i];
                    ValleLia.Math.Point p0 = pts2d[i - 1];
                    ValleLia.Math.Line l1 = new ValleLia.Math.Line(p0, p1);
                    ValleLia.Math.Point offset = ((l1.E - l1.S).Vertical()) * interval;

                    ValleLia.Math.Line oline = l1;
                    ValleLia.Math.Line iline = l1;

                    oline.S += offset;
                    oline.E += offset;
                    iline.S -= offset;
                    iline.E -= offset;

                    // 最初と最後線分 2点
                    if (i == 1)
                    {
                        outPts.Add(oline.S);
                        ipts.Add(iline.S);
                    }
                    // 続く　次の線分が無いときは終点を入れない
                    // 交点で折れ線の外形線と内形線を得る
                    else if (i > 1)
                    {
                        ValleLia.Math.Point oxp = new ValleLia.Math.Point();
                        ValleLia.Math.Point ixp = new ValleLia.Math.Point();
                        // A corner is added only when both crossings are found, so a failed
                        // crossing drops that corner from both sides together; each crossing takes
                        // its Z from the previous line.
                        if (lnow.GetCrossPointXY(oline.S, oline.E, ref oxp) && lprev.GetCrossPointXY(iline.S, iline.E, ref ixp))
                        {
                            oxp.Z = lnow.S.Z;
                            ixp.Z = lprev.S.Z;

                            outPts.Add(oxp);
                            ipts.Add(ixp);
                        }
                    }
                    
                    if(i == pts2d.Count -1)
                    {
                        outPts.Add(oline.E);
                        ipts.Add(iline.E);
                    }

                    lnow = oline;
                    lprev = iline;
                }

                // The inner side is reversed and appended after the outer side, so the points run
                // out along one edge and back along the other as a single closed outline.
                ipts.Reverse();

                pts.Add(outPts);
                pts.Add(ipts);

                pts *= im;
            }
            else if (panel.RadioType == 2)
            {
                // Polygon: all picked points plus the cursor, flattened in plane coordinates like
                // the band, mapped back, and reversed when IsReversed is set.
                int count = this.selectPoint.Count;
                for (int i = 0; i < count; ++i)
                {
                    ValleLia.Math.Point p = this.selectPoint[i].Point;
                    pts.Add(p);
                }
                if (tempItem != null)
                {
                    pts.Add(tempItem.Point);
                }
                pts *= m;
                ValleLia.Math.Point bp = pts[0];
                pts.ZClear(bp.Z);
                pts.RemoveNearPoint(true);
                pts *= im;
                if (panel.IsReversed == true)
                    pts.Reverse();
            }
            v = sp.Viewport;
            if (v != null)
            {
                // HeightFromZero takes the end point's Z only when the viewport enables point
                // height revision and the end point has a non-empty base floor.
                if (v.EnabledPointReviseHeight && !string.IsNullOrEmpty(sp.BaseFloor))
                {
                    this.entity.HeightFromZero = sp.Point.Z;
                }
            }
            // Every shape ends in this one Set call with the same plane, mark size and scale; only
            // the point list differs by type.
            entity.Set(normal, ex, markSize, scaleValue, pts);

            // Option
            if (this.markerShapeCreatePanel != null)
            {
                // markerShapeCreatePanel is created unconditionally in OnInitialize, so this copy
                // also runs outside marker mode.
                this.entity.IsVisibleMarkerNo = this.markerShapeCreatePanel.IsVisibleMarkerNo;
            }

            GC.KeepAlive(this);
        }
    }
}
