/*
 * Runs an interactive command that rotates a layout viewport's view, either from two picked points
 * or from an angle typed into the ribbon. Picked points go from selectPoint to OnMovePoint for a
 * live angle preview, to OnSelectChangedPoint for the real rotation, and to OnDrawWindowRubber for
 * the rubber band. GetRotate turns the pick line into a target angle, and panel2 chooses whether
 * that line is aligned horizontally or vertically. The target viewport comes from GetViewport: the
 * one fixed by the arguments in OnInitialize, otherwise the viewport under the first picked point.
 * The new rotation is written to the viewport entity, its offset is corrected so the base point
 * stays put on paper, and FlushUpdateEntities commits the change.
 */
using System;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Drawing;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ビューポートの回転を行います。
	/// </summary>
	public class ViewportRotate : Command
	{
        /// <summary>
        /// 点選択用です。
        /// </summary>
        SelectPoint selectPoint;

        /// <summary>
        /// ビューポートを保持します。
        /// </summary>
        Viewport viewport;

        /// <summary>
        /// ビューポート制御用パネル。
        /// </summary>
        ViewportRotatePanel1 panel1;

        /// <summary>
        /// ビューポート制御用パネル。
        /// </summary>
        ViewportRotatePanel2 panel2;

        /// <summary>
        /// ラバー表示をする。
        /// </summary>
        bool showRubber;

        /// <summary>
        /// テンプポイント
        /// </summary>
        ValleLia.Math.Point tempPoint;

		/// <summary>
		/// 初期化。
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The command works from points rather than entities, so any preselection is dropped.
			selectEntity.Clear();

            // ビューポートの指定があれば取得します。
            if (args.Length >= 2)
            {
                // A viewport ID in args[1] fixes the command to that viewport: GetViewport then
                // returns it regardless of where points are picked, and the command ends after one
                // rotation.
                uint viewportID = StringConvert.ToUInt32(args[1]);
                // An ID of 0 is rejected, so initialization fails and the command does not start.
                if (viewportID == 0) return false;

                // ビューポートを取得します。
                viewport = Viewports[viewportID];

                // ビューが存在しない場合は、終了する。
                if (viewport == null)
                {
                    // An ID with no matching viewport also aborts initialization.
                    return false;
                }
            }

            ////////////////////////
            // 選択方法の作成

			// 点選択にします。
			selectPoint = new SelectPoint();
			// TempPoint mode lets OnMovePoint receive the pen position before a click, which
			// drives the live angle and the rubber band.
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.TempPoint;

			// 補正用の線を表示しないようにする。
			selectPoint.HideReviseRubber = true;

            ///////////////////
            //リボン用のパネル

            // 各コントロールを初期化します。
            panel1 = new ViewportRotatePanel1();
            // Only a fixed viewport is known this early; without one, the angle box is filled once
            // the first point identifies a viewport.
            if (viewport != null)
            {
                panel1.Angle = viewport.View.Rotate;
            }

            // ビューが変更された時のイベントを捕らえます。
            panel1.InputModeChanged += new EventHandler(InputModeChanged);
            panel1.AngleChanged += new EventHandler(AngleChanged);

            // リボン用パネルを初期化。
            panel2 = new ViewportRotatePanel2();

            //////////////////////
            // コマンドリボンに追加
            this.AddPanel(panel2, 20);
            this.AddPanel(panel1, 21);

            // selectPoint, panel1 and panel2 are created here and are used by every later handler,
            // so OnInitialize must succeed before OnStart runs.
            return true;
		}

		/// <summary>
		/// 最初に一回だけ呼ばれます。
		/// </summary>
        public override void OnStart()
        {
            // 点選択を追加します。
            this.SelectItem = selectPoint;

            // 操作メッセージを設定します。
            SetOperationMessage();
        }

        /// <summary>
        /// 終了します。
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// ペン移動時のイベントです。
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Nothing is previewed until a base point exists, because selectPoint[0] is the centre
            // of the measured line.
            if (selectPoint.Count >= 1)
            {
                // ラバー表示をします。
                showRubber = true;
                // The pen position is kept so OnDrawWindowRubber can draw the line from the base
                // point to it.
                this.tempPoint = tempItem.Point;

                // 角度を求めます。
                panel1.Angle = GetRotate(selectPoint[0].Point, tempItem.Point);
            }
        }

        /// <summary>
        /// ペン移動終了時のイベントです。
        /// </summary>
        public override void OnLeavePoint()
        {
            // ラバーを非表示にする。
            showRubber = false;

            // ビューポートを取得します。
            Viewport currentViewport = GetViewport();
            // Once the pen leaves, the angle box returns from the previewed angle to the
            // viewport's actual rotation.
            if (currentViewport != null)
            {
                panel1.Angle = currentViewport.View.Rotate;
            }
        }

		/// <summary>
		/// 選択した点が変更された時に呼ばれます。
		/// </summary>
		public override void OnSelectChangedPoint()
		{
            // A second point completes the line from the base point; the view is rotated so that
            // line becomes horizontal or vertical on paper.
            if (selectPoint.Count >= 2)
            {
                ////////////
                // 回転します

                // 基準点の座標にします。
                SelectedPoint entries0 = selectPoint[0];

                // 回転角度を求めます。
                SelectedPoint entries1 = selectPoint[1];
                // GetRotate already adds the current View.Rotate, so this is the absolute rotation
                // to assign, not a delta.
                double angle = GetRotate(entries0.Point, entries1.Point);

                // リボン用にビューポートを取得します。
                Viewport viewport = GetViewport();
                if (viewport != null)
                {
                    // A locked viewport is left unchanged and only an error message is shown.
                    if (viewport.Lock == false)
                    {
                        // The change is made on the viewport entity found by ID, while the
                        // Viewport object is still used for paper conversions before and after the
                        // change.
                        Entities.Drawing.Viewport targetViewport = this.FindEntity(viewport.ID) as Entities.Drawing.Viewport;
                        if (targetViewport != null)
                        {
                            // 基準となった座標の用紙上での点を取得します。
                            ValleLia.Math.Point beforePaperPoint = viewport.PointToPaper(entries0.Point);

                            // 回転をさせます。
                            targetViewport.Rotate = angle;

                            // 回転後の基準となった座標の用紙上での点を取得します。
                            ValleLia.Math.Point afterPaperPoint = viewport.PointToPaper(entries0.Point);

                            // ビューポートのオフセットを修正します。
                            // ズレが元に戻るようにオフセットに足します。
                            ValleLia.Math.Point offset = targetViewport.Offset;
                            // The base point's paper position is measured before and after the
                            // rotation, and the difference is added to the offset to undo the
                            // drift. Example: (100,50) before, (110,45) after and offset (0,0)
                            // give an offset of (-10,5).
                            ValleLia.Math.Point nowOffset = beforePaperPoint - afterPaperPoint + offset;

                            // 現在のビューポートに合わせてスクロールの余白をセーブします。
                            targetViewport.Offset = nowOffset;

                            //
                            // 今までのコードとの互換性のために、ビューポートのスクロールをセーブする処理
                            //   を追加します。
                            // このコードは、回転角を指定した時の処理を追加した時に行われました。
                            // ビューポートのオフセットや有効枠の設定が、ビューポートの外部で行われているので
                            //   不備があります。今までにビューポートのオフセットを設定した関数には
                            //   このような処理がありませんので、互換性を守るためにこのコードを残しておきます。
                            targetViewport.SaveOffsetByCurrentScrollPosition();
                        }
                    }
                    else
                    {
                        ValleLia.Application.Message.Error("ビューが固定されているため処理できません。");
                    }
                }

                // This runs even when the viewport was locked or the entity was not found, so the
                // flush may commit nothing.
                FlushUpdateEntities();

                // 位置入力ならば終了する。
                if (this.viewport != null)
                {
                    // With a fixed viewport the command ends; otherwise the points are cleared and
                    // picking restarts so another viewport can be rotated.
                    this.CommandEnd();
                }
                else
                {
                    // 点を再取得する。
                    selectPoint.Clear();
                    SetOperationMessage();
                }

            }
            else if (selectPoint.Count >= 1)
            {
                SelectedPoint selectPaper = selectPoint[0];
                // The first pick becomes the base point for the following picks.
                selectPoint.SetBasePoint(selectPaper.Point);
                SetOperationMessage();

                // ビューポートがあれば、角度を取得しておく。
                Viewport viewport = GetViewport();
                if (viewport != null)
                {
                    panel1.Angle = viewport.View.Rotate;
                }
                else
                {
                    // No viewport lies under the point, so the angle box is reset to 0.
                    panel1.Angle = 0;
                }
            }
            else
            {
                // 基準点をクリアーします。
                selectPoint.SetBasePoint();
                // With no points left the message falls back to asking for a base point.
                SetOperationMessage();

                // ウィンドウからのときは角度を 0 クリアーする
                Viewport viewport = GetViewport();
                if (viewport != null)
                {
                    panel1.Angle = viewport.View.Rotate;
                }
                else
                {
                    panel1.Angle = 0;
                }
            }


		}

        /// <summary>
        /// コンテキスト UI パネルを作成して、このコマンド専用の UI パネルに値を設定します。
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // 独自パネルを作成します。
            ViewportRotatePanel2 panel = new ViewportRotatePanel2();
            // The context panel copies the ribbon panel's choice and keeps a link back, so a
            // change in either is reflected in the ribbon's panel2 that GetRotate reads.
            panel.InitContextPanel(this.panel2);
            contextForm.Panel = panel;
        }

        /// <summary>
        /// コマンド中に Enter が押された事を処理します。
        /// </summary>
        public override void OnEnter()
        {
            // In numeric entry mode, Enter applies the typed angle; ValueEnter rotates around the
            // base point if one exists, else around the viewport centre.
            if (panel1.InputMode)
            {
                // Enter が押されたことを処理します。
                ValueEnter(panel1.Angle);

                if (this.viewport != null)
                {
                    this.CommandEnd();
                }
                else
                {
                    // Without a fixed viewport, the command leaves numeric mode and point picking
                    // starts again.
                    panel1.InputMode = false;
                    selectPoint.Clear();
                    this.SelectItem = selectPoint;
                    SetOperationMessage();
                }
            }
            else if (selectPoint.Count == 0)
            {
                // Enter before any point is picked ends the command.
                CommandEnd();
            }
        }

        /// <summary>
        /// 入力を促す状態を返します。
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            // The enabled state matches the cases in which OnEnter acts: numeric entry mode, or no
            // point picked yet.
            if (panel1.InputMode)
            {
                status.Enabled = true;
            }
            else if (selectPoint.Count == 0)
            {
                status.Enabled = true;
            }
            else
            {
                status.Enabled = false;
            }
        }

        /// <summary>
        /// Back キーが押された状態とします。
        /// </summary>
        public override void OnBack()
        {
            // Back first leaves numeric entry, then undoes committed rotations one at a time, and
            // ends the command only when nothing has been flushed.
            if (panel1.InputMode)
            {
                // 戻ります。
                panel1.InputMode = false;
                this.SelectItem = selectPoint;
                SetOperationMessage();
            }
            else if (this.FlushCount > 0)
            {
                // １つ前に戻ります。
                Undo();
            }
            else
            {
                // コマンド終了
                CommandEnd();
            }
        }

        /// <summary>
        /// Back キーが押された時の状態を返します。
        /// </summary>
        /// <param name="status">Enter キーの状態が格納されます。</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // 常にONとします。
            status.Enabled = true;
        }

        /// <summary>
        /// ラバーを表示します。
        /// </summary>
        public override void OnDrawWindowRubber(DrawingPanel drawingPanel, System.Drawing.Graphics graphics)
		{
			// The flag is set by OnMovePoint and cleared by OnLeavePoint and SetOperationMessage,
			// so the rubber band shows only while the pen is over the drawing.
			if (showRubber == false) return;
            if (selectPoint.Count == 0) return;

            // 対象となるビューポートを取得します。
            Viewport viewport = GetViewport();
            if (viewport != null)
            {

                // 現在表示しているレイアウトなのかチェックします。
                if (drawingPanel.LayoutID != viewport.LayoutID) return;

                // 回転角度。
                ValleLia.Math.View rotate = viewport.View;
                // Subtracting the current rotation leaves the extra rotation still to apply.
                // Example: in horizontal mode GetRotate returns R - a, so this is -a, and a pick
                // line at 20 degrees is turned by -20 degrees onto the horizontal.
                double angle = GetRotate(selectPoint[0].Point, tempPoint) - rotate.Rotate;


                ValleLia.Math.Point startPoint = viewport.PointToPaper(selectPoint[0].Point);
                ValleLia.Math.Point endPoint = viewport.PointToPaper(tempPoint);

                // 回転中の方向線は直線にします。
                ValleLia.Math.Point paperPoint = endPoint - startPoint;
                // The pick vector is rotated about the base point to show where the picked point
                // will end up after the rotation.
                paperPoint.RotateZ(angle);
                paperPoint += startPoint;

                // ウィンドウの座標にします。
                ValleLia.Math.Point center = endPoint - startPoint;
                // The paper angle of the pick line is where the arc starts.
                double startAngle = center.AngleXY();
                System.Drawing.PointF ss = startPoint;
                // The paper points are converted to window pixels before drawing.
                System.Drawing.PointF reStart = drawingPanel.PointToWindowF(ss);
                System.Drawing.PointF ee = endPoint;
                System.Drawing.PointF reEnd = drawingPanel.PointToWindowF(ee);
                System.Drawing.PointF ra = paperPoint;
                System.Drawing.PointF reRa = drawingPanel.PointToWindowF(ra);

                // ペンを作成します。
                System.Drawing.Pen pen = new System.Drawing.Pen(ValleLia.Application.SystemColors.Rubber);

                // ラバーを表示します。
                graphics.DrawLine(pen, reStart, reEnd);//ラバーを表示

                // The second line runs from the base point to the rotated position.
                graphics.DrawLine(pen, reStart, reRa);//ラバーを表示

                // 矢印を表示します。
                // 始点と終点が同じ位置の時は矢印を表示しません。
                float centerX = 0;
                float centerY = 0;

                // The arc radius is the pick line's length in window pixels, so a zero-length line
                // draws no arc and no arrow.
                ValleLia.Math.PointF tmp = new ValleLia.Math.PointF((float)(reEnd.X - reStart.X), (float)(reEnd.Y - reStart.Y), 0);
                if (tmp.Length() > 0)
                {
                    //円弧描く
                    // 始点を基準に両端矢印で表示します。
                    float r = tmp.Length() * 2;

                    // The bounding square of the arc is centred on the base point, with a side of
                    // twice the radius.
                    centerX = (float)reStart.X - tmp.Length();
                    centerY = (float)reStart.Y - tmp.Length();
                    // Both angles are negated because GDI+ measures arc angles clockwise in window
                    // space.
                    graphics.DrawArc(pen, centerX, centerY, r, r, (float)-startAngle, (float)-angle);

                    // Two 5-by-10 pixel strokes at the rotated point form the arrow head;
                    // horizontal mode points them along the Y axis and vertical mode along the X
                    // axis, and the sign depends on where the end point lies relative to the
                    // start.
                    if (panel2.Horizontal)
                    {
                        // 終点が上
                        if (reEnd.Y > reStart.Y)
                        {
                            float cy = (float)reRa.Y + 10;
                            float cx = (float)reRa.X + 5;
                            graphics.DrawLine(pen, (float)reRa.X, (float)reRa.Y, cx, cy);//ラバーを表示

                            float cy2 = (float)reRa.Y + 10;
                            float cx2 = (float)reRa.X - 5;
                            graphics.DrawLine(pen, (float)reRa.X, (float)reRa.Y, cx2, cy2);//ラバーを表示
                        }
                        // 終点が下
                        else
                        {
                            float cy = (float)reRa.Y - 10;
                            float cx = (float)reRa.X + 5;
                            graphics.DrawLine(pen, (float)reRa.X, (float)reRa.Y, cx, cy);//ラバーを表示

                            float cy2 = (float)reRa.Y - 10;
                            float cx2 = (float)reRa.X - 5;
                            graphics.DrawLine(pen, (float)reRa.X, (float)reRa.Y, cx2, cy2);//ラバーを表示
                        }
                    }
                    else
                    {
                        // 終点が右
                        if (reEnd.X > reStart.X)
                        {
                            float cy = (float)reRa.Y + 5;
                            float cx = (float)reRa.X + 10;
                            graphics.DrawLine(pen, (float)reRa.X, (float)reRa.Y, cx, cy);//ラバーを表示

                            float cy2 = (float)reRa.Y - 5;
                            float cx2 = (float)reRa.X + 10;
                            graphics.DrawLine(pen, (float)reRa.X, (float)reRa.Y, cx2, cy2);//ラバーを表示
                        }
                        else
                        {
                            float cy = (float)reRa.Y + 5;
                            float cx = (float)reRa.X - 10;
                            graphics.DrawLine(pen, (float)reRa.X, (float)reRa.Y, cx, cy);//ラバーを表示

                            float cy2 = (float)reRa.Y - 5;
                            float cx2 = (float)reRa.X - 10;
                            graphics.DrawLine(pen, (float)reRa.X, (float)reRa.Y, cx2, cy2);//ラバーを表示
                        }
                    }
                }

                // ペンを破棄します。
                pen.Dispose();
            }
        }

		#region イベント

		/// <summary>
		/// ビューポート用パネルの入力モードが変更された時の処理を行います。
		/// </summary>
        private void InputModeChanged(object sender, EventArgs e)
		{
            // 入力モードの設定。
			if (panel1.InputMode)
			{
				// While typing an angle, point picking is turned off by removing the select item.
				this.SelectItem = null;
			}
			else
			{
				this.SelectItem = selectPoint;
			}

            // 操作情報を設定します。
			SetOperationMessage();

            // レイアウトをマークします。
            Viewport viewport = GetViewport();
            if (viewport != null)
            {
                // The layout is redrawn so the rubber band disappears or reappears with the mode
                // change.
                SetRedrawWindow(viewport.LayoutID);
            }
		}

		/// <summary>
		/// 角度ボックスを変更した時の処理を行います。
		/// </summary>
		private void AngleChanged(object sender, EventArgs e)
		{
		}

        /// <summary>
        /// 操作メッセージを設定します。
        /// </summary>
        private void SetOperationMessage()
        {
            // ラバーはいちど非表示にします。
            showRubber = false;

            // 入力モードの対応。
            if (panel1.InputMode)
            {
                // The angle box is enabled in numeric mode, after a base point is picked, or when
                // a fixed viewport exists; before that no viewport is known to rotate.
                panel1.EnabledAngle = true;
                this.OperationMessage = "リボンの[回転角]を入力し確定(Enter)します";
            }
                // ポイント入力
            else if (selectPoint.Count == 1)
            {
                panel1.EnabledAngle = true;
                // One picked point means the next point sets the alignment direction.
                this.OperationMessage = "水平または垂直にする点を指定します。ビューの回転角を数値で指定する場合はリボンの[回転角]を入力します";
            }
                // 角度の指定を許可するようにする。
            else if (viewport != null)
            {

                panel1.EnabledAngle = true;
                this.OperationMessage = "回転の基準点を指定します。ビューの回転角を数値で指定する場合はリボンの[回転角]を入力します";
            }
                // 点入力
            else
            {
                // No fixed viewport and no point yet, so only the base point can be given.
                panel1.EnabledAngle = false;
                this.OperationMessage = "回転の基準点を指定します";
            }
        }

        /// <summary>
        /// 値の入力用処理
        /// </summary>
        private void ValueEnter(double value)
        {
            // 対象となるビューポートを取得します。
			Viewport viewport = GetViewport();
            // With no viewport known, nothing rotates, but the points are still cleared and the
            // message reset.
            if (viewport != null)
			{
                // ビューポートを回転させます
                Entities.Drawing.Viewport targetEntity = this.FindEntity(viewport.ID) as Entities.Drawing.Viewport;
                if(targetEntity != null)
                {
                    // With a base point, the typed angle rotates about it and the offset is
                    // corrected as in OnSelectChangedPoint; otherwise the viewport centre is kept.
                    if (selectPoint.Count >= 1)
                    {
                        // 基準となった座標の用紙上での点を取得します。
                        ValleLia.Math.Point beforePoint = viewport.PointToPaper(selectPoint[0].Point);

                        // 回転をさせます。
                        targetEntity.Rotate = value;

                        // 回転後の基準となった座標の用紙上での点を取得します。
                        ValleLia.Math.Point afterPoint = viewport.PointToPaper(selectPoint[0].Point);

                        // ビューポートのオフセットを修正します。
                        // ズレが元に戻るようにオフセットに足します。
                        ValleLia.Math.Point offset = targetEntity.Offset;
                        ValleLia.Math.Point nowOffset = beforePoint - afterPoint + offset;

                        // 現在のビューポートに合わせてスクロールの余白をセーブします。
                        targetEntity.Offset = nowOffset;
                    }else{
                        // The centre is read before the rotation and written back afterwards so
                        // the view turns about its own centre.
                        ValleLia.Math.Point point          = viewport.Center;
                        targetEntity.Rotate = value;
                        targetEntity.Center = point;
                    }
                }
            }

            // Commits the entity change so that it can be undone by OnBack.
            FlushUpdateEntities();

            // 保持された点を削除します。
            selectPoint.Clear();

            // 操作情報を設定します。
            this.OperationMessage = "回転の基準点を指定します";

            // 位置入力ならば終了する。
            if (this.viewport != null)
            {
                // A fixed viewport ends the command after one numeric rotation.
                this.CommandEnd();
            }
        }

        /// <summary>
        /// 回転角度を求めます。
        /// </summary>
        /// <param name="s">回転の基準点です。</param>
        /// <param name="e">回転の終点です。</param>
        private double GetRotate(ValleLia.Math.Point s, ValleLia.Math.Point e)
        {
            double angle;

            // ビューポートを取得します。
            Viewport currentViewport = GetViewport();
            if (currentViewport == null)
            {
                // With no viewport there is no view to measure against, so the angle is 0.
                return 0.0;
            }

            // 回転の基準点を用紙上での座標にします。
            s = currentViewport.PointToPaper(s);
            // 回転の終点を用紙上での座標にします。
            e = currentViewport.PointToPaper(e);

            // 回転方法をオプションから得る。
            ValleLia.Math.Point tmp = e - s;
            // The line from s to e is measured on paper, so the view's current rotation is already
            // included in the direction.
            angle = ValleLia.Math.Angle.ReviseHalf(tmp.AngleXY());

            // 水平
            if (panel2.Horizontal)
            {
                // Horizontal: the current rotation is reduced by the line's angle. Example:
                // rotation 30 and a line at 10 degrees give 20.
                angle = currentViewport.View.Rotate - angle;
            }
            // 垂直
            else if (angle >= 0)
            {
                // Vertical: the line is turned to +90 or -90 degrees, whichever its sign is closer
                // to. Example: rotation 30 and a line at 60 degrees give 30 + 30 = 60.
                angle = currentViewport.View.Rotate + (90 - angle);
            }
            else
            {
                // Example: rotation 30 and a line at -60 degrees give 30 + (-30) = 0.
                angle = currentViewport.View.Rotate + (-90 - angle);
            }

            // 回転角をもとめます。
            double ret = Calc.Round(angle, 4);

            return ret;
        }

        /// <summary>
        /// コマンドに有効なビューポートを取得します。
        /// </summary>
        /// <returns>現在の有効なビューポートが返されます。</returns>
        private Viewport GetViewport()
        {
            // 始めから指定されたビューポートがあるならそれを使う。
            if (viewport != null)
            {
                // A viewport fixed at initialization takes precedence over the picked points.
                return viewport;
            }

            // 点選択
            if (selectPoint.Count > 0)
            {
                // Otherwise the viewport under the first picked point is used, so all later points
                // act on that viewport.
                return selectPoint[0].Viewport;
            }

            // Before any pick and with no fixed viewport, callers get null and skip their viewport
            // work.
            return null;
        }

        #endregion
    }
}
