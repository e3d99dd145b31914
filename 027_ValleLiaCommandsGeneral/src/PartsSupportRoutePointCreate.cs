/*
 * Places one pipe support point per picked point, following the same pick-preview-commit cycle as
 * the insert point command. OnMovePoint builds one preview entity and then keeps updating it.
 * OnSelectChangedPoint fills that entity for the picked point, flushes it, and then clears both
 * the field and the picker. Each fill copies the position and frame from the point and takes the
 * support length and alignment from the panel, so panel edits show on the next move. OnBack undoes
 * through the base while FlushCount is above zero and otherwise ends the command.
 */
using System;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Drawing;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 配管支持点作成コマンドです
	/// </summary>
	public class PartsSupportRoutePointCreate : Command
	{
		private SelectPoint selectPoint;
				
		/// <summary>
		/// Null between picks, which makes CreatePoint create a new entity on the next move.
		/// </summary>
		private PartsSupportRoutePoint entity;
		private PartsSupportRoutePointCreatePanel panel;
		
		public PartsSupportRoutePointCreate()
		{
		}
		
		// コマンド初期化イベント
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{	
			// 選択オブジェクトのクリア
			// クリアしないと、いつまで立っても図形が選択状態で残る
			selectEntity.Clear();
			
			// 作成する図形のレイヤパネルをセットします。
			AddLayerPanel(LayerPanelValueType.Figure, "図形");
			
			// 作成時の指定パネルを追加します。
			{
				PartsSupportRoutePointCreatePanel p = new PartsSupportRoutePointCreatePanel();
				panel = p;
				base.AddPanel(p, 20);
			}
			
			// 点を指定するアイテムを作成します。
			{
				SelectPoint p = new SelectPoint();
				selectPoint = p; 
				p.SelectMode = SelectPoint.SelectModeFlags.Normal;
			}
			
			GC.KeepAlive(this);
			// 常駐モード、コマンド完了後にコマンドを待機モードにします。
			return true;
		}
		
		// コマンド開始時のイベント
		public override void OnStart()
		{
			// モード開始時に、操作案内メッセージを表示します。
			OperationMessage = "配管支持点を指定します";
			
			// コマンドで扱う図形をマウス入力できるようにします。
			this.SelectItem = selectPoint;
		}
		
		// コマンド終了時のイベント
		public override void OnEnd()
		{
			// 点の指定を解除します（次回起動時に不正参照しないように）
			selectPoint.Clear();
			GC.KeepAlive(this);
		}
		
		// モード変更時のイベント
		public override void OnModeChanged()
		{
			selectPoint.Clear();
			
			// 作成中の図形があればキャンセルします。
			if (entity != null) {
				// Cancels the uncommitted preview on a mode change so that no stray entity
				// remains.
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			} 
		}
		
		// 設定終了時のイベント
		public override void OnEnter()
		{
			CommandEnd();
		}
		
		// 設定終了ボタンの状態をセットする
		public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
		{
			// Enter is allowed only while no picked point is still pending.
			status.Enabled = (selectPoint.Count == 0);
			GC.KeepAlive(this);
		}
		
		// 作業中止時のイベント
		public override void OnBack()
		{
			// Cleared first so that neither an undo nor the end of the command leaves a stale
			// preview referenced.
			entity = null;
			if (FlushCount > 0) {
				Undo();
				entity = null;
			} else {
				CommandEnd();
			}
		}
		
		// 作業中止ボタンの状態をセットする
		public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		// 点の移動に合わせて図形を作成する（イベント）
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			CreatePoint(tempItem);
			Invalidate();
		}
		
		// 図形の移動を中止する（イベント）
		public override void OnLeavePoint()
		{
			if (entity != null) {
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}
		}
		
		// 図形を選択したイベント
		public override void OnSelectChangedPoint()
		{
			if (selectPoint.Count >= 1) {
				CreatePoint(selectPoint[0]);
				if (CheckEntity()) {
					// Commits the filled entity when one exists and otherwise discards pending
					// updates.
					FlushUpdateEntities();
				} else {
					CancelUpdateEntities();
				}
				Invalidate();
				// Reset after the commit so later moves do not change the committed support point.
				entity = null;
				selectPoint.Clear();
			}
			GC.KeepAlive(this);
		}
		
		// 配管支持点図形を作成する
		private void CreatePoint(SelectedPoint p1)
		{
			if (entity == null) {
				// Created on the first move after a flush and reused on later moves.
				entity = (PartsSupportRoutePoint)CreateEntity(typeof(PartsSupportRoutePoint));
			}
			
			entity.SetCommonMode(p1.Layout, p1.Viewport, ModelMode.Model);

			entity.LayerID = GetLayerID();
			entity.BasePoint = p1.Point;
			entity.ZVector = p1.Normal;
			entity.XVector = p1.Vector;
			// Normal × direction, normalized, gives the Y axis. Example: normal (0,0,1) and vector
			// (1,0,0) give (0,1,0).
			entity.YVector = Point.Cross(p1.Normal, p1.Vector).UnitVector();
			// Both panel values are read again at each move.
			entity.Length = panel.Length;
			entity.AlignmentType = panel.AlignmentType;
			
			GC.KeepAlive(this);
		}

		// 処理の対象になるエンティティが作成できているかを判定する。
		private bool CheckEntity()
		{
			bool hasEntity = false;
			
			if (entity != null) {
				hasEntity = true;
			}
			return hasEntity;
		}
	}
}
