/*
 * Creates a circle entity in one of four input modes chosen by panel.RadioType: 0 takes a center
 * and a point on the circumference; 1 takes a center and uses the panel radius; 2 takes the two
 * ends of a diameter; 3 takes two points the circle passes through, then a third point that picks
 * which side the circle lies on. OnInitialize builds the panel, the point selection and the
 * rubber, and OnStart wires them into the command. After that, OnMovePoint previews a circle from
 * the moving cursor, and OnSelectChangedPoint commits once the mode's point count is reached. A
 * commit validates with CheckParameters, then flushes or cancels, and resets the selection. The
 * entity field holds the one pending circle shared by preview and commit. In mode 3, point revise
 * and search are switched off temporarily, and every reset path (end, mode change, radio change,
 * next pick) restores them through the restore fields.
 */
using System;
using System.Collections.Specialized;

using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// Keeps at most one pending circle entity. All four modes share the same selection list and
    /// entity, so each reset path has to clear both.
    /// </summary>
    public class CircleCreate : Command
    {
        /// <summary>
        /// Points fixed so far by clicks. Its Count tells each mode which step it is on; for
        /// example, mode 3 commits only at Count 3.
        /// </summary>
        private SelectPoint selectPoint;    //選択点情報
        /// <summary>
        /// Temporary preview primitives. They are cleared at the start of every OnMovePoint, and
        /// only mode 3 adds to them.
        /// </summary>
        private RubberOfPrimitive rubberItem;   //ラバー情報
        /// <summary>
        /// Supplies RadioType (0 to 3) and Radius. Both are read again on every move and every
        /// commit, so panel edits take effect immediately.
        /// </summary>
        private CircleCreatePanel panel;    //コマンドパネル
        /// <summary>
        /// Circle being previewed, or null when nothing is pending. The Set helpers create it on
        /// first use, and every commit or cancel path sets it back to null.
        /// </summary>
        private Entities.General.Circle entity; //Entityオブジェクト
        /// <summary>
        /// True while mode 3 has switched off Revise and Search on selectPoint.Panel. It marks
        /// reviseBackup and searchBackup as holding values that must be written back.
        /// </summary>
        private bool restoreRevise; //点検索条件復元
        /// <summary>
        /// Revise value saved before mode 3 turned it off. It is written back only while
        /// restoreRevise is true.
        /// </summary>
        private bool reviseBackup;  //点の修正復元情報
        /// <summary>
        /// Search value saved together with reviseBackup, under the same restoreRevise rule.
        /// </summary>
        private bool searchBackup;  //点の検索復元情報

        /// <summary>
        /// The same key goes to AddLayerPanel and SetLayerInitial, so the layer panel and the
        /// initial layer setting refer to one entry.
        /// </summary>
        private const String LayerInitialKey = "図形\\2D図形\\";  //レイヤ初期化キー

        //コンストラクタ
        public CircleCreate()
        {
        }

        //コマンド初期化
        public override bool OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
        {
            // The incoming selection is emptied before any panel or point state is built.
            selectEntity.Clear();
            panel = new CircleCreatePanel();
            panel.Show = false;

            //レイヤパンネル
            AddLayerPanel(LayerPanelValueType.Edit, LayerInitialKey);
            //図面パンネル
            AddDesignPanel(DesignPanelValueType.PenColor);
            //コマンドパンネル
            AddPanel(panel, 20);
            //高さ変更パネル
            AddHeightPanel("Figure2D");

            //選択点初期化
            selectPoint = new SelectPoint();
            selectPoint.CheckLayerAndBaseFloor = true;
            //ラバー点初期化
            rubberItem = new RubberOfPrimitive();
            return true;
        }

        //コマンド開始通知
        public override void OnStart()
        {
            // Subscribed here because panel is created in OnInitialize. From now on, each radio
            // change resets the circle in progress.
            panel.RadioChanged += new EventHandler(this.RadioChanged);
            //操作説明メッセージ
            SetOperationMessage();

            //選択情報(共通部品のモード・レイヤ・線色・線種)
            SelectItem = selectPoint;
            //ラバー点追加
            AddRubberItem(rubberItem);
            //レイヤ設定
            SetLayerInitial(LayerInitialKey);
        }

        //コマンド終了通知
        public override void OnEnd()
        {
            // If the command ends midway through mode 3, this puts Revise and Search back so the
            // shared point panel is not left with them switched off.
            RestoreReviseSettings();
            selectPoint.Clear();

            // GC.KeepAlive only keeps this command reachable up to this call and has no other
            // effect; the same call closes several methods below.
            GC.KeepAlive(this);
        }

        //共通部品変更通知
        public override void OnModeChanged()
        {
            // Any change reported here discards progress: revise settings are restored, points are
            // cleared, and the base point is reset to its no-argument form.
            RestoreReviseSettings();
            selectPoint.Clear();
            selectPoint.SetBasePoint();

            rubberItem.Clear();
            // Only a pending preview needs CancelUpdateEntities and a redraw. With entity null
            // there is nothing to drop.
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                base.Invalidate();
            }
        }

        //確定処理
        public override void OnEnter()
        {
            // Enter ends the command only when no point of the current circle has been picked.
            // With partial input, Enter does nothing.
            if (SelectItem == selectPoint)
            {
                if (selectPoint.Count == 0)
                {
                    CommandEnd();
                }
            }
        }

        //確定処理の状態通知
        public override void OnEnterStatus(CommandStatus status)
        {
            // Mirrors OnEnter: Enter is enabled exactly when it would end the command, that is,
            // with point selection active and zero points picked.
            status.Enabled = false;
            if (SelectItem == selectPoint && selectPoint.Count == 0)
            {
                status.Enabled = true;
            }

            GC.KeepAlive(this);
        }

        //戻る処理
        public override void OnBack()
        {
            // While FlushCount is positive, Back calls Undo and drops the pending entity. At zero
            // it ends the command instead.
            if (FlushCount > 0)
            {
                Undo();
                entity = null;
            }
            else
            {
                CommandEnd();
            }
        }

        //戻る処理の状態通知
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always enabled, because OnBack either undoes or ends the command.
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        //更新処理(移動点取込・ラバー描画)
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Rubber is rebuilt from scratch on every move, so an early return below leaves it
            // empty.
            rubberItem.Clear();

            // Each mode previews only when the cursor is the last missing input. Modes 0 and 2
            // need one fixed point, mode 1 needs none, and mode 3 previews with one or two.
            switch (panel.RadioType)
            {
                case 0:
                    if (selectPoint.Count == 1)
                    {
                        SetEntityTwoPoint(selectPoint[0], tempItem);
                        Invalidate();
                    }
                    break;
                case 1:
                    if (selectPoint.Count == 0)
                    {
                        SetEntityOnePoint(tempItem);
                        Invalidate();
                    }
                    break;
                case 2:
                    if (selectPoint.Count == 1)
                    {
                        SetEntityPassPoint(selectPoint[0], tempItem);
                        Invalidate();
                    }
                    break;
                case 3:
                    // With one fixed point, mode 3 previews the chord and a circle through the
                    // cursor. With two, it previews both candidate circles.
                    if (selectPoint.Count >= 1)
                    {
                        rubberItem.Visible = true;
                        Viewport vp;
                        // In model mode the rubber is tagged with a viewport. That viewport comes
                        // from the second fixed point when one exists, otherwise from the cursor.
                        if (DrawingMode == DrawingMode.Model)
                        {
                            if (selectPoint.Count == 2)
                            {
                                vp = selectPoint[1].Viewport;
                            }
                            else
                            {
                                vp = tempItem.Viewport;
                            }

                            // Model-mode rubber uses layout ID 0; layout mode below takes the
                            // cursor's layout ID instead.
                            rubberItem.LayoutID = 0;

                            // 2D mode needs no viewport name. In 3D mode, points on the common top
                            // plane share one fixed name. Otherwise the cursor must be in the
                            // reference viewport.
                            if (DesignPanel.ModelMode == ModelMode.Mode2D)
                            {
                                rubberItem.ViewportName = null;
                            }
                            else if (DesignPanel.ModelMode == ModelMode.Mode3D
                                && vp.CommonTopPlane && tempItem.Viewport.CommonTopPlane)
                            {
                                rubberItem.ViewportName = "#####_CommonTopPlane_$$$$$";
                            }
                            else if (tempItem.Viewport.ID == vp.ID)
                            {
                                rubberItem.ViewportName = vp.Name;
                            }
                            else
                            {
                                // Cursor and reference are in different viewports, so no rubber is
                                // added for this move.
                                GC.KeepAlive(this);
                                return;
                            }
                        }
                        else
                        {
                            // In layout drawing mode the rubber follows the cursor's layout and
                            // carries no viewport name.
                            rubberItem.LayoutID = tempItem.Layout.ID;
                            rubberItem.ViewportName = null;
                        }

                        // The first fixed point is always marked. Every rubber helper here gets a
                        // null viewport, so coordinates are used unconverted.
                        AddRubberPoint(null, selectPoint[0].Point);
                        if (selectPoint.Count == 2)
                        {
                            // Both circles of panel radius through the two points are built; the
                            // reverse flag gives the mirror image across the chord.
                            Circle circle1 = GetCircleByPassPoint(selectPoint[0], selectPoint[1], false);
                            Circle circle2 = GetCircleByPassPoint(selectPoint[0], selectPoint[1], true);

                            // The circle nearer to the cursor becomes the entity and the other is
                            // drawn as rubber. For example, a cursor 0.2 from circle1 and 1.5 from
                            // circle2 chooses circle1. A tie also goes to circle1.
                            Point pjPoint1 = circle1.Project(tempItem.Point);
                            double dist1 = pjPoint1.Distance(tempItem.Point);

                            Point pjPoint2 = circle2.Project(tempItem.Point);
                            double dist2 = pjPoint2.Distance(tempItem.Point);

                            AddRubberPoint(null, selectPoint[1].Point);
                            AddRubberLine(null, selectPoint[0].Point, selectPoint[1].Point);
                            if (dist1 <= dist2)
                            {
                                AddRubberCircle(null, circle2);
                                SetEntity(tempItem, circle1);
                            }
                            else
                            {
                                AddRubberCircle(null, circle1);
                                SetEntity(tempItem, circle2);
                            }
                            if (entity != null)
                            {
                                // While previewing, the entity's pen color is overridden with the
                                // rubber's value. On commit, SetEntity is called again and resets
                                // PenColor from DesignPanel.
                                entity.PenColor = 1003;
                            }
                        }
                        else
                        {
                            // With one fixed point, the cursor acts as the second pass point, and
                            // the non-reversed circle is shown as the entity.
                            AddRubberLine(null, selectPoint[0].Point, tempItem.Point);
                            Circle circle = GetCircleByPassPoint(selectPoint[0], tempItem, false);
                            SetEntity(tempItem, circle);
                        }
                    }
                    break;
            }
        }

        //更新取消通知
        public override void OnLeavePoint()
        {
            // Clears the rubber and cancels any pending preview, but keeps the points already
            // picked.
            rubberItem.Clear();

            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                base.Invalidate();
            }
        }

        //決定点取込通知
        public override void OnSelectChangedPoint()
        {
            // Runs after the picked points change. Each case commits when its mode's count is
            // reached; otherwise it sets the base point for the next pick.
            StringCollection messages;
            switch (panel.RadioType)
            {
                case 0:
                    // The same helper as the preview builds the final entity, so the circle that
                    // is checked matches the last preview.
                    if (selectPoint.Count == 2)
                    {
                        SetEntityTwoPoint(selectPoint[0], selectPoint[1]);
                        messages = new StringCollection();
                        // CheckParameters collects messages. A valid circle is flushed, while an
                        // invalid one is cancelled and its messages are shown. In both cases the
                        // entity and points are reset for the next circle.
                        if (entity.CheckParameters(messages))
                        {
                            FlushUpdateEntities();
                        }
                        else
                        {
                            Message.Error(messages);
                            CancelUpdateEntities();
                        }
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    else if (selectPoint.Count == 1)
                    {
                        // The first fixed point becomes the base point. When nothing is fixed, the
                        // no-argument SetBasePoint is used instead.
                        Point basePoint = selectPoint[0].Point;
                        selectPoint.SetBasePoint(basePoint);
                    }
                    else
                    {
                        // Count 0 here, so any leftover preview entity is cancelled and the view
                        // redrawn.
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                            base.Invalidate();
                        }
                        selectPoint.SetBasePoint();
                    }
                    break;
                case 1:
                    // Mode 1 commits on the first click, taking the radius from the panel. It uses
                    // the same check, flush or cancel, and reset steps as mode 0.
                    if (selectPoint.Count == 1)
                    {
                        SetEntityOnePoint(selectPoint[0]);
                        messages = new StringCollection();
                        if (entity.CheckParameters(messages))
                        {
                            FlushUpdateEntities();
                        }
                        else
                        {
                            Message.Error(messages);
                            CancelUpdateEntities();
                        }
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    break;
                case 2:
                    // Mode 2 follows the same steps as mode 0, but its two points are the ends of
                    // a diameter.
                    if (selectPoint.Count == 2)
                    {
                        SetEntityPassPoint(selectPoint[0], selectPoint[1]);
                        messages = new StringCollection();
                        if (entity.CheckParameters(messages))
                        {
                            FlushUpdateEntities();
                        }
                        else
                        {
                            Message.Error(messages);
                            CancelUpdateEntities();
                        }
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    else if (selectPoint.Count == 1)
                    {
                        Point basePoint = selectPoint[0].Point;
                        selectPoint.SetBasePoint(basePoint);
                    }
                    else
                    {
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                            base.Invalidate();
                        }
                        selectPoint.SetBasePoint();
                    }
                    break;
                case 3:
                    // A Revise/Search switch-off from the two-point step is undone at the next
                    // change. It therefore lasts only for the side pick.
                    if(restoreRevise)
                    {
                        restoreRevise = false;
                        selectPoint.Panel.Revise = reviseBackup;
                        selectPoint.Panel.Search = searchBackup;
                    }
                    if (selectPoint.Count == 3)
                    {
                        // The third point must share the second's plane. In 3D, a second point on
                        // the common top plane needs a third one on it. In viewport mode, both
                        // must be in the same viewport. Otherwise the third point is removed and
                        // the method returns without refreshing the message. The restore above has
                        // already run, so a retry is picked with Revise and Search back on.
                        if(DrawingMode == DrawingMode.Model)
                        {
                            if(DesignPanel.ModelMode == ModelMode.Mode3D)
                            {
                                if(selectPoint[1].Viewport.CommonTopPlane && !selectPoint[2].Viewport.CommonTopPlane)
                                {
                                    selectPoint.Back();
                                    return;
                                }
                            }
                            else if(DesignPanel.ModelMode == ModelMode.ModeViewport)
                            {
                                Viewport baseVport = selectPoint[2].Viewport;
                                if(selectPoint[1].Viewport.ID != baseVport.ID)
                                {
                                    selectPoint.Back();
                                    return;
                                }
                            }
                        }

                        // Uses the same nearest-circle rule as the preview, with the third point
                        // as the cursor, so the committed circle matches the last preview.
                        Circle circle1 = GetCircleByPassPoint(selectPoint[0], selectPoint[1], false);
                        Circle circle2 = GetCircleByPassPoint(selectPoint[0], selectPoint[1], true);

                        double dist1 = circle1.Project(selectPoint[2].Point).Distance(selectPoint[2].Point);
                        double dist2 = circle2.Project(selectPoint[2].Point).Distance(selectPoint[2].Point);

                        if (dist1 <= dist2)
                        {
                            SetEntity(selectPoint[2], circle1);
                        }
                        else
                        {
                            SetEntity(selectPoint[2], circle2);
                        }
                        messages = new StringCollection();
                        if (entity.CheckParameters(messages))
                        {
                            FlushUpdateEntities();
                        }
                        else
                        {
                            Message.Error(messages);
                            CancelUpdateEntities();
                        }
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                        // Rubber is cleared here too, because the chord line and outline drawn in
                        // mode 3 would otherwise remain.
                        rubberItem.Clear();
                    }
                    else if (selectPoint.Count == 2)
                    {
                        // Two points fit on a circle of radius r only when they are at most 2r
                        // apart. For example, with radius 5, points 10 apart are accepted (a
                        // diameter) and points 10.5 apart are rejected.
                        double dist = selectPoint[0].Point.Distance(selectPoint[1].Point);
                        if (dist <= panel.Radius * 2)
                        {
                            // For the side pick, Revise and Search are saved and then switched
                            // off; restoreRevise marks them for restoring.
                            restoreRevise = true;
                            reviseBackup = selectPoint.Panel.Revise;
                            searchBackup = selectPoint.Panel.Search;
                            selectPoint.Panel.Revise = false;
                            selectPoint.Panel.Search = false;
                        }
                        else
                        {
                            // The points are too far apart, so both are discarded and mode 3
                            // starts over from its first point.
                            Message.Error("２点の距離が直径を超えています");
                            if (entity != null)
                            {
                                CancelUpdateEntities();
                                entity = null;
                            }
                            selectPoint.Clear();
                        }
                        // Runs in both branches. The no-argument form is used because the side
                        // pick needs no base point.
                        selectPoint.SetBasePoint();
                    }
                    else if (selectPoint.Count == 1)
                    {
                        Point basePoint = selectPoint[0].Point;
                        selectPoint.SetBasePoint(basePoint);
                    }
                    else
                    {
                        selectPoint.SetBasePoint();
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                        }
                    }
                    break;
            }
            // The message depends on mode and count, so it is refreshed after every change. The
            // two early returns above skip this refresh.
            SetOperationMessage();
        }

        //詳細設定画面の表示開始通知
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // A fresh panel is filled from the live one through InitContextPanel. The local
            // variable hides the field, so this.panel is the source.
            ContextPanel contextPanel = new ContextPanel();
            CircleCreatePanel panel = new CircleCreatePanel();
            panel.InitContextPanel(this.panel);
            contextPanel.AddControl(panel);
            AddHeightPanelToContextPanel(contextPanel);
            contextForm.Panel = contextPanel;

            GC.KeepAlive(this);
        }

        //操作説明メッセージ設定メソッド
        private void SetOperationMessage()
        {
            // Chooses the message from mode and picked count. Mode 1 has a single message because
            // it needs only one point.
            if (panel.RadioType == 0)
            {
                if (selectPoint.Count == 1)
                {
                    OperationMessage = "円周上の位置を指定します";
                }
                else
                {
                    OperationMessage = "円の中心点を指定します";
                }
            }
            else if (panel.RadioType == 1)
            {
                OperationMessage = "円の中心点を指定します";
            }
            else if (panel.RadioType == 2)
            {
                if (selectPoint.Count == 1)
                {
                    OperationMessage = "円周上の位置を２ヶ所､指定します。もう一方の位置を指定します";
                }
                else
                {
                    OperationMessage = "円周上の位置を２ヶ所､指定します。最初の位置を指定します";
                }
            }
            else if (panel.RadioType == 3)
            {
                if (selectPoint.Count == 2)
                {
                    OperationMessage = "円の向きを指定します";
                }
                else
                {
                    OperationMessage = "通過する２点を指定します";
                }
            }
        }

        //モードラジオボタン操作
        private void RadioChanged(object sender, EventArgs e)
        {
            // Switching modes abandons the circle in progress: settings are restored, points
            // cleared, and any preview cancelled.
            SetOperationMessage();
            RestoreReviseSettings();
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            if (entity != null)
            {
                base.CancelUpdateEntities();
                entity = null;
                base.Invalidate();
            }
        }

        //点の修正・検索条件復元
        private void RestoreReviseSettings()
        {
            // Does nothing unless mode 3 saved the settings, so every reset path can call it
            // safely.
            if (restoreRevise)
            {
                restoreRevise = false;
                selectPoint.Panel.Revise = reviseBackup;
                selectPoint.Panel.Search = searchBackup;
            }
        }

        //Entityセット(2点指定)
        private void SetEntityTwoPoint(SelectedPoint centerPoint, SelectedPoint passPoint)
        {
            // Created on first use and reused across moves, so each preview updates one object.
            if (entity == null) entity = (Entities.General.Circle)CreateEntity(typeof(Entities.General.Circle));

            // Z is the fallback viewport normal when the pass point has no viewport.
            Point vportNormal = Point.ZVector;
            if (passPoint.Viewport != null)
            {
                vportNormal = passPoint.Viewport.Normal;
            }

            // Plane.Project receives the center, the pass point's normal and location, and the
            // viewport normal. The radius is the distance from the center to its result.
            Point passPt = Plane.Project(centerPoint.Point, passPoint.Normal, passPoint.Point, vportNormal);
            String baseFloor = passPoint.BaseFloor;
            Viewport vp = passPoint.Viewport;
            Layout layout = passPoint.Layout;

            // Layout, viewport and base floor come from the pass point, the last input, not from
            // the center.
            entity.SetCommonMode(layout, vp, DesignPanel.ModelMode, baseFloor);
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;

            entity.Normal = passPoint.Normal;
            entity.Vector = passPoint.Vector;
            entity.BasePoint = centerPoint.Point;
            entity.Radius = centerPoint.Point.Distance(passPt);

            // When the viewport revises heights and a base floor is present, the pass point's Z is
            // stored as HeightFromZero.
            if (passPoint.Viewport != null && passPoint.Viewport.EnabledPointReviseHeight
                && !String.IsNullOrEmpty(passPoint.BaseFloor))
            {
                entity.HeightFromZero = passPoint.Point.Z;
            }

            GC.KeepAlive(this);
        }

        //Entityセット(1点指定)
        private void SetEntityOnePoint(SelectedPoint centerPoint)
        {
            // With one point, that point gives the center, plane and mode, and the panel gives the
            // radius. Unlike the other helpers, this one sets no height.
            if (entity == null) entity = (Entities.General.Circle)CreateEntity(typeof(Entities.General.Circle));

            String baseFloor = centerPoint.BaseFloor;
            Viewport vp = centerPoint.Viewport;
            Layout layout = centerPoint.Layout;

            entity.SetCommonMode(layout, vp, DesignPanel.ModelMode, baseFloor);
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;

            entity.Normal = centerPoint.Normal;
            entity.Vector = centerPoint.Vector;
            entity.BasePoint = centerPoint.Point;
            entity.Radius = panel.Radius;

            GC.KeepAlive(this);
        }

        //Entityセット(直径の2点指定)
        private void SetEntityPassPoint(SelectedPoint passPoint1, SelectedPoint passPoint2)
        {
            if (entity == null) entity = (Entities.General.Circle)CreateEntity(typeof(Entities.General.Circle));

            Point vportNormal = Point.ZVector;
            if (passPoint2.Viewport != null)
            {
                vportNormal = passPoint2.Viewport.Normal;
            }

            // Same projection as SetEntityTwoPoint. The projected point stands for the second end
            // of the diameter.
            Point passPt = Plane.Project(passPoint1.Point, passPoint2.Normal, passPoint2.Point, vportNormal);
            String baseFloor = passPoint2.BaseFloor;
            Viewport vp = passPoint2.Viewport;
            Layout layout = passPoint2.Layout;

            entity.SetCommonMode(layout, vp, DesignPanel.ModelMode, baseFloor);
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;

            entity.Normal = passPoint2.Normal;
            entity.Vector = passPoint2.Vector;
            // The center is the midpoint of the two ends, and the radius is half their distance.
            // For example, ends (0,0,0) and (6,8,0) give center (3,4,0) and radius 5.
            Point basePoint = Line.Lerp(passPoint1.Point, passPt, 0.5);
            entity.BasePoint = basePoint;
            double radius = passPoint1.Point.Distance(passPt) * 0.5;
            entity.Radius = radius;

            if (passPoint2.Viewport != null && passPoint2.Viewport.EnabledPointReviseHeight
                && !String.IsNullOrEmpty(passPoint2.BaseFloor))
            {
                entity.HeightFromZero = passPoint2.Point.Z;
            }

            GC.KeepAlive(this);
        }

        //Entityセット(Circle)
        private void SetEntity(SelectedPoint selectedPoint, Circle circle)
        {
            // Copies a computed Circle into the entity together with the current pen settings.
            // Mode 3 uses it for both preview and commit.
            if (entity == null) entity = (Entities.General.Circle)CreateEntity(typeof(Entities.General.Circle));

            String baseFloor = selectedPoint.BaseFloor;
            Viewport vp = selectedPoint.Viewport;
            Layout layout = selectedPoint.Layout;

            entity.SetCommonMode(layout, vp, DesignPanel.ModelMode, baseFloor);
            entity.LayerID = GetLayerID();
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;

            entity.Normal = circle.Normal;
            entity.Vector = circle.Vector;
            entity.BasePoint = circle.Center;
            entity.Radius = circle.Radius;

            if (selectedPoint.Viewport != null && selectedPoint.Viewport.EnabledPointReviseHeight
                && !String.IsNullOrEmpty(selectedPoint.BaseFloor))
            {
                entity.HeightFromZero = selectedPoint.Point.Z;
            }

            GC.KeepAlive(this);
        }

        //Circle取得
        private Circle GetCircleByPassPoint(SelectedPoint passPoint1, SelectedPoint passPoint2, Boolean reverse)
        {
            // The center is the chord midpoint shifted along an in-plane direction perpendicular
            // to the chord. Crossing the chord with the normal gives that direction.
            Point basePoint = (passPoint1.Point + passPoint2.Point) / 2.0;
            var pt = passPoint2.Point - passPoint1.Point;
            Point unitPoint = new Point();
            // A chord along the normal would give a zero cross product with it, so Vector is
            // crossed instead.
            if (pt.IsParallel(passPoint2.Normal)) //ベクトルが法線ベクトルと並行の場合
            {
                Point pt2 = Point.Cross(pt, passPoint2.Vector);
                unitPoint = pt2.UnitVector();
            }
            else   //ベクトルが法線ベクトルと並行でない場合
            {
                Point pt2 = Point.Cross(pt, passPoint2.Normal);
                unitPoint = pt2.UnitVector();
            }

            double radius = panel.Radius;
            double distance = basePoint.Distance(passPoint1.Point);
            // The offset from the midpoint follows Pythagoras: half-chord d and radius r give
            // sqrt(r² − d²). For example, with r = 5 and points 8 apart, d = 4 and the offset is
            // 3.
            double hypotenuse = System.Math.Sqrt(radius * radius - distance * distance);

            double dx, dy;
            // The direction is taken into plane coordinates so its sign can be fixed. Without
            // reverse it is turned to positive y, or to positive x when y is near zero; with
            // reverse it points the opposite way. This is how the two calls yield mirrored
            // circles.
            var mat = Matrix.ToPlane(passPoint2.Normal, passPoint2.Vector);
            var pt1 = unitPoint * mat;
            dx = pt1.X;
            dy = pt1.Y;
            if (Calc.IsNearZero(dy) == false)
            {
                if (dy < 0 && reverse == false)
                {
                    unitPoint.Reverse();
                }
                else if (dy > 0 && reverse)
                {
                    unitPoint.Reverse();
                }
            }
            else
            {
                if (Calc.IsNearZero(dx) == false)
                {
                    if (dx < 0 && reverse == false)
                    {
                        unitPoint.Reverse();
                    }
                    else if (dx > 0 && reverse)
                    {
                        unitPoint.Reverse();
                    }
                }
            }

            Circle circle = new Circle();
            circle.Normal = passPoint2.Normal;
            circle.Vector = passPoint2.Vector;
            // Center = midpoint + unit direction × offset. The radius stays the panel value.
            var p = unitPoint * hypotenuse;
            var c = basePoint + p;
            circle.Center = c;
            circle.Radius = radius;

            GC.KeepAlive(this);
            return circle;
        }

        //ラバー点・線を追加
        private void AddRubberPoint(Viewport viewport, Point p)
        {
            // Makes a star marker with fixed pen values. With a viewport the location is converted
            // to paper coordinates; every call in this class passes null.
            Primitives.Point pt = new Primitives.Point();
            pt.PenColor = 1003;
            pt.PenPattern = 1;
            pt.PenWidth = 1;
            pt.Type = PointMark.Type.Star;
            if (viewport != null)
            {
                Point pt2 = viewport.PointToPaper(p);
                pt.Location = pt2;
            }
            else
            {
                pt.Location = p;
            }
            rubberItem.Add(pt);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Adds a line with fixed pen values. It uses the same viewport conversion rule as
        /// AddRubberPoint, applied to both ends.
        /// </summary>
        private void AddRubberLine(Viewport viewport, Point sp, Point ep)
        {
            Primitives.Line line = new Primitives.Line();
            line.PenColor = 1003;
            line.PenPattern = 2;
            line.PenWidth = 1;
            if (viewport != null)
            {
                Point sp2 = viewport.PointToPaper(sp);
                line.Shape.S = sp2;
                Point ep2 = viewport.PointToPaper(ep);
                line.Shape.E = ep2;
            }
            else
            {
                line.Shape.S = sp;
                line.Shape.E = ep;
            }
            rubberItem.Add(line);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// The outline uses a fixed color with the design panel's pattern and width. With a
        /// viewport, normal and vector are converted, the center is mapped, and the radius is
        /// multiplied by viewport.Scale.
        /// </summary>
        private void AddRubberCircle(Viewport viewport, Circle circle)
        {
            Primitives.Circle cir = new Primitives.Circle();
            cir.PenColor = 1000;
            cir.PenPattern = DesignPanel.Pattern;
            cir.PenWidth = DesignPanel.Width;
            if (viewport != null)
            {
                Point v = viewport.VectorToPaper(circle.Normal);
                cir.Shape.Normal = v;
                Point v2 = viewport.VectorToPaper(circle.Vector);
                cir.Shape.Vector = v2;
                Point p = viewport.PointToPaper(circle.Center);
                cir.Shape.Center = p;
                cir.Shape.Radius = viewport.Scale * circle.Radius;
            }
            else
            {
                // Without a viewport, the computed Circle is assigned to Shape directly.
                cir.Shape = circle;
            }
            rubberItem.Add(cir);

            GC.KeepAlive(this);
        }
    }
}
