/*
 * Draws one text label as rubber, on a paper-coloured box, at either a fixed paper point or a
 * model point mapped through an optional viewport. Font size and offsets are divided by the
 * drawing scale and multiplied by RubberTextScale, so the label keeps its on-screen size.
 */
namespace ValleLia.Drawing
{
	using ValleLia.Math;
	using System;
	using System.Drawing;
	using PointF = System.Drawing.PointF;

	public class RubberOfText : IRubberItem
	{
		public string Text;
		public SizeF TextSize;
		public PointF Point;
		public float OffsetX;
		public float OffsetY;
		public StringAlignment LineAlignment;
		public StringAlignment Alignment;
		public uint LayoutID;
		public Viewport Viewport;
		public ValleLia.Math.Point ModelPoint;

		public RubberOfText()
		{
			this.TextSize = new SizeF(10, 10);
			this.OffsetX = 0;
			this.OffsetY = 10;
			this.LineAlignment = StringAlignment.Far;
			this.Alignment = StringAlignment.Near;
			this.LayoutID = 0;
		}

		public virtual void DrawRubber(DrawingResource drawingResource)
		{
			// Null or empty text draws nothing, and no GDI objects are created.
			if (string.IsNullOrEmpty(this.Text))
			{
				return;
			}

			// LayoutID 0 draws on any layout; otherwise the label is drawn only when the current
			// layout has this ID.
			switch (this.LayoutID)
			{
				case 0:
					break;

				default:
					if (drawingResource.Layout.ID != this.LayoutID)
					{
						return;
					}
					break;
			}

			var viewport = this.Viewport;
			if (viewport != null)
			{
				// When BeginDraw refuses, the method returns before creating the font and brushes,
				// so EndDraw runs only after a successful BeginDraw.
				if (viewport.BeginDraw(drawingResource) == false)
				{
					return;
				}
			}

			var drawTextSize = (float)(this.TextSize.Height / drawingResource.Scale * drawingResource.RubberTextScale);
			var font = new Font("Arial", drawTextSize, FontStyle.Regular);
			var textPenB = new SolidBrush(Application.SystemColors.Rubber);
			var textPenW = new SolidBrush(Application.SystemColors.Paper);
			var stringFormat = new StringFormat();
			stringFormat.LineAlignment = this.LineAlignment;
			stringFormat.Alignment = this.Alignment;

			// Without a viewport, Point is used as is. With one, ModelPoint is mapped through
			// ToPaperMatrix and the viewport scale, and Point is ignored.
			var drawPoint = (ValleLia.Math.Point)this.Point;
			viewport = this.Viewport;
			if (viewport != null)
			{
				var matrix = viewport.ToPaperMatrix;
				drawPoint = this.ModelPoint * matrix * this.Viewport.Scale;
			}

			var point = new PointF((float)drawPoint.X, -(float)drawPoint.Y);
			var px = point.X;
			// Offsets are in screen units: with OffsetY 10, Scale 2 and RubberTextScale 1, the
			// anchor moves 5 units, subtracted from the negated Y.
			point.X = (float)((this.OffsetX / drawingResource.Scale) * drawingResource.RubberTextScale + px);

			var py = point.Y;
			point.Y = (float)(py - (this.OffsetY / drawingResource.Scale) * drawingResource.RubberTextScale);

			var textSize = drawingResource.Graphics.MeasureString(this.Text, font);

			// The box is placed the same way StringFormat aligns the text about the anchor; for
			// example, Far line alignment puts the box's bottom edge at the anchor Y.
			float textY;
			if (stringFormat.LineAlignment == StringAlignment.Far)
			{
				var bufY = point.Y;
				textY = (float)(bufY - textSize.Height);
			}
			else if (stringFormat.LineAlignment == StringAlignment.Center)
			{
				var bufY = point.Y;
				textY = (float)(bufY - textSize.Height * 0.5);
			}
			else
			{
				textY = point.Y;
			}

			float textX;
			if (stringFormat.Alignment == StringAlignment.Far)
			{
				var bufX = point.X;
				textX = (float)(bufX - textSize.Width);
			}
			else if (stringFormat.Alignment == StringAlignment.Center)
			{
				var bufX = point.X;
				textX = (float)(bufX - textSize.Width * 0.5);
			}
			else
			{
				textX = point.X;
			}

			// The box is filled first, so the text sits on top of it.
			drawingResource.Graphics.FillRectangle(textPenW, textX, textY, textSize.Width, textSize.Height);
			drawingResource.Graphics.DrawString(this.Text, font, textPenB, point, stringFormat);

			viewport = this.Viewport;
			if (viewport != null)
			{
				viewport.EndDraw(drawingResource);
			}

			if (font != null)
			{
				font.Dispose();
			}

			if (textPenB != null)
			{
				textPenB.Dispose();
			}

			if (textPenW != null)
			{
				textPenW.Dispose();
			}
		}
		
		public virtual bool IsBlink()
		{
			return false;
		}
	}
}
