/*
 * Abstract base for drawable items that report whether they are empty, test a rectangle for
 * containment or intersection (optionally with an angle), and draw or export themselves. The
 * DrawRange field and MaxPixelCount constant are shared with subclasses. DrawException is a shared
 * helper: from four corner points it strokes an outline crossed by two diagonals, then centers an
 * optional message over it on a patch of the background color.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace ValleLia.Drawing
{
	/// <summary>
	/// Represents an abstract base class for an image item. Contains methods for updating and checking the range of the image item.
	/// </summary>
	public abstract class ImageItem
	{
		/// <summary>
		/// Draw Range.
		/// </summary>
		internal RectangleF DrawRange;
		/// <summary>
		/// Max Pixel Count.
		/// </summary>
		public const int MaxPixelCount = 15000000;
		/// <summary>
		/// Empty.
		/// </summary>
		public abstract bool Empty
        {
			// The bool is marshalled as a single byte when it crosses into unmanaged code.
			[return: MarshalAs(UnmanagedType.U1)]
            get;
        }
		/// <summary>
		/// Update Draw Range.
		/// </summary>
		internal abstract void UpdateDrawRange();
		/// <summary>
		/// Contains.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal abstract bool Contains(double angle, RectangleF range);
        /// <summary>
        /// Contains.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal abstract bool Contains(RectangleF range);
        /// <summary>
        /// Intersects.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal abstract bool Intersects(double angle, RectangleF range);
        /// <summary>
        /// Intersects.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal abstract bool Intersects(RectangleF range);
		/// <summary>
		/// Draw.
		/// </summary>
		internal abstract void Draw(DrawingResource drawingResource);
		/// <summary>
		/// Export.
		/// </summary>
		internal abstract void Export(ExportResource exportResource);
		/// <summary>
		/// Draws an exception on the specified drawing resource.
		/// </summary>
		protected void DrawException(DrawingResource drawingResource, PointF leftTop, PointF rightTop, PointF leftBottom, PointF rightBottom, Color color, string msg)
        {
            // Pen width is divided by the drawing scale, so with Scale 4 the stroke is 0.5 units
            // wide.
            using (Pen pen = new Pen(color, (float)(2.0d / drawingResource.Scale)))
            {
                // Drawing errors are swallowed so a failed outline still lets the message below be
                // drawn.
                try
                {
                    // The six lines give the top, left, right and bottom edges plus both
                    // diagonals, forming a box with an X.
                    drawingResource.Graphics.DrawLine(pen, leftTop, rightTop);
                    drawingResource.Graphics.DrawLine(pen, rightTop, leftBottom);
                    drawingResource.Graphics.DrawLine(pen, leftBottom, leftTop);
                    drawingResource.Graphics.DrawLine(pen, leftTop, rightBottom);
                    drawingResource.Graphics.DrawLine(pen, rightTop, rightBottom);
                    drawingResource.Graphics.DrawLine(pen, leftBottom, rightBottom);
                }
                catch (Exception)
                {
                }
            }
            // The text step is skipped entirely for a null or empty message.
            if (string.IsNullOrEmpty(msg) == false)
            {
                // The font height is in world units and divided by the scale, so with Scale 2 it
                // is 6.5 units.
                float size = (float)(13.0d / drawingResource.Scale);
                using (Font font = new Font(Control.DefaultFont.FontFamily, size, GraphicsUnit.World))
                {
                    using (Brush brush = new SolidBrush(color))
                    {
                        using (Brush back = new SolidBrush(drawingResource.BackgroundColor))
                        {
                            try
                            {
                                // Centering on both axes makes DrawString treat the anchor point
                                // as the middle of the text.
                                StringFormat format = new StringFormat();
                                format.Alignment = StringAlignment.Center;
                                format.LineAlignment = StringAlignment.Center;
                                // The anchor is leftTop plus half the top edge plus half the left
                                // edge, which is the shape's center; for leftTop (0,0), rightTop
                                // (100,0), leftBottom (0,40) it is (50,20).
                                double aht = rightTop.Y;
                                double ht = aht - leftTop.Y;
                                double bht = ht * 0.5d;
                                double cht = leftTop.Y + bht;
                                double dht = leftBottom.Y;
                                double eht = dht - leftTop.Y;
                                double fht = eht * 0.5d;
                                double bwt = rightTop.X;
                                double wt = bwt - leftTop.X;
                                double dwt = wt * 0.5d;
                                double ewt = leftTop.X + dwt;
                                double fwt = leftBottom.X;
                                double gwt = fwt - leftTop.X;
                                double hwt = gwt * 0.5d;
                                float gt = (float)(fht + cht);
                                PointF point = new PointF((float)(hwt + ewt), gt);
                                // The measured size uses the same font and format as DrawString,
                                // so the backing rectangle matches the drawn text.
                                SizeF sz = drawingResource.Graphics.MeasureString(msg, font, point, format);
                                // The rectangle's corner is the anchor minus half the text size; a
                                // 30 by 10 text at (50,20) starts at (35,15).
                                double it = point.Y;
                                double dyt = sz.Height * 0.5d;
                                float yt = (float)(it - dyt);
                                double jt = point.X;
                                double dxt = sz.Width * 0.5d;
                                float xt = (float)(jt - dxt);
                                // The background patch is filled after the outline and before the
                                // text, so the text stays readable over the lines.
                                drawingResource.Graphics.FillRectangle(back, xt, yt, sz.Width, sz.Height);
                                drawingResource.Graphics.DrawString(msg, font, brush, point, format);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }
		/// <summary>
		/// Initialize.
		/// </summary>
		public ImageItem()
		{
		}
	}
}
