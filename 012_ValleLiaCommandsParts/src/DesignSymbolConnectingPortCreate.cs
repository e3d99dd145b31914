/*
 * Interactive command that places connecting-port symbols for pipe, duct or electric connections
 * at snapped points. OnInitialize builds the layer, design and port panels and the snap-mode point
 * selector, and a fourth command word can preset the port type. While the cursor moves,
 * CreatePoint lazily creates one temporary entity and updates it as a preview. A confirmed point
 * flushes it and resets the field, so the next point starts a fresh entity. Back cancels any
 * preview and then undoes the last flushed port or, when none has been flushed, ends the command.
 */
using System;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	#region Command

	/// <summary>
	/// 機器器具接続口作成
	/// </summary>
	public class DesignSymbolConnectingPortCreate : Command
	{
		#region Fields

		private DesignSymbolConnectingPortCreatePanel panel = null;
		private SelectPoint selectPoint = null;

		/// <summary>
		/// The entity being previewed; null whenever no uncommitted entity exists.
		/// </summary>
		private DesignSymbolConnectingPort entity = null;

		private const string LayerInitialKey = @"機器器具\接続口、有意点\";

		#endregion Fields

		#region Constructors

		/// <summary>
		/// DesignSymbolConnectingPortCreateクラスのインスタンスを生成
		/// </summary>
		public DesignSymbolConnectingPortCreate()
		{
		}

		#endregion Constructors

		#region メソッド

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="cmd">コマンド名</param>
		/// <param name="args">コマンド引数</param>
		/// <param name="selectEntity">選択オブジェクト</param>
		/// <returns>初期化出来た場合に、true</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();

			//============================================================
			// 各パネルのインスタンスを生成
			//============================================================
			this.AddLayerPanel(LayerPanelValueType.One, LayerInitialKey);
			this.AddDesignPanel(DesignPanelValueType.L_Dash, true, true, true, false, true);
			this.panel = new DesignSymbolConnectingPortCreatePanel();
			this.AddPanel(this.panel, 20);
			// cmd[3] is the fourth command word; an unrecognised or missing value leaves the
			// panel's own port type unchanged.
			if(cmd.Length > 3)
			{
				if(cmd[3]=="Pipe")
				{
					this.panel.PortType = 0;
				}
				else if(cmd[3] == "Duct")
				{
					this.panel.PortType = 1;
				}
				else if(cmd[3] == "Electric")
				{
					this.panel.PortType = 2;
				}

			}

			//============================================================
			// オブジェクトの作成
			//============================================================
			this.selectPoint = new SelectPoint();
			this.selectPoint.CheckLayerAndBaseFloor = true;
			this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.SnapPointMode;

			GC.KeepAlive(this);
			return (true);
		}

		/// <summary>
		/// 開始
		/// </summary>
		/// <remarks>コマンドが実行される時に機能します。</remarks>
		public override void OnStart()
		{
			this.OperationMessage = "接続口の位置を指定します。";
			this.SelectItem = this.selectPoint;
			this.SetLayerInitial(LayerInitialKey);
		}

		/// <summary>
		/// 終了
		/// </summary>
		/// <remarks>コマンドが終了する時に機能します。</remarks>
		public override void OnEnd()
		{
			this.selectPoint.Clear();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// モード変更
		/// </summary>
		public override void OnModeChanged()
		{
			this.selectPoint.Clear();
			// After a mode change the selector is reset and any preview is cancelled, so no entity
			// built under the old mode is kept.
			this.selectPoint.SetBasePoint();

			if (this.entity != null)
			{
				this.CancelUpdateEntities();
				this.entity = null;
				this.Invalidate();
			}
		}

		/// <summary>
		/// エンター通知
		/// </summary>
		public override void OnEnter()
		{
			this.CommandEnd();
		}

		/// <summary>
		/// エンターの状態
		/// </summary>
		/// <param name="status">コマンドの状態</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter, which ends the command, is enabled only while no point is pending in the
			// selector.
			status.Enabled = (this.selectPoint.Count == 0);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// バック通知
		/// </summary>
		public override void OnBack()
		{
			if (this.entity != null)
			{
				this.CancelUpdateEntities();
				this.entity = null;
				this.Invalidate();
			}

			// When at least one placement has been flushed, Back undoes instead of ending the
			// command; the field is cleared again after the undo.
			if (this.FlushCount > 0)
			{
					this.Undo();
					this.entity = null;
			}
			else
			{
				this.CommandEnd();
			}
		}

		/// <summary>
		/// バックの状態
		/// </summary>
		/// <param name="status">コマンドの状態</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 選択した点をのけるする
		/// </summary>
		/// <param name="tempItem">仮の点</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			this.CreatePoint(tempItem);

			this.Invalidate();
		}

		/// <summary>
		/// 選択を解除
		/// </summary>
		public override void OnLeavePoint()
		{
			if (this.entity != null)
			{
				this.CancelUpdateEntities();
				this.entity = null;

				this.Invalidate();
			}
		}

		/// <summary>
		/// 選択を変更
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			// A single confirmed point commits the current entity; clearing the selector and the
			// field lets the next click create a new port instead of moving this one.
			if (this.selectPoint.Count == 1)
			{
				this.CreatePoint(this.selectPoint[0]);
				this.FlushUpdateEntities();
				this.selectPoint.Clear();
				this.entity = null;
			}
		}

		/// <summary>
		/// オブジェクトスナップパネルを表示した時
		/// </summary>
		/// <param name="contextForm">コンテキストパネル</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context form gets a new panel initialised from the command's panel, not the
			// command's panel itself.
			DesignSymbolConnectingPortCreatePanel panel = new DesignSymbolConnectingPortCreatePanel();
			panel.InitContextPanel(this.panel);
			contextForm.Panel = panel;

			GC.KeepAlive(this);
		}

		#region createentity

		/// <summary>
		/// Reuses the current entity if present, so repeated moves update one preview instead of
		/// creating many; layer, pen settings and port type are read from the panels on every call,
		/// so panel changes show on the next move.
		/// </summary>
		private void CreatePoint(SelectedPoint point)
		{
			if (this.entity == null)
			{
				this.entity = (DesignSymbolConnectingPort)this.CreateEntity(typeof(DesignSymbolConnectingPort));
			}
			
			var viewport = point.Viewport;
			var layout = point.Layout;
			
			this.entity.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode);
			this.entity.LayerID = base.GetLayerID();
			this.entity.PenColor = base.DesignPanel.Color;
			this.entity.PenWidth = base.DesignPanel.Width;
			this.entity.PenPattern = base.DesignPanel.Pattern;
			this.entity.BasePoint = point.Point;

			if (this.panel.PortType == 0)
			{
				this.entity.PortTypeFlag = DesignSymbolConnectingPort.PortTypeFlags.Pipe;
			}
			else if (this.panel.PortType == 1)
			{
				this.entity.PortTypeFlag = DesignSymbolConnectingPort.PortTypeFlags.Duct;
			}
			else // panel.PortType==2
			{
				this.entity.PortTypeFlag = DesignSymbolConnectingPort.PortTypeFlags.Electric;
			}

			GC.KeepAlive(this);
		}

		#endregion createentity

		#endregion メソッド
	}

	#endregion Command
}
