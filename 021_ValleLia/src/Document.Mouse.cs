using System;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Commands;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Tools;
using Viewport = ValleLia.Drawing.Viewport;
using Layout = ValleLia.Drawing.Layout;
using Point = System.Drawing.Point;
using Cursors = System.Windows.Forms.Cursors;

namespace ValleLia
{
	/// <summary>
	/// The drawing panels' left button and cursor (viewport buttons, the shading position mark,
	/// trackers, then the running command, in the order MouseLeftUp takes them), and the around
	/// view bars' numbers.
	/// </summary>
	public partial class Document
	{
		// Where the shading position was when its drag began (MoveActiveShadingPosition snaps to it).
		private ValleLia.Math.PointF shadingPositionDragStart;

		/// <summary>
		/// The left button down: a viewport button is pressed, the shading position mark starts to
		/// move or turn, or the tracker or the command gets the press.
		/// </summary>
		public override void MouseLeftDown(DrawingPanel drawingPanel, Point point)
		{
			this.EnableActiveTracker();

			var viewport = this.activeViewport;
			if (viewport != null)
			{
				viewport.PushButton = viewport.HotButton;
				drawingPanel.Invalidate();
				return;
			}

			var shadingPositionViewport = this.activeShadingPositionViewport;
			if (shadingPositionViewport != null && shadingPositionViewport.ShadingPositionState != Viewport.ShadingPositionStateFlags.None && this.database.ShadingDocument != null)
			{
				this.shadingPositionDragStart = this.database.ShadingDocument.View.Position;
				shadingPositionViewport.ShadingPositionState = shadingPositionViewport.ShadingPositionState == Viewport.ShadingPositionStateFlags.HotRotate
					? Viewport.ShadingPositionStateFlags.DragRotate
					: Viewport.ShadingPositionStateFlags.DragMove;
				drawingPanel.Invalidate();
				return;
			}

			var tracker = this.activeTracker;
			if (tracker != null)
			{
				tracker.MouseDown(drawingPanel, point);
			}
			else if (this.activeCommand != null && drawingPanel.LayoutID != 0u)
			{
				this.activeCommand.MouseDown(drawingPanel, point);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A drag with the left button: the shading position mark follows it, else the tracker or
		/// the command gets the drag (a pressed viewport button only waits for the release).
		/// </summary>
		public override void MouseLeftDrag(DrawingPanel drawingPanel, Point point)
		{
			var shadingPositionViewport = this.activeShadingPositionViewport;
			if (shadingPositionViewport != null)
			{
				if (shadingPositionViewport.ShadingPositionState == Viewport.ShadingPositionStateFlags.DragMove)
				{
					this.MoveActiveShadingPosition(drawingPanel, point, (PointF)this.shadingPositionDragStart);
					return;
				}
				if (shadingPositionViewport.ShadingPositionState == Viewport.ShadingPositionStateFlags.DragRotate)
				{
					this.RotateActiveShadingPosition(drawingPanel, point);
					return;
				}
			}
			if (this.activeViewport != null)
				return;

			var tracker = this.activeTracker;
			if (tracker != null)
			{
				tracker.MouseMove(drawingPanel, point);
			}
			else if (this.activeCommand != null && drawingPanel.LayoutID != 0u)
			{
				this.activeCommand.MouseDrag(drawingPanel, point);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The cursor over a drawing panel: a hand on viewport buttons and the shading position
		/// mark, the tracker's own, else the command's.
		/// </summary>
		public override void SetCursor(DrawingPanel drawingPanel, Point point, SetCursorMouseEvent mouseEvent)
		{
			if (this.activeViewport != null)
			{
				drawingPanel.Cursor = Cursors.Hand;
				return;
			}
			var shadingPositionViewport = this.activeShadingPositionViewport;
			if (shadingPositionViewport != null && shadingPositionViewport.ShadingPositionState != Viewport.ShadingPositionStateFlags.None)
			{
				drawingPanel.Cursor = shadingPositionViewport.ShadingPositionState == Viewport.ShadingPositionStateFlags.HotRotate
					|| shadingPositionViewport.ShadingPositionState == Viewport.ShadingPositionStateFlags.DragRotate ? Cursors.Hand : Cursors.SizeAll;
				return;
			}
			var tracker = this.activeTracker;
			if (tracker != null)
			{
				tracker.SetCursor(drawingPanel);
			}
			else if (this.activeCommand != null && drawingPanel.LayoutID != 0u)
			{
				this.activeCommand.SetCursor(drawingPanel, point);
			}
			else
			{
				drawingPanel.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// The shading position mark (drawn on the viewports while ShowShadingPosition is on) under
		/// the pointer becomes hot: its circle moves it, the end of its direction line turns it.
		/// A mark being dragged keeps its state.
		/// </summary>
		protected void SetActiveShadingPosition(DrawingPanel drawingPanel, Point point)
		{
			var current = this.activeShadingPositionViewport;
			if (current != null && (current.ShadingPositionState == Viewport.ShadingPositionStateFlags.DragMove || current.ShadingPositionState == Viewport.ShadingPositionStateFlags.DragRotate))
				return;

			Viewport viewport = null;
			Viewport.ShadingPositionStateFlags state = Viewport.ShadingPositionStateFlags.None;
			Layout layout = this.database.Layouts[drawingPanel.LayoutID];
			ShadingDocument shadingDocument = this.database.ShadingDocument;
			if (layout != null && shadingDocument != null && Application.StaticSettings.ShowShadingPosition && this.activeTracker == null && !ViewportBarIsOrbitStart(drawingPanel))
			{
				viewport = layout.FindViewportWithMarginTriangle(drawingPanel, point);
				if (viewport != null)
				{
					ShadingViewPoint viewPoint = shadingDocument.View.GetViewPoint();
					ValleLia.Math.Point paper = viewport.PointToPaper((ValleLia.Math.Point)viewPoint.Position);
					PointF center = drawingPanel.PointToWindowF(new PointF((float)paper.X, (float)paper.Y));
					ValleLia.Math.Point direction = (ValleLia.Math.Point)viewPoint.Vector * viewport.ToPaperMatrix;
					direction.Z = 0;
					float radius = Application.DpiHelper.ToDevice(6);
					float length = radius * (this.ShadingWalkMode ? 5 : 3);
					PointF end = center;
					if (!direction.IsNearXY())
					{
						direction.Normalize();
						end = new PointF(center.X + (float)direction.X * length, center.Y - (float)direction.Y * length);
					}
					if (Distance(point, center) <= radius)
						state = this.ShadingWalkMode ? Viewport.ShadingPositionStateFlags.HotWalk : Viewport.ShadingPositionStateFlags.HotMove;
					else if (end != center && Distance(point, end) <= radius)
						state = Viewport.ShadingPositionStateFlags.HotRotate;
					if (state == Viewport.ShadingPositionStateFlags.None)
						viewport = null;
				}
			}

			if (current != null && current != viewport)
			{
				current.ShadingPositionState = Viewport.ShadingPositionStateFlags.None;
				drawingPanel.Invalidate();
			}
			this.activeShadingPositionViewport = viewport;
			if (viewport != null && viewport.ShadingPositionState != state)
			{
				viewport.ShadingPositionState = state;
				drawingPanel.Invalidate();
			}
		}

		private static double Distance(Point point, PointF other)
		{
			double dx = point.X - other.X;
			double dy = point.Y - other.Y;
			return System.Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// The around view bar the user works in: the one whose drawing has the focus, else the
		/// first one shown; -1 when none is shown.
		/// </summary>
		public override int CurrentViewportBarNo
		{
			get
			{
				for (int i = 0; i < viewportPanels.Length; i++)
				{
					if (viewportPanels[i] != null && viewportPanels[i].DrawingPanel.ContainsFocus)
						return i;
				}
				if (mainForm != null)
				{
					for (int i = 0; i < viewportPanels.Length; i++)
					{
						if (mainForm.get_ViewportBar(i).IsShow)
							return i;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// The around view bar of the active drawing panel when that panel is a bar; -1 otherwise.
		/// </summary>
		public override int SelectViewportBarNo
		{
			get
			{
				DrawingPanel drawingPanel = ActiveDrawingPanel;
				for (int i = 0; i < viewportPanels.Length; i++)
				{
					if (viewportPanels[i] != null && viewportPanels[i].DrawingPanel.ContainsFocus)
						return i;
				}
				if (drawingPanel != null && drawingPanel.IsViewportBar)
					return Layout.ToViewportBarNo(drawingPanel.LayoutID);
				return -1;
			}
		}

		/// <summary>
		/// The first around view bar not shown, for a new around view; -1 when all are shown.
		/// </summary>
		public override int FreeViewportBarNo
		{
			get
			{
				if (mainForm == null)
					return 0;
				for (int i = 0; i < viewportPanels.Length; i++)
				{
					if (!mainForm.get_ViewportBar(i).IsShow)
						return i;
				}
				return -1;
			}
		}
	}
}
