/*
 * Runs an interactive command that moves the drawing's global origin and can also rotate it about
 * Z. The user can pick the new origin with selectVector, or type X/Y/Z and an angle in the ribbon
 * panel. Pushing the angle button switches to picking a rotation centre on a flat view
 * (selectPoint) and then an angle (selectAngle). Every handler branches on which of these three
 * selectors, or none, is in SelectItem, and SetOperationMessage shows the matching prompt. While
 * input changes, a rubber XYZ axis is redrawn at the current vector and angle; committing calls
 * MoveOrigin and RotateZOrigin, registers and flushes updated entities, and ends the command.
 */
using System;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	//	グローバル原点位置変更
	public class ChangeBasePoint : Command
	{
		//	基本点選択用アイテム
		private SelectVector selectVector;
		//	基本点選択用アイテム(回転)
		private SelectPoint selectPoint;
		//	回転角度選択用アイテム
		private SelectAngle selectAngle;

		//	指示点による移動量
		private Point movedVector;
		//	コマンド用のリボンコントロール
		private ChangeBasePointPanel panel;

		//	オブジェクト描画のラバー
		private RubberOfPrimitive rubber;
		//	オブジェクトの基本図形データ
		private XYZAxis xyzAxis;

		//	コンストラクタ
		public ChangeBasePoint()
		{
		}

		//	コマンド初期化
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			//	選択を無効にする
			selectEntity.Clear();

			//	基本点の選択、移動
			selectVector = new SelectVector();
			// The vector selection starts from Point.Empty in model mode, so the picked vector is
			// measured from that point.
			selectVector.SetBasePoint(DrawingMode.Model, Point.Empty);

			//	基本点の選択（回転）
			selectPoint = new SelectPoint();
			// Rotation centres must be picked on a plane; OnSelectChangedPoint also rejects picks
			// made in a view with non-zero elevation.
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.SpecifyPlanePoint;

			//	回転角度の選択
			selectAngle = new SelectAngle();

			//	操作リボンのデザイン
			panel = new ChangeBasePointPanel();
			AddPanel(panel, 20);
			// These four panel events carry typed values, the angle and the angle button back into
			// this command's SelectItem state.
			panel.InputModeChanged += new EventHandler(this.InputModeChanged);
			panel.VectorChanged += new EventHandler(this.VectorChanged);
			panel.AngleChanged += new EventHandler(this.AngleChanged);
			panel.AngleButtonPushed += new EventHandler(this.AngleButtonPushed);


			//	ラバー
			rubber = new RubberOfPrimitive();
			// The rubber is made visible once and then refilled by UpdateRubberAngleAndVector on
			// every change.
			rubber.Visible = true;
			AddRubberItem(rubber);



			//	軸オブジェクトの設定
			xyzAxis = new XYZAxis();
			xyzAxis.AxisColorX = Application.SystemColors.Rubber;
			xyzAxis.AxisColorY = Application.SystemColors.Rubber;
			xyzAxis.AxisColorZ = Application.SystemColors.Rubber;
			xyzAxis.Length = 8.0f;

			return true;
		}

		//	コマンド操作開始
		public override void OnStart()
		{
			//	基本点の選択から開始
			SelectItem = selectVector;

			//	ラバーの再描画と基準点情報の設定
			this.UpdateRubberAngle();
			// UpdateRubberAngle never moves the axis BasePoint (it passes isSetVector false), so
			// the axis is first placed at whatever vector the panel already holds.
			Point vector = panel.Vector;
			xyzAxis.BasePoint = vector;

			//	操作メッセージの設定
			SetOperationMessage();
		}

		//	基本点の移動
		public override void OnMoveVector(SelectedVector tempItem)
		{
			// The panel's Vector setter ignores this write while the user is typing, so typed
			// values survive cursor tracking; the rubber axis still follows the cursor.
			panel.Vector = tempItem.Vector;
			this.UpdateRubberAngleAndVector(tempItem.Vector, true);
		}

		//	基本点の移動（項目解除）
		public override void OnLeaveVector()
		{
			// When the cursor leaves, the preview and the panel fall back to a zero offset.
			Point vector = Point.Empty;
			panel.Vector = vector;
			Point empty = Point.Empty;
			this.UpdateRubberAngleAndVector(empty, true);
			GC.KeepAlive((object)this);
		}

		//	基本点の選択（移動）
		public override void OnSelectVector(SelectedVector item)
		{
			//	原点変更
			MoveOrigin(item.Vector);
			// The origin is moved first, then rotated about Z by the angle currently shown in the
			// panel.
			RotateZOrigin(panel.Angle, movedVector);

			//	実体の変更登録
			SetUpdateDrawEntity();

			//	全体の更新
			FlushUpdateEntities();



			//	コマンド終了
			CommandEnd();

		}

		//	基本点の選択（回転）
		public override void OnSelectChangedPoint()
		{
			// No rotation centre has been picked yet, so there is nothing to do.
			if (selectPoint.Count == 0)
			{
				GC.KeepAlive((object)this);
			}
			else
			{
				ValleLia.Math.View view = selectPoint[0].Viewport.View;
				// A non-zero elevation means the pick was not made in a plan view; the pick is
				// discarded with an error and point selection stays active.
				if (view.Elevation != 0.0)
				{
					selectPoint.Clear();
					Message.Error("回転の中心位置の指定は平面で行ってください。");
					GC.KeepAlive((object)this);
				}
				else
				{
					// The picked point becomes the pivot for a free-range angle input that starts
					// at 0.
					SelectedPoint selectedPoint = selectPoint[0];

					//	入力位置から回転角度を求める
					selectAngle.SetViewport(base.CurrentViewport, selectedPoint.Point, 0, SelectAngle.AngleRangeMode.Free);
					//	回転角度選択
					SelectItem = selectAngle;
					//	操作メッセージの設定
					SetOperationMessage();
				}
			}
		}

		//	回転角度の変更
		public override void OnMoveAngle(SelectedAngle tempItem)
		{
			SelectedAngle selectedAngle = tempItem;
			// With no cursor angle available, a temp item is built from the panel's current angle
			// instead.
			if (tempItem == null)
				selectedAngle = selectAngle.GetTempItem(panel.Angle);

			// This write only takes effect because AngleButtonPushed disabled the angle box; the
			// Angle setter ignores writes while the box is enabled.
			panel.Angle = selectedAngle.Angle;
			Point vector;
			vector = panel.Vector;
			UpdateRubberAngleAndVector(vector, true);
			GC.KeepAlive((object)this);
		}

		//	回転角度の選択（項目解除）
		public override void OnLeaveAngle()
		{
			panel.Angle = 0;
			this.UpdateRubberAngle();
		}

		//	回転角度の選択（選択）
		public override void OnSelectAngle(SelectedAngle item)
		{
			// Unpressing the button raises AngleButtonPushed, which re-enables the angle box and
			// returns to vector picking or typed input.
			panel.IsAngleButtonPushed = false;
			GC.KeepAlive((object)this);
		} // OnSelectAngle

		//	終了
		public override void OnEnd()
		{
		}

		/// <summary>
		/// With a selector active and a zero angle, Enter ends the command without changes. With no
		/// selector (typed mode), or with a non-zero angle while the button is released, the panel
		/// values are applied. For example, typed (10,0,0) and 30 give RotateZOrigin(30, (10,0,0))
		/// and then MoveOrigin((10,0,0)).
		/// </summary>
		public override void OnEnter()
		{
			if (SelectItem != null && panel.Angle == 0)
			{
				CommandEnd();
				return;
			}
			if (SelectItem == null || (panel.Angle != 0 && !panel.IsAngleButtonPushed))
			{
				Point vector = panel.Vector;
				RotateZOrigin(panel.Angle, vector);
				vector = panel.Vector;
				MoveOrigin(vector);
				//	実体の変更登録
				SetUpdateDrawEntity();
				//	全体の更新
				FlushUpdateEntities();
				//	コマンド終了
				CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		//	バック
		public override void OnBack()
		{
			//	基本位置の移動状態
			if ((object)SelectItem == selectVector)
			{
				// Back during origin picking cancels the whole command.
				CommandEnd();
				return;
			}
			else if ((object)SelectItem == selectPoint)
			{
				//	表示データの削除
				rubber.Clear();
				//	移動量リセット
				panel.IsAngleButtonPushed = false;
				// Back during centre picking keeps selectPoint active but resets the move vector
				// and redraws the axis at zero offset.
				Point vector = Point.Empty;
				panel.Vector = vector;
				vector = panel.Vector;
				//	移動量による更新
				UpdateRubberAngleAndVector(vector, true);
			}
			else if ((object)SelectItem == selectAngle)
			{
				//	回転の中心位置の選択へ戻す
				selectPoint.Clear();
				// Back from angle picking returns to choosing the rotation centre with the angle
				// reset to 0.
				SelectItem = selectPoint;
				//	回転角度リセット
				panel.Angle = 0;
				//	回転角度による更新
				UpdateRubberAngle();
			}
			else if (SelectItem == null)
			{
				rubber.Clear();
				// Leaving typed mode raises InputModeChanged, which switches back to origin
				// picking when the angle button is released.
				panel.InputMode = false;
				UpdateRubberAngle();

			}

			//	操作メッセージの設定
			SetOperationMessage();

		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive((object)this);
		}

		//	操作メッセージの設定
		private void SetOperationMessage()
		{
			if ((object)SelectItem == selectVector)
			{
				OperationMessage = "変更先の原点位置を指定します。原点を変更すると見た目は変わりませんが､すべての要素の基準座標が内部的に変更されます。数値で指定する場合はリボンの[移動量 Ｘ､Ｙ､Ｚ]を入力します";
			}
			else if ((object)SelectItem == selectPoint)
			{
				OperationMessage = "回転の中心位置を平面で指定します。";
			}
			else if ((object)SelectItem == selectAngle)
			{
				OperationMessage = "回転の角度を指定します。";
			}
			else if (SelectItem == null)
			{
				OperationMessage = "リボンの[移動量 Ｘ､Ｙ､Ｚ][角度]を入力し確定(Enter)します";
			}
		}

		//	回転角度の更新
		private void UpdateRubberAngle()
		{
			Point empty = Point.Empty;
			this.UpdateRubberAngleAndVector(empty, false);
			GC.KeepAlive((object)this);
		}

		/// <summary>
		/// Rebuilds the preview from scratch: pending entity updates are cancelled and the axes are
		/// reset to unit X/Y/Z before rotating, so repeated calls never stack rotations. The base
		/// point changes only when isSetVector is true.
		/// </summary>
		private void UpdateRubberAngleAndVector(Point vector, [MarshalAs(UnmanagedType.U1)] bool isSetVector)
		{
			//	更新不可
			this.CancelUpdateEntities();

			//	ラバーのクリア
			rubber.Clear();


			//	軸情報の初期化
			Point xVector = Point.XVector;
			xyzAxis.XVector = xVector;
			Point yVector = Point.YVector;
			xyzAxis.YVector = yVector;
			Point zVector = Point.ZVector;
			xyzAxis.ZVector = zVector;

			Matrix matrix = Matrix.RotationZ(panel.Angle);
			xyzAxis.Rotate(matrix);

			if (isSetVector)
			{
				xyzAxis.BasePoint = vector;
			}

			//	軸の追加
			this.rubber.Add(xyzAxis);

			this.SetRedrawRubber();
		}

		//	入力モード変更
		private void InputModeChanged(object sender, EventArgs e)
		{
			//	回転の設定がない場合には、値を元に選択点に戻す
			if (!panel.IsAngleButtonPushed)
			{
				// With the angle button released, typing switches to free input with no selector,
				// and leaving input mode returns to picking the origin.
				if (!panel.InputMode)
				{
					SelectItem = selectVector;
				}
				else
				{
					SelectItem = null;
				}
			}

			SetOperationMessage();
		}

		//	点座標変更
		private void VectorChanged(object sender, EventArgs e)
		{
			//	角度による更新
			this.UpdateRubberAngle();
		}

		private void AngleChanged(object sender, EventArgs e)
		{
			this.UpdateRubberAngle();
		}

		/// <summary>
		/// Pressing the button starts centre picking and disables the angle box so that the Angle
		/// setter can zero it and later store the picked angle.
		/// </summary>
		private void AngleButtonPushed(object sender, EventArgs e)
		{
			//	角度ボタンがONかどうかにより、姿勢を変更する
			if (panel.IsAngleButtonPushed)
			{
				//	回転原点の入力へ移行する
				selectPoint.Clear();
				SelectItem = selectPoint;
				//	操作角度指定禁止
				panel.AngleEnabled = false;
				panel.Angle = 0;
			}
			else
			{
				//	基本位置、移動入力操作に戻す
				if (panel.InputMode)
				{
					// Releasing the button returns to whichever mode the panel's InputMode
					// indicates.
					SelectItem = null;
				}
				else
				{
					SelectItem = selectVector;
				}
				//	操作角度指定許可
				panel.AngleEnabled = true;
			}

			SetOperationMessage();
		}
	}
}
