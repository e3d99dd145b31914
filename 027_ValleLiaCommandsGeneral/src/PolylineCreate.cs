/*
 * Draws a polyline from clicked points. SetEntity rebuilds one preview entity from all picked
 * points, plus the cursor point while moving, and after each pick the base point moves to the
 * latest vertex. Enter commits once two or more points exist, discards a lone point, and ends the
 * command when none are picked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Primitives;
using ValleLia.Tools;
using PolyLine = ValleLia.Entities.General.Polyline;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
	public class PolylineCreate : Command
	{
		public PolylineCreate()
		{
		}

		/// <summary>
		/// Clears and re-adds every vertex on each call, so the preview always matches selectPoint;
		/// tempPoint, when given, is appended as a trailing rubber-band vertex. Layer, view and
		/// base floor come from the first pick.
		/// </summary>
		public void SetEntity(SelectedPoint tempPoint)
		{
			SelectedPoint p1 = this.selectPoint[0];
			if (p1 == null)
			{
				return;
			}

			if (this.entity == null)
			{
				this.entity = (PolyLine)this.CreateEntity(typeof(PolyLine));
			}

			string baseFloor = p1.BaseFloor;
			Viewport viewport = p1.Viewport;
			Layout layout = p1.Layout;
			entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode, baseFloor);
			entity.LayerID = base.GetLayerID();
			entity.PenColor = DesignPanel.Color;
			entity.PenWidth = DesignPanel.Width;
			entity.PenPattern = DesignPanel.Pattern;
			entity.Paint = DesignPanel.Paint;
			// Closed is read on every rebuild, so toggling the checkbox updates the preview
			// through PanelChanged.
			entity.Closed = this.panel.Closed;
			entity.ClearPoints();
			entity.Add(p1.Point);
			int k = 1;
			if (1 < this.selectPoint.Count)
			{
				do
				{
					ref readonly ValleLia.Math.Point point = ref this.selectPoint[k].Point;
					entity.Add(point);
					k = k + 1;
				}
				while (k < this.selectPoint.Count);
			}

			if (tempPoint != null)
			{
				entity.Add(tempPoint.Point);
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			SelectPoint p = new SelectPoint();
			this.selectPoint = p;
			this.selectPoint.CheckLayerAndBaseFloor = true;
			this.panel = new PolylineCreatePanel();
			this.AddLayerPanel(LayerPanelValueType.Normal, LayerInitialKey);
			this.AddDesignPanel(DesignPanelValueType.NoPatten);
			this.AddPanel(this.panel, 20);
			this.AddHeightPanel("Figure2D");
			// Fill is offered only for closed polylines; this syncs the design panel with the
			// checkbox's starting state.
			if (this.DesignPanel != null)
			{
				PolylineCreatePanel controlPanel = this.panel;
				this.DesignPanel.EnabledPaint = controlPanel.Closed;
			}

			this.panel.PanelChanged += new EventHandler(this.PanelChanged);
			return true;
		}

		public override void OnStart()
		{
			this.OperationMessage = "ポリラインの頂点を２点以上､指定します";
			this.SelectItem = this.selectPoint;
			this.SetLayerInitial(LayerInitialKey);
		}

		public override void OnEnd()
		{
			this.selectPoint.Clear();
		}

		public override void OnModeChanged()
		{
			this.selectPoint.Clear();
			selectPoint.SetBasePoint();
			if (entity != null)
			{
				this.CancelUpdateEntities();
				this.entity = null;
				this.Invalidate();
			}
		}

		/// <summary>
		/// After picks A, B and C, Enter commits A-B-C and resets for a new polyline; with only A
		/// picked, the partial preview is cancelled instead.
		/// </summary>
		public override void OnEnter()
		{
			if (this.selectPoint.Count >= 2)
			{
				this.SetEntity(null);
				this.FlushUpdateEntities();
				this.selectPoint.Clear();
				this.selectPoint.SetBasePoint();
				this.entity = null;
			}
			else if (this.selectPoint.Count <= 0)
			{
				base.CommandEnd();
			}
			else
			{
				this.CancelUpdateEntities();
				this.selectPoint.Clear();
				this.selectPoint.SetBasePoint();
				this.entity = null;
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnBack()
		{
			if (this.FlushCount > 0)
			{
				this.Undo();
			}
			else
			{
				this.CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// The context panel starts from the main panel's Closed value and forwards its checkbox
		/// edits to the main panel through InitContextPanel.
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			ContextPanel contextPanel = new ContextPanel();
			PolylineCreatePanel createPanel = new PolylineCreatePanel();
			createPanel.InitContextPanel(this.panel);
			contextPanel.AddControl(createPanel);
			this.AddHeightPanelToContextPanel(contextPanel);
			contextForm.Panel = contextPanel;
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (this.selectPoint.Count <= 0)
			{
				return;
			}

			this.SetEntity(tempItem);
			this.Invalidate();
		}

		public override void OnLeavePoint()
		{
			if (this.selectPoint.Count <= 0)
			{
				return;
			}

		   this.SetEntity(null);
		   this.Invalidate();
		}

		public override void OnSelectChangedPoint()
		{
			if (this.selectPoint.Count == 0)
			{
				if (entity != null)
				{
					this.CancelUpdateEntities();
					this.entity = null;
					this.Invalidate();
				}
				this.selectPoint.SetBasePoint();
			}
			else
			{
				this.SetEntity(null);
				this.Invalidate();
				int num = this.selectPoint.Count - 1;
				// Making the latest vertex the base point lets the next pick be taken relative to
				// it.
				ref readonly ValleLia.Math.Point lastPoint = ref this.selectPoint[num].Point;
				this.selectPoint.SetBasePoint(lastPoint);
			}
		}
	   
		private void PanelChanged(object sender, EventArgs e)
		{
			if (this.DesignPanel != null)
			{
			   PolylineCreatePanel p1 = this.panel;
			   this.DesignPanel.EnabledPaint = p1.Closed;
			}

			// The preview is rebuilt without a cursor point only when RepeatTemp returns false.
			if (!this.RepeatTemp())
			{
				this.SetEntity(null);
				this.Invalidate();
			}
		}
	  
		private SelectPoint selectPoint;
		private PolylineCreatePanel panel;
		private PolyLine entity;
		private const string LayerInitialKey = "図形\\2D図形\\";
	}
}
