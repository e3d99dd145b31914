/*
 * Drives a two-pick command that places an Xline entity: the first picked point becomes its start
 * and the second sets its direction. Picks arrive through selectPoint, and its count decides the
 * phase in OnSelectChangedPoint and OnMovePoint. While one point is held, SetEntity keeps
 * refreshing one preview entity toward the cursor. When a second point arrives, the entity is
 * checked and then flushed or cancelled, and selectPoint is reset so the next line starts without
 * leaving the command. OnInitialize must run first because it creates panel and selectPoint, which
 * every later handler uses.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
namespace ValleLia.Commands.General
{
	public class XlineCreate : Command
	{
		XlineCreatePanel panel;
		Xline entity;
		SelectPoint selectPoint;

		// 前回用レイヤフィルタ選択キー
		private const string LayerInitialKey = "図形\\2D図形\\";

		public XlineCreate()
		{
		}

		/// <summary>
		/// Creates the entity only on first use, so cursor moves update one preview instead of
		/// making new ones. The direction is normalised: points (0,0) and (3,4) give v = (3,4) and
		/// Vector = (0.6,0.8).
		/// </summary>
		private void SetEntity(SelectedPoint point0, SelectedPoint point1)
		{
			if (entity == null)
				entity = (Xline)CreateEntity(typeof(Xline));

			entity.SetCommonMode(point1.Layout, point1.Viewport, DesignPanel.ModelMode, point1.BaseFloor);
			entity.StartPoint = point0.Point;
			Point v = point1.Point - point0.Point;
			Point unit = v.UnitVector();
			entity.Vector = unit;
			entity.IsBoth = panel.IsBoth;
			entity.LayerID = GetLayerID();
			entity.PenColor = DesignPanel.Color;
			entity.PenWidth = DesignPanel.Width;
			entity.PenPattern = DesignPanel.Pattern;

			Viewport vp = point1.Viewport;
			// Height from zero comes from the second point's Z only when the viewport revises
			// point heights and that point carries a base floor name.
			if (vp != null && vp.EnabledPointReviseHeight && !string.IsNullOrEmpty(point1.BaseFloor))
				entity.HeightFromZero = point1.Point.Z;

			GC.KeepAlive(this);
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();

			panel = new XlineCreatePanel();

			AddLayerPanel(LayerPanelValueType.ValueOnly, LayerInitialKey);
			AddDesignPanel(DesignPanelValueType.WidthColor, true, true, true, false, true);
			AddPanel(panel, 20);
			AddHeightPanel("Figure2D");

			SelectPoint point = new SelectPoint();
			point.CheckLayerAndBaseFloor = true;
			selectPoint = point;

			return true;
		}

		public override void OnStart()
		{
			OperationMessage = "構築線の中心点を指定します";
			SelectItem = selectPoint;
			SetLayerInitial(LayerInitialKey);
		}
		public override void OnEnd()
		{
			selectPoint.Clear();
			GC.KeepAlive(this);
		}

		public override void OnModeChanged()
		{
			selectPoint.Clear();
			selectPoint.SetBasePoint();

			if (entity != null)
			{
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Enter with a pending first point discards the preview and restarts picking; with no
		/// point held it ends the command.
		/// </summary>
		public override void OnEnter()
		{
			if (selectPoint.Count > 0)
			{
				CancelUpdateEntities();
				selectPoint.Clear();
				selectPoint.SetBasePoint();
				entity = null;
			}
			else
				CommandEnd();

		}
		public override void OnEnterStatus(CommandStatus status)
		{
			if (selectPoint.Count > 0)
				status.Enabled = false;
			else
				status.Enabled = true;

			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			entity = null;

			// Back undoes the last flushed line if one exists; otherwise it leaves the command.
			if (FlushCount > 0)
				Undo();
			else
				CommandEnd();

		}
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (selectPoint.Count == 1)
			{
				SetEntity(selectPoint[0], tempItem);
				Invalidate();
			}
		}

		public override void OnLeavePoint()
		{
			if (entity != null)
			{
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}
		}

		public override void OnSelectChangedPoint()
		{
			if (selectPoint.Count >= 2)
			{
				SetEntity(selectPoint[0], selectPoint[1]);

				StringCollection msg = new StringCollection();
				// Coincident points would give a zero-length direction, so they are rejected
				// before CheckParameters runs.
				if (selectPoint[0].Point.IsNear(selectPoint[1].Point))
				{
					msg.Add("1点目と2点目を同じ位置にする事は出来ません。");
					Message.Error(msg);
					CancelUpdateEntities();
				}
				else if (entity.CheckParameters(msg))
					FlushUpdateEntities();
				else
				{
					Message.Error(msg);
					CancelUpdateEntities();
				}

				// Clearing entity makes the next SetEntity create a new object instead of reusing
				// the one just flushed or cancelled.
				entity = null;

				selectPoint.Clear();
				selectPoint.SetBasePoint();
				OperationMessage = "構築線の中心点を指定します";
			}
			else if (selectPoint.Count >= 1)
			{
				Point basePoint = selectPoint[0].Point;
				// Anchors further picks to the first point while the second point is chosen.
				selectPoint.SetBasePoint(basePoint);
				OperationMessage = "構築線が通過する位置を指定します";
			}
			else
			{
				CancelUpdateEntities();
				entity = null;

				selectPoint.SetBasePoint();
				OperationMessage = "構築線の中心点を指定します";
			}



		}
		public override void OnShownContextForm(ContextForm contextForm)
		{
			ContextPanel contextPanel = new ContextPanel();

			// A second panel is linked to the main one through InitContextPanel, so toggling its
			// check box writes back to the panel that SetEntity reads.
			XlineCreatePanel heightPanel = new XlineCreatePanel();
			heightPanel.InitContextPanel(this.panel);
			contextPanel.AddControl(heightPanel);

			this.AddHeightPanelToContextPanel(contextPanel);

			contextForm.Panel = contextPanel;

			GC.KeepAlive(this);
		}
	}
}
