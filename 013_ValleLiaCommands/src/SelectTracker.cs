/*
 * Lets the user drag a rectangle on a drawing panel and select the trackers inside it. A mouse
 * press records the panel and the anchor point, and drags move the current point. Release turns
 * the rectangle spanned by the two points into a search range. The trackers found there are
 * reordered so the one whose centre is nearest the current point comes first, then handed to
 * Command.OnSelectTracker. activeDrawingPanel acts as the drag-in-progress flag: press sets it,
 * release or leaving the panel clears it, and drawing and dragging only act on the panel it
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Entities.Architecture;
using ValleLia.Shading;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

//------------------------------------------------------------------------------
namespace ValleLia.Commands
{
	public class SelectTracker : SelectItem
	{
		//--------------------------------------------------------------------------
		// 選択

		private void Select()
		{
			if (activeDrawingPanel != null)
			{
				// GetRange spans the press point and the last dragged point, so a click without a
				// drag searches a zero-size range.
				List<Tracker> targetTrackers = Command.FindTrackers(activeDrawingPanel, GetRange());

				Tracker activeTracker = null;
				// Squared distances keep the ordering without a square root. For a tracker
				// rectangle at X=10, W=20, Y=20, H=20 (centre 20,30) and a mouse at (25,30):
				// px=-5, py=0, distance 25.
				int lastDistance = 0;
				foreach (Tracker tracker in targetTrackers)
				{
					Rectangle rectangle = tracker.GetRectangle(activeDrawingPanel);
					int px = rectangle.X + rectangle.Width / 2 - activeMousePoint.X;
					int py = rectangle.Y + rectangle.Height / 2 - activeMousePoint.Y;

					int distance = px * px + py * py;
					// The strict comparison means that on a tie the tracker listed earlier stays
					// the nearest.
					if (activeTracker == null || distance < lastDistance)
					{
						activeTracker = tracker;
						lastDistance = distance;
					}
				}
				// Clearing the panel ends the drag before anything is reported. The status bar
				// then shows no point, and the rubber redraw finds no active panel, so no range is
				// drawn.
				activeDrawingPanel = null;
				UpdateStatusBarPoint();
				Database.SetRedrawRubber();

				if (targetTrackers != null && targetTrackers.Count > 0)
				{
					SelectedTracker selectedTracker = new SelectedTracker();

					// The nearest tracker goes first; the rest follow in the order FindTrackers
					// returned them.
					selectedTracker.Add(activeTracker);
					foreach (Tracker tracker in targetTrackers)
					{
						if (tracker != activeTracker)
						{
							selectedTracker.Add(tracker);
						}
					}
					Command.OnSelectTracker(selectedTracker);
				}

				GC.KeepAlive(this);
			}
		}

		//--------------------------------------------------------------------------
		// ユーティリティ

		DrawingPanel activeDrawingPanel;
		Point activeMousePoint;

		private void UpdateStatusBarPoint()
		{
			DrawingPanel drawingPanel = activeDrawingPanel;
			if (drawingPanel != null)
			{
				// The mouse position is converted to paper coordinates, and the status bar always
				// shows it in Paper mode.
				ValleLia.Math.Point point = drawingPanel.PointToPaper(activeMousePoint);
				SetStatusBarPointText(DrawingMode.Paper, null, point);
			}
			else
			{
				SetStatusBarPointText();
			}
		}

		private void UpdateToolTip()
		{
		}

		//--------------------------------------------------------------------------
		// 矩形選択描画

		Point mouseDownPoint;

		/// <summary>
		/// Outlines the search range during the rubber pass. A range with only width or only height
		/// is drawn as a line, and a range with neither is not drawn.
		/// </summary>
		private void DrawSearchRange(DrawingPanel drawingPanel, Graphics graphics)
		{
			if (activeDrawingPanel == drawingPanel)
			{
				Rectangle rectangle = GetRange();
				Pen pen = new Pen(Application.SystemColors.Rubber, 1);
				if (rectangle.Width > 0 && rectangle.Height > 0)
				{
					graphics.DrawRectangle(pen, rectangle);
				}
				else if (rectangle.Width > 0)
				{
					// For example, pressing at (5,5) and dragging to (30,5) gives width 25 and
					// height 0, so a horizontal line from x=5 to x=30 is drawn.
					graphics.DrawLine(pen, rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Top);
				}
				else if (rectangle.Height > 0)
				{
					graphics.DrawLine(pen, rectangle.Left, rectangle.Top, rectangle.Left, rectangle.Bottom);
				}
				pen.Dispose();

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Normalises the two corners into a non-negative rectangle. Pressing at (40,10) and
		/// dragging to (15,30) gives X=15, Y=10, Width=25, Height=20.
		/// </summary>
		private Rectangle GetRange()
		{
			Rectangle rectangle = new Rectangle();

			rectangle.X = System.Math.Min(activeMousePoint.X, mouseDownPoint.X);
			rectangle.Y = System.Math.Min(activeMousePoint.Y, mouseDownPoint.Y);
			rectangle.Width = System.Math.Abs(activeMousePoint.X - mouseDownPoint.X);
			rectangle.Height = System.Math.Abs(activeMousePoint.Y - mouseDownPoint.Y);

			GC.KeepAlive(this);
			return rectangle;
		}

		//--------------------------------------------------------------------------
		// 作図枠ドロワー

		public string CursorName;

		//--------------------------------------------------------------------------
		// ユーザー操作

		internal override bool IsEnableDrawingModeChange()
		{
			return false;
		}

		internal override DrawingMode GetSelectDrawingMode()
		{
			// The selection uses whatever drawing mode the command is in.
			DrawingMode result = Command.DrawingMode;
			GC.KeepAlive(this);
			return result;
		}

		internal override void Start()
		{
		}

		internal override void End()
		{
		}

		internal override void Activated()
		{
		}

		internal override void ModeChanged()
		{
		}

		internal override void MouseDown(DrawingPanel drawingPanel, Point point)
		{
			activeDrawingPanel = drawingPanel;
			activeMousePoint = point;
			// The anchor and current points start equal, so the range is empty until the mouse is
			// dragged.
			mouseDownPoint = point;
			UpdateStatusBarPoint();
		}

		internal override void MouseDrag(DrawingPanel drawingPanel, Point point)
		{
			// Drags on any panel other than the one pressed are ignored.
			if (activeDrawingPanel == drawingPanel)
			{
				activeMousePoint = point;
				UpdateStatusBarPoint();
			}
		}

		internal override void MouseUp(DrawingPanel drawingPanel, Point point)
		{
			// The release point argument is not used; the range ends at the last dragged point.
			Select();
		}

		internal override void MouseMove(DrawingPanel drawingPanel, Point point)
		{
			UpdateStatusBarPoint();
		}

		internal override void MouseLeave(DrawingPanel drawingPanel)
		{
			// Leaving the panel cancels the drag, so a later MouseUp selects nothing because
			// Select requires an active panel.
			activeDrawingPanel = null;
		}

		internal override void MouseDragingRightDown(DrawingPanel drawingPanel, Point point)
		{
		}

		internal override void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e)
		{
		}

		internal override void SetCursor(DrawingPanel drawingPanel, Point point)
		{
			// When no cursor name has been set, the cursor falls back to the Arrow entry.
			if (string.IsNullOrEmpty(CursorName))
			{
				string cursorName = "Arrow";
				drawingPanel.Cursor = Application.Cursors[cursorName];
			}
			else
			{
				string cursorName = CursorName;
				drawingPanel.Cursor = Application.Cursors[cursorName];
			}

			GC.KeepAlive(this);
		}

		internal override void Operation(string operation, string value)
		{
		}

		internal override void OperationStatus(string operation, CommandStatus status)
		{
		}

		internal override bool Enter()
		{
			return false;
		}

		internal override bool EnterStatus(CommandStatus status)
		{
			return false;
		}

		internal override bool Back(bool ctrl)
		{
			return false;
		}

		internal override bool BackStatus(bool ctrl, CommandStatus status)
		{
			return false;
		}

		internal override void DrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource)
		{
		}

		internal override void DrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics)
		{
			DrawSearchRange(drawingPanel, graphics);
		}

	}
}
