/*
 * Places pins at picked points, showing a live preview while the pointer moves. OnInitialize adds
 * the layer and height panels and a base-point SelectPoint. When cmd[3] is "Marker", it also adds
 * a MarkerShapeCreatePanel and reads a marker ID from args[1]. SetEntity creates the preview pin
 * on first use and updates it on every call; leaving the point or changing mode cancels it. A pick
 * flushes the pin. In marker mode the pin is then passed to the "Cmd.Drawing.Marker.EditMarker"
 * command; otherwise selection restarts so another pin can be placed.
 */
using System;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// ピン作成コマンドを表すクラスです。
	/// </summary>
	public class PinCreate : Command
	{
		SelectPoint selectPoint;
		Pin entity;
		/// <summary>
		/// Set only when cmd[3] is "Marker". It switches Enter, Esc, pick handling and the context
		/// panel to their marker behaviour.
		/// </summary>
		bool isMarkerCommand;
		/// <summary>
		/// Zero means no marker is linked; it stays zero when args has fewer than 2 items.
		/// </summary>
		uint markerID;
		MarkerShapeCreatePanel markerShapeCreatePanel;
		/// <summary>
		/// The same key is used for the layer panel and for SetLayerInitial in OnStart.
		/// </summary>
		const string PinMarkerLayerInitialKey = "図形\\図面マーカー\\図面マーカー(ピン)";

		/// <summary>
		/// ピン作成コマンドの新しいインスタンスを初期化します。
		/// </summary>
		public PinCreate()
		{
		}

		/// <summary>
		/// コマンドの初期化中に呼び出されます。
		/// </summary>
		/// <param name="cmd">実行コマンドの文字列配列を指定して下さい。</param>
		/// <param name="args">実体参照を指定して下さい。</param>
		/// <param name="selectEntity">選択図形を指定して下さい。</param>
		override public bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			AddLayerPanel(LayerPanelValueType.Current, PinMarkerLayerInitialKey);
			AddHeightPanel("Figure3D");

			this.selectPoint = new SelectPoint();
			this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.BasePoint;
			this.selectPoint.CheckLayerAndBaseFloor = true;
			this.entity = null;

			if (cmd.Length >= 4 && cmd[3] == "Marker")
			{
				this.isMarkerCommand = true;

				var panel = new MarkerShapeCreatePanel(MarkerShapeCreatePanel.ShapeTypes.Pin);
				this.markerShapeCreatePanel = panel;
				AddPanel(panel, 20);

				if (args.Length >= 2)
				{
					this.markerID = StringConvert.ToUInt32(args[1]);
				}
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 入力開始前に呼び出されます。
		/// </summary>
		override public void OnStart()
		{
			SetLayerInitial(PinMarkerLayerInitialKey);
			this.SelectItem = this.selectPoint;
			this.SetOperationMessage();
		}

		/// <summary>
		/// 終了時に呼び出されます。
		/// </summary>
		override public void OnEnd()
		{
			this.selectPoint.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 点選択モードが変更されたときに呼び出されます。
		/// </summary>
		override public void OnModeChanged()
		{
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();

			// A pending preview pin is discarded so the new mode starts without one.
			if (this.entity != null)
			{
				base.CancelUpdateEntities();

				this.entity = null;
				Invalidate();
			}
		}

		/// <summary>
		/// [Enter]キーが押された時に呼び出されます。
		/// </summary>
		override public void OnEnter()
		{
			var pt = this.selectPoint;
			// Enter acts only while the point selector is active and no point has been collected
			// yet.
			if (base.SelectItem == pt && pt.Count == 0)
			{
				if (this.isMarkerCommand)
				{
					// After a pick in marker mode, entity still holds the flushed pin, because
					// OnSelectChangedPoint returns before clearing it.
					var pin = this.entity;
					if (pin != null)
					{
						uint eid = pin.ID;
						string floorKey = pin.IsVisibleMarkerNo ? "True" : "False";

						// The command string is the name, the pin ID, and "True" or "False" for
						// marker-number visibility, joined by '|'.
						string cmd = "Cmd.Drawing.Marker.EditMarker|" + eid.ToString() + "|" + floorKey;
						Application.MainForm.OnCommand(cmd);

						GC.KeepAlive(this);
						return;
					}
				}

				CommandEnd();
			}
		}

		/// <summary>
		/// [Enter]キーが押された時に呼び出されます。
		/// </summary>
		override public void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = false;

			var pt = this.selectPoint;
			if (base.SelectItem == pt && pt.Count == 0)
			{
				status.Enabled = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [Esc]キーが押された時に呼び出されます。
		/// </summary>
		override public void OnBack()
		{
			// With no selector active, Esc brings the point selector back instead of leaving.
			if (base.SelectItem == null)
			{
				base.SelectItem = this.selectPoint;
			}
			else
			{
				// Once something has been flushed, Esc calls Undo and drops the pin reference
				// rather than ending the command.
				if (base.FlushCount > 0)
				{
					Undo();
					this.entity = null;
				}
				else
				{
					if (isMarkerCommand)
					{
						// [Esc]したら、編集ピン削除コマンドを呼び出す。
						string cmd = "Cmd.Drawing.Marker.EditMarker|0|True";
						Application.MainForm.OnCommand(cmd);

						GC.KeepAlive(this);
					}
					else
					{
						CommandEnd();
					}
				}
			}
		}

		/// <summary>
		/// [Esc]キーが押された時に呼び出されます。
		/// </summary>
		override public void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 入力補助パネルを表示させる前に呼び出されます。
		/// </summary>
		override public void OnShownContextForm(ContextForm contextForm)
		{
			// The context panel is rebuilt on every showing. In marker mode, a fresh marker panel
			// is initialised from the command's own panel.
			ContextPanel panel = new ContextPanel();
			AddHeightPanelToContextPanel(panel);
			if (isMarkerCommand)
			{
				var p = new MarkerShapeCreatePanel(MarkerShapeCreatePanel.ShapeTypes.Pin);
				p.InitContextPanel(this.markerShapeCreatePanel);
				panel.AddControl(p);
			}
			contextForm.Panel = panel;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 追跡プレビューされたときに呼び出されます。
		/// </summary>
		/// <param name="tempItem">スナップ情報を指定して下さい。</param>
		override public void OnMovePoint(SelectedPoint tempItem)
		{
			SetEntity(tempItem);
			Invalidate();
		}

		/// <summary>
		/// 追跡プレビューが解除されたときに呼び出されます。
		/// </summary>
		/// <returns>戻り値はありません。</returns>
		override public void OnLeavePoint()
		{
			if (this.entity != null)
			{
				base.CancelUpdateEntities();

				this.entity = null;
				Invalidate();
			}
		}

		override public void OnSelectChangedPoint()
		{
			// Exactly one collected point means the user picked a position, so the preview becomes
			// permanent.
			if (this.selectPoint.Count == 1)
			{
				SetEntity(this.selectPoint[0]);
				base.FlushUpdateEntities();

				if (isMarkerCommand)
				{
					var pin = this.entity;
					if (pin != null)
					{
						uint eid = pin.ID;
						string floorKey = pin.IsVisibleMarkerNo ? "True" : "False";

						string cmd = "Cmd.Drawing.Marker.EditMarker|" + eid.ToString() + "|" + floorKey;
						Application.MainForm.OnCommand(cmd);

						GC.KeepAlive(this);
						return;
					}
				}

				// In plain mode the reference and selector are reset, so the next pick creates a
				// new pin.
				this.entity = null;
				this.selectPoint.Clear();
				this.selectPoint.SetBasePoint();
			}
			else if (this.entity != null)
			{
				// The selection changed without a single point, so the preview is cancelled.
				base.CancelUpdateEntities();

				this.entity = null;
			}
		}

		private void SetOperationMessage()
		{
			this.OperationMessage = "ピンの位置を指定します。";
		}

		private void SetEntity(SelectedPoint tempItem)
		{
			if (this.entity == null)
			{
				// Marker linking happens only when the pin is first created, not on each preview
				// update.
				this.entity = (Pin)CreateEntity(typeof(Pin));

				if (isMarkerCommand)
				{
					uint drawingMarkerID = this.markerID;

					// A markerID of zero skips linking entirely.
					if (drawingMarkerID != 0)
					{
						var target = FindEntity(drawingMarkerID) as Marker;

						if (target != null)
						{
							this.entity.AddLinkageItem("Marker", target);
							// The marker stores its link under a key built from the pin ID; for
							// example, pin 57 gives "MarkerToPin(57)".
							string key = string.Format("MarkerToPin({0})", this.entity.ID);
							target.AddLinkageItem(key, this.entity);
							target.NotifyPinOfConditionChanged();
						}
					}
				}
			}

			this.entity.SetCommonMode(tempItem.Layout, tempItem.Viewport, ModelMode.Model, tempItem.BaseFloor);

			Entity target2 = this.entity;
			target2.LayerID = GetLayerID();
			this.entity.BasePoint = tempItem.Point;

			var vp = tempItem.Viewport;
			if (vp != null)
			{
				// The height is taken from the point only when the viewport revises point heights
				// and a base floor is named.
				if (vp.EnabledPointReviseHeight && !string.IsNullOrEmpty(tempItem.BaseFloor))
				{
					target2.HeightFromZero = tempItem.Point.Z;
				}
			}

			// The panel exists only in marker mode, so plain pins keep their default visibility.
			var pan = this.markerShapeCreatePanel;
			if (pan != null)
			{
				this.entity.IsVisibleMarkerNo = pan.IsVisibleMarkerNo;
			}

			GC.KeepAlive(this);
		}
	}
}
