/*
 * A drawing command that changes the length of one pipe or duct by moving one of its end nodes
 * along that node's movement vector. OnCommandStatus and OnSelectingEntity admit only entities
 * that pass CheckEnableEntity. When an entity is picked, OnSelectChangedEntity reads its current
 * length, opens a SetLengthDialog laid over the drawing panel and places its parts on screen. Each
 * text or anchor change in the dialog calls ChangeEntities, which recomputes the move from the
 * stored original length. DialogClosed commits the result and recalculates, then either waits for
 * the next pick or ends the command when it began with a preselection. The facilityEntity, length
 * and dialog fields are set on selection and shared by all these steps.
 */
using System;
using ValleLia.Drawing;

namespace ValleLia.Commands.Facility
{

	/// <summary>
	/// 設備配管、ダクトの長さ変更コマンド
	/// </summary>
	public class SetLength : Command
	{
		private SelectEntity selectEntity;

		/// <summary>
		/// The first selected entity, as a facility entity; ChangeEntities, SetTextPos and
		/// SetRadioPos all work on it.
		/// </summary>
		private ValleLia.Entities.Facility.FacilityEntity facilityEntity;

		/// <summary>
		/// Length read when the entity is selected; every move is computed as a difference from
		/// this value.
		/// </summary>
		private double length;

		private SetLengthDialog dialog;

		private bool anchor;

		/// <summary>
		/// コンストラクター
		/// </summary>
		public SetLength()
		{
		} // public SetLength()

		/// <summary>
		/// コマンド表示・非表示確認
		/// </summary>
		/// <param name="selectEntity">選択物</param>
		/// <param name="status">コマンドステータス</param>
		public static void OnCommandStatus(SelectEntity selectEntity, ValleLia.Tools.CommandStatus status)
		{
			bool dummy1, dummy2;

			status.Exists = true;
			status.Enabled = false;

			// With a preselection, the command is enabled if at least one selected entity
			// qualifies.
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					if (CheckEnableEntity(selectEntity[i].Entity, out dummy1, out dummy2))
					{
						status.Enabled = true;
						break;
					}
				}

			}
			else
			{
				// With nothing selected, the command is enabled so the user can pick an entity
				// afterwards.
				status.Enabled = true;
			}

		}

		/// <summary>
		/// 事前選択のあり/なしを知らせる
		/// </summary>
		/// <param name="cmd">読み込んだコマンド行(未使用)</param>
		/// <param name="args">読み込んだオプション行(未使用)</param>
		/// <param name="selectEntity">選択物</param>
		/// <returns>TREUE：処理続行 FALSE:続行しない</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Remembered so that DialogClosed ends the command after one edit when it started with
			// a preselection.
			ObjectStart = (selectEntity.Count > 0) ? true : false;

			this.selectEntity = selectEntity;
			// Range, group and mini-bar selection are turned off, so selection works one entity at
			// a time.
			selectEntity.EnabledSelectRange = false;
			this.selectEntity.EnabledSelectGroup = false;
			this.selectEntity.EnabledMiniBar = false;

			return true;

		} // public override bool OnInitialize(string[] cmd, string[] args, ISelectEntity selectEntity)

		/// <summary>
		/// コマンド開始
		/// </summary>
		public override void OnStart()
		{
			if (ValleLia.Application.get_Debug("ラバー色表示"))
			{
				this.RubberColorInRubberEntities = true;
			}

			this.OperationMessage = "長さを変更する配管、ダクトを指定します";
			this.SelectItem = this.selectEntity;

		} // public override void OnStart()

		/// <summary>
		/// コマンド終了
		/// </summary>
		public override void OnEnd()
		{
			this.selectEntity.Clear();
		} // public override void OnEnd()

		/// <summary>
		/// オブジェクト選択
		/// </summary>
		/// <param name="entity">選択対象のオブジェクト</param>
		/// <returns>TRUE：選択可能 FALSE:選択不可</returns>
		public override bool OnSelectingEntity(ValleLia.Databases.DbEntity entity)
		{
			bool dummy2, dummy1;
			// Only the boolean result is needed here; the two end flags are discarded.
			bool returnValue = CheckEnableEntity(entity, out dummy1, out dummy2);

			System.GC.KeepAlive( this );
			return returnValue;
		} // public override bool OnSelectingEntity(ValleLia.Databases.DbEntity entity)

		/// <summary>
		/// オブジェクト選択状態変更
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			if (this.selectEntity.Count > 0)
			{
				// Only item 0 is edited; a selected entity that is not a FacilityEntity does
				// nothing.
				facilityEntity = this.selectEntity[0].Entity as ValleLia.Entities.Facility.FacilityEntity;
				if (facilityEntity != null)
				{
					// 開始時に長さを取得
					string value = null;
					// If the parameter is missing, length keeps its previous value, which is 0 on
					// first use.
					if (facilityEntity.GetParameter("LengthRealLines_NoFake", ref value))
					{
						length = ValleLia.Math.StringConvert.ToDouble(value);
					}

					// A new dialog is made on each selection; DialogClosed removes exactly these
					// three handlers.
					this.dialog = new SetLengthDialog();
					this.dialog.TextChanged += new System.EventHandler(this.DialogTextChanged);
					dialog.checkChanged += new System.EventHandler(this.DialogbuttonClick);
					this.dialog.Closed += new System.EventHandler(this.DialogClosed);

					// ダイアログ位置、サイズをドロー位置に合わせる
					System.Drawing.Point panelLocation = this.CurrentDrawingPanel.Location;
					// The dialog takes the drawing panel's screen position and size, so its parts
					// can be placed in screen coordinates.
					this.dialog.Location = this.CurrentDrawingPanel.PointToScreen(panelLocation);
					this.dialog.Size = this.CurrentDrawingPanel.Size;


					// ダイアログに初期値を設定
					this.dialog.SetDefLength(length);
					// Starts with MeasureAnchor true, which in ChangeEntities moves the branch end
					// whenever that end can move.
					this.dialog.MeasureAnchor = true;

					// 必要なものをダイアログに表示
					this.dialog.Show();
					// Both positioning calls need the dialog already shown and facilityEntity set.
					SetRadioPos();
					SetTextPos();

					// 指定要求テキスト
					this.OperationMessage = "長さを入力してください";
					// Turns off further entity picking while the dialog is open.
					this.SelectItem = null;
				}

			}
		} // public override void OnSelectChangedEntity()

		/// <summary>
		/// ダイアログに入力された値でフリクションを変える
		/// </summary>
		public void ChangeEntities()
		{
			// Called before every recompute; FlushUpdateEntities in DialogClosed is the matching
			// commit.
			this.CancelUpdateEntities();

			// 選択された配管
			ValleLia.Entities.Facility.FacilityEntity entity = this.facilityEntity;
			if (entity != null)
			{
				// ストロークを実行できない（？）配管は除外 
				bool enableParent = false, enableBranch = false;
				// The entity is checked again, and enableParent and enableBranch decide which end
				// moves.
				if (CheckEnableEntity(entity, out enableParent, out enableBranch))
				{
					ValleLia.Math.Point fp2 = new ValleLia.Math.Point();

					ValleLia.Entities.Facility.Container fe;
					fe = base.FindEntity(facilityEntity.ContainerID) as ValleLia.Entities.Facility.Container;
					ValleLia.Entities.Facility.ContainerNode fn = facilityEntity.ContainerNode;

					fe.Backup();

					// 移動相手先ノードを特定する
					ValleLia.Entities.Facility.ContainerNode en = null;
					// The parent end moves if the anchor is off and the parent can move, or if the
					// branch cannot move; otherwise branch 0 moves.
					if ((!dialog.MeasureAnchor && enableParent) || !enableBranch)
					{
						en = (fn.get_Branch(0) != null) ? fn.get_Branch(0).GetMainNode() : null;
						fn = fn.Parent.GetMainNode();

						ValleLia.Math.Point v = -(fn.Movement.Vector);
						// The offset is (new length − original) along the reversed vector; for
						// example, going from 1000 to 1200 gives -v × 200.
						fp2 = v * (this.dialog.Length - this.length);
					}
					else
					{
						en = (fn.Parent != null) ? fn.Parent.GetMainNode() : null;
						fn = fn.get_Branch(0).GetMainNode();

						ValleLia.Math.Point v = (fn.Movement.Vector);
						// On the branch side the vector keeps its sign; going from 1000 to 800
						// gives v × −200.
						fp2 = v * (this.dialog.Length - this.length);

					}

					string key;
					// 自動分岐オフ
					key = "StaticSettings.Facility.AutomaticDivisionDuct";
					// Each automatic-division setting is saved (defaulting to true), forced to
					// false for the move, and restored afterwards.
					bool automaticDivisionDuct = base.DrawingSettings.GetBoolean(key, true);
					key = "StaticSettings.Facility.AutomaticDivisionDuct";
					base.DrawingSettings.set_Boolean(key, false);
					key = "StaticSettings.Facility.AutomaticDivisionElBusDuct";
					bool automaticDivisionEIBusDuct = base.DrawingSettings.GetBoolean(key, true);
					key = "StaticSettings.Facility.AutomaticDivisionElBusDuct";
					base.DrawingSettings.set_Boolean(key, false);
					key = "StaticSettings.Facility.AutomaticDivisionElRack";
					bool automaticDivisionEIRack = base.DrawingSettings.GetBoolean(key, true);
					key = "StaticSettings.Facility.AutomaticDivisionElRack";
					base.DrawingSettings.set_Boolean(key, false);
					key = "StaticSettings.Facility.AutomaticDivisionElDuct";
					bool automaticDivisionEIDu = base.DrawingSettings.GetBoolean(key, true);
					key = "StaticSettings.Facility.AutomaticDivisionElDuct";
					base.DrawingSettings.set_Boolean(key, false);
					key = "StaticSettings.Facility.AutomaticDivisionElRaceway";
					bool automaticDivisionEIRaceway = base.DrawingSettings.GetBoolean(key, true);
					key = "StaticSettings.Facility.AutomaticDivisionElRaceway";
					base.DrawingSettings.set_Boolean(key, false);

					// 実際に移動を行う
					// MoveJointNode reads the other end's node, so the move needs one.
					if (en != null)
					{
						fe.MoveJointNode(fn, en, fp2);
					}

					// The saved values are put back in the same order they were read.
					key = "StaticSettings.Facility.AutomaticDivisionDuct";
					base.DrawingSettings.set_Boolean(key, automaticDivisionDuct);
					key = "StaticSettings.Facility.AutomaticDivisionElBusDuct";
					base.DrawingSettings.set_Boolean(key, automaticDivisionEIBusDuct);
					key = "StaticSettings.Facility.AutomaticDivisionElRack";
					base.DrawingSettings.set_Boolean(key, automaticDivisionEIRack);
					key = "StaticSettings.Facility.AutomaticDivisionElDuct";
					base.DrawingSettings.set_Boolean(key, automaticDivisionEIDu);
					key = "StaticSettings.Facility.AutomaticDivisionElRaceway";
					base.DrawingSettings.set_Boolean(key, automaticDivisionEIRaceway);
				}


				// The rubber line and the text box are refreshed even when the entity no longer
				// qualifies.
				this.SetRedrawRubber();
				this.SetTextPos();
			}


		}

		/// <summary>
		/// ダイアログのテキスト変更時に即時反映したい処理
		/// </summary>
		/// <param name="sender">（未使用）</param>
		/// <param name="e">（未使用）</param>
		public void DialogTextChanged(object sender, EventArgs e)
		{
			double length = this.length;
			// Applies only when the entered length differs from the original and is not zero; for
			// example, with an original of 1000, entering 1000 or 0 cancels the preview.
			if (!(ValleLia.Math.Calc.IsNearZero(System.Math.Abs(this.dialog.Length - length))) &&
				!(ValleLia.Math.Calc.IsNearZero(System.Math.Abs(dialog.Length))))
			{
				ChangeEntities();
			}
			else
			{
				this.CancelUpdateEntities();
			}
		}


		/// <summary>
		/// ダイアログの始点終点変更ボタンを押された場合変更処理（チェックボックス押下　＝　チェックボタンの状態変化）
		/// </summary>
		/// <param name="sender">（未使用）</param>
		/// <param name="e">（未使用）</param>
		public void DialogbuttonClick(object sender, EventArgs e)
		{
			// Stores the new anchor and recomputes at once, so the other end moves instead.
			this.anchor = this.dialog.MeasureAnchor;
			this.ChangeEntities();
		}

		/// <summary>
		/// ダイアログのクローズ時に実行したい処理
		/// </summary>
		/// <param name="sender">（未使用）</param>
		/// <param name="e">（未使用）</param>
		public void DialogClosed(object sender, EventArgs e)
		{
			// These removals match the three subscriptions made in OnSelectChangedEntity.
			this.dialog.TextChanged -= new System.EventHandler(this.DialogTextChanged);
			this.dialog.checkChanged -= new System.EventHandler(this.DialogbuttonClick);
			this.dialog.Closed -= new System.EventHandler(this.DialogClosed);

			// 確定
			this.FlushUpdateEntities();
			// The lifting-height and static-pressure recalculations run only after the change has
			// been flushed.
			base.Calc_UpdateLiftingHeight();
			base.Calc_UpdateStaticPressure();
			this.selectEntity.Clear();

			// 指定要求テキスト
			this.OperationMessage = "長さを変更する配管、ダクトを指定します";
			this.SelectItem = this.selectEntity;

			// 事前選択で来た場合は即コマンド終了
			if (this.ObjectStart)
			{
				// When the command began without a preselection, it stays open and asks for the
				// next pipe or duct.
				this.CommandEnd();
			}

		}// end DialogClosed() // 確定

		#region インスタンスメソッド隠蔽

		/// <summary>
		/// テキストボックスの位置を設定する
		/// </summary>
		private void SetTextPos()
		{
			// 中点を求める
			System.Drawing.Point center = new System.Drawing.Point();

			// 最後に選択された図面のビューポートを求める
			ValleLia.Drawing.Viewport viewport = this.selectEntity[this.selectEntity.Count - 1].Viewport;


			// The centre is taken from the entity's BasePoint, mapped through the viewport of the
			// last selected item when it has one.
			ValleLia.Entities.Facility.FacilityEntity entity = this.facilityEntity as ValleLia.Entities.Facility.FacilityEntity;
			ValleLia.Math.Point c = entity.BasePoint;

			if (viewport != null)
			{
				c = viewport.PointToPaper(c);
			}

			{
				System.Drawing.PointF f = c.op_Implicit();
				System.Drawing.Point point = this.CurrentDrawingPanel.PointToWindow(f);
				center = this.CurrentDrawingPanel.PointToScreen(point);
			}

			// テキストボックスの半分の値を中点から引く
			System.Drawing.Size textBoxSize = this.dialog.TextBoxSize;

			// Integer halving centres the box on the point; for example, a point at (400, 300)
			// with an 80×20 box gives (360, 290).
			int textWidthHaif = textBoxSize.Width / 2;
			center.X = center.X - textWidthHaif;

			int textHeightHaif = textBoxSize.Height / 2;
			center.Y = center.Y - textHeightHaif;

			// ダイアログにテキストボックスの座標を指定する
			this.dialog.SetTextBoxPos(center);

			// テキストと他パーツの位置がかぶっているかチェック
			this.dialog.CheckOverlap();

		}// end SetTextPos() // テキストボックスの位置を設定する

		/// <summary>
		/// ラジオボタンの位置を設定する
		/// </summary>
		private void SetRadioPos()
		{
			ValleLia.Entities.IRoute route = facilityEntity as ValleLia.Entities.IRoute;
			// The last selection item supplies the viewport, so both end points map like the text
			// position.
			ValleLia.Drawing.Viewport viewport = this.selectEntity[this.selectEntity.Count - 1].Viewport;

			if (route != null)
			{

				ValleLia.Math.Point p1 = route.StartPoint;
				ValleLia.Math.Point p2 = route.EndPoint;

				if (viewport != null)
				{
					p1 = viewport.PointToPaper(p1);
					p2 = viewport.PointToPaper(p2);
				}
				System.Drawing.Point st = new System.Drawing.Point();
				System.Drawing.Point ed = new System.Drawing.Point();

				{
					System.Drawing.PointF f1 = p1.op_Implicit();
					System.Drawing.Point point1 = this.CurrentDrawingPanel.PointToWindow(f1);
					st = this.CurrentDrawingPanel.PointToScreen(point1);
				}
				{
					System.Drawing.PointF f2 = p2.op_Implicit();
					System.Drawing.Point point2 = this.CurrentDrawingPanel.PointToWindow(f2);
					ed = this.CurrentDrawingPanel.PointToScreen(point2);
				}

				// ダイアログの配置
				this.dialog.SetLeftButtonPos(st);
				this.dialog.SetRightButtonPos(ed);

				// パイプ検索して存在しなければRadioButtonをEnableにする
				bool englargeOK, reducerOK;
				// The parent flag arrives in englargeOK and the branch flag in reducerOK;
				// SetRadioEnable receives them in the order branch, parent.
				CheckEnableEntity(facilityEntity, out englargeOK, out reducerOK);
				this.dialog.SetRadioEnable(reducerOK, englargeOK);

				// ラジオと他パーツの位置がかぶっているかチェック
				this.dialog.CheckOverlap();

			}// end if
		}// end SetRadioPos();　/// ラジオボタンの位置を設定する

		#endregion

		// 拡大縮小可能かどうか判別する
		private static bool CheckEnableEntity(ValleLia.Databases.DbEntity entity, out bool enableP, out bool enableB)
		{
			enableP = false;
			enableB = false;
			ValleLia.Entities.Facility.FacilityEntity pe = entity as ValleLia.Entities.Facility.FacilityEntity;
			if (pe != null)
			{
				if (pe.IsUnitChart())
				{
					// 	ユニットチャートは除外
					return false;
				}

				// This is an exact type match, so only Pipe and Duct themselves qualify and
				// derived types are rejected.
				if (pe.GetType() == typeof(ValleLia.Entities.Facility.Pipe) || pe.GetType() == typeof(ValleLia.Entities.Facility.Duct))
				{
					if (pe.IsElectric())
					{
						// 電気配管・ダクトは仕様により除外
						return false;
					}

					// 移動相手先ノードを特定する
					ValleLia.Entities.Facility.ContainerNode pn = pe.ContainerNode;
					if (pn != null)
					{
						// Each end counts only if its neighbour's main node can move along the
						// route.
						if (pn.Parent != null && pn.Parent.GetMainNode().Movement.CanMoveOnRouteM())
						{
							enableP = true;
						}

						if (pn.get_Branch(0) != null && pn.get_Branch(0).GetMainNode().Movement.CanMoveOnRouteM())
						{
							enableB = true;
						}
					}

					// A pipe or duct whose ends are both fixed is rejected; one movable end is
					// enough to accept it.
					if (!enableP && !enableB)
					{
						// 始点終点とも移動できない場合は除外
						return false;
					}

					// 上記以外。普通に変更できるとみてよい
					return true;

				}// end if
			}// end if

			return false;
		}

	}// end class SetLength



}
