/*
 * Lets the user shift the paper of the current layout relative to its contents. Nine square
 * trackers sit at the paper's corners, edge midpoints and centre. Clicking one makes its position
 * the base point and switches selectPoint to choosing the destination, while a paper-sized rubber
 * rectangle follows the cursor. The separate base-point tracker lets the user first pick any other
 * base point through selectPointBasePoint. When the destination is picked, MoveLayout shifts the
 * layout's viewports and entities by the base-minus-destination vector, scrolls the panel and
 * flushes. The trackers then return so the step can repeat until Enter or Back ends the command.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Primitives.Rectangle;
using Layout = ValleLia.Entities.Drawing.Layout;
using PointF = System.Drawing.PointF;

namespace ValleLia.Commands.Drawing
{
	public class LayoutMove : Command
	{
		private uint layoutID;
		/// <summary>
		/// The nine move trackers, positioned in TrackerPosition order by SetTrackerPosition.
		/// </summary>
		private List<Tracker> trackers;
		/// <summary>
		/// Marks the chosen base point. It is hidden until a base point exists and hidden again
		/// after each move.
		/// </summary>
		private Tracker basePointTracker;
		/// <summary>
		/// Used only when picking a new base point after the base-point tracker is clicked.
		/// </summary>
		private SelectPoint selectPointBasePoint;
		/// <summary>
		/// Picks the destination, and its base point is the point the paper is dragged by. When
		/// base.SelectItem equals this selector, the command is in the destination phase, which
		/// several handlers test.
		/// </summary>
		private SelectPoint selectPoint;
		private RubberOfPrimitive rubberItem;
		/// <summary>
		/// Paper-sized preview. Its centre at (width/2, height/2) puts one corner at the origin,
		/// the paper's rest position.
		/// </summary>
		private Rectangle rubberRectangle;

		public LayoutMove()
		{
		}

		/// <summary>
		/// Enables the command only when a current layout exists and args[1] names that same layout
		/// id.
		/// </summary>
		public static void OnCommandStatus(Database database, string[] args, CommandStatus status)
		{
			status.Enabled = false;
			bool canCheckLayout = database.CurrentLayout != null && args.Length >= 2;
			if (canCheckLayout)
			{
				uint layoutID = StringConvert.ToUInt32(args[1]);
				bool isCurrentLayout = database.CurrentLayoutID == layoutID;
				if (isCurrentLayout)
				{
					status.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Returns false unless args[1] resolves to a Layout entity. Otherwise it builds the
		/// trackers and rubber from the layout's paper size and creates both point selectors in
		/// single-point mode.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			this.layoutID = 0u;
			bool hasLayoutArg = args.Length >= 2;
			if (hasLayoutArg)
			{
				this.layoutID = StringConvert.ToUInt32(args[1]);
			}
			Layout layout = base.FindEntity(this.layoutID) as Layout;
			bool layoutMissing = layout == null;
			bool result;
			if (layoutMissing)
			{
				result = false;
			}
			else
			{
				this.CreateTrackers();
				SizeF paperSize = layout.PaperSize;
				this.SetTrackerPosition(paperSize);
				SizeF paperSize2 = layout.PaperSize;
				this.CreateRubber(paperSize2);
				SelectPoint selectPoint = new SelectPoint();
				this.selectPoint = selectPoint;
				selectPoint.SelectMode = SelectPoint.SelectModeFlags.Point;
				SelectPoint selectPoint2 = new SelectPoint();
				this.selectPointBasePoint = selectPoint2;
				selectPoint2.SelectMode = SelectPoint.SelectModeFlags.Point;
				this.selectPointBasePoint.CursorName = "SelectPointMoveBasePoint";
				result = true;
			}
			return result;
		}

		public override void OnStart()
		{
			this.SetOperationMessage();
		}

		public override void OnEnd()
		{
			this.selectPoint.Clear();
			this.selectPointBasePoint.Clear();
			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
			base.CommandEnd();
		}

		/// <summary>
		/// Enter is disabled while a destination is pending and enabled in every other state.
		/// </summary>
		public override void OnEnterStatus(CommandStatus status)
		{
			SelectPoint selectPoint = this.selectPoint;
			bool isChoosingDestination = base.SelectItem == selectPoint;
			if (isChoosingDestination)
			{
				status.Enabled = false;
			}
			else
			{
				status.Enabled = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// With a positive FlushCount, Back calls Undo. Only when the count is zero does it end the
		/// command.
		/// </summary>
		public override void OnBack()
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

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Keeps the base point under the cursor: the centre is set to the cursor, then shifted by
		/// half the size minus the base point. Example: paper 400x300, base (100, 50) and cursor
		/// (250, 120) give centre (350, 220) and corner (150, 70), so paper point (100, 50) lands
		/// at (250, 120).
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			SelectPoint selectPoint = this.selectPoint;
			bool isChoosingDestination = base.SelectItem == selectPoint;
			if (isChoosingDestination)
			{
				Point pos = new Point(tempItem.Point.X, tempItem.Point.Y, 0.0);
				this.rubberRectangle.Shape.Center = pos;
				Point selectBase = this.selectPoint.GetBasePoint();
				Rectangle rect = this.rubberRectangle;
				Point offset = new Point(rect.Shape.Width * 0.5 - selectBase.X, rect.Shape.Height * 0.5 - selectBase.Y, 0.0);
				this.rubberRectangle.Shape.Center += offset;
				base.SetRedrawRubber();
			}
		}

		/// <summary>
		/// In the destination phase this applies the move, resets the rubber to rest and returns to
		/// the nine trackers with no active selector. In the base-point phase it stores the picked
		/// point and moves on to the destination.
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			SelectPoint selectPoint = this.selectPoint;
			bool isChoosingDestination = base.SelectItem == selectPoint;
			if (isChoosingDestination)
			{
				this.MoveLayout();
				this.selectPoint.Clear();
				Rectangle rect = this.rubberRectangle;
				Point pos = new Point(rect.Shape.Width * 0.5, rect.Shape.Height * 0.5, 0.0);
				this.rubberRectangle.Shape.Center = pos;
				this.basePointTracker.Visible = false;
				this.SetTrackerDisplay(true);
				base.SelectItem = null;
			}
			else
			{
				SelectPoint selectPoint2 = this.selectPointBasePoint;
				bool isChoosingBasePoint = base.SelectItem == selectPoint2;
				if (isChoosingBasePoint)
				{
					SelectedPoint item = selectPoint2[0];
					// When nothing was picked, the selector is cleared and the handler returns
					// without redrawing or updating the message.
					bool noPointPicked = item == null;
					if (noPointPicked)
					{
						this.selectPointBasePoint.Clear();
						GC.KeepAlive(this);
						return;
					}
					this.basePointTracker.Point = item.Point;
					this.basePointTracker.Visible = true;
					this.selectPoint.SetBasePoint(item.Point);
					base.SelectItem = this.selectPoint;
				}
			}
			base.Invalidate();
			this.SetOperationMessage();
		}

		/// <summary>
		/// Starts a move from one of the nine trackers, whose position becomes the base point.
		/// </summary>
		private void TrackerMoveClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			this.SetTrackerDisplay(false);
			this.basePointTracker.Point = tracker.Point;
			this.basePointTracker.Visible = true;
			this.selectPoint.SetBasePoint(tracker.Point);
			base.SelectItem = this.selectPoint;
			this.SetOperationMessage();
		}

		/// <summary>
		/// Hides all trackers and starts a fresh base-point pick. OnSelectChangedPoint then
		/// continues into the destination phase.
		/// </summary>
		private void TrackerBaseClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			this.SetTrackerDisplay(false);
			this.basePointTracker.Visible = false;
			this.selectPointBasePoint.Clear();
			base.SelectItem = this.selectPointBasePoint;
			this.SetOperationMessage();
		}

		/// <summary>
		/// The message depends only on whether selectPoint is the active selector: one text for the
		/// destination phase and another for all other states.
		/// </summary>
		private void SetOperationMessage()
		{
			SelectPoint selectPoint = this.selectPoint;
			bool notChoosingDestination = base.SelectItem != selectPoint;
			if (notChoosingDestination)
			{
				base.OperationMessage = "移動元となる基準点と移動先を指定します。";
			}
			else
			{
				base.OperationMessage = "移動先を指定します。";
			}
		}

		/// <summary>
		/// Builds a one-rectangle rubber on this layout, sized to the paper in the XY plane (Z
		/// normal, X direction). It is centred so that one corner sits at the origin.
		/// </summary>
		private void CreateRubber(SizeF paperSize)
		{
			this.rubberItem = new RubberOfPrimitive();
			Color rubberColor = ValleLia.Application.SystemColors.Rubber;
			this.rubberItem.SetFixColor(rubberColor);
			Rectangle rubberRectangle = new Rectangle();
			this.rubberRectangle = rubberRectangle;
			rubberRectangle.PenColor = 7;
			this.rubberRectangle.PenWidth = 1;
			this.rubberRectangle.PenPattern = 1;
			Point vector = Point.ZVector;
			this.rubberRectangle.Shape.Normal = vector;
			Point x = Point.XVector;
			this.rubberRectangle.Shape.Vector = x;
			this.rubberItem.Visible = true;
			this.rubberItem.LayoutID = this.layoutID;
			double width = (double)paperSize.Width;
			this.rubberRectangle.Shape.Width = width;
			double height = (double)paperSize.Height;
			this.rubberRectangle.Shape.Height = height;
			this.rubberRectangle.Shape.Scale(1.0);
			Rectangle rect = this.rubberRectangle;
			Point pos = new Point(rect.Shape.Width * 0.5, rect.Shape.Height * 0.5, 0.0);
			this.rubberRectangle.Shape.Center = pos;
			this.rubberItem.Add(this.rubberRectangle);
			base.AddRubberItem(this.rubberItem);
		}

		/// <summary>
		/// Adds nine move trackers and then the base-point tracker. SetTrackerPosition positions
		/// nothing unless exactly nine are in trackers.
		/// </summary>
		private void CreateTrackers()
		{
			this.trackers = new System.Collections.Generic.List<ValleLia.Drawing.Tracker>();
			int i = 0;
			do
			{
				this.trackers.Add(this.CreateMoveTracker());
				base.AddTracker(this.trackers[i]);
				i++;
			}
			while (i < 9);
			Tracker tracker = this.CreateBaseTracker();
			this.basePointTracker = tracker;
			base.AddTracker(tracker);
		}

		private Tracker CreateMoveTracker()
		{
			Tracker tracker = new Tracker();
			tracker.LayoutID = this.layoutID;
			tracker.Clicked += new TrackerEventHandler(this.TrackerMoveClickedEvent);
			tracker.ToolTipText = "用紙を移動します。";
			tracker.CursorName = "Move";
			tracker.ClientColorNo = SystemColorNo.MoveTracker;
			tracker.Type = TrackerType.Square;
			tracker.Mode = TrackerMode.Move;
			GC.KeepAlive(this);
			return tracker;
		}

		private Tracker CreateBaseTracker()
		{
			Tracker tracker = new Tracker();
			tracker.LayoutID = this.layoutID;
			tracker.Clicked += new TrackerEventHandler(this.TrackerBaseClickedEvent);
			tracker.ToolTipText = "移動元となる基準点を変更します。";
			tracker.CursorName = "MoveBasePoint";
			tracker.Mode = TrackerMode.Normal;
			tracker.ClientColorNo = SystemColorNo.BasePointTracker;
			tracker.Type = TrackerType.Square;
			tracker.Visible = false;
			GC.KeepAlive(this);
			return tracker;
		}

		/// <summary>
		/// Does nothing unless trackers holds exactly nine. Example: paper 400x300 puts trackers[0]
		/// at (200, 150), trackers[5] at (0, 0) and trackers[8] at (400, 300).
		/// </summary>
		private void SetTrackerPosition(SizeF paperSize)
		{
			bool noTrackers = this.trackers == null;
			if (!noTrackers)
			{
				bool notNineTrackers = this.trackers.Count != 9;
				if (notNineTrackers)
				{
					GC.KeepAlive(this);
				}
				else
				{
					float width = paperSize.Width;
					float height = paperSize.Height;
					float halfHeight = (float)(((double)height + 0.0) * 0.5);
					float halfWidth = (float)(((double)width + 0.0) * 0.5);
					this.trackers[0].Point = (Point)new PointF(halfWidth, halfHeight);
					this.trackers[1].Point = (Point)new PointF(0f, halfHeight);
					this.trackers[2].Point = (Point)new PointF(halfWidth, 0f);
					this.trackers[3].Point = (Point)new PointF(width, halfHeight);
					this.trackers[4].Point = (Point)new PointF(halfWidth, height);
					this.trackers[5].Point = (Point)new PointF(0f, 0f);
					this.trackers[6].Point = (Point)new PointF(0f, height);
					this.trackers[7].Point = (Point)new PointF(width, 0f);
					this.trackers[8].Point = (Point)new PointF(width, height);
					GC.KeepAlive(this);
				}
			}
		}

		private void SetTrackerDisplay(bool visible)
		{
			IEnumerator<Tracker> enumerator = this.trackers.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					enumerator.Current.Visible = visible;
				}
				while (enumerator.MoveNext());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The paper frame stays at the origin, so moving the paper shifts everything on the layout
		/// the opposite way: move is base minus destination. Example: base (100, 50) and
		/// destination (250, 120) give move (-150, -70).
		/// </summary>
		private void MoveLayout()
		{
			Point basePoint = this.selectPoint.GetBasePoint();
			Point itemPoint = this.selectPoint.Items[0].Point;
			Point move = new Point(basePoint.X - itemPoint.X, basePoint.Y - itemPoint.Y, 0.0);
			// Each viewport of this layout gets its offset, its range and every hollow range
			// shifted by move. The hollow list is rebuilt because RectangleF is a struct and the
			// enumerator yields copies.
			foreach (ValleLia.Drawing.Viewport v in base.Viewports.Values)
			{
				bool isOtherLayout = v.LayoutID != this.layoutID;
				if (!isOtherLayout)
				{
					ValleLia.Entities.Drawing.Viewport viewport = base.FindEntity(v.ID) as ValleLia.Entities.Drawing.Viewport;
					bool viewportMissing = viewport == null;
					if (!viewportMissing)
					{
						viewport.Offset += move;
						viewport.RangeX += (float)move.X;
						viewport.RangeY += (float)move.Y;
						List<RectangleF> newList = new List<RectangleF>();
						IEnumerator<RectangleF> enumerator2 = viewport.HollowRangeList.GetEnumerator();
						if (enumerator2.MoveNext())
						{
							do
							{
								RectangleF range = enumerator2.Current;
								range.X += (float)move.X;
								range.Y += (float)move.Y;
								newList.Add(range);
							}
							while (enumerator2.MoveNext());
						}
						viewport.HollowRangeList = newList;
					}
				}
			}
			// Every CommonEntity on this layout has its base point shifted by the same vector.
			IEnumerator<DbEntity> enumerator3 = base.Entities.GetEnumerator();
			if (enumerator3.MoveNext())
			{
				do
				{
					CommonEntity entity = enumerator3.Current as CommonEntity;
					bool isCommonEntity = entity != null;
					if (isCommonEntity)
					{
						bool isOtherLayoutEntity = entity.LayoutID != this.layoutID;
						if (!isOtherLayoutEntity)
						{
							Point newBasePoint = entity.BasePoint + move;
							entity.BasePoint = newBasePoint;
						}
					}
				}
				while (enumerator3.MoveNext());
			}
			// Scrolls the panel by the window-space distance from base to destination, found by
			// converting both points with PointToWindow.
			bool hasDrawingPanel = base.CurrentDrawingPanel != null;
			if (hasDrawingPanel)
			{
				PointF wBase = (PointF)basePoint;
				System.Drawing.Point windowBase = base.CurrentDrawingPanel.PointToWindow(wBase);
				PointF wItem = (PointF)itemPoint;
				System.Drawing.Point windowItem = base.CurrentDrawingPanel.PointToWindow(wItem);
				int move_y = windowItem.Y - windowBase.Y;
				System.Drawing.Point move2 = new System.Drawing.Point(windowItem.X - windowBase.X, move_y);
				base.CurrentDrawingPanel.Scroll(move2);
			}
			// Commits the shifted viewports and entities.
			base.FlushUpdateEntities();
		}

		/// <summary>
		/// Names the nine tracker slots in the order SetTrackerPosition fills them. Count equals
		/// the number of move trackers.
		/// </summary>
		public enum TrackerPosition
		{
			Center,
			Left,
			Top,
			Right,
			Bottom,
			LeftTop,
			LeftBottom,
			RightTop,
			RightBottom,
			Count
		}
	}
}
