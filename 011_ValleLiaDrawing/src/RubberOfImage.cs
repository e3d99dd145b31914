/*
 * Draws a set of images as rubber-band markers, each centred on its point at a fixed on-screen
 * size, repeated in every viewport of the current layout.
 */
namespace ValleLia.Drawing
{
	using ValleLia.Math;
	using System.Collections.Generic;
	using System.Drawing;
	using Point = ValleLia.Math.Point;

	public class RubberOfImage : IRubberItem
	{
		/// <summary>
		/// These lists run in parallel: the image at index i is drawn at the point at index i, so
		/// Add and Clear change both together.
		/// </summary>
		private List<Image> images;
		private List<Point> points;

		public RubberOfImage()
		{
			this.images = new List<Image>();
			this.points = new List<Point>();
		}

		public void Add(Image image, Point point)
		{
			this.images.Add(image);
			this.points.Add(point);
		}

		public void Clear()
		{
			this.images.Clear();
			this.points.Clear();
		}
		
		public virtual void DrawRubber(DrawingResource drawingResource)
		{
			foreach (var viewport in drawingResource.Layout.ViewportList.List)
			{
				for (int i = 0; i < this.images.Count; i++)
				{
					var image = this.images[i];

					var width = (float)image.Size.Width;
					// Dividing by Scale keeps the image's pixel size fixed on screen; for example,
					// a 20-pixel width at Scale 2 gives dw 10.
					var dw = (float)(width / drawingResource.Scale);
					var height = (float)image.Size.Height;
					var dh = (float)(height / drawingResource.Scale);

					var point = this.points[i];
					var matrix = viewport.TransformMatrix;
					point *= matrix;
					point *= viewport.TransformScale;

					point.X = viewport.Offset.X + point.X;
					var y = viewport.Offset.Y + point.Y;
					point.Y = y;

					if (viewport.Range.Contains((float)point.X, (float)y) == false)
					{
						continue;
					}

					// Moving left by half the width and shifting Y by half the height (Y is
					// negated when drawing) centres the image on the point.
					point.X = point.X - dw * 0.5;

					var py = point.Y + dh * 0.5;
					point.Y = py;

					drawingResource.Graphics.DrawImage(image, (float)point.X, (float)-py, dw, dh);
				}
			}
		}

		public virtual bool IsBlink()
		{
			return false;
		}
	}
}
