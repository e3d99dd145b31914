/*
 * Draws a set of arrow icons on a drawing panel, each placed at a point with a direction vector,
 * tracks which one the mouse is over, and reports presses through the Selected event. Callers fill
 * the list with AddArrow or empty it with ClearArrow. Draw and GetIndex both map the points
 * through the viewport when one is set, group arrows that share a position, and lay each group out
 * as a small grid, so stacked arrows stay separately visible and clickable. MouseMove takes the
 * hot index from GetIndex and repaints when it changes, and Draw uses that index to pick
 * highlighted images.
 */
namespace ValleLia.Drawing
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Imaging;

	using ValleLia.Math;
	using PointF = System.Drawing.PointF;
	using Rectangle = System.Drawing.Rectangle;

	public class TrackerArrow : Tracker
	{
		/// <summary>
		/// When set, hovering any arrow highlights all of them, and a press raises Selected even
		/// when no arrow is hot.
		/// </summary>
		public bool Both;
		/// <summary>
		/// When set, the next Draw moves the screen cursor to the tracker's location and clears
		/// this flag, so the move happens once.
		/// </summary>
		public bool FirstDrawMouseMove;

		private List<Item> items;
		/// <summary>
		/// Index into items of the arrow under the mouse, or -1 for none; written by MouseMove and
		/// MouseLeave.
		/// </summary>
		private int hotIndex;
		public event TrackerArrowEventHandler Selected;

		public TrackerArrow()
		{
			EnabledHiddenBySpaceKey = false;
			this.items = new List<Item>();
			this.hotIndex = -1;
		}

		public override bool FullSize
		{
			get
			{
				return true;
			}
		}

		public override void MouseMove(DrawingPanel drawingPanel, System.Drawing.Point mousePoint)
		{
			var index = GetIndex(drawingPanel, mousePoint);

			if (index != this.hotIndex)
			{
				this.hotIndex = index;
				drawingPanel.Invalidate();
			}

			ShowToolTip(drawingPanel);
		}

		public override void MouseDown(DrawingPanel drawingPanel, System.Drawing.Point mousePoint)
		{
			// Without Both, a press counts only when an arrow is hot; with Both it fires with
			// whatever hotIndex holds, -1 included.
			if (Both || (0 <= this.hotIndex && this.hotIndex < this.items.Count))
			{
				OnSelected(this.hotIndex);
			}
		}

		public override void MouseUp(DrawingPanel drawingPanel, System.Drawing.Point mousePoint)
		{
		}

		public override void MouseEnter(DrawingPanel drawingPanel)
		{
		}

		public override void MouseLeave(DrawingPanel drawingPanel)
		{
			// Resets and repaints only when something was hot, so repeated leave events do no
			// work.
			if (this.hotIndex != -1)
			{
				this.hotIndex = -1;
				HideToolTip(drawingPanel);
				drawingPanel.Invalidate();
			}
		}

		public override void Draw(DrawingPanel drawingPanel, System.Drawing.Graphics graphics)
		{
			if (drawingPanel.LayoutID != this.LayoutID)
			{
				return;
			}

			var viewport = this.Viewport;
			// True without a viewport, otherwise it follows IsNearXY() of the viewport normal; it
			// chooses between the turned square images and the F/B images below.
			bool planHandle = (viewport != null) ? viewport.Normal.IsNearXY() : true;
			var point2 = new ValleLia.Math.Point[this.items.Count];
			var vector = new ValleLia.Math.Point[this.items.Count];
			var samePointsBeforeCount = new int[this.items.Count];
			var samePointsCount = new int[this.items.Count];

			// First pass: map each arrow to paper space and, for arrows whose vector passes
			// IsNearXY(), count earlier such arrows at a near position. sameBefore becomes the
			// arrow's slot in its group, and every earlier match's group count grows by one. This
			// loop matches the one in GetIndex so hit squares line up with drawn icons.
			for (int i = 0; i < this.items.Count; i++)
			{
				var item = this.items[i];
				var point = item.Point;
				var vector2 = item.Vector;
				int sameBefore = 0;
				int sameCount = 1;

				if (this.Viewport != null)
				{
					point = this.Viewport.PointToPaper(point);
					vector2 = this.Viewport.VectorToPaper(vector2);
				}

				if (vector2.IsNearXY())
				{
					for (int j = 0; j < i; j++)
					{
						if (vector[j].IsNearXY() && point2[j].IsNearXY(point))
						{
							sameBefore++;
							sameCount++;
							samePointsCount[j]++;
						}
					}
				}

				point2[i] = point;
				vector[i] = vector2;
				samePointsBeforeCount[i] = sameBefore;
				samePointsCount[i] = sameCount;
			}

			// Half the icon size in device pixels; every icon spans a 2*size square.
			int size = Application.DpiHelper.ToDevice(16);

			for (int i = 0; i < this.items.Count; i++)
			{
				var point3 = point2[i];
				var vector2 = vector[i];
				int indexInGroup = samePointsBeforeCount[i];
				int groupSize = samePointsCount[i];
				ValleLia.Math.Point point;
				ValleLia.Math.Point point4;
				ValleLia.Math.Point point7;
				Image image;

				if (vector2.IsNearXY())
				{
					if (planHandle)
					{
						// The highlighted image goes to the hot arrow, or to every arrow when Both
						// is set and any arrow is hot.
						image = (this.hotIndex != i && (!(this.Both) || (this.hotIndex < 0))) ?
							Application.Images.GetOther("TrackerDirection0") : Application.Images.GetOther("TrackerDirection1");

						// Corners passed to DrawImage are upper-left, upper-right and lower-left
						// of a 2*size square centered on the point; the image is given a quarter
						// turn, one way for positive Z and the other way otherwise.
						if (vector2.Z > 0)
						{
							point = new ValleLia.Math.Point(size, -size, 0);
							point4 = new ValleLia.Math.Point(size, size, 0);
							point7 = new ValleLia.Math.Point(-size, -size, 0);
						}
						else
						{
							point = new ValleLia.Math.Point(-size, size, 0);
							point4 = new ValleLia.Math.Point(-size, -size, 0);
							point7 = new ValleLia.Math.Point(size, size, 0);
						}
					}
					else
					{
						if (vector2.Z > 0)
						{
							image = (this.hotIndex != i && (!(this.Both) || (this.hotIndex < 0))) ?
								Application.Images.GetOther("TrackerDirection0F") : Application.Images.GetOther("TrackerDirection1F");
						}
						else
						{
							image = (this.hotIndex != i && (!(this.Both) || (this.hotIndex < 0))) ?
								Application.Images.GetOther("TrackerDirection0B") : Application.Images.GetOther("TrackerDirection1B");
						}

						// Unturned square centered on the point; here the Z sign only selects the
						// F or B image.
						point = new ValleLia.Math.Point(-size, -size, 0);
						point4 = new ValleLia.Math.Point(size, -size, 0);
						point7 = new ValleLia.Math.Point(-size, size, 0);
					}
				}
				else
				{
					image = (this.hotIndex != i && (!(this.Both) || (this.hotIndex < 0))) ?
						Application.Images.GetOther("TrackerDirection0") : Application.Images.GetOther("TrackerDirection1");

					// The image runs from 2*size behind the point to the point itself, so its
					// right edge ends at the arrow position; the three corners are then turned
					// about the point by 180 minus the vector's XY angle.
					double tailX = -size * 2;
					point = new ValleLia.Math.Point(tailX, -size, 0);
					point4 = new ValleLia.Math.Point(0.0, -size, 0);
					point7 = new ValleLia.Math.Point(tailX, size, 0);
					double angle = 180.0 - vector2.AngleXY();
					point.RotateZ(angle);
					point4.RotateZ(angle);
					point7.RotateZ(angle);
				}

				// Grid for arrows sharing a position: columns = ceil(sqrt(n)), rows =
				// ceil(n/columns), cells 2*size, centered on the point. For n=3 and size 16: 2
				// columns, 2 rows, cell 32; slot 0 shifts by (-16,-16) and slot 2 by (-16,+16).
				if (groupSize >= 2)
				{
					double members = groupSize;
					int gridColumns = (int)Math.Ceiling(Math.Sqrt(members));
					double columnCount = gridColumns;
					double cellSize = size * 2;
					double offsetY = (indexInGroup / gridColumns - (Math.Ceiling(members / columnCount) - 1.0) * 0.5) * cellSize;
					double offsetX = (indexInGroup % gridColumns - (columnCount - 1.0) * 0.5) * cellSize;
					point.X += offsetX;
					point.Y += offsetY;
					point4.X += offsetX;
					point4.Y += offsetY;
					point7.X += offsetX;
					point7.Y += offsetY;
				}

				// Converts the paper point to window coordinates, then adds the corner offsets to
				// it.
				PointF point5 = (PointF)point3;
				PointF point6 = drawingPanel.PointToWindowF(point5);
				PointF[] destPoints = new PointF[3]
				{
					new PointF((float)(point.X + point6.X), (float)(point.Y + point6.Y)),
					new PointF((float)(point4.X + point6.X), (float)(point4.Y + point6.Y)),
					new PointF((float)(point7.X + point6.X), (float)(point7.Y + point6.Y))
				};

				graphics.DrawImage(image, destPoints);
			}

			// Cleared before moving the cursor so the move happens only on the first draw after
			// the flag is set.
			if (this.FirstDrawMouseMove)
			{
				this.FirstDrawMouseMove = false;
				var location = GetLocation(drawingPanel);
				System.Windows.Forms.Cursor.Position = drawingPanel.PointToScreen(location);
			}
		}

		/// <summary>
		/// Covers the whole client area, matching FullSize; which arrow is under the mouse is
		/// decided by GetIndex.
		/// </summary>
		public override Rectangle GetRectangle(DrawingPanel drawingPanel)
		{
			return drawingPanel.ClientRectangle;
		}

		protected override void ShowToolTip(DrawingPanel drawingPanel)
		{
			// A hot arrow shows its own text or hides the tip; the tracker-wide ToolTipText is
			// used only when no arrow is hot or the index is past the list.
			if (this.hotIndex >= 0)
			{
				int hot = this.hotIndex;
				Item item;
				
				if (hot < this.items.Count)
				{
					item = this.items[hot];

					if (!string.IsNullOrEmpty(item.ToolTipText))
					{
						drawingPanel.ShowToolTip(item.ToolTipText);
						return;
					}

					drawingPanel.HideToolTip();

					return;
				}
			}

			if (!string.IsNullOrEmpty(ToolTipText))
				drawingPanel.ShowToolTip(ToolTipText);
			else
				drawingPanel.HideToolTip();
		}

		protected override void HideToolTip(DrawingPanel drawingPanel)
		{
			drawingPanel.HideToolTip();
		}

		/// <summary>
		/// The handler is read once into a local before the null check; the args are built even
		/// without subscribers.
		/// </summary>
		protected virtual void OnSelected(int index)
		{
			var handler = this.Selected;
			var e = new TrackerArrowEventArgs(index);

			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Point and vector are stored as given; Draw and GetIndex map them through the viewport
		/// when one is set.
		/// </summary>
		public void AddArrow(ValleLia.Math.Point point, ValleLia.Math.Point vector, string toolTipText)
		{
			var item = new Item();
			item.Point = point;
			item.Vector = vector;
			item.ToolTipText = toolTipText;
			this.items.Add(item);
		}

		public void AddArrow(ValleLia.Math.Point point, ValleLia.Math.Point vector)
		{
			AddArrow(point, vector, null);
		}

		/// <summary>
		/// hotIndex is left unchanged; MouseDown and ShowToolTip bound-check it against the list.
		/// </summary>
		public void ClearArrow()
		{
			this.items.Clear();
		}

		/// <summary>
		/// Returns the first arrow whose hit square contains the mouse, or -1, so on overlap the
		/// lower index wins. Grouping and grid offsets repeat Draw's so hit squares follow the
		/// drawn icons.
		/// </summary>
		private int GetIndex(DrawingPanel drawingPanel, System.Drawing.Point mousePoint)
		{
			if (drawingPanel.LayoutID != this.LayoutID)
			{
				return -1;
			}

			var point2 = new ValleLia.Math.Point[this.items.Count];
			var point = new ValleLia.Math.Point[this.items.Count];
			var samePointsBeforeCount = new int[this.items.Count];
			var samePointsCount = new int[this.items.Count];

			for (int i = 0; i < this.items.Count; i++)
			{
				var item = this.items[i];
				var point3 = item.Point;
				var vector = item.Vector;
				int sameBefore = 0;
				int sameCount = 1;

				if (this.Viewport != null)
				{
					point3 = this.Viewport.PointToPaper(point3);
					vector = this.Viewport.VectorToPaper(vector);
				}

				if (vector.IsNearXY())
				{
					for (int j = 0; j < i; j++)
					{
						if (point[j].IsNearXY() && point2[j].IsNearXY(point3))
						{
							sameBefore++;
							sameCount++;
							samePointsCount[j]++;
						}
					}
				}

				point2[i] = point3;
				point[i] = vector;
				samePointsBeforeCount[i] = sameBefore;
				samePointsCount[i] = sameCount;
			}

			int size = Application.DpiHelper.ToDevice(16);

			for (int i = 0; i < this.items.Count; i++)
			{
				var point3 = point2[i];
				var vector = point[i];
				int indexInGroup = samePointsBeforeCount[i];
				int groupSize = samePointsCount[i];
				PointF location = (PointF)point3;
				PointF windowPoint = drawingPanel.PointToWindowF(location);
				// Hit square is 2*size wide, centered size pixels along the paper vector from the
				// window point, with the vector's Y negated for window coordinates.
				System.Drawing.RectangleF rectangle = new System.Drawing.RectangleF((float)(windowPoint.X + (vector.X * size) - size),
											   (float)(windowPoint.Y - (vector.Y * size) - size), size * 2f, size * 2f);

				if (groupSize >= 2)
				{
					int gridColumns = (int)Math.Ceiling(Math.Sqrt(groupSize));
					double columnCount = gridColumns;
					double cellSize = size * 2;
					double offsetY = (indexInGroup / gridColumns - (Math.Ceiling(groupSize / columnCount) - 1.0) * 0.5) * cellSize;
					double num7x = (indexInGroup % gridColumns - (columnCount - 1.0) * 0.5) * cellSize;
					rectangle.Offset((float)num7x, (float)offsetY);
				}

				if (rectangle.Contains(mousePoint))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// One arrow: position, direction and optional tooltip text.
		/// </summary>
		class Item
		{
			public ValleLia.Math.Point Point;
			public ValleLia.Math.Point Vector;
			public string ToolTipText;
		}
	}
}
