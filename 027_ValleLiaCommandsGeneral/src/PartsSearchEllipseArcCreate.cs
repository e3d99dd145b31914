/*
 * Builds ellipse arc entities in three ways, chosen from the panels. The first is a step-by-step
 * pick of the center, the x-radius point, the y-radius point, the start point and then a sweep
 * angle. The second is a single center pick that takes the radii, slope and angles from the
 * EllipseArcCreatePanel. The third is an automatic mode that turns an end shape of each
 * cylinder-type primitive of the selected entities into a full arc. Mouse moves rebuild one
 * preview entity held in the entity field through SetEntity or SetEntityOnePoint, and leave, mode
 * and radio events cancel it. A confirmed pick validates the preview with CheckParameters, then
 * either flushes it or reports the errors and cancels it, and the command switches base.SelectItem
 * between the entity, point and angle selectors as the steps advance.
 */
using System;
using System.Collections.Specialized;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Entities;
using Cylinder = ValleLia.Primitives.Cylinder;
using Circle = ValleLia.Math.Circle;
using Ellipse = ValleLia.Math.Ellipse;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;

namespace  ValleLia.Commands.General
{
    /// <summary>
    /// 楕円弧作成
    /// </summary>	
    public class PartsSearchEllipseArcCreate : Command
    {
        /// <summary>
        /// Collects the picked points; in the step-by-step mode index 0 is the center, 1 the
        /// x-radius point, 2 the y-radius point and 3 the start point, matching the argument order
        /// of every SetEntity call.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Selector for the automatic mode; it is the one handed to OnInitialize, and it is cleared
        /// there, in BtnChanged and after each automatic creation.
        /// </summary>
        private SelectEntity selectEntity;

        /// <summary>
        /// Picks the sweep angle once four points exist; SetEntity also reads its StartAngle to
        /// place the arc's start relative to the major axis.
        /// </summary>
        private SelectAngleOnPlane selectAngleOnPlane;
        /// <summary>
        /// Supplies RadioType, which selects the mode, and the one-point mode's radii, slope and
        /// start and end angles.
        /// </summary>
        private EllipseArcCreatePanel panel;
        /// <summary>
        /// Its check state decides in BtnChanged whether picks go to entity selection or to point
        /// picking.
        /// </summary>
        private PartsSearchCreatePanel panel2;

        /// <summary>
        /// 生成楕円弧
        /// </summary>
        private Entities.General.PartsSearchEllipseArc entity = null;

        /// <summary>
        /// 楕円弧作成コマンドの初期化
        /// </summary>
        /// <param name="cmd">コマンド文字列配列</param>
        /// <param name="args">引数文字列配列</param>
        /// <param name="selectEntity">選択エンティティクラス</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Starts with an empty selection, since OnStart makes this selector active and
            // OnSelectChangedEntity acts on whatever it holds.
            selectEntity.Clear();
            this.selectEntity = selectEntity;

            // レイヤパネル追加
            this.AddLayerPanel(LayerPanelValueType.Active, "図形");
            // 設計パネル追加
            this.AddDesignPanel(DesignPanelValueType.Active, true, true, true, false, true);
            // 作成コントロールパネルを追加
            this.panel = new EllipseArcCreatePanel();
            this.AddPanel(this.panel, 20);

            this.panel2 = new PartsSearchCreatePanel();
            this.AddPanel(this.panel2, 20);

            // The point and angle selectors are created here but receive picks only once
            // SelectItem is switched to them.
            this.selectPoint = new SelectPoint();
            this.selectAngleOnPlane = new SelectAngleOnPlane();

            return true;
        }

        /// <summary>
        /// コマンド開始時の処理
        /// </summary>
        public override void OnStart()
        {
            // Handlers are attached at start: radio changes restart the pick sequence, and the
            // button chooses the active selector.
            this.panel.RadioChanged += new EventHandler(this.RadioChanged);
            this.panel2.BtnChanged += new EventHandler(this.BtnChanged);
            this.SetOperationMessage();
            // The command always begins in entity selection, whatever the check state of the
            // second panel.
            base.SelectItem = this.selectEntity;
        }

        /// <summary>
        /// コマンド終了時の処理
        /// </summary>
        public override void OnEnd()
        {
            this.selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// マウスが描画モードを切替えた際の処理
        /// </summary>
        public override void OnModeChanged()
        {
            // A drawing mode change restarts the sequence: the points and the rubber-band base are
            // dropped, and an active angle stage returns to point picking.
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            if (base.SelectItem == this.selectAngleOnPlane)
            {
                base.SelectItem = this.selectPoint;
            }
            // Any uncommitted preview is cancelled and the field set to null, so the next move
            // creates a new entity.
            if (this.entity != null)
            {
                base.CancelUpdateEntities();
                this.entity = null;
                base.Invalidate();
            }
        }

        /// <summary>
        /// エンターキーが入力された際の処理
        /// </summary>
        public override void OnEnter()
        {
            // Enter ends the command only when the active selector holds nothing; with picks in
            // progress, or in the angle stage, it does nothing.
            if (base.SelectItem == this.selectPoint)
            {
                if (this.selectPoint.Count == 0)
                {
                    base.CommandEnd();
                }
            }
            else if (base.SelectItem == this.selectEntity)
            {
                if (this.selectEntity.Count == 0)
                {
                    base.CommandEnd();
                }
            }
        }

        /// <summary>
        /// エンターキーが入力された際の処理
        /// </summary>
        /// <param name="status">コマンド状態クラス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// バック操作時の処理
        /// </summary>
        public override void OnBack()
        {
            // コントロールパネルの選択状態により処理を分岐
            if (this.panel.RadioType == 2)
            {
                // For RadioType 2 Back never steps through points: it undoes the last flushed arc
                // while FlushCount is above zero, otherwise it ends the command.
                if (base.FlushCount > 0)
                {
                    base.Undo();
                    this.entity = null;
                }
                else
                {
                    base.CommandEnd();
                }

            }
            else
            {
                // In the angle stage Back returns to point picking, calls selectPoint.Back and
                // reruns OnSelectChangedPoint so the base point and message are set again for the
                // points that remain.
                if (base.SelectItem == this.selectAngleOnPlane)
                {
                    base.SelectItem = this.selectPoint;
                    this.selectPoint.Back();
                    this.OnSelectChangedPoint();
                }
                else if (base.FlushCount > 0)
                {
                    // Outside the angle stage Back undoes the last flushed arc, or ends the
                    // command when nothing has been flushed.
                    base.Undo();
                    this.entity = null;
                }
                else
                {
                    base.CommandEnd();
                }
            }
        }

        /// <summary>
        /// バック操作時の処理
        /// </summary>
        /// <param name="status">コマンド状態クラス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 仮の位置が移動した際の処理
        /// </summary>
        /// <param name="tempItem">仮選択ポイント</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // RadioType 1 previews the panel-defined arc under the cursor only while no point is
            // held; the click itself creates the arc in OnSelectChangedPoint.
            if (this.panel.RadioType == 1)
            {
                if (this.selectPoint.Count == 0)
                {
                    this.SetEntityOnePoint(tempItem);
                    base.Invalidate();
                }
            }
            else
            {
                // The other modes preview with the cursor standing in for the next point of the
                // sequence, so the preview gains one parameter per click.
                if (this.selectPoint.Count >= 1)
                {
                    SelectedPoint sp1 = this.selectPoint[0];

                    if (this.selectPoint.Count == 1)
                    {
                        // With only the center picked, the cursor acts as the x-radius point and
                        // sets the major axis direction and radius.
                        this.SetEntity(sp1, tempItem, this.selectPoint[2], this.selectPoint[3], null);
                        // The panel's angle pitch is set per step: 15 here and at the start point
                        // step, 180 while the y radius is picked.
                        this.selectPoint.Panel.AnglePitch = Convert.ToString(15);
                        base.Invalidate();
                    }
                    else if (this.selectPoint.Count == 2)
                    {
                        // With two points held, the cursor acts as the y-radius point and sets the
                        // minor radius.
                        this.SetEntity(sp1, this.selectPoint[1], tempItem, this.selectPoint[3], null);
                        
                        Matrix matrix;
                        matrix = Matrix.ToPlane(this.selectPoint[1].Normal, this.selectPoint[1].Vector);
                        Point basePoint = this.selectPoint[0].Point * matrix;
                        Point radiusPoint = this.selectPoint[1].Point * matrix;
                        this.selectPoint.Panel.AnglePitch = Convert.ToString(180);
                        base.Invalidate();
                    }
                    else if (this.selectPoint.Count == 3)                       
                    {
                        // With three points held, the cursor is the start point, which also
                        // supplies the plane normal, vector and height that SetEntity works in.
                        this.SetEntity(sp1, this.selectPoint[1], this.selectPoint[2], tempItem, null);
                        this.selectPoint.Panel.AnglePitch = Convert.ToString(15);
                        base.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// 仮の位置が移動停止時の処理
        /// </summary>
        public override void OnLeavePoint()
        {
            // When the cursor leaves, the uncommitted preview is discarded, and null lets the next
            // move create a fresh entity.
            if (this.entity != null)
            {
                base.CancelUpdateEntities();
                this.entity = null;
                base.Invalidate();
            }
        }

        /// <summary>
        /// 選択位置に変更があった際の処理
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (this.panel.RadioType == 1)
            {
                if (this.selectPoint.Count == 1)
                {
                    // The single pick builds the arc from the panel values and validates it: a
                    // valid arc is flushed, an invalid one has its errors shown and is cancelled.
                    this.SetEntityOnePoint(selectPoint[0]);

                    StringCollection err = new StringCollection();
                    if (this.entity.CheckParameters(err))
                    {
                        base.FlushUpdateEntities();
                    }
                    else
                    {
                        Message.Error(err);
                        base.CancelUpdateEntities();
                    }
                    // In both outcomes the field is cleared and the selector reset, so each click
                    // in this mode makes an independent arc.
                    this.entity = null;

                    this.selectPoint.Clear();
                    this.selectPoint.SetBasePoint();
                }

            }
            else
            {
                // After the center or the y-radius point, the rubber-band base is anchored at the
                // center.
                if (this.selectPoint.Count == 1 || this.selectPoint.Count == 3)
                {
                    this.selectPoint.SetBasePoint(this.selectPoint[0].Point);
                }
                else if (this.selectPoint.Count == 2)
                {
                    // After the x-radius point, the guide direction is the unit vector from that
                    // point toward the center, rotated 90 degrees about the viewport normal (Z
                    // when the point has no viewport), giving a direction across the major axis
                    // for picking the y radius.
                    Point direction = this.selectPoint[0].Point - this.selectPoint[1].Point;
                    Point unitVector = direction.UnitVector();

                    Point rot;
                    if (this.selectPoint[1].Viewport != null)
                    {
                        Matrix rotateMatrix = Matrix.RotationV(this.selectPoint[1].Viewport.Normal, 90);
                        rot = unitVector * rotateMatrix;
                    }
                    else
                    {
                        Matrix rotateMatrix = Matrix.RotationV(Point.ZVector, 90);
                        rot = unitVector * rotateMatrix;
                    }
                    this.selectPoint.SetBasePoint(this.selectPoint[0].Point, rot);
                }
                else if (this.selectPoint.Count == 4)
                {
                    // With the start point picked, the center-to-start direction is taken into the
                    // start point's plane, and its XY angle becomes the angle selector's starting
                    // angle in the -180 to 180 range; picking then switches to angles.
                    Point direction = this.selectPoint[3].Point - this.selectPoint[0].Point;
                    Matrix plane = Matrix.ToPlane(this.selectPoint[3].Normal, this.selectPoint[3].Vector);
                    direction *= plane;
                    double angle = direction.AngleXY();

                    this.selectAngleOnPlane.SetPlane(this.DrawingMode, this.selectPoint[0].Point, this.selectPoint[3].Normal, this.selectPoint[3].Vector, angle, SelectAngleOnPlane.AngleRangeMode.M180To180);
                    base.SelectItem = this.selectAngleOnPlane;
                }
                else
                {
                    // Zero points, for example after Back or a reset, or any other count discards
                    // the preview and clears the rubber-band base.
                    if (this.entity != null)
                    {
                        base.CancelUpdateEntities();
                        this.entity = null;
                        base.Invalidate();
                    }
                    this.selectPoint.SetBasePoint();
                }
            }
            this.SetOperationMessage();
        }

        /// <summary>
        /// 仮の角度が移動した際の処理
        /// </summary>
        /// <param name="tempItem">仮選択角度</param>
        public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
        {
            // Rebuilds the preview from all four points plus the candidate angle, which sets the
            // start and the sweep.
            this.SetEntity(this.selectPoint[0], this.selectPoint[1], this.selectPoint[2], this.selectPoint[3], tempItem);
            base.Invalidate();
        }

        /// <summary>
        /// 仮の角度が移動停止時の処理
        /// </summary>
        public override void OnLeaveAngleOnPlane()
        {
            if (this.entity != null)
            {
                base.CancelUpdateEntities();
                this.entity = null;
                base.Invalidate();
            }
        }

        /// <summary>
        /// 角度が選択された際の処理
        /// </summary>
        /// <param name="item">選択角度</param>
        public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
        {
            // Commits the preview last built by OnMoveAngleOnPlane if it validates, otherwise
            // reports the errors and cancels it; the sequence then restarts at the center pick in
            // point mode.
            StringCollection err = new StringCollection();
            if (this.entity.CheckParameters(err))
            {
                base.FlushUpdateEntities();
            }
            else
            {
                Message.Error(err);
                base.CancelUpdateEntities();
            }
            this.entity = null;

            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            base.SelectItem = this.selectPoint;
        }

        /// <summary>
        /// Automatic mode: every primitive that a selected entity creates is matched by exact type,
        /// so subclasses do not match. For cylinder-like primitives, the end shape whose center,
        /// projected to paper, lies nearer the paper point where the entity was picked becomes a
        /// full ellipse arc on the entity's layer.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            for (int i = 0; i < this.selectEntity.Count; i++)
            {
                Entity entity = this.selectEntity[i].Entity as Entity;

                foreach (Primitive item in (entity as ICreatePrimitiveList).CreatePrimitiveList())
                {
                    if (item.GetType() == typeof(Primitives.Cylinder))
                    {
                        Cylinder co = item as Cylinder;
                        Circle el1 = co.ShapeOfLower;
                        Circle el2 = co.ShapeOfUpper;

                        Point paperPoint1 = base.CurrentViewport.PointToPaper(el1.Center);
                        Point paperPoint2 = base.CurrentViewport.PointToPaper(el2.Center);

                        // Example: a pick at paper (0,0), with the lower center projected to (3,4)
                        // and the upper to (0,10), compares 5 with 10 and uses the lower circle;
                        // equal distances fall to the upper one.
                        if (this.selectEntity[i].SelectPaperPoint.Distance(paperPoint1) < this.selectEntity[i].SelectPaperPoint.Distance(paperPoint2))
                            CreateEllipseArc(el1, (short)entity.LayerID);
                        else CreateEllipseArc(el2, (short)entity.LayerID);

                    }
                    else if (item.GetType() == typeof(Primitives.CylinderBarrel))
                    {
                        CylinderBarrel co = item as CylinderBarrel;
                        Circle el1 = co.ShapeOfLower;
                        Circle el2 = co.ShapeOfUpper;

                        Point paperPoint1 = base.CurrentViewport.PointToPaper(el1.Center);
                        Point paperPoint2 = base.CurrentViewport.PointToPaper(el2.Center);

                        if (this.selectEntity[i].SelectPaperPoint.Distance(paperPoint1) < this.selectEntity[i].SelectPaperPoint.Distance(paperPoint2))
                            CreateEllipseArc(el1, (short)entity.LayerID);
                        else CreateEllipseArc(el2, (short)entity.LayerID);

                    }
                    else if (item.GetType() == typeof(Primitives.CylinderBend))
                    {
                        CylinderBend co = item as CylinderBend;
                        Circle el1 = co.ShapeOfLower;
                        Circle el2 = co.ShapeOfUpper;

                        Point paperPoint1 = base.CurrentViewport.PointToPaper(el1.Center);
                        Point paperPoint2 = base.CurrentViewport.PointToPaper(el2.Center);

                        if (this.selectEntity[i].SelectPaperPoint.Distance(paperPoint1) < this.selectEntity[i].SelectPaperPoint.Distance(paperPoint2))
                            CreateEllipseArc(el1, (short)entity.LayerID);
                        else CreateEllipseArc(el2, (short)entity.LayerID);

                    }
                    else if (item.GetType() == typeof(Primitives.CylinderLean))
                    {
                        CylinderLean co = item as CylinderLean;
                        Circle el1 = co.ShapeOfLower;
                        Circle el2 = co.ShapeOfUpper;

                        Point paperPoint1 = base.CurrentViewport.PointToPaper(el1.Center);
                        Point paperPoint2 = base.CurrentViewport.PointToPaper(el2.Center);

                        if (this.selectEntity[i].SelectPaperPoint.Distance(paperPoint1) < this.selectEntity[i].SelectPaperPoint.Distance(paperPoint2))
                            CreateEllipseArc(el1, (short)entity.LayerID);
                        else CreateEllipseArc(el2, (short)entity.LayerID);

                    }
                    else if (item.GetType() == typeof(Primitives.CylinderVarious))
                    {
                        CylinderVarious co = item as CylinderVarious;
                        // This type and CylinderPenne give ellipses, so the Ellipse overload keeps
                        // their separate radii; the other cylinder types pass circles.
                        Ellipse el1 = co.ShapeOfLower;
                        Ellipse el2 = co.ShapeOfUpper;

                        Point paperPoint1 = base.CurrentViewport.PointToPaper(el1.Center);
                        Point paperPoint2 = base.CurrentViewport.PointToPaper(el2.Center);

                        if (this.selectEntity[i].SelectPaperPoint.Distance(paperPoint1) < this.selectEntity[i].SelectPaperPoint.Distance(paperPoint2))
                            CreateEllipseArc(el1, (short)entity.LayerID);
                        else CreateEllipseArc(el2, (short)entity.LayerID);

                    }
                    else if (item.GetType() == typeof(Primitives.CylinderSwell))
                    {
                        CylinderSwell co = item as CylinderSwell;
                        Circle el1 = co.ShapeOfLower;
                        Circle el2 = co.ShapeOfUpper;

                        Point paperPoint1 = base.CurrentViewport.PointToPaper(el1.Center);
                        Point paperPoint2 = base.CurrentViewport.PointToPaper(el2.Center);

                        if (this.selectEntity[i].SelectPaperPoint.Distance(paperPoint1) < this.selectEntity[i].SelectPaperPoint.Distance(paperPoint2))
                            CreateEllipseArc(el1, (short)entity.LayerID);
                        else CreateEllipseArc(el2, (short)entity.LayerID);
                    }
                    else if (item.GetType() == typeof(Primitives.CylinderPenne))
                    {
                        CylinderPenne co = item as CylinderPenne;
                        Ellipse el1 = co.ShapeOfLowerEllipse;
                        Ellipse el2 = co.ShapeOfUpperEllipse;

                        Point paperPoint1 = base.CurrentViewport.PointToPaper(el1.Center);
                        Point paperPoint2 = base.CurrentViewport.PointToPaper(el2.Center);

                        if (this.selectEntity[i].SelectPaperPoint.Distance(paperPoint1) < this.selectEntity[i].SelectPaperPoint.Distance(paperPoint2))
                            CreateEllipseArc(el1, (short)entity.LayerID);
                        else CreateEllipseArc(el2, (short)entity.LayerID);

                    }
                    else if (item.GetType() == typeof(Primitives.CubeCylinder))
                    {
                        CubeCylinder co = item as CubeCylinder;
                        // A CubeCylinder gets no distance test; its upper circle is always used.
                        Circle el = co.ShapeOfUpper;

                        CreateEllipseArc(el, (short)entity.LayerID);

                    }
                }
            }
            // Each CreateEllipseArc call replaced the entity field, so FlushUpdateEntities is
            // called once after the loop, and the selector is cleared for the next pick.
            selectEntity.Clear();
            this.FlushUpdateEntities();
            this.entity = null;
        }

        /// <summary>
        /// 操作メッセージをコマンドに応じて設定する
        /// </summary>
        private void SetOperationMessage()
        {
            // Only RadioType 0 has step prompts keyed on the point count: 1 asks for the
            // horizontal radius, 2 for the vertical radius, 3 for the start point and 4 for the
            // end; zero points and the other modes ask for the center.
            if (this.panel.RadioType == 0)
            {
                if (this.selectPoint.Count == 1)
                {
                    base.OperationMessage = "楕円弧の円周上の位置を指定します。横半径を指定します";
                }
                else if (this.selectPoint.Count == 2)
                {
                    base.OperationMessage = "楕円弧の円周上の位置を指定します。縦半径を指定します";
                }
                else if (this.selectPoint.Count == 3)
                {
                    base.OperationMessage = "楕円弧の始点になる位置を指定します";
                }
                else if (this.selectPoint.Count == 4)
                {
                    base.OperationMessage = "楕円弧の終点になる位置を指定します";
                }
                else
                {
                    base.OperationMessage = "楕円弧の中心になる位置を指定します";
                }
            }
            else
            {
                base.OperationMessage = "楕円弧の中心になる位置を指定します";
            }
        }

        /// <summary>
        /// ラジオボタン変更時の操作
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void RadioChanged(object sender, EventArgs e)
        {
            // Switching modes restarts the pick sequence and drops any preview, since the
            // collected points mean different things in each mode.
            this.SetOperationMessage();
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            if (this.entity != null)
            {
                base.CancelUpdateEntities();
                this.entity = null;
                base.Invalidate();
            }
        }

        /// <summary>
        /// 選択方法変更時の操作
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void BtnChanged(object sender, EventArgs e)
        {
            // The check decides which selector receives picks; both are cleared so that no
            // half-finished sequence carries across the switch.
            if (this.panel2.IsCheckAuto)
            {
                base.SelectItem = this.selectEntity;
            }
            else
            {
                base.SelectItem = this.selectPoint;
            }
            this.selectPoint.Clear();
            this.selectEntity.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 楕円弧を作成する
        /// </summary>
        /// <param name="centerPoint">オペレーション点</param>
        /// <param name="xRadiusPoint">横幅オペレーション点。横幅設定用</param>
        /// <param name="yRadiusPoint">縦幅オペレーション点。縦幅設定用</param>
        /// <param name="startPoint">始点オペレーション点</param>
        /// <param name="angle">角度オペレーション点</param>
        private void SetEntity(SelectedPoint centerPoint, SelectedPoint xRadiusPoint, SelectedPoint yRadiusPoint, SelectedPoint startPoint, SelectedAngleOnPlane angle)
        {
            // The latest supplied point gives the working plane: the start point if present, else
            // the y-radius point, else the x-radius point; its viewport, layout, normal and vector
            // are used below.
            SelectedPoint memberPoint = startPoint;
            if (startPoint == null)
            {
                memberPoint = yRadiusPoint;
                if (yRadiusPoint == null) memberPoint = xRadiusPoint;
            }

            // The preview entity is created once and then updated in place on each move, until a
            // commit or cancel sets the field back to null.
            if (this.entity == null)
            {
                this.entity = base.CreateEntity(typeof(Entities.General.PartsSearchEllipseArc)) as Entities.General.PartsSearchEllipseArc;
            }

            Viewport viewport = memberPoint.Viewport;
            Layout layout = memberPoint.Layout;
            this.entity.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode);

            Point normal = memberPoint.Normal;
            Point vector = memberPoint.Vector;

            this.entity.Normal = normal;
            Matrix matrix = Matrix.ToPlane(normal, vector);
            Matrix reMatrix = Matrix.FromPlane(normal, vector);
            Point cPoint = centerPoint.Point;
            Point xrPoint = xRadiusPoint.Point;
            Point bPoint = memberPoint.Point;

            // The center and the x-radius point are taken into plane coordinates and flattened to
            // the member point's height, so the radii and direction are measured within a single
            // plane.
            cPoint *= matrix;
            cPoint.Z = (bPoint * matrix).Z;
            xrPoint *= matrix;
            xrPoint.Z = (bPoint * matrix).Z;

            this.entity.LayerID = base.GetLayerID();
            this.entity.PenColor = base.DesignPanel.Color;
            this.entity.PenWidth = base.DesignPanel.Width;
            this.entity.PenPattern = base.DesignPanel.Pattern;
            this.entity.BasePoint = cPoint;

            //Vector計算
            Point direction = xrPoint - cPoint;
            // The major axis is the unit vector from the center to the x-radius point in plane
            // coordinates, and RadiusX is their XY distance; a center at (0,0) and a point at
            // (3,4) give 5.
            Point vc = direction.UnitVector();

            this.entity.Vector = vc;
            this.entity.RadiusX = cPoint.DistanceXY(xrPoint);
            // RadiusY starts equal to RadiusX, so the preview is a circle until a y-radius point
            // exists.
            this.entity.RadiusY = cPoint.DistanceXY(xrPoint);
            // The full 0 to 360 range applies unless an angle is supplied below.
            this.entity.StartAngle = 0;
            this.entity.EndAngle = 360;

            if (angle != null)
            {
                // Start angles are measured from the major axis, as the selector's StartAngle
                // minus the axis angle, and a negative pick is turned into a positive sweep.
                // Example: with StartAngle 30 and an axis angle of 10, a pick of 50 gives start 20
                // and sweep 50, while -50 gives start -30 and sweep 50.
                if (angle.Angle < 0)
                {
                    this.entity.StartAngle = angle.Angle + (selectAngleOnPlane.StartAngle - this.entity.Vector.AngleXY());
                    this.entity.SweepAngle = angle.Angle * -1;

                }
                else
                {
                    double sAngle = this.entity.Vector.AngleXY();
                    sAngle = selectAngleOnPlane.StartAngle - sAngle;
                    this.entity.StartAngle = sAngle;
                    this.entity.SweepAngle = angle.Angle;
                }
            }

            if (yRadiusPoint != null)
            {
                Point yrPoint = yRadiusPoint.Point;
                yrPoint *= matrix;
                yrPoint.Z = (bPoint * matrix).Z;
                // RadiusY is replaced by Line.Distance, computed from the center, x-radius and
                // y-radius points, all flattened to the same plane height.
                this.entity.RadiusY = Line.Distance(cPoint, xrPoint, yrPoint);
            }

            // The base point and the vector are mapped back from plane coordinates with the
            // inverse plane matrix.
            Point bpWithoutPlane = this.entity.BasePoint * reMatrix;
            this.entity.BasePoint = bpWithoutPlane;
            Point temp = this.entity.Vector * reMatrix;
            this.entity.Vector = temp;

            // The flattened center, mapped back, is compared with the picked center, and the
            // difference is added so that the base point regains the offset removed by flattening.
            cPoint *= reMatrix;
            Point temp1 = centerPoint.Point - cPoint;
            entity.BasePoint = entity.BasePoint + temp1;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 楕円弧の位置を1点指定で作成する
        /// </summary>
        /// <param name="centerPoint">オペレーション点</param>
        private void SetEntityOnePoint(SelectedPoint centerPoint)
        {
            if (this.entity == null)
            {
                this.entity = this.CreateEntity(typeof(Entities.General.PartsSearchEllipseArc)) as Entities.General.PartsSearchEllipseArc;
            }

            Viewport viewport = centerPoint.Viewport;
            Layout layout = centerPoint.Layout;
            this.entity.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode);
            this.entity.Normal = centerPoint.Normal;
            this.entity.Vector = centerPoint.Vector;
            // The panel's slope rotates the picked point's vector about its normal to orient the
            // major axis; the radii and the start and end angles come straight from the panel.
            Matrix m = Matrix.RotationV(this.entity.Normal, this.panel.Slope);
            Point temp = this.entity.Vector * m;
            this.entity.Vector = temp;
            this.entity.LayerID = base.GetLayerID();
            this.entity.PenColor = base.DesignPanel.Color;
            this.entity.PenWidth = base.DesignPanel.Width;
            this.entity.PenPattern = base.DesignPanel.Pattern;
            this.entity.BasePoint = centerPoint.Point;
            this.entity.RadiusX = this.panel.RadiusX;
            this.entity.RadiusY = this.panel.RadiusY;
            this.entity.StartAngle = this.panel.StartAngle;
            this.entity.EndAngle = this.panel.EndAngle;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 楕円弧の作成
        /// </summary>
        /// <param name="ellipse">元になる楕円</param>
        /// <param name="layerID">レイヤID</param>
        private void CreateEllipseArc(Ellipse ellipse, short layerID)
        {
            // Each call creates a new entity instead of reusing the field, because one
            // OnSelectChangedEntity pass can produce several arcs before its single flush.
            this.entity = base.CreateEntity(typeof(Entities.General.PartsSearchEllipseArc)) as Entities.General.PartsSearchEllipseArc;

            this.entity.Normal = ellipse.Normal;
            this.entity.Vector = ellipse.Vector;
            this.entity.LayerID = (uint)layerID;
            // Pen color 1 and width 28 are fixed here rather than taken from the design panel;
            // only the pattern follows it.
            this.entity.PenColor = 1;
            this.entity.PenWidth = 28;
            this.entity.PenPattern = base.DesignPanel.Pattern;
            this.entity.BasePoint = ellipse.Center;
            // The ellipse's own radii, normal and vector are copied, and the arc always spans 0 to
            // 360.
            this.entity.RadiusX = ellipse.XRadius;
            this.entity.RadiusY = ellipse.YRadius;
            this.entity.StartAngle = 0;
            this.entity.EndAngle = 360;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 楕円弧の作成
        /// </summary>
        /// <param name="circle">元になる円</param>
        /// <param name="layerID">レイヤID</param>
        private void CreateEllipseArc(Circle circle, short layerID)
        {
            // Works like the Ellipse overload, with the circle's single radius used for both axes.
            this.entity = base.CreateEntity(typeof(Entities.General.PartsSearchEllipseArc)) as Entities.General.PartsSearchEllipseArc;

            this.entity.Normal = circle.Normal;
            this.entity.Vector = circle.Vector;
            this.entity.LayerID = (uint)layerID;
            this.entity.PenColor = 1;
            this.entity.PenWidth = 28;
            this.entity.PenPattern = base.DesignPanel.Pattern;
            this.entity.BasePoint = circle.Center;
            double radius = circle.Radius;
            this.entity.RadiusX = radius;
            this.entity.RadiusY = radius;

            this.entity.StartAngle = 0;
            this.entity.EndAngle = 360;

            GC.KeepAlive(this);
        }
    }
}
