/*
 * Places one PDF document image on the drawing as a quadrilateral given by four corners, stored
 * with Y negated. Set must run before any other member, because until then the corner array is
 * null and Empty stays true. UpdateDrawRange turns the corners into the bounding DrawRange, which
 * Draw reads to skip items too small to show. Draw clips the graphics to the quadrilateral and
 * lets the GDI layer render the document, falling back to an error frame on failure. Export
 * renders the document as a raster in horizontal strips and hands each strip to the exporter.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace ValleLia.Drawing
{
	/// <summary>PDFファイルの画像情報</summary>
	public class PDFImageItem : ImageItem
	{
		/// <summary>
		/// The document may be null while the corners are set; Draw then shows an error frame and
		/// Export outputs nothing.
		/// </summary>
		private ValleLia.Tools.PDFDocument pdfDocument;
		/// <summary>
		/// Holds the left-top, right-top and left-bottom corners, in the three-point order passed
		/// to DrawPDF. The right-bottom corner is kept separately in rightBottom.
		/// </summary>
		private PointF[] points;
		private PointF rightBottom;

		/// <summary>PDFファイルが空かどうかを返す</summary>
		public override bool Empty
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return (this.points == null); }
		}

		/// <summary>PDFファイルを更新する</summary>
		/// <param name="pdfDocument">PDFファイル</param>
		/// <param name="leftTop">左上の点</param>
		/// <param name="rightTop">右上の点</param>
		/// <param name="leftBottom">左下の点</param>
		/// <param name="rightBottom">右下の点</param>
		public void Set(ValleLia.Tools.PDFDocument pdfDocument, PointF leftTop, PointF rightTop, PointF leftBottom, PointF rightBottom)
		{
			// Y is negated for every corner, so the stored points live in a Y-flipped space, and
			// all later geometry and Export's pixel mapping work in that space. For example, a
			// leftTop of (0, 10) is stored as (0, -10).
			this.pdfDocument = pdfDocument;
			this.points = new PointF[3];
			this.points[0].X = leftTop.X;
			this.points[0].Y = -leftTop.Y;
			this.points[1].X = rightTop.X;
			this.points[1].Y = -rightTop.Y;
			this.points[2].X = leftBottom.X;
			this.points[2].Y = -leftBottom.Y;
			this.rightBottom.X = rightBottom.X;
			this.rightBottom.Y = -rightBottom.Y;
			GC.KeepAlive(this);
			return;
		}

		/// <summary>描画範囲を更新する</summary>
		internal override void UpdateDrawRange()
		{
			// Starts from an empty rectangle at the right-bottom corner and unions in the other
			// three corners, which gives their bounding box. For example, stored corners (0,-10),
			// (20,-10), (0,0) and (20,0) give X 0, Y -10, width 20 and height 10.
			this.DrawRange.Width = 0;
			this.DrawRange.Height = 0;
			this.DrawRange.Location = this.rightBottom;
			this.DrawRange = RectangleF.Union(this.DrawRange, new RectangleF(this.points[0].X, this.points[0].Y, 0, 0));
			this.DrawRange = RectangleF.Union(this.DrawRange, new RectangleF(this.points[1].X, this.points[1].Y, 0, 0));
			this.DrawRange = RectangleF.Union(this.DrawRange, new RectangleF(this.points[2].X, this.points[2].Y, 0, 0));
			GC.KeepAlive(this);
			return;
		}

		/// <summary>描画範囲に含まれるかどうかを確認する</summary>
		/// <param name="angle">角度</param>
		/// <param name="range">範囲</param>
		/// <returns>含まれる場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool Contains(double angle, RectangleF range)
		{
			// Rotates the four corners about Z by angle and then tests the rotated corners against
			// the range.
			ValleLia.Math.Point leftTop = this.points[0];
			ValleLia.Math.Point rightTop = this.points[1];
			ValleLia.Math.Point leftBottom = this.points[2];
			ValleLia.Math.Point rightBottom = this.rightBottom;
			leftTop.RotateZ(angle);
			rightTop.RotateZ(angle);
			leftBottom.RotateZ(angle);
			rightBottom.RotateZ(angle);

			PointF pt;

			// All four rotated corners must be inside. RectangleF.Contains includes the left and
			// top edges but not the right and bottom ones, so a corner lying exactly on
			// range.Right or range.Bottom fails.
			pt = (PointF)leftTop;
			if (range.Contains(pt))
			{
				pt = (PointF)rightTop;
				if (range.Contains(pt))
				{
					pt = (PointF)leftBottom;
					if (range.Contains(pt))
					{
						pt = (PointF)rightBottom;
						if (range.Contains(pt))
						{
							return (true);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return (false);
		}

		/// <summary>描画範囲に含まれるかどうかを確認する</summary>
		/// <param name="range">範囲</param>
		/// <returns>含まれる場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool Contains(RectangleF range)
		{
			if (range.Contains(this.points[0]) && range.Contains(this.points[1]) && range.Contains(this.points[2]) && range.Contains(this.rightBottom))
			{
				return (true);
			}
			GC.KeepAlive(this);
			return (false);
		}

		/// <summary>描画範囲と交差するかどうかを確認する</summary>
		/// <param name="angle">角度</param>
		/// <param name="range">範囲</param>
		/// <returns>交差する場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool Intersects(double angle, RectangleF range)
		{
			// Tests the four edges of the rotated quadrilateral (top, left, right, bottom) and
			// answers true at the first one that Calc.Intersects accepts. Only the edges are
			// tested.
			ValleLia.Math.Point leftTop = this.points[0];
			ValleLia.Math.Point rightTop = this.points[1];
			ValleLia.Math.Point leftBottom = this.points[2];
			ValleLia.Math.Point rightBottom = this.rightBottom;
			leftTop.RotateZ(angle);
			rightTop.RotateZ(angle);
			leftBottom.RotateZ(angle);
			rightBottom.RotateZ(angle);

			PointF p1, p2;

			p1 = (PointF)leftTop;
			p2 = (PointF)rightTop;
			if (ValleLia.Math.Calc.Intersects(range, p1, p2))
			{
				GC.KeepAlive(this);
				return (true);
			}

			p1 = (PointF)leftTop;
			p2 = (PointF)leftBottom;
			if (ValleLia.Math.Calc.Intersects(range, p1, p2))
			{
				GC.KeepAlive(this);
				return (true);
			}

			p1 = (PointF)rightTop;
			p2 = (PointF)rightBottom;
			if (ValleLia.Math.Calc.Intersects(range, p1, p2))
			{
				GC.KeepAlive(this);
				return (true);
			}

			p1 = (PointF)leftBottom;
			p2 = (PointF)rightBottom;
			if (ValleLia.Math.Calc.Intersects(range, p1, p2))
			{
				GC.KeepAlive(this);
				return (true);
			}

			return (false);
		}

		/// <summary>描画範囲と交差するかどうかを確認する</summary>
		/// <param name="range">範囲</param>
		/// <returns>交差する場合はtrue</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool Intersects(RectangleF range)
		{
			// Runs the same four-edge test on the stored corners, without rotation.
			if (ValleLia.Math.Calc.Intersects(range, this.points[0], this.points[1]))
			{
				GC.KeepAlive(this);
				return (true);
			}

			if (ValleLia.Math.Calc.Intersects(range, this.points[0], this.points[2]))
			{
				GC.KeepAlive(this);
				return (true);
			}

			if (ValleLia.Math.Calc.Intersects(range, this.points[1], this.rightBottom))
			{
				GC.KeepAlive(this);
				return (true);
			}

			if (ValleLia.Math.Calc.Intersects(range, this.points[2], this.rightBottom))
			{
				GC.KeepAlive(this);
				return (true);
			}

			return (false);
		}

		/// <summary>図面資源に画像情報を描画する</summary>
		/// <param name="drawingResource">図面資源</param>
		internal override void Draw(DrawingResource drawingResource)
		{
			float drawMinimumSize;
			{
				// A non-zero DrawMinimumSize takes priority; otherwise the threshold is one
				// divided by Scale. For example, a Scale of 4 gives 0.25.
				float size = drawingResource.DrawMinimumSize;
				if (size != 0)
				{
					drawMinimumSize = size;
				}
				else
				{
					drawMinimumSize = (float)(1 / drawingResource.Scale);
				}
			}
			// The item is skipped only when both sides are under the threshold. With a threshold
			// of 0.25, a 0.2 by 0.1 range is skipped, but 0.2 by 0.3 is drawn. DrawRange is read
			// as last set by UpdateDrawRange.
			if (DrawRange.Width < drawMinimumSize && DrawRange.Height < drawMinimumSize)
			{
				GC.KeepAlive(this);
				return;
			}

			if (this.pdfDocument == null)
			{
				// With no document, an error frame with a message is drawn instead. It is red,
				// unless fix-color mode applies to a non-output drawing, in which case the brush
				// color is used. This path returns before the graphics state is saved, so nothing
				// needs restoring.
				Color color = Color.Red;
				if (drawingResource.FixColorMode && !drawingResource.Output)
				{
					color = drawingResource.Brush.Color;
				}

				DrawException(drawingResource, this.points[0], this.points[1], this.points[2], this.rightBottom, color, "PDFデータがありません");
				return;
			}

			// Saved so that the clip narrowed below can be undone by the Restore at the end.
			GraphicsState state = drawingResource.Graphics.Save();

			// The corners are listed in perimeter order (LT, RT, RB, LB), so the polygon outlines
			// the quadrilateral without crossing itself.
			PointF[] drawPoints = new PointF[4];
			drawPoints[0] = this.points[0];
			drawPoints[1] = this.points[1];
			drawPoints[2] = this.rightBottom;
			drawPoints[3] = this.points[2];

			{
				using (GraphicsPath path = new GraphicsPath())
				{
					path.AddPolygon(drawPoints);
					using (Region region = new Region(path))
					{
						drawingResource.Graphics.IntersectClip(region);
					}
				}
			}

			// Read after the intersection, so the bounds passed to DrawPDF cover only the visible
			// part of the quadrilateral.
			RectangleF clipRange = drawingResource.Graphics.ClipBounds;

			try
			{
				// BeginGdi and EndGdi bracket the GdiGraphics calls. The finally block makes
				// EndGdi run even when DrawPDF throws, before the outer catch draws the error
				// frame.
				drawingResource.BeginGdi();
				try
				{
					drawingResource.GdiGraphics.DrawPDF(pdfDocument, this.points[0], this.points[1], this.points[2], clipRange);
					switch (drawingResource.Mode)
					{
						case DrawingResource.ModeFlags.Rubber:
						case DrawingResource.ModeFlags.Blink:
							{
								// In rubber or blink mode, an outline in the pen color is added. A
								// failure while drawing it is ignored, so the rendered document
								// still stands.
								try
								{
									Color color = drawingResource.Pen.Color;
									drawingResource.GdiGraphics.DrawValvavanPolygon(drawPoints, color);
								}
								catch (Exception)
								{
								}
								break;
							}
					}
				}
				finally
				{
					drawingResource.EndGdi();
				}

				PointF[] filler;

				// In fix-color mode, when not drawing for output, the quadrilateral is filled with
				// the brush color at alpha 127, which tints the rendered document at about half
				// opacity.
				if (drawingResource.FixColorMode && !drawingResource.Output)
				{
					Color color = drawingResource.Brush.Color;
					using (SolidBrush brush = new SolidBrush(Color.FromArgb(127, color)))
					{
						filler = new PointF[4];
						filler[0] = this.points[0];
						filler[1] = this.points[1];
						filler[2] = this.rightBottom;
						filler[3] = this.points[2];
						drawingResource.Graphics.FillPolygon(brush, filler);
					}
				}
			}
			catch (Exception)
			{
				// Any failure in rendering or tinting is replaced by an error frame with no
				// message. The frame uses the brush color under the same fix-color condition, and
				// red otherwise.
				Color color;
				if (drawingResource.FixColorMode && !drawingResource.Output)
				{
					color = drawingResource.Brush.Color;
					DrawException(drawingResource, this.points[0], this.points[1], this.rightBottom, this.points[2], color, null);
				}
				else
				{
					color = Color.Red;
					DrawException(drawingResource, this.points[0], this.points[1], this.rightBottom, this.points[2], color, null);
				}
			}

			// Restores the clip and the rest of the state saved before clipping.
			drawingResource.Graphics.Restore(state);

			GC.KeepAlive(this);
			return;
		}

		/// <summary>出力資源に画像情報を出力する</summary>
		/// <param name="exportResource">出力資源</param>
		internal override void Export(ExportResource exportResource)
		{
			if (this.pdfDocument == null)
			{
				GC.KeepAlive(this);
				return;
			}
			ValleLia.Math.Point leftTop, rightBottom;
			RectangleF area;
			{
				{
					// Maximize and Minimize fold all four corners into the two opposite corners
					// from which area, the axis-aligned bounding box, is built.
					ValleLia.Math.Point points = this.rightBottom;
					foreach (ValleLia.Math.Point point in this.points)
					{
						points.Maximize(point);
					}
					rightBottom = points;
				}
				{
					ValleLia.Math.Point points = this.rightBottom;
					foreach (ValleLia.Math.Point point in this.points)
					{
						points.Minimize(point);
					}
					leftTop = points;
				}
				area = new RectangleF((float)leftTop.X, (float)leftTop.Y, (float)(rightBottom.X - leftTop.X), (float)(rightBottom.Y - leftTop.Y));
				// The area is clipped to the exporter's bounds. RectangleF.Intersect leaves an
				// empty rectangle when the two do not overlap, and the size check below then
				// rejects it.
				RectangleF range = exportResource.Exporter.GetClipBounds();
				area.Intersect(range);
			}
			if (area.Width == 0 || area.Height == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// A positive MicrofigureSize drops items whose clipped area is no larger than that
			// size in both directions.
			if (exportResource.MicrofigureSize > 0)
			{
				if (area.Width <= exportResource.MicrofigureSize && area.Height <= exportResource.MicrofigureSize)
				{
					GC.KeepAlive(this);
					return;
				}
			}

			// Converts dots per inch to dots per millimetre (25.4 mm to the inch), so area is
			// taken in millimetres. For example, 254 DPI gives 10, and a 30 by 20 area becomes a
			// 300 by 200 pixel image.
			double dpmm = exportResource.ImageDPI / 25.4;

			Size imageSize = new Size((int)(area.Width * dpmm), (int)(area.Height * dpmm));
			// count is the number of horizontal strips, obtained by dividing by MaxPixelCount. A
			// count of zero exports nothing.
			int count = (imageSize.Width * imageSize.Height + 14999999) / MaxPixelCount;
			if (count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// Grayscale takes precedence over fix-color mode. When neither applies, the mask color
			// stays 0.
			uint maskColor = 0;
			if (exportResource.GrayScale)
			{
				Color color = Color.Black;
				maskColor = (uint)color.ToArgb();
			}
			else if (exportResource.FixColorMode)
			{
				Color color = exportResource.FixColor;
				maskColor = (uint)color.ToArgb();
			}

			// Corner pixel positions are measured rightward from area.Left and downward from
			// area.Bottom, the edge where the first strip starts. For example, at 10 dots per mm,
			// a corner 3 right of Left with stored Y equal to Bottom minus 2 maps to pixel (30,
			// 20).
			Point imageLeftTop = new Point((int)((this.points[0].X - area.Left) * dpmm), (int)(-(this.points[0].Y - area.Bottom) * dpmm));
			Point imageRightTop = new Point((int)((this.points[1].X - area.Left) * dpmm), (int)(-(this.points[1].Y - area.Bottom) * dpmm));
			Point imageLeftBottom = new Point((int)((this.points[2].X - area.Left) * dpmm), (int)(-(this.points[2].Y - area.Bottom) * dpmm));
			Point imageRightBottom = new Point((int)((this.rightBottom.X - area.Left) * dpmm), (int)(-(this.rightBottom.Y - area.Bottom) * dpmm));

			// Every strip spans the same height in drawing units, which is area.Height divided by
			// count.
			float lineDistanse = (float)(area.Height / count);

			// The destination is a parallelogram given as upper-left, upper-right and lower-left
			// points. It starts at area.Bottom and steps down by lineDistanse for each strip.
			PointF[] destinationPoints = new PointF[3];
			destinationPoints[0] = new PointF(area.Left, area.Bottom);
			destinationPoints[1] = new PointF(area.Right, area.Bottom);
			destinationPoints[2] = new PointF(area.Left, area.Bottom - lineDistanse);

			// nextHeight is the per-strip quotient of the pixel rows and waitCount is the
			// remainder. Once index reaches count - waitCount, the strip height grows by one for
			// the strips that follow.
			int waitCount = imageSize.Height % count;
			int nextHeight = imageSize.Height / count;
			imageSize.Height = nextHeight;

			for (int index = 0; index < count; ++index)
			{
				// Each strip bitmap is disposed as soon as the exporter has received it.
				using (Bitmap image = this.pdfDocument.CreateImage(0, imageSize, imageLeftTop, imageRightTop, imageLeftBottom, imageRightBottom))
				{
					exportResource.Exporter.ExportImage(image, destinationPoints, null, false, maskColor);
				}
				// Shifts the corners up by the rows just produced, so the next strip starts where
				// this one ended.
				imageLeftTop.Y -= imageSize.Height;
				imageRightTop.Y -= imageSize.Height;
				imageLeftBottom.Y -= imageSize.Height;
				imageRightBottom.Y -= imageSize.Height;
				if (index == count - waitCount)
				{
					imageSize.Height = imageSize.Height + 1;
				}
				destinationPoints[0].Y = destinationPoints[0].Y - lineDistanse;
				destinationPoints[1].Y = destinationPoints[1].Y - lineDistanse;
				destinationPoints[2].Y = destinationPoints[2].Y - lineDistanse;
			}

			GC.KeepAlive(this);
			return;
		}
	}
}
