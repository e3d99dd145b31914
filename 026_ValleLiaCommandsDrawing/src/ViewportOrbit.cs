/*
 * Lets the user orbit a drawing viewport's 3D view by dragging with the left mouse button, turning
 * it around a base point that stays fixed on the paper. OnInitialize resolves the viewport from
 * the second argument and places a clickable tracker at its center. Clicking the tracker switches
 * to point picking, and OnSelectChangedPoint moves the base point there. Mouse down snapshots the
 * press position and view, each drag rebuilds the view from that snapshot, and mouse up restores
 * hidden-line processing and flushes the change.
 */
using System;
using System.Linq;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using System.Windows.Forms;
using Viewport = ValleLia.Entities.Drawing.Viewport;
using View = ValleLia.Math.View;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	public class ViewportOrbit : Command
	{
		/// <summary>
		/// Hides the tracker and makes selectPoint the active selection, so the next picked point
		/// reaches OnSelectChangedPoint; while it is active, OnMouseDown and OnMouseDrag do
		/// nothing.
		/// </summary>
		public void TrackerClickedEvent(Tracker tracker,TrackerEventArgs e)
		{
			this.basePointTracker.Visible = false;
			base.SelectItem = this.selectPoint;
			this.selectPoint.Clear();
			GC.KeepAlive(this);
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			this.selectPoint = new SelectPoint
			{
				CursorName = "SelectPointMoveBasePoint"
			};
			uint viewportId;
			// A missing argument or an ID that converts to zero rejects the command before any
			// tracker is created.
			if (args.Length < 2 || (viewportId = StringConvert.ToUInt32(args[1])) == 0U)
			{
				GC.KeepAlive(this);
				return false;
			}
			Viewport viewport = base.FindEntity(viewportId) as Viewport;
			this.viewport = viewport;
			if (viewport == null)
			{
				return false;
			}
			this.drawingViewport = base.Viewports[viewport.ID];
			Point center = this.viewport.Center;
			this.modelPoint = center;
			this.basePointTracker = new Tracker();
			this.basePointTracker.LayoutID = this.viewport.LayoutID;
			this.basePointTracker.Viewport = this.drawingViewport;
			this.basePointTracker.Point = this.modelPoint;
			this.basePointTracker.CursorName = "MoveBasePoint";
			this.basePointTracker.Clicked+=new TrackerEventHandler(TrackerClickedEvent);
			this.basePointTracker.ToolTipText = "回転基準点を移動します。";
			this.basePointTracker.ClientColorNo = SystemColorNo.HotSpot;
			base.AddTracker(this.basePointTracker);
			return true;
		}

		public override void OnStart()
		{
			base.OperationMessage = "マウス左ボタンのドラッグで旋回させてください";
			base.SelectItem = null;
			base.SetRedrawRubber();
		}

		public override void OnEnd()
		{
			if (this.viewport != null)
			{
				this.selectPoint.Clear();
				base.Viewports[this.viewport.ID].PauseAutoHiddenLine = false;
				base.FlushUpdateEntities();
			}
		}

		public override void OnMouseDown(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			// Drags only start when no point pick is pending; the press position and view are kept
			// so every drag step is measured from the press, not from the previous step.
			if (base.SelectItem == null && this.viewport != null)
			{
				this.drag = true;
				this.startPoint = point;
				View view = this.viewport.View;
				this.startView = view;
				string key = "Orbit";
				this.cursor = Application.Cursors[key];
				GC.KeepAlive(this);
			}
		}

		public override void OnMouseDrag(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			if (base.SelectItem != null)
			{
				return;
			}
			Viewport viewport = this.viewport;
			if (viewport != null)
			{
				uint layoutId = viewport.LayoutID;
				if (drawingPanel.LayoutID != layoutId)
				{
					GC.KeepAlive(this);
					return;
				}
				// The base point's paper position is taken before the new view is applied, so the
				// offset below can put it back on the same spot.
				Point point2 = this.drawingViewport.PointToPaper(this.modelPoint);
				View view = this.startView;
				double direction = view.Direction;
				// Half a unit per pixel moved since the press: pressing at X=100 and dragging to
				// X=60 adds (100-60)*0.5 = 20 to the direction.
				double directionDelta = (double)(this.startPoint.X - point.X) * 0.5;
				view.Direction = direction + directionDelta;
				double elevation = view.Elevation;
				double elevationDelta = (double)(this.startPoint.Y - point.Y) * 0.5;
				double newElevation = elevation + elevationDelta;
				view.Elevation = newElevation;
				// Elevation is clamped to 0..180: from 90, a drag from Y=50 to Y=450 gives 90 +
				// (50-450)*0.5 = -110, which becomes 0.
				if (newElevation < 0.0)
				{
					view.Elevation = 0.0;
				}
				else if (newElevation > 180.0)
				{
					view.Elevation = 180.0;
				}
				this.viewport.View = view;
				// The new offset is the old paper position minus the base point projected through
				// the new view matrix and scaled, keeping the base point still on paper while the
				// view turns.
				Point point3 = this.modelPoint;
				Matrix matrix = view.Matrix;
				point3.op_MultiplicationAssignment(matrix);
				double scale = this.viewport.Scale;
				point3 *= scale;
				Point point4 = point2 - point3;
				this.viewport.Offset = point4;
				this.viewport.SaveOffsetByCurrentScrollPosition();
				Viewport e = this.viewport;
				// Hidden-line processing is paused during the drag; OnMouseUp and OnEnd clear the
				// pause.
				base.Viewports[e.ID].PauseAutoHiddenLine = true;
				base.SetRedrawLayout();
			}
		}

		public override void OnMouseUp(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			this.drag = false;
			if (this.viewport != null)
			{
				string key = "Default";
				this.cursor = Application.Cursors[key];
				Viewport viewport = this.viewport;
				ValleLia.Drawing.Viewport viewport2 = base.Viewports[viewport.ID];
				viewport2.PauseAutoHiddenLine = false;
				// With hidden lines on, entities are marked for redraw so they are recomputed for
				// the final view.
				if (viewport2.AutoHiddenLine)
				{
					viewport2.UpdateDrawEntity = true;
					base.SetRedrawLayout();
				}
				base.FlushUpdateEntities();
			}
		}

		public override void OnSelectChangedPoint()
		{
			if (this.selectPoint.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			Viewport viewport = this.viewport;
			ValleLia.Drawing.Viewport viewport2 = base.Viewports[viewport.ID];
			// Only the first picked point is used; the selection is cleared and the command
			// returns to drag mode with the tracker at the new base point.
			this.modelPoint= this.selectPoint[0].Point;
			this.selectPoint.Clear();
			this.basePointTracker.Point = this.modelPoint;
			this.basePointTracker.Visible = true;
			base.SelectItem = null;
		}

		public override void OnSetCursor(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			System.Windows.Forms.Control control = drawingPanel;
			System.Windows.Forms.Cursor cursor = this.cursor;
			control.Cursor = cursor;
			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
			// Enter ends the command only when neither a point pick nor a drag is in progress;
			// OnEnterStatus reports the same condition.
			bool canEnd = base.SelectItem != this.selectPoint && !this.drag;
			if (canEnd)
			{
				base.CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = (base.SelectItem != this.selectPoint && !this.drag);
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			// Back first cancels a pending point pick; otherwise it undoes while flushed changes
			// remain and ends the command once none are left.
			bool isPickingPoint = base.SelectItem == this.selectPoint;
			if (isPickingPoint)
			{
                this.basePointTracker.Visible = true;
				base.SelectItem = null;
			}
			else
			{
				bool hasFlushed = base.FlushCount > 0;
				if (hasFlushed)
				{
					base.Undo();
				}
				else
				{
					base.CommandEnd();
				}
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		private SelectPoint selectPoint;

		private Viewport viewport;

		private System.Drawing.Point startPoint;

		private View startView;

		private ValleLia.Drawing.Viewport drawingViewport;

		private Point modelPoint;

		private Tracker basePointTracker;

		private System.Windows.Forms.Cursor cursor;

		private bool drag;
	}
}
