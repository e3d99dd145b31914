/*
 * Runs an interactive drawing command that places fire compartment penetration entities in one of
 * the modes selected on the create panel. In Symbol mode one point is enough. In Wall mode the
 * user picks two points and then a distance along an axis. In any other mode the user picks two
 * diagonal corners. OnInitialize builds the point selector, the axis-vector selector and the
 * panel, and OnStart makes point selection the active step. Each cursor move discards the previous
 * preview with CancelUpdateEntities and rebuilds it through a CreateParts overload. A confirmed
 * pick validates the entity with CheckParameters, commits it with FlushUpdateEntities and resets
 * the selector. The handlers share the points stored in selectPoint, the SelectItem that switches
 * between the two selectors, and the panel's CreateType.
 */
#pragma warning disable IDE0001  // 簡素化可能な名前
#pragma warning disable IDE0048   // 簡素化可能な型名
#pragma warning disable IDE0059  // 使われていない値の代入

namespace ValleLia.Commands.Architecture
{
    using static ValleLia.Application;
    using ValleLia.Drawing;
    using ValleLia.Entities.Architecture;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Collections.Specialized;
    using System.Windows.Forms;
    using StringCollection = System.Collections.Specialized.StringCollection;
    using Message = ValleLia.Application.Message;

    /// <summary>防火区画貫通の作図コマンドクラス</summary>
    internal class FireCompartmentPartsCreate :
        Command
    {
        /// <summary>初期レイヤキー</summary>
        private const string LayerInitialKey = "建築\\防火区画貫通\\防火区画貫通";

        /// <summary>作成パネル</summary>
        private FireCompartmentPartsCreatePanel createPanel;

        /// <summary>点の選択</summary>
        private SelectPoint selectPoint;

        /// <summary>軸上のベクトルの選択</summary>
        private SelectVectorOnAxis selectVectorOnAxis;

        /// <summary>防火区画貫通の作図コマンドクラス</summary>
        public FireCompartmentPartsCreate() : base()
        {
        }

        /// <summary>初期化</summary>
        /// <param name="cmd">コマンド配列 １：コマンド</param>
        /// <param name="args">引数配列　０：－、１：引数以降</param>
        /// <param name="selectEntity">選択図形情報</param>
        /// <returns>初期化コードの完了を返す</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any entities selected before the command started are dropped, so the command begins
            // with no selection.
            selectEntity.Clear();

            this.selectPoint = new SelectPoint();
            this.selectPoint.CheckLayerAndBaseFloor = true;
            this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.SelectPoint;

            // The axis selector becomes the active step only in Wall mode, once two points are
            // picked; until then it is unused.
            this.selectVectorOnAxis = new SelectVectorOnAxis();

            this.createPanel = new FireCompartmentPartsCreatePanel();
            // Both panel events refresh the preview, and a radio change also resets the picked
            // points, because each mode gives the points a different meaning.
            this.createPanel.RadioChanged += this.CreatePanelRadioChangedEvent;
            this.createPanel.ParamChanged += this.CreatePanelParamChangedEvent;

            this.AddLayerPanel(LayerPanelValueType.ManualInput, LayerInitialKey);

            this.AddDesignPanel(DesignPanelValueType.EntityUsed, true, true, true, true, false);

            this.AddPanel(this.createPanel, 20);
            // The height panel added here supplies HeightPanel, whose BaseFloor takes precedence
            // over the picked point's floor in OnSelectingPoint, OnSelectVectorOnAxis and
            // CreateBaseParts.
            this.AddHeightPanel("FireCompartmentPartsCreate");
            return true;
        }

        /// <summary>コマンド開始イベント</summary>
        public override void OnStart()
        {
            // The layer is reset to the initial key on every start, so a layer chosen in an
            // earlier run does not carry over.
            this.SetLayerInitial(LayerInitialKey);

            // Every mode begins by picking a point.
            this.SelectItem = this.selectPoint;

            this.SetOperationMessage();
        }

        /// <summary>コマンド終了イベント</summary>
        public override void OnEnd()
        {
            // Stored points are cleared so that the next run of the command starts without
            // leftover picks.
            this.selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>コンテクストフォームの表示</summary>
        /// <param name="contextForm">コンテクストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            ////パネルを移行する ***
            ContextPanel panel = new ContextPanel();

            // The context form gets its own panel instance, initialised from createPanel, and the
            // same handlers are subscribed to it, so edits made there also reset the picks and
            // refresh the preview.
            FireCompartmentPartsCreatePanel addingPanel = new FireCompartmentPartsCreatePanel();
            addingPanel.InitContextPanel(this.createPanel);
            addingPanel.RadioChanged += this.CreatePanelRadioChangedEvent;
            addingPanel.ParamChanged += this.CreatePanelParamChangedEvent;

            panel.AddControl(addingPanel);
            this.AddHeightPanelToContextPanel(panel);

            contextForm.Panel = panel;
            GC.KeepAlive(this);
        }

        /// <summary>オペレーションモード変更</summary>
        public override void OnModeChanged()
        {
        }

        /// <summary>コマンド終了</summary>
        public override void OnEnter()
        {
            // Enter ends the command directly. Entities already committed by FlushUpdateEntities
            // are not affected.
            this.CommandEnd();
        }

        /// <summary>コマンド終了のステータス更新</summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>一つ前の処理へ戻る</summary>
        public override void OnBack()
        {
            // Back works in three levels. From the axis step it returns to point picking.
            // Otherwise, if anything was committed in this run (FlushCount > 0), it undoes that.
            // With nothing to undo, it ends the command.
            if (this.SelectItem == this.selectVectorOnAxis)
            {
                this.SelectItem = this.selectPoint;

                this.selectPoint.Back();

                // After leaving the axis step, the rubber-band base is set back to the first
                // point, so the second wall point can be picked again from it.
                this.selectPoint.SetBasePoint(this.selectPoint[0].Point);
            }
            else if (this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                this.CommandEnd();
            }

            this.SetOperationMessage();
        }

        /// <summary>一つ前の処理へ戻るのステータス更新</summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>点選択イベント</summary>
        /// <param name="tempItem">選択点</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // The previous preview is discarded first, so only one temporary entity exists at a
            // time.
            this.CancelUpdateEntities();
            switch (this.createPanel.CreateType)
            {
                case FireCompartmentPartsCreatePanel.RadioType.Symbol:
                    {
                        // The symbol preview follows the cursor from the first move, before any
                        // point is picked.
                        this.CreateParts(tempItem);
                    }

                    break;

                default:
                    {
                        // Wall mode shows no preview while points are being picked; its preview
                        // appears only in the axis step. Other modes preview a rectangle from the
                        // first corner to the cursor once a corner exists.
                        if (this.createPanel.CreateType != FireCompartmentPartsCreatePanel.RadioType.Wall && this.selectPoint.Count > 0)
                        {
                            this.CreateParts(this.selectPoint[0], tempItem);
                        }
                    }

                    break;
            }

            GC.KeepAlive(this);
        }

        /// <summary>点選択イベント</summary>
        /// <param name="tempItem">選択点</param>
        /// <returns>選択の可否を返す</returns>
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            SelectedPoint selectedPoint = tempItem;
            if (this.selectPoint.Count > 0)
            {
                // Once a first point exists, the floor is taken from it, so the second corner is
                // checked against the same floor as the first.
                selectedPoint = this.selectPoint[0];
            }

            string baseFloor;
            // The floor is chosen in this order: the height panel's floor when enabled, then the
            // snapped entity's non-empty BaseFloor, then the current floor if the point has no
            // BaseFloor, and otherwise the point's own BaseFloor.
            if (HeightPanel.IsEnabledHeight)
            {
                baseFloor = HeightPanel.BaseFloor;
            }
            else if (selectedPoint.Entity is object && !string.IsNullOrEmpty(selectedPoint.Entity.BaseFloor))
            {
                baseFloor = selectedPoint.Entity.BaseFloor;
            }
            else if (string.IsNullOrEmpty(selectedPoint.BaseFloor))
            {
                baseFloor = this.FloorHeightSetting.CurrentFloorName;
            }
            else
            {
                baseFloor = selectedPoint.BaseFloor;
            }

            // Only a result of 0 accepts the point; any other value rejects the pick.
            return this.CheckLayerIDAndFloor(baseFloor) == 0;
        }

        /// <summary>選択解除</summary>
        public override void OnLeavePoint()
        {
            this.CancelUpdateEntities();
        }

        /// <summary>選択</summary>
        public override void OnSelectChangedPoint()
        {
            this.CancelUpdateEntities();
            FireCompartmentParts parts = null;
            switch (this.createPanel.CreateType)
            {
                case FireCompartmentPartsCreatePanel.RadioType.Symbol:
                    {
                        // In Symbol mode a single pick produces the final entity, built by the
                        // same overload the preview uses.
                        parts = this.CreateParts(this.selectPoint[0]);
                    }

                    break;

                default:
                    {
                        if (this.createPanel.CreateType == FireCompartmentPartsCreatePanel.RadioType.Wall)
                        {
                            if (this.selectPoint.Count == 0)
                            {
                                // Wall mode step one: the rubber-band base is cleared before the
                                // first point.
                                this.selectPoint.SetBasePoint();
                            }
                            else if (this.selectPoint.Count == 1)
                            {
                                this.selectPoint.SetBasePoint(this.selectPoint[0].Point);
                            }
                            else if (this.selectPoint.Count == 2)
                            {
                                // After the second point, the axis is anchored at that point. Its
                                // direction is the vector of the line from the second point back
                                // to the first. SelectItem then switches, so the next input is a
                                // distance along this axis.
                                this.selectPoint.SetBasePoint(this.selectPoint[1].Point);

                                Point point1 = this.selectPoint[0].Point;
                                Point point2 = this.selectPoint[1].Point;
                                Line line = new Line(point2, point1);
                                Point vactor = line.Vector;
                                this.selectVectorOnAxis.SetAxis(this.DrawingMode, this.selectPoint[1].Point, vactor);

                                this.SelectItem = this.selectVectorOnAxis;
                            }
                        }
                        else
                        {
                            if (this.selectPoint.Count == 2)
                            {
                                // Both locals refer to the same selector, so the call receives
                                // picks 0 and 1 in order.
                                SelectPoint beginp = this.selectPoint;
                                SelectPoint endp = this.selectPoint;
                                parts = this.CreateParts(endp[0], beginp[1]);
                            }
                        }
                    }

                    break;
            }

            StringCollection stringCollection = new StringCollection();
            // In Wall mode, and before the second corner in the other modes, parts stays null. The
            // else branch then runs with an empty collection, so no message is shown.
            if (parts is object && parts.CheckParameters(stringCollection))
            {
                this.FlushUpdateEntities();
                this.selectPoint.Clear();
                this.selectPoint.SetBasePoint();
                this.SelectItem = this.selectPoint;

                // Each successful creation records the current symbol size in the panel history.
                this.createPanel.AddHistory(this.createPanel.SymbolSize);
            }
            else
            {
                if (stringCollection.Count > 0)
                {
                    Message.Error(stringCollection);
                }

                // On failure, Symbol mode restarts its pick, and the corner mode restarts once two
                // corners exist. Wall mode keeps its points so the sequence can continue.
                switch (this.createPanel.CreateType)
                {
                    case FireCompartmentPartsCreatePanel.RadioType.Symbol:
                        {
                            this.selectPoint.Clear();
                            this.selectPoint.SetBasePoint();
                        }

                        break;

                    default:
                        {
                            if (this.createPanel.CreateType != FireCompartmentPartsCreatePanel.RadioType.Wall && this.selectPoint.Count >= 2)
                            {
                                this.selectPoint.Clear();
                                this.selectPoint.SetBasePoint();

                                this.SelectItem = this.selectPoint;
                            }
                        }

                        break;
                }
            }

            this.SetOperationMessage();
        }

        /// <summary>点および軸方向ベクトル選択イベント</summary>
        /// <param name="tempItem">選択ベクトル</param>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            this.CancelUpdateEntities();
            this.CreateParts(this.selectPoint[0], this.selectPoint[1], tempItem);

            GC.KeepAlive(this);
        }

        /// <summary>点および軸方向ベクトル選択解除</summary>
        public override void OnLeaveVectorOnAxis()
        {
            this.CancelUpdateEntities();
        }

        /// <summary>点および軸方向ベクトル選択イベント</summary>
        /// <param name="item">選択ベクトル</param>
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
        {
            this.CancelUpdateEntities();

            // The floor check mirrors OnSelectingPoint, but uses the first wall point. It rejects
            // the distance pick before any entity is built.
            SelectedPoint selectedPoint = this.selectPoint[0];
            if (selectedPoint is object)
            {
                string baseFloor;
                if (HeightPanel.IsEnabledHeight)
                {
                    baseFloor = HeightPanel.BaseFloor;
                }
                else if (selectedPoint.Entity is object && !string.IsNullOrEmpty(selectedPoint.Entity.BaseFloor))
                {
                    baseFloor = selectedPoint.Entity.BaseFloor;
                }
                else if (string.IsNullOrEmpty(selectedPoint.BaseFloor))
                {
                    baseFloor = this.FloorHeightSetting.CurrentFloorName;
                }
                else
                {
                    baseFloor = selectedPoint.BaseFloor;
                }

                if (this.CheckLayerIDAndFloor(baseFloor) != 0)
                {
                    // A rejected pick returns with the preview already cancelled and the selector
                    // state unchanged, so the user can pick again.
                    return;
                }
            }

            // The entity is built only after the floor check passes; validation and commit then
            // follow the same pattern as in OnSelectChangedPoint.
            var parts = this.CreateParts(this.selectPoint[0], this.selectPoint[1], item);

            StringCollection stringCollection = new StringCollection();
            if (parts is object && parts.CheckParameters(stringCollection))
            {
                this.FlushUpdateEntities();
                this.selectPoint.Clear();
                this.selectPoint.SetBasePoint();
                this.SelectItem = this.selectPoint;
                this.createPanel.AddHistory(this.createPanel.SymbolSize);
            }
            else if (stringCollection.Count > 0)
            {
                Message.Error(stringCollection);
            }

            this.SetOperationMessage();
        }

        /// <summary>操作メッセージの設定</summary>
        private void SetOperationMessage()
        {
            // The message is chosen from the mode and the current step. In Wall mode the step is
            // read from SelectItem and the point count.
            switch (this.createPanel.CreateType)
            {
                case FireCompartmentPartsCreatePanel.RadioType.Symbol:
                    {
                        this.OperationMessage = "Specifies where to place the fire compartment penetration. The center is the standard.";
                    }

                    break;

                default:
                    {
                        if (this.createPanel.CreateType == FireCompartmentPartsCreatePanel.RadioType.Wall)
                        {
                            SelectPoint selectPoint = this.selectPoint;
                            // While point picking is active in Wall mode, the count tells the
                            // first pick from the second. The axis step means the third input, the
                            // length.
                            if (this.SelectItem == selectPoint)
                            {
                                if (selectPoint.Count == 0)
                                {
                                    this.OperationMessage = "Specify one position as the reference for penetrating the fire protection compartment and two positions at both ends. The first point specifies the reference position.";
                                }
                                else
                                {
                                    this.OperationMessage = "The second point specifies the position to draw the fire protection compartment penetration.";
                                }
                            }
                            else
                            {
                                this.OperationMessage = "The third point specifies the length of the fire protection compartment penetration.";
                            }
                        }
                        else
                        {
                            if (this.selectPoint.Count == 0)
                            {
                                this.OperationMessage = "Specifies the vertices of the fire compartment penetration.";
                            }
                            else
                            {
                                this.OperationMessage = "Specify the other vertex on the diagonal.";
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>防火区画貫通作成</summary>
        /// <param name="selectedPoint">選択点</param>
        /// <returns>防火区画貫通</returns>
        private FireCompartmentParts CreateBaseParts(SelectedPoint selectedPoint)
        {
            // Every overload starts here. Pen, paint and the attribute fields come from the design
            // and create panels before the shape is set.
            FireCompartmentParts parts = (FireCompartmentParts)this.CreateEntity(typeof(FireCompartmentParts));
            parts.PenColor = this.DesignPanel.Color;
            parts.PenWidth = this.DesignPanel.Width;
            parts.PenPattern = this.DesignPanel.Pattern;
            parts.Paint = this.DesignPanel.Paint;
            parts.SymbolSize = this.createPanel.SymbolSize;
            parts.Classification = this.createPanel.Classification;
            parts.Type = this.createPanel.Type;
            parts.CertificationNumber = this.createPanel.CertificationNumber;

            // The same floor precedence as in OnSelectingPoint is used, so the floor that was
            // checked is the floor the entity gets.
            if (HeightPanel.IsEnabledHeight)
            {
                parts.BaseFloor = HeightPanel.BaseFloor;
            }
            else if (selectedPoint.Entity is object && !string.IsNullOrEmpty(selectedPoint.Entity.BaseFloor))
            {
                parts.BaseFloor = selectedPoint.Entity.BaseFloor;
            }
            else if (string.IsNullOrEmpty(selectedPoint.BaseFloor))
            {
                parts.BaseFloor = this.FloorHeightSetting.CurrentFloorName;
            }
            else
            {
                parts.BaseFloor = selectedPoint.BaseFloor;
            }

            // The layer ID is resolved for the entity's own floor, after BaseFloor is assigned.
            parts.LayerID = this.GetLayerIDAndFloorCheck(parts.BaseFloor);

            GC.KeepAlive(this);
            return parts;
        }

        /// <summary>防火区画貫通作成</summary>
        /// <param name="selectedPoint1">初めの選択点</param>
        /// <param name="selectedPoint2">最後の選択点</param>
        /// <returns>防火区画貫通</returns>
        private FireCompartmentParts CreateParts(SelectedPoint selectedPoint1, SelectedPoint selectedPoint2)
        {
            var parts = this.CreateBaseParts(selectedPoint1);

            // The base point starts at the midpoint of the two corners. For example, (0,0,0) and
            // (400,200,0) give (200,100,0).
            var basePoint = (selectedPoint1.Point + selectedPoint2.Point) * 0.5;
            parts.BasePoint = basePoint;
            parts.Vector = selectedPoint2.Vector;
            // The normal is the unit cross product of the second point's normal and vector, so it
            // is perpendicular to both.
            parts.Normal = Point.Cross(selectedPoint2.Normal, selectedPoint2.Vector).UnitVector();

            parts.Shape = FireCompartmentParts.ShapeType.Wall;

            var length = selectedPoint2.Point - selectedPoint1.Point;
            var vector = parts.Vector;
            // Width and Height are the absolute values Point.Valvavan returns for the diagonal
            // against Vector and against Normal. Taking the absolute value means the order of the
            // corners does not matter.
            parts.Width = System.Math.Abs(Point.Valvavan(vector, length));
            var vertical = selectedPoint2.Point - selectedPoint1.Point;
            var normal = parts.Normal;
            parts.Height = System.Math.Abs(Point.Valvavan(normal, vertical));

            //// 中央位置調整
            var comp2 = selectedPoint2.Point - selectedPoint1.Point;
            var yvector = parts.YVector;
            var move = parts.YVector * comp2.ComponentsOfVector(yvector) * 0.5;
            var newP = parts.BasePoint - move;
            parts.BasePoint = newP;

            GC.KeepAlive(this);
            return parts;
        }

        /// <summary>防火区画貫通作成</summary>
        /// <param name="selectedPoint1">初めの選択点</param>
        /// <param name="selectedPoint2">最後の選択点</param>
        /// <param name="selectedVectorOnAxis">選択ベクトル</param>
        /// <returns>防火区画貫通</returns>
        private FireCompartmentParts CreateParts(SelectedPoint selectedPoint1, SelectedPoint selectedPoint2, SelectedVectorOnAxis selectedVectorOnAxis)
        {
            FireCompartmentParts parts = this.CreateBaseParts(selectedPoint1);

            // The points are read from this.selectPoint, not from the parameters. Callers pass
            // selectPoint[0] and [1], so they match, and selectedPoint1 only feeds
            // CreateBaseParts. The far end lies back from the second point along the
            // first-to-second direction, scaled by the axis value. A vector of (1,0,0) with a
            // value of 300 gives the second point minus (300,0,0).
            var point = this.selectPoint[1].Point - (new Line(this.selectPoint[0].Point, this.selectPoint[1].Point).Vector * selectedVectorOnAxis.Value);

            var line = new Line(this.selectPoint[1].Point, point);
            // The entity is centred on the segment between the second point and that far end, and
            // it lies in the plane of the first point's normal.
            parts.BasePoint = line.Middle;
            parts.Vector = line.Vector;
            parts.Normal = this.selectPoint[0].Normal;

            parts.Shape = FireCompartmentParts.ShapeType.Wall;

            // Width is the segment length. Height is not measured but taken as the panel's
            // thickness.
            parts.Width = line.Length();
            parts.Height = this.createPanel.Thickness;

            GC.KeepAlive(this);
            return parts;
        }

        /// <summary>防火区画貫通作成 プレビュー用</summary>
        /// <param name="selectedPoint">選択点</param>
        /// <returns>防火区画貫通</returns>
        private FireCompartmentParts CreateParts(SelectedPoint selectedPoint)
        {
            FireCompartmentParts parts = this.CreateBaseParts(selectedPoint);

            // This overload also builds the committed symbol in OnSelectChangedPoint. A fill
            // without an outline is switched to a fill with one.
            if (parts.Paint == PaintFlags.FilledWithoutLine)
            {
                parts.Paint = PaintFlags.FillWithLine;
            }

            parts.BasePoint = selectedPoint.Point;
            parts.Vector = selectedPoint.Vector;
            parts.Normal = selectedPoint.Normal;

            parts.Shape = FireCompartmentParts.ShapeType.Symbol;

            // Symbol shapes always use a fixed 100 by 100 width and height. SymbolSize, set in
            // CreateBaseParts, is a separate value.
            parts.Width = 100.0;
            parts.Height = 100.0;

            GC.KeepAlive(this);
            return parts;
        }

        /// <summary>パネルのラジオボタン変更イベント</summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void CreatePanelRadioChangedEvent(object sender, EventArgs e)
        {
            // Switching modes drops every pick and returns to point selection. This holds even
            // from the axis step, since the stored points would not fit the new mode.
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            this.SelectItem = this.selectPoint;

            // The message is refreshed before RepeatTemp, so it already matches the new mode.
            this.SetOperationMessage();

            this.RepeatTemp();
        }

        /// <summary>パネルのパラメータ変更イベント</summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void CreatePanelParamChangedEvent(object sender, EventArgs e)
        {
            // A parameter change keeps the picks and only calls RepeatTemp, unlike a radio change.
            this.RepeatTemp();
        }
    }
}
