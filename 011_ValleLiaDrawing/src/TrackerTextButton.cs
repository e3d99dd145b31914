/*
 * Draws a push-button with a text label, turned by Angle about the tracker's location, highlights
 * it on hover, and raises the base click when pressed. GetSize measures the text in the same font
 * Draw uses and adds a margin. Contains brings the pointer into the button's unrotated frame
 * before testing GetRectangle, so the hit area and the picture line up. CreateButtonImage paints
 * the button face into a fresh bitmap on every draw that shows it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ValleLia.Drawing
{
	public class TrackerTextButton : Tracker	//文字列ボタン
	{
		/// <summary>
		/// True while the pointer is over the button; selects the hot button face in Draw.
		/// </summary>
		bool highlight;
		System.Drawing.Size buttonSize;
		public string Text;
		/// <summary>
		/// When set, the button face is drawn only while highlighted; otherwise just the text
		/// shows.
		/// </summary>
		public bool FlatStyle;
		/// <summary>
		/// Rotation in degrees, passed negated to Matrix.Rotate in Draw and used directly by
		/// Contains.
		/// </summary>
		public double Angle;

		public TrackerTextButton()
		{
		}

		/// <summary>
		/// Checks run in this order: layout, space-key hiding, visibility, enabled state and the
		/// viewport clip of PaperPoint; any failure returns false. The pointer's offset from the
		/// location is then rotated by Angle, rounded to whole pixels and tested against the
		/// rectangle moved to the same origin.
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
			
			if (HiddenBySpaceKey)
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
			double y = (double)(point.Y - location.Y);

			var localPoint = new ValleLia.Math.Point((double)(point.X - location.X), y, 0);
			localPoint.RotateZ(Angle);
			point.X = (int)ValleLia.Math.Calc.Round(localPoint.X, 0);
			point.Y = (int)ValleLia.Math.Calc.Round(localPoint.Y, 0);
			
			Rectangle rectangle = GetRectangle(drawingPanel);
			
			rectangle.X = rectangle.X - location.X;
			rectangle.Y = rectangle.Y - location.Y;
			
			return rectangle.Contains(point);
		}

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
		/// Tooltip and highlight are cleared and a repaint queued before OnClicked runs.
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
			
			if (HiddenBySpaceKey)
			{
				return;
			}
			if (!Visible)
			{
				return;
			}
			
			if (this.Viewport != null)
			{
				if (!this.Viewport.ContainsClipRange(PaperPoint))
				{
					return;
				}
			}
			
			Point location = GetLocation(drawingPanel);
			
			Rectangle rectangle;
			rectangle = GetRectangle(drawingPanel);

			// The rectangle is moved to offsets from the location, because the transform below
			// puts the origin there.
			rectangle.X = rectangle.X - location.X;
			rectangle.Y = rectangle.Y - location.Y;
			
			// Translate then Rotate, with Matrix's default prepend order: points are turned by
			// -Angle first and then moved to the location, so the button spins about the location.
			System.Drawing.Drawing2D.Matrix transform = new System.Drawing.Drawing2D.Matrix();
			transform.Translate(location.X,location.Y);			
			transform.Rotate((float)-Angle);
			
			// The previous transform is kept so it can be restored at the end; MultiplyTransform
			// combines the button's transform with whatever the panel already set.
			System.Drawing.Drawing2D.Matrix transformO = graphics.Transform.Clone();
			
			graphics.MultiplyTransform( transform );		
			
			// Font size in points follows the panel's RubberTextScale, 10 at scale 1. GetSize uses
			// the same formula, so the measured and drawn text match.
			float w = drawingPanel.RubberTextScale * 10;
			
			Font font = new Font("ＭＳ Ｐゴシック", w, FontStyle.Regular);
			SolidBrush brush = new SolidBrush(Application.SystemColors.Rubber);

			// Inset of the text from the button's top-left corner; GetSize adds it on both sides.
			int p1 = Application.DpiHelper.ToDevice(3);
			
			if (highlight)
			{				
				Image buttonImage = CreateButtonImage(rectangle.Size, true, graphics);
				graphics.DrawImage(buttonImage, rectangle.X, rectangle.Y);
				if (buttonImage!=null) buttonImage.Dispose();
				
				float y = rectangle.Y + p1;
				float x = rectangle.X + p1;
				
				graphics.DrawString(Text, font, brush, x, y);
			}
			else
			{
				// Flat buttons skip the normal face and show only the text.
				if (!FlatStyle)
				{
					Image buttonImage = CreateButtonImage(rectangle.Size, false, graphics);
					graphics.DrawImage(buttonImage, rectangle.X, rectangle.Y);
					if (buttonImage!=null) buttonImage.Dispose();
				}
										
				float y = rectangle.Y + p1;
				float x = rectangle.X + p1;
								
				graphics.DrawString(Text, font, brush, x, y);
			}
			if (font!=null) font.Dispose();
			if (brush!=null) brush.Dispose();
			
			graphics.Transform = transformO;

		}
		
		/// <summary>
		/// The text is measured with the panel's Graphics, and twice the ToDevice(3) inset is added
		/// in each direction. For example, 50.4 by 12.6 truncates to 50 by 12 through ToSize, then
		/// becomes 56 by 18 with an inset of 3.
		/// </summary>
		public override Size GetSize(DrawingPanel drawingPanel)
		{
			Graphics graphics;
			Font font;
			float w = drawingPanel.RubberTextScale*10;
			font = new Font("ＭＳ Ｐゴシック", w, FontStyle.Regular);
			
			graphics = drawingPanel.CreateGraphics();
			System.Drawing.SizeF size = graphics.MeasureString(Text, font);
			System.Drawing.Size imageSize = size.ToSize();
			if (graphics!=null) graphics.Dispose();
			if (font!=null) font.Dispose();

			int p = Application.DpiHelper.ToDevice(3);
			p = p * 2; //Gap
			imageSize.Width = imageSize.Width + p;
			imageSize.Height = imageSize.Height + p;
			
			return imageSize;
		}
		
		/// <summary>
		/// Paints the button face off-screen. A buffer compatible with baseGraphics is cleared to
		/// the system control colour, the face is drawn in the Hot or Normal state, and the buffer
		/// is rendered into a new bitmap of the same size. The caller owns the returned bitmap, and
		/// Draw disposes it after use.
		/// </summary>
		Image CreateButtonImage(Size size, bool hot, Graphics baseGraphics)
		{
			Rectangle rectangle;
			rectangle = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);

			System.Drawing.BufferedGraphics bufferedGraphics;
			bufferedGraphics = System.Drawing.BufferedGraphicsManager.Current.Allocate(baseGraphics, rectangle);
										
			bufferedGraphics.Graphics.CompositingMode = CompositingMode.SourceOver;
			Color backColor = System.Drawing.SystemColors.Control;
			bufferedGraphics.Graphics.Clear(backColor);
			if (hot)
			{
				ValleLia.Forms.ControlPaint.DrawButton(bufferedGraphics.Graphics, rectangle, System.Windows.Forms.VisualStyles.PushButtonState.Hot);
			}
			else
			{
				ValleLia.Forms.ControlPaint.DrawButton(bufferedGraphics.Graphics, rectangle, System.Windows.Forms.VisualStyles.PushButtonState.Normal);
			}
			Bitmap bitmap = new Bitmap(size.Width, size.Height);
			Graphics graphics = Graphics.FromImage(bitmap);
			bufferedGraphics.Render(graphics);
			if (graphics!=null) graphics.Dispose();
			if (bufferedGraphics!=null) bufferedGraphics.Dispose();
			
			return bitmap;
		}
	}
}
