/*
 * Places a PartsNotRotatePoint entity at each point the user picks. The layer comes from a layer
 * panel and the colour and model mode from a design panel. As the cursor moves, CreatePoint
 * creates a pending entity or updates the existing one as a preview. Leaving the view or changing
 * mode cancels that preview. A pick validates the entity with CheckParameters, then either flushes
 * it or shows the errors and cancels it. It then resets for the next point.
 */
using System;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Parts
{
	public class PartsNotRotatePointCreate : Command
	{
		private SelectPoint selectPoint;
		private PartsNotRotatePoint entity;
		/// <summary>
		/// The same layer key sets up the layer panel and initializes the layer in OnStart.
		/// </summary>
		private const string LayerInitialKey = @"機器器具\接続口、有意点\";

		#region 初期化、終了

		public PartsNotRotatePointCreate()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Any entities already selected are cleared, since this command works only with point
			// picks.
			selectEntity.Clear();

			this.AddLayerPanel(LayerPanelValueType.Single, LayerInitialKey);
			this.AddDesignPanel(DesignPanelValueType.Entity, true, true, true, false, true);

			SelectPoint select = new SelectPoint();
			this.selectPoint = select;
			select.SelectMode = SelectPoint.SelectModeFlags.EntityThinking;

			return true;
		}
		#endregion

		#region オーバーライド メソッド

		public override void OnStart()
		{
			this.OperationMessage = "回転しない基準点を配置する位置を指定します";
			this.SelectItem = this.selectPoint;

			SetLayerInitial(LayerInitialKey);
		}

		public override void OnEnd()
		{
			selectPoint.Clear();
		}

		public override void OnModeChanged()
		{
			selectPoint.Clear();
			if (this.entity != null)
			{
				CancelUpdateEntities();
				this.entity = null;
				Invalidate();
			}
		}

		public override void OnEnter()
		{
			this.CommandEnd();
		}

		public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
		{
			status.Enabled = true;
		}


		public override void OnBack()
		{
			// A pending preview is cancelled first, so Undo acts only on flushed points.
			if (this.entity != null)
			{
				CancelUpdateEntities();
				this.entity = null;
				Invalidate();
			}
			if (FlushCount > 0)
				Undo();
			else
				this.CommandEnd();
		}

		public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			CreatePoint(tempItem);
			Invalidate();
		}

		public override void OnLeavePoint()
		{
			if (this.entity != null)
			{
				CancelUpdateEntities();
				this.entity = null;
				Invalidate();
			}
		}

		public override void OnSelectChangedPoint()
		{
			if (this.selectPoint.Count >= 1)
			{
				CreatePoint(this.selectPoint[0]);
				StringCollection sc = new StringCollection();
				// CheckParameters fills sc with messages when it fails; they are shown before the
				// pending entity is cancelled.
				if (entity.CheckParameters(sc))
				{
					FlushUpdateEntities();
				}
				else
				{
					Application.Message.Error(sc);
					CancelUpdateEntities();
				}
				Invalidate();
				// Clearing the entity makes the next cursor move create a new one instead of
				// changing the committed point.
				this.entity = null;
				this.selectPoint.Clear();
			}
			else
			{
				if (this.entity != null)
				{
					CancelUpdateEntities();
					this.entity = null;
					Invalidate();
				}
			}
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
		}
		#endregion

		#region メンバ関数
		private void CreatePoint(SelectedPoint p1)
		{
			// One pending entity is created per placement and reused while the cursor moves.
			if (entity == null)
			{
				entity = (PartsNotRotatePoint)CreateEntity(typeof(PartsNotRotatePoint));
			}

			Viewport viewport = p1.Viewport;
			Layout layout = p1.Layout;
			// The view context comes from the picked point; the layer and colour come from the
			// panels at each update.
			entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
			entity.LayerID = GetLayerID();
			entity.PenColor = this.DesignPanel.Color;

			{ // ジオメトリ
				entity.BasePoint = p1.Point;

				// Direction and normal are fixed to X and Z, whatever view the point was picked
				// in.
				Point vector = Point.XVector;
				entity.Vector = vector;

				Point normal = Point.ZVector;
				entity.Normal = normal;
			}
		}

		#endregion
	}
}
