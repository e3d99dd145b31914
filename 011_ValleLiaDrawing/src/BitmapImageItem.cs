/*
 * Places a raster image on a parallelogram given by three corners, keeps the fourth for bounds and
 * hit tests, and draws or exports it with an optional polygon clip. Set must run before the other
 * members, since Empty, bounds, hit tests and Draw all read the stored corners. All stored points,
 * clip included, have Y negated.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using ValleLia.Math;
using PointF = System.Drawing.PointF;

namespace ValleLia.Drawing
{
	/// <summary>
	/// A raster image placed on four corners (in the order PDFImageItem.Set takes them), drawn
	/// with its thinness (0 opaque, 1 invisible) and optionally cut to a clip path (or with the
	/// path cut out when exclude).
	/// </summary>
	public class BitmapImageItem : ImageItem
	{
		private Image bitmap;
		private float thinness;
		/// <summary>
		/// leftTop, rightTop and leftBottom: the three-point form Graphics.DrawImage takes. GDI+
		/// derives the fourth corner from these, so rightBottom serves only bounds, hit tests and
		/// the error outline.
		/// </summary>
		private PointF[] points;
		private PointF rightBottom;
		private PointF[] clipPoints;
		private bool clipExclude;

		public override bool Empty => this.points == null;

		public void Set(Image bitmap, float thinness, PointF leftTop, PointF rightTop, PointF leftBottom, PointF rightBottom)
		{
			this.bitmap = bitmap;
			// Clamped to the range 0 to 1: 1.4 becomes 1 and -0.2 becomes 0.
			this.thinness = System.Math.Max(0f, System.Math.Min(1f, thinness));
			// Y is negated on storage, as PDFImageItem stores its corners.
			this.points = new[] { new PointF(leftTop.X, -leftTop.Y), new PointF(rightTop.X, -rightTop.Y), new PointF(leftBottom.X, -leftBottom.Y) };
			this.rightBottom = new PointF(rightBottom.X, -rightBottom.Y);
		}

		public void SetClipPath(PointArray points, bool exclude)
		{
			// Fewer than three points make no polygon, so the clip is dropped. clipExclude then
			// keeps its old value, and Draw doesn't read it while clipPoints is null.
			if (points == null || points.Count < 3)
			{
				this.clipPoints = null;
				return;
			}
			this.clipPoints = new PointF[points.Count];
			for (int i = 0; i < points.Count; i++)
			{
				this.clipPoints[i] = new PointF((float)points[i].X, (float)-points[i].Y);
			}
			this.clipExclude = exclude;
		}

		/// <summary>
		/// Goes round the outline (left top, right top, right bottom, left bottom) so that
		/// AddPolygon gets a shape that doesn't cross itself.
		/// </summary>
		private PointF[] Corners => new[] { this.points[0], this.points[1], this.rightBottom, this.points[2] };

		internal override void UpdateDrawRange()
		{
			// Starts as a zero-size rectangle at rightBottom and grows by union with each of the
			// other corners, giving their minimum and maximum X and Y.
			this.DrawRange = new RectangleF(this.rightBottom, SizeF.Empty);
			foreach (PointF point in this.points)
			{
				this.DrawRange = RectangleF.Union(this.DrawRange, new RectangleF(point, SizeF.Empty));
			}
		}

		private static PointF Rotate(PointF point, double angle)
		{
			ValleLia.Math.Point p = point;
			p.RotateZ(angle);
			return (PointF)p;
		}

		internal override bool Contains(double angle, RectangleF range)
		{
			// Every corner, turned by angle, must lie in range. One corner outside gives false.
			foreach (PointF corner in Corners)
			{
				if (!range.Contains(Rotate(corner, angle)))
				{
					return false;
				}
			}
			return true;
		}

		internal override bool Contains(RectangleF range)
		{
			return Contains(0.0, range);
		}

		/// <summary>
		/// The image meets the range when a corner lies in it, or the range's centre lies in the
		/// image (the image then covers it or crosses it).
		/// </summary>
		internal override bool Intersects(double angle, RectangleF range)
		{
			var path = new GraphicsPath();
			PointF[] corners = Corners;
			for (int i = 0; i < corners.Length; i++)
			{
				corners[i] = Rotate(corners[i], angle);
				// A corner inside the range settles it at once, without building a region.
				if (range.Contains(corners[i]))
				{
					return true;
				}
			}
			path.AddPolygon(corners);
			using (var region = new Region(path))
			{
				// Region.IsVisible is true when any part of range overlaps the polygon. That
				// covers a range wholly inside the image as well as one crossing an edge.
				return region.IsVisible(range);
			}
		}

		internal override bool Intersects(RectangleF range)
		{
			return Intersects(0.0, range);
		}

		internal override void Draw(DrawingResource drawingResource)
		{
			if (this.bitmap == null)
			{
				// With no image, an outline with a message is drawn: in the brush colour when
				// fixing colours on screen, and in red otherwise.
				Color color = drawingResource.FixColorMode && !drawingResource.Output ? drawingResource.Brush.Color : Color.Red;
				DrawException(drawingResource, this.points[0], this.points[1], this.points[2], this.rightBottom, color, "画像データがありません");
				return;
			}
			Graphics graphics = drawingResource.Graphics;
			// The graphics state is saved so that the clip set below is undone on both the normal
			// and the error path.
			GraphicsState state = graphics.Save();
			try
			{
				if (this.clipPoints != null)
				{
					using (var path = new GraphicsPath())
					{
						path.AddPolygon(this.clipPoints);
						graphics.SetClip(path, this.clipExclude ? CombineMode.Exclude : CombineMode.Intersect);
					}
				}
				using (var attributes = new ImageAttributes())
				{
					if (drawingResource.FixColorMode)
					{
						drawingResource.SetupFixColorImageAttributes();
					}
					// ColorMatrix starts as identity, and Matrix33 scales alpha, so thinness 0.25
					// draws at 75 percent of the image's alpha. In fix-colour mode the resource's
					// own attributes are passed instead, and this matrix isn't used.
					var matrix = new ColorMatrix { Matrix33 = 1f - this.thinness };
					attributes.SetColorMatrix(matrix);
					graphics.DrawImage(this.bitmap, this.points, new RectangleF(0, 0, this.bitmap.Width, this.bitmap.Height), GraphicsUnit.Pixel,
						drawingResource.FixColorMode ? drawingResource.FixColorImageAttributes : attributes);
				}
			}
			catch (Exception exception)
			{
				// The state is restored before the error outline is drawn, so the clip doesn't
				// hide it.
				graphics.Restore(state);
				DrawException(drawingResource, this.points[0], this.points[1], this.points[2], this.rightBottom, Color.Red, exception.Message);
				return;
			}
			graphics.Restore(state);
		}

		internal override void Export(ExportResource exportResource)
		{
			// Only a Bitmap can be exported. Any other Image is skipped with no output.
			var bitmap = this.bitmap as Bitmap;
			if (bitmap == null)
			{
				return;
			}
			uint color = exportResource.FixColorMode ? (uint)exportResource.FixColor.ToArgb() : 0u;
			exportResource.Exporter.ExportImage(bitmap, this.points, this.clipPoints, this.clipExclude, color);
		}
	}
}
