/*
 * Draws a text label at the midpoint of the line from s to e in a viewport, rotated to follow the
 * line. Unless the text equals the compared literal, a small right-angle triangle is drawn before
 * the text. When DispTriangle is set and the label would be longer than the line, a filled marker
 * triangle is drawn instead. The public DrawRubber first checks that the viewport belongs to the
 * current layout, then saves and restores the Graphics state around the protected overload. That
 * overload wraps its drawing in the viewport's BeginDraw and EndDraw. CheckVector supplies the
 * rotation angle, the usable length and whether the direction was reversed.
 */
using static ValleLia.Application;
using ValleLia.Math;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace ValleLia.Drawing
{
	public class RubberOfTiltText : IRubberItem
	{
		private ValleLia.Math.Point s;

		private ValleLia.Math.Point e;

		private string text;

		/// <summary>
		/// Fixed at 10 by 10; only Height is read, as the base font size.
		/// </summary>
		private SizeF textSize;

		/// <summary>
		/// Paper-unit distance by which the label is shifted up from the line after rotation; it is
		/// multiplied by viewport.Scale.
		/// </summary>
		private double offsetY;

		private bool flagUpDown;

		private bool dispTriangle;

		private const float dispMinimumLength = 1f;

		private const float TriangleSize = 8f;

		private string viewportName;

		private Viewport viewPort;

		public uint TargetID;

		public double OffsetY
		{
			set
			{
				this.offsetY = value;
			}
		}

		public bool DispTriangle
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.dispTriangle = value;
			}
		}

		public string ViewportName
		{
			set
			{
				this.viewportName = value;
			}
		}

		public Viewport Viewport
		{
			get
			{
				return this.viewPort;
			}
			set
			{
				this.viewPort = value;
			}
		}

		public RubberOfTiltText(ValleLia.Math.Point s, ValleLia.Math.Point e, string text, [MarshalAs(UnmanagedType.U1)] bool flagUpDown)
		{
			SizeF sizeF = new SizeF(10f, 10f);
			this.textSize = sizeF;
			this.s = s;
			this.e = e;
			this.text = text;
			this.viewportName = "";
			this.flagUpDown = flagUpDown;
			this.dispTriangle = false;
		}

		protected void DrawRubber(DrawingResource drawingResource, Viewport viewport)
		{
			float angle = 0f;
			int verticalFlag = 0;
			// If BeginDraw fails, nothing is drawn and EndDraw is not called.
			if (!viewport.BeginDraw(drawingResource))
			{
				GC.KeepAlive(this);
			}
			else
			{
				try
				{
					ValleLia.Math.Matrix toPaperMatrix = viewport.ToPaperMatrix;
					// The midpoint of s and e, taken through the viewport's paper matrix and then
					// multiplied by viewport.Scale. Its Y is negated below for Graphics
					// coordinates.
					ValleLia.Math.Point center = (this.s + this.e) * 0.5 * toPaperMatrix * (double)viewport.Scale;
					ValleLia.Math.Point position = new ValleLia.Math.Point()
					{
						X = center.X,
						Y = -center.Y
					};
					double minimumLength = 100;
					bool reversed = this.CheckVector(viewport, ref verticalFlag, ref angle, ref minimumLength);
					// The anchor is rotated by -angle because the Graphics will later be rotated
					// by +angle, which carries the anchor back onto the midpoint.
					position.RotateZ((double)(-angle));
					System.Drawing.PointF drawPoint = new System.Drawing.PointF()
					{
						X = (float)position.X,
						Y = (float)position.Y
					};
					StringFormat stringFormat = new StringFormat();
					// Far line alignment puts the bottom of the text at the anchor, so the text
					// sits above the line. Near alignment starts the text at the anchor.
					stringFormat.LineAlignment = StringAlignment.Far;
					stringFormat.Alignment = StringAlignment.Near;
					stringFormat.FormatFlags = StringFormatFlags.NoWrap;
					string str = this.text;
					double textHeight = this.textSize.Height;
					// The font size is the base height divided by Scale, times RubberTextScale.
					// For example, 10 / 2 * 1 gives 5.
					float fontSize = (float)(textHeight / drawingResource.Scale * (double)drawingResource.RubberTextScale);
					Font font = new System.Drawing.Font("Arial", fontSize, System.Drawing.FontStyle.Regular);
					SizeF measuredSize = drawingResource.Graphics.MeasureString(str, font);
					bool hasSlope = this.text != "勾配なし";
					float arrowWidth;
					if (hasSlope)
					{
						double deviceArrowWidth = (float)DpiHelper.ToDevice(40);
						arrowWidth = (float)(deviceArrowWidth / drawingResource.Scale * (double)drawingResource.RubberTextScale);
					}
					else
					{
						arrowWidth = 0;
					}
					// Switches to the marker when the text width plus the triangle width is
					// greater than the line length times the viewport scale. For example, a text
					// width of 45 plus an arrow width of 10 gives 55, which is more than a 50-unit
					// line at scale 1.
					if (this.dispTriangle && (double)measuredSize.Width + (double)arrowWidth > viewport.Scale * minimumLength)
					{
						this.DrawTriangleRubber(drawingResource, drawPoint, angle);
					}
					else
					{
						float scale = (float)(viewport.Scale * this.offsetY);
						drawPoint.Y = drawPoint.Y - scale;
						drawingResource.Graphics.RotateTransform(angle);
						if (hasSlope)
						{
							float x = drawPoint.X;
							float y = drawPoint.Y;
							double deviceBaseOffset = (float)DpiHelper.ToDevice(5.5);
							float baseOffset = (float)(deviceBaseOffset / drawingResource.Scale * (double)drawingResource.RubberTextScale);
							double deviceTopOffset = (float)DpiHelper.ToDevice(15.5);
							float topOffset = (float)(deviceTopOffset / drawingResource.Scale * (double)drawingResource.RubberTextScale);
							double deviceArrowLength = (float)DpiHelper.ToDevice(40);
							float arrowLength = (float)(deviceArrowLength / drawingResource.Scale * (double)drawingResource.RubberTextScale);
							Pen pen = new Pen(ValleLia.Application.SystemColors.Rubber, 0.001f);
							float baseY;
							float leftX;
							float topY;
							// The triangle spans arrowLength to the left of the anchor, between
							// baseOffset and topOffset above it. When exactly one of flagUpDown
							// and reversed is true, the vertical edge is at the anchor side.
							// Otherwise it is at the far left end.
							if (this.flagUpDown ^ reversed)
							{
								baseY = (float)((double)y - (double)baseOffset);
								leftX = (float)((double)x - (double)arrowLength);
								drawingResource.Graphics.DrawLine(pen, leftX, baseY, x, baseY);
								topY = (float)((double)y - (double)topOffset);
								drawingResource.Graphics.DrawLine(pen, x, baseY, x, topY);
								drawingResource.Graphics.DrawLine(pen, x, topY, leftX, baseY);
							}
							else
							{
								baseY = (float)((double)y - (double)baseOffset);
								leftX = (float)((double)x - (double)arrowLength);
								drawingResource.Graphics.DrawLine(pen, x, baseY, leftX, baseY);
								topY = (float)((double)y - (double)topOffset);
								drawingResource.Graphics.DrawLine(pen, leftX, baseY, leftX, topY);
								drawingResource.Graphics.DrawLine(pen, leftX, topY, x, baseY);
							}
							pen.Dispose();
						}
						else
						{
							// Without the triangle, the text is centred on the anchor instead of
							// starting there.
							stringFormat.Alignment = StringAlignment.Center;
						}
						SolidBrush solidBrush = new SolidBrush(ValleLia.Application.SystemColors.Rubber);
						drawingResource.Graphics.DrawString(str, font, solidBrush, drawPoint, stringFormat);
						solidBrush.Dispose();
						// Undoes the rotation, so the later fallback path and the state restore
						// see the Graphics as it was.
						drawingResource.Graphics.RotateTransform(-angle);
					}
					font.Dispose();
					stringFormat.Dispose();
				}
				catch (Exception exception)
				{
				}
				viewport.EndDraw(drawingResource);
				GC.KeepAlive(this);
			}
		}

		public virtual void DrawRubber(DrawingResource drawingResource)
		{
			if (this.viewPort != null)
			{
				Viewport viewport = this.viewPort;
				if (drawingResource.Layout.ID == viewport.LayoutID)
				{
					GraphicsState graphicsState = drawingResource.Graphics.Save();
					this.DrawRubber(drawingResource, this.viewPort);
					drawingResource.Graphics.Restore(graphicsState);
					drawingResource.UpdateClipBounds();
				}
			}
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsBlink()
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected bool CheckVector(Viewport viewport, ref int verticalFlag, ref float angle, ref double minimumLength)
		{
			double verticalX;
			double verticalY;
			bool reversed;
			double upperLimit;
			double lowerLimit;
			ValleLia.Math.Point vectorToPaper = this.e - this.s;
			vectorToPaper = viewport.VectorToPaper(vectorToPaper);
			if (Calc.IsNearZero(vectorToPaper.LengthXY()))
			{
				angle = 0;
				if (vectorToPaper.Z <= 0.001)
				{
					verticalFlag = 2;
				}
				else
				{
					verticalFlag = 1;
				}
				GC.KeepAlive(this);
				return false;
			}
			verticalFlag = 0;
			vectorToPaper.Y = vectorToPaper.Y * -1;
			ValleLia.Math.Point vertical = vectorToPaper.Vertical();
			verticalX = vertical.X;
			verticalY = -vertical.Y;
			double tangent = System.Math.Tan(Angle.ToRadian(75));
			reversed = false;
			if (verticalX >= 0 && verticalY <= 0)
			{
				vectorToPaper *= -1;
				reversed = true;
			}
			else if (verticalX > 0 && verticalY > 0)
			{
				lowerLimit = System.Math.Abs(verticalY) * tangent;
				if (System.Math.Abs(verticalX) > lowerLimit)
				{
					vectorToPaper *= -1;
					reversed = true;
				}
			}
			else if (verticalX < 0 && verticalY < 0)
			{
				upperLimit = System.Math.Abs(verticalY) * tangent;
				if (System.Math.Abs(verticalX) < upperLimit)
				{
					vectorToPaper *= -1;
					reversed = true;
				}
			}
			angle = (float)vectorToPaper.AngleXY();
			minimumLength = (float)vectorToPaper.LengthXY();
			if (minimumLength < 1)
			{
				minimumLength = 1;
			}
			GC.KeepAlive(this);
			return reversed;
		}

		/// <summary>
		/// Rotates the Graphics by angle and fills a triangle with its apex on drawPoint and a base
		/// 8 device pixels wide, 8 pixels above it. The fill uses the rubber colour and the outline
		/// the frame colour. Because drawPoint was rotated by -angle beforehand, the apex lands on
		/// the line's midpoint. The size is divided by Scale but not multiplied by RubberTextScale,
		/// and offsetY is not applied.
		/// </summary>
		protected void DrawTriangleRubber(DrawingResource drawingResource, System.Drawing.PointF drawPoint, float angle)
		{
			drawingResource.Graphics.RotateTransform(angle);
			Pen pen = new Pen(ValleLia.Application.SystemColors.CalcRubberFrame, 0.001f);
			SolidBrush solidBrush = new SolidBrush(ValleLia.Application.SystemColors.Rubber);
			double deviceSize = (float)DpiHelper.ToDevice(8);
			float size = (float)(deviceSize / drawingResource.Scale);
			System.Drawing.PointF[] pointFArray = new System.Drawing.PointF[3];
			pointFArray[0] = drawPoint;
			double leftY = drawPoint.Y - (double)size;
			float leftYSingle = (float)leftY;
			double halfSize = (double)size * 0.5;
			System.Drawing.PointF pointF = new System.Drawing.PointF((float)(drawPoint.X - halfSize), leftYSingle);
			pointFArray[1] = pointF;
			double rightY = drawPoint.Y - (double)size;
			float rightYSingle = (float)rightY;
			pointF = new System.Drawing.PointF((float)(drawPoint.X + halfSize), rightYSingle);
			pointFArray[2] = pointF;
			drawingResource.Graphics.FillPolygon(solidBrush, pointFArray);
			drawingResource.Graphics.DrawPolygon(pen, pointFArray);
			pen.Dispose();
			solidBrush.Dispose();
			drawingResource.Graphics.RotateTransform(-angle);
			GC.KeepAlive(this);
		}
	}
}
