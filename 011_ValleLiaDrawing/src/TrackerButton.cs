/*
 * Draws a command icon, optionally inside a button frame, on a drawing panel, turned by Angle
 * about the tracker's location, and raises a click when pressed. SetCommand or the Image property
 * supply the icon, and SetButton chooses a framed, flat or frameless look. Contains undoes the
 * rotation so hit testing matches Draw, and MouseMove sets the highlight flag that Draw reads to
 * pick hot frames and the HighlightImage. Button frames are rendered once per size and state and
 * kept in a static cache.
 */
namespace ValleLia.Drawing
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;

	using ValleLia.Forms;

	public class TrackerButton : Tracker
	{
		public TrackerButton()
		{
			EnabledHiddenBySpaceKey = false;
		}

		public Image Image
		{
			get
			{
				return this.image;
			}
			set
			{
				this.image = value;
			}
		}

		/// <summary>
		/// Takes the small icon registered for the command and drops any highlight image, so a
		/// hovered button falls back to that icon.
		/// </summary>
		public override void SetCommand(string cmd, string arg)
		{
			base.SetCommand(cmd, arg);
			this.image = Application.Images.GetSmallIcon(cmd);
			this.HighlightImage = null;
		}

		/// <summary>
		/// Sizes come in logical pixels and are stored as device pixels. Until this is called
		/// buttonType stays at its default None, so no frame is drawn and GetSize uses the image
		/// size.
		/// </summary>
		public void SetButton(int width, int height, bool flatButton)
		{
			this.buttonSize.Width = Application.DpiHelper.ToDevice(width);
			this.buttonSize.Height = Application.DpiHelper.ToDevice(height);
			this.buttonType = (flatButton) ? ButtonType.Flat : ButtonType.Normal;
		}

		public override bool Contains(DrawingPanel drawingPanel, Point point)
		{
			if (drawingPanel.LayoutID != this.LayoutID)
			{
				return false;
			}

			if (!this.Visible)
			{
				return false;
			}

			if (!this.Enabled)
			{
				return false;
			}

			// Outside the viewport's clip range the button neither draws nor takes hits.
			if (this.Viewport != null)
			{
				var paperPoint = this.PaperPoint;
				if (!this.Viewport.ContainsClipRange(paperPoint))
				{
					return false;
				}
			}

			// Turns the mouse offset from the location by Angle, the inverse of Draw's -Angle
			// rotation, then tests it against the rectangle moved to be relative to the location;
			// with Angle 0 this is a plain rectangle test.
			var location = GetLocation(drawingPanel);
			double dy = point.Y - location.Y;
			var vector = new ValleLia.Math.Point(point.X - location.X, dy, 0);
			vector.RotateZ(this.Angle);
			point.X = (int)ValleLia.Math.Calc.Round(vector.X, 0);
			point.Y = (int)ValleLia.Math.Calc.Round(vector.Y, 0);
			var rectangle = GetRectangle(drawingPanel);
			rectangle.X -= location.X;
			rectangle.Y -= location.Y;
			bool inside = rectangle.Contains(point);
			return inside;
		}

		public override void MouseMove(DrawingPanel drawingPanel, Point mousePoint)
		{
			bool hover = Contains(drawingPanel, mousePoint);

			if (this.highlight != hover)
			{
				this.highlight = hover;
				drawingPanel.Invalidate();
			}

			ShowToolTip(drawingPanel);
		}

		/// <summary>
		/// Clears the highlight and repaints before raising the click, so the next paint shows the
		/// button unhovered.
		/// </summary>
		public override void MouseDown(DrawingPanel drawingPanel, Point mousePoint)
		{
			HideToolTip(drawingPanel);
			this.highlight = false;
			drawingPanel.Invalidate();
			OnClicked(drawingPanel);
		}

		public override void MouseUp(DrawingPanel drawingPanel, Point mousePoint)
		{
		}

		public override void MouseEnter(DrawingPanel drawingPanel)
		{
			ShowToolTip(drawingPanel);
		}

		public override void MouseLeave(DrawingPanel drawingPanel)
		{
			HideToolTip(drawingPanel);

			if (this.highlight)
			{
				this.highlight = false;
				drawingPanel.Invalidate();
			}
		}

		public override void Draw(DrawingPanel drawingPanel, Graphics graphics)
		{
			if (drawingPanel.LayoutID != this.LayoutID)
			{
				return;
			}

			if (!this.Visible)
			{
				return;
			}

			if (this.Viewport != null)
			{
				var paperPoint = this.PaperPoint;
				if (!this.Viewport.ContainsClipRange(paperPoint))
				{
					return;
				}
			}

			// The rectangle is made relative to location while the transform moves the origin to
			// location and turns by -Angle; the previous transform is cloned first and restored at
			// the end.
			var location = GetLocation(drawingPanel);
			var rectangle = GetRectangle(drawingPanel);
			rectangle.X -= location.X;
			rectangle.Y -= location.Y;
			var matrix = new Matrix();
			float locationY = location.Y;
			matrix.Translate(location.X, locationY);
			matrix.Rotate((float)(-this.Angle));
			var transform = graphics.Transform.Clone();
			graphics.MultiplyTransform(matrix);
			Image highlightImage;
			Image image;
			Image image2;
			int highlightX;
			int imageX2;
			int frameLeftPad;
			int frameY;
			int frameTopPad;
			int highlightLeftPad;
			int highlightWidth;
			int highlightY;
			int highlightTopPad;
			int highlightHeight;
			int imageX;
			int imageLeftPad;
			int imageWidth;
			int imageY;
			int imageTopPad;
			int imageHeight;
			int imageLeftPad2;
			int frameLeftPad2;
			int frameY2;
			int frameTopPad2;
			int imageWidth2;
			int imageY2;
			int imageTopPad2;
			int imageHeight2;

			// Hot state: any framed type gets the hot frame, and HighlightImage replaces the icon
			// when set. Each image is centered with integer padding, e.g. a 16-pixel icon in a
			// 24-pixel rectangle gets a pad of 4.
			if (this.highlight)
			{
				if (this.buttonType != ButtonType.None)
				{
					image2 = TrackerButton.GetButtonImage(this.buttonSize, true, graphics);
					frameTopPad = (rectangle.Height - image2.Height) / 2;
					frameY = rectangle.Y + frameTopPad;
					frameLeftPad = (rectangle.Width - image2.Width) / 2;
					graphics.DrawImage(image2, rectangle.X + frameLeftPad, frameY);
				}

				highlightImage = this.HighlightImage;
				if (highlightImage != null)
				{
					highlightHeight = highlightImage.Height;
					highlightTopPad = (rectangle.Height - highlightHeight) / 2;
					highlightY = rectangle.Y + highlightTopPad;
					highlightWidth = this.HighlightImage.Width;
					highlightLeftPad = (rectangle.Width - highlightWidth) / 2;
					highlightX = rectangle.X + highlightLeftPad;
					graphics.DrawImage(this.HighlightImage, highlightX, highlightY);
				}
				else
				{
					image = this.image;
					if (image != null)
					{
						imageHeight = image.Height;
						imageTopPad = (rectangle.Height - imageHeight) / 2;
						imageY = rectangle.Y + imageTopPad;
						imageWidth = this.image.Width;
						imageLeftPad = (rectangle.Width - imageWidth) / 2;
						imageX = rectangle.X + imageLeftPad;
						graphics.DrawImage(this.image, imageX, imageY);
					}
				}
			}
			else
			{
				// Flat buttons draw no frame when idle; only Normal does.
				if (this.buttonType == ButtonType.Normal)
				{
					var image3 = TrackerButton.GetButtonImage(this.buttonSize, false, graphics);
					frameTopPad2 = (rectangle.Height - image3.Height) / 2;
					frameY2 = rectangle.Y + frameTopPad2;
					frameLeftPad2 = (rectangle.Width - image3.Width) / 2;
					graphics.DrawImage(image3, rectangle.X + frameLeftPad2, frameY2);
				}

				image = this.image;
				if (image != null)
				{
					imageHeight2 = image.Height;
					imageTopPad2 = (rectangle.Height - imageHeight2) / 2;
					imageY2 = rectangle.Y + imageTopPad2;
					imageWidth2 = this.image.Width;
					imageLeftPad2 = (rectangle.Width - imageWidth2) / 2;
					imageX2 = rectangle.X + imageLeftPad2;
					graphics.DrawImage(this.image, imageX2, imageY2);
				}
			}

			graphics.Transform = transform;
		}

		/// <summary>
		/// Without an image the base size is used; frameless buttons take the image size and framed
		/// ones the SetButton size.
		/// </summary>
		public override Size GetSize(DrawingPanel drawingPanel)
		{
			var image = this.image;
			if (image == null)
			{
				return base.GetSize(drawingPanel);
			}

			return (this.buttonType == ButtonType.None) ? image.Size : this.buttonSize;
		}

		/// <summary>
		/// Returns a cached frame bitmap keyed by size and state, e.g. "24X24 Hot". On a miss it
		/// paints the button over the Control color into a buffer of the frame's size and copies it
		/// into a new Bitmap. Cached bitmaps are shared by all instances through the static
		/// dictionary.
		/// </summary>
		private static Image GetButtonImage(Size size, bool hot, Graphics baseGraphics)
		{
			if (TrackerButton.buttonImages == null)
			{
				TrackerButton.buttonImages = new System.Collections.Generic.Dictionary<string, System.Drawing.Image>();
			}

			string key = string.Format("{0}X{1} {2}", size.Width, size.Height, hot ? "Hot" : "Normal");

			if (!TrackerButton.buttonImages.ContainsKey(key))
			{
				var rectangle = new Rectangle(0, 0, size.Width, size.Height);
				var bufferedGraphics = BufferedGraphicsManager.Current.Allocate(baseGraphics, rectangle);
				bufferedGraphics.Graphics.CompositingMode = CompositingMode.SourceOver;
				var backColor = SystemColors.Control;
				bufferedGraphics.Graphics.Clear(backColor);

				if (hot)
				{
					ValleLia.Forms.ControlPaint.DrawButton(bufferedGraphics.Graphics, rectangle, System.Windows.Forms.VisualStyles.PushButtonState.Hot);
				}
				else
				{
					ValleLia.Forms.ControlPaint.DrawButton(bufferedGraphics.Graphics, rectangle, System.Windows.Forms.VisualStyles.PushButtonState.Normal);
				}

				var bitmap = new Bitmap(size.Width, size.Height);
				Graphics graphics = Graphics.FromImage(bitmap);
				bufferedGraphics.Render(graphics);

				if (graphics != null)
					((IDisposable)graphics).Dispose();

				if (bufferedGraphics != null)
					((IDisposable)bufferedGraphics).Dispose();

				TrackerButton.buttonImages[key] = bitmap;
			}

			return TrackerButton.buttonImages[key];
		}

		public enum ButtonType
		{
			None,
			Normal,
			Flat
		}

		/// <summary>
		/// Set while the mouse is over the button; selects hot or idle drawing.
		/// </summary>
		private bool highlight;
		private Image image;
		private ButtonType buttonType;
		private Size buttonSize;
		public Image HighlightImage;
		/// <summary>
		/// Rotation in degrees as Matrix.Rotate takes it, applied negated in Draw; Contains turns
		/// by the same value with RotateZ.
		/// </summary>
		public double Angle;
		private static System.Collections.Generic.Dictionary<string, System.Drawing.Image> buttonImages;
	}
}
