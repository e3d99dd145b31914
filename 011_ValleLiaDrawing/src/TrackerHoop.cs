/*
 * Draws a square ring button over the tracker's rectangle, highlights it while the pointer is over
 * it, and raises the base click on a press. Contains does the hit test, MouseMove keeps highlight
 * in step with it, and Draw picks the normal or highlight image from that flag. Both tooltip
 * overrides are empty, so the tooltip calls made by the mouse handlers do nothing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ValleLia.Drawing
{
	public class TrackerHoop : Tracker	//輪っかボタン
	{
		/// <summary>
		/// True while the pointer is over the button; chooses the image in Draw.
		/// </summary>
		protected bool highlight;

		public TrackerHoop()
		{
			EnabledHiddenBySpaceKey = false;
		}

		/// <summary>
		/// Rejects the point on another layout, when hidden or disabled, or when PaperPoint lies
		/// outside the viewport clip range. Otherwise it tests the point against GetRectangle. Both
		/// the point and the rectangle are moved to offsets from the location, so the answer equals
		/// a test in panel coordinates.
		/// </summary>
		public override bool Contains(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			if (drawingPanel.LayoutID == 0)
			{
				return false;
			}
			if (drawingPanel.LayoutID!=LayoutID)
			{
				return false;
			}
			
			if (!Visible)
			{
				return false;
			}
		
			if (!Enabled)
			{
				return false;
			}
			
			
			if (this.Viewport != null)
			{
				if (!this.Viewport.ContainsClipRange(PaperPoint))
				{
					return false;
				}
			}
			
			Point location = GetLocation(drawingPanel);
			
			double y = point.Y - location.Y;
			ValleLia.Math.Point localPoint = new ValleLia.Math.Point((double)(point.X - location.X), y, 0);
			point.X = (int)ValleLia.Math.Calc.Round(localPoint.X, 0);
			point.Y = (int)ValleLia.Math.Calc.Round(localPoint.Y, 0);
			
			Rectangle rectangle = GetRectangle(drawingPanel);
			
			rectangle.X = rectangle.X - location.X;
			rectangle.Y = rectangle.Y - location.Y;
			
			return rectangle.Contains(point);
		}

		/// <summary>
		/// The panel is repainted only when the hover state flips.
		/// </summary>
		public override void MouseMove(DrawingPanel drawingPanel, System.Drawing.Point mousePoint)
		{
			bool hover = Contains(drawingPanel, mousePoint);
			
			if (highlight != hover)
			{
				highlight = hover;
				drawingPanel.Invalidate();
			}
			
			ShowToolTip(drawingPanel);
		}

		/// <summary>
		/// The highlight is cleared and a repaint queued before OnClicked runs.
		/// </summary>
		public override void MouseDown(DrawingPanel drawingPanel, System.Drawing.Point mousePoint)
		{
			HideToolTip(drawingPanel);
			
			highlight = false;
			drawingPanel.Invalidate();

			OnClicked(drawingPanel);
		}

		public override void MouseUp(DrawingPanel drawingPanel, System.Drawing.Point mousePoint)
		{
		}


		public override void MouseEnter(DrawingPanel drawingPanel)
		{
			ShowToolTip(drawingPanel);
		}

		public override void MouseLeave(DrawingPanel drawingPanel)
		{
			HideToolTip(drawingPanel);
			
			if (highlight)
			{
				highlight = false;
				drawingPanel.Invalidate();
			}
		}

		public override void Draw(DrawingPanel drawingPanel, Graphics graphics)
		{
			if (drawingPanel.LayoutID == 0)
			{
				return;
			}
			if (drawingPanel.LayoutID!=LayoutID)
			{
				return;
			}
			if (!Visible)
			{
				return;
			}
			
			// When the anchor falls outside the viewport clip range, nothing is drawn.
			if (this.Viewport != null)
			{
				if (!this.Viewport.ContainsClipRange(PaperPoint))
				{
					return;
				}
			}
			
			Rectangle rectangle;
			rectangle = GetRectangle(drawingPanel);
			
			string imageName;
			imageName = "TrackerHoop";
			if (highlight)
			{
				imageName = imageName + "Highlight";
			}
			
			Image image;
			image = Application.OtherImages[imageName];
			if (image!=null)
			{
				// The image is stretched to fill GetRectangle.
				graphics.DrawImage(image, rectangle);
			}
		}
		
		/// <summary>
		/// A square of ToDevice(32) pixels on each side.
		/// </summary>
		public override Size GetSize(DrawingPanel drawingPanel)
		{
			Size size;
			int w = Application.DpiHelper.ToDevice(32);
			size = new System.Drawing.Size(w, w);

			return size;
		}

		protected override void ShowToolTip(DrawingPanel drawingPanel)
		{
		}

		protected override void HideToolTip(DrawingPanel drawingPanel)
		{
		}
	}
}
