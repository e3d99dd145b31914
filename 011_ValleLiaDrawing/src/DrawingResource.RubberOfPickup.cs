/*
 * Draws pickup markers in the current layout. Each stored item is a box; it is circled in every
 * viewport of the layout, and paper-scale boxes are first rescaled per viewport. The first item's
 * text can be placed inside the top-right of the clip bounds, with a leader line running from that
 * item's circle in the current viewport. Items build up through the Add overloads until Clear, and
 * DrawRubber only reads them. DrawRubber saves the Graphics state and smoothing mode before
 * drawing and restores both afterwards.
 */
namespace ValleLia.Drawing
{
	using static ValleLia.Application;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Runtime.InteropServices;

	public class RubberOfPickup
	{
		/// <summary>
		/// Kept in the order added. Items are drawn from last to first, so item 0, the only one
		/// whose text can appear, is drawn on top.
		/// </summary>
		private List<Item> items;

		/// <summary>
		/// When true, DrawRubber draws nothing at all.
		/// </summary>
		public bool HideRubber;

		/// <summary>
		/// Lets item 0's text show even when several items are stored. Otherwise text appears only
		/// when exactly one item is stored.
		/// </summary>
		public bool ForceDrawFirstText;

		public RubberOfPickup()
		{
			this.items = new List<Item>();
		}

		public void DrawRubber(DrawingResource drawingResource, uint currentViewportID)
		{
			if (!this.HideRubber)
			{
				if (this.items.Count == 0)
				{
					GC.KeepAlive(this);
				}
				else
				{
					float textMargin;
					float minimumRadius;
					System.Drawing.Font font;
					GraphicsState graphicsState = drawingResource.Graphics.Save();
					SmoothingMode smoothingMode = drawingResource.Graphics.SmoothingMode;
					drawingResource.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					// The smallest circle radius in drawing units, also used as the font size: 10
					// divided by Scale, times RubberTextScale. For example, Scale 2 and
					// RubberTextScale 1 give 5.
					minimumRadius = (float)(10 / drawingResource.Scale * (double)drawingResource.RubberTextScale);
					// The mask clears the lowest four bits of the ID. Every ID in the block of 16
					// that starts at the compared value therefore gets circles but no text.
					bool isExcludedViewport = (currentViewportID & 4294967280) == 2147483680;
					bool drawText = false;
					if (!isExcludedViewport)
					{
						// Only item 0's text is ever shown; null or empty text turns text off.
						if (this.ForceDrawFirstText || this.items.Count == 1)
						{
							drawText = !string.IsNullOrEmpty(this.items[0].Text);
						}
					}
					font = null;
					System.Drawing.SizeF textSize = new System.Drawing.SizeF();
					ValleLia.Math.Point textPosition = new ValleLia.Math.Point();
					if (drawText)
					{
						double margin = (float)DpiHelper.ToDevice(10);
						textMargin = (float)(margin / drawingResource.Scale);
						font = new System.Drawing.Font("Arial", minimumRadius, System.Drawing.FontStyle.Regular);
						string text = this.items[0].Text;
						textSize = drawingResource.Graphics.MeasureString(text, font);
						double top = -(drawingResource.ClipBounds.Top + (double)textMargin * 2);
						double right = drawingResource.ClipBounds.Right;
						// The text's right edge sits one margin inside ClipBounds.Right. The Y
						// value is stored negated because drawing negates it again, so the text's
						// top lands two margins past ClipBounds.Top.
						ValleLia.Math.Point position = new ValleLia.Math.Point(right - (double)textSize.Width - (double)textMargin, top, 0);
						textPosition = position;
					}
					Pen backPen = null;
					Pen frontPen = null;
					SolidBrush backBrush = null;
					SolidBrush textBrush = null;
					try
					{
						try
						{
							// Each shape is stroked twice: first with a background-coloured pen 5
							// device pixels wide, then with a rubber-coloured pen 3 pixels wide,
							// which leaves a halo around the line. Both widths are divided by
							// Scale so they stay the same on screen.
							double backWidth = (float)DpiHelper.ToDevice(5);
							backPen = new Pen(drawingResource.BackgroundColor, (float)(backWidth / drawingResource.Scale));
							System.Drawing.Color rubber = ValleLia.Application.SystemColors.Rubber;
							double frontWidth = (float)DpiHelper.ToDevice(3);
							frontPen = new Pen(rubber, (float)(frontWidth / drawingResource.Scale));
							if (drawText)
							{
								backBrush = new SolidBrush(drawingResource.BackgroundColor);
								textBrush = new SolidBrush(ValleLia.Application.SystemColors.Rubber);
							}
							int index = this.items.Count - 1;
							while (index >= 0)
							{
								Item item = this.items[index];
								// Every item is drawn once for each viewport in the layout, mapped
								// into that viewport's paper coordinates.
								foreach (Viewport viewport in drawingResource.Layout.ViewportList.List)
								{
									ValleLia.Math.Box box = item.Box;
									// A paper-scale box is scaled by 1 / viewport.Scale about
									// BasePoint: move the base to the origin, scale, then move it
									// back. For example, with base (10,0), corner (20,0) and
									// viewport scale 2, the corner ends up at (15,0).
									if (item.IsPaperScale)
									{
										ValleLia.Math.Point basePoint = -item.BasePoint;
										box.Move(basePoint);
										box.Scale(1 / viewport.Scale);
										box.Move(item.BasePoint);
									}
									ValleLia.Math.Point median = box.Median;
									ValleLia.Math.Point center = viewport.PointToPaper(median);
									ValleLia.Math.Point edge0 = box.get_Edge(0);
									ValleLia.Math.Point paperEdge0 = viewport.PointToPaper(edge0);
									ValleLia.Math.Point edge2 = box.get_Edge(2);
									ValleLia.Math.Point paperEdge2 = viewport.PointToPaper(edge2);
									// The radius is 1.2 times the larger distance from the mapped
									// centre to mapped corners 0 and 2, and never less than
									// minimumRadius. For example, distances 3 and 4 give 4.8.
									float radius = System.Math.Max((float)(System.Math.Max(center.Distance(paperEdge0), center.Distance(paperEdge2)) * 1.2), minimumRadius);
									// Circles are drawn only when the centre lies inside the
									// viewport's range. The leader and text do not depend on this
									// test.
									bool isInside = viewport.Range.Contains((System.Drawing.PointF)center);
									// The leader and text belong only to item 0, and only in the
									// viewport whose ID equals currentViewportID.
									bool drawLeader = drawText && index == 0 && viewport.ID == currentViewportID;
									float diameter;
									if (isInside)
									{
										diameter = radius * 2;
										drawingResource.Graphics.DrawEllipse(backPen, (float)center.X - radius, (float)-center.Y - radius, diameter, diameter);
									}
									ValleLia.Math.Point offset = new ValleLia.Math.Point();
									ValleLia.Math.Point leaderStart = new ValleLia.Math.Point();
									float textX = 0f;
									float lineY = 0f;
									if (drawLeader)
									{
										// The leader starts on the circle itself: the unit vector
										// from the centre toward the text position, multiplied by
										// the radius.
										offset = (textPosition - center).UnitVector() * (double)radius;
										leaderStart = center + offset;
										double textY = textPosition.Y;
										// The leader ends at the text box's bottom-left corner.
										// The box's top is at -textY, so its bottom is the text
										// height minus textY.
										lineY = (float)((double)textSize.Height - (float)textY);
										textX = (float)textPosition.X;
										drawingResource.Graphics.DrawLine(backPen, (float)leaderStart.X, (float)-leaderStart.Y, textX, lineY);
										// Fills the area behind the text with the background
										// colour, so the circles and lines underneath do not show
										// through.
										drawingResource.Graphics.FillRectangle(backBrush, textX, (float)-textY, textSize.Width, textSize.Height);
									}
									// All background strokes for this item and viewport are drawn
									// before any front stroke, so the narrow front lines always
									// sit on top of the halos.
									if (isInside)
									{
										diameter = radius * 2;
										drawingResource.Graphics.DrawEllipse(frontPen, (float)center.X - radius, (float)-center.Y - radius, diameter, diameter);
									}
									if (drawLeader)
									{
										offset = (textPosition - center).UnitVector() * (double)radius;
										leaderStart = center + offset;
										double textY = textPosition.Y;
										float textYSingle = (float)textY;
										float height = (float)((double)textSize.Height - (double)textYSingle);
										textX = (float)textPosition.X;
										drawingResource.Graphics.DrawLine(frontPen, (float)leaderStart.X, (float)-leaderStart.Y, textX, height);
										float underlineEndY = (float)((double)textSize.Height - (double)textYSingle);
										float underlineEndX = (float)((double)textSize.Width + (double)textX);
										float underlineStartY = (float)((double)textSize.Height - (double)textYSingle);
										// Underlines the text along the bottom of its measured
										// box, across its full measured width.
										drawingResource.Graphics.DrawLine(frontPen, textX, underlineStartY, underlineEndX, underlineEndY);
										string str = this.items[0].Text;
										drawingResource.Graphics.DrawString(str, font, textBrush, textX, (float)-textY);
									}
								}
								index--;
							}
						}
						catch (Exception exception)
						{
						}
					}
					finally
					{
						// Disposes whichever pens, brushes and font were created, including when
						// drawing stopped partway.
						if (backPen != null)
						{
							backPen.Dispose();
						}
						if (frontPen != null)
						{
							frontPen.Dispose();
						}
						if (backBrush != null)
						{
							backBrush.Dispose();
						}
						if (textBrush != null)
						{
							textBrush.Dispose();
						}
						if (font != null)
						{
							font.Dispose();
						}
					}
					drawingResource.Graphics.SmoothingMode = smoothingMode;
					drawingResource.Graphics.Restore(graphicsState);
					drawingResource.UpdateClipBounds();
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// The full overload; the other three call it with isPaperScale false, text null, or both.
		/// Duplicate boxes are stored and drawn again.
		/// </summary>
		public void Add(ValleLia.Math.Point basePoint, ValleLia.Math.Box box, [MarshalAs(UnmanagedType.U1)] bool isPaperScale, string text)
		{
			Item item = new Item()
			{
				BasePoint = basePoint,
				Box = box,
				IsPaperScale = isPaperScale,
				Text = text
			};
			this.items.Add(item);
			GC.KeepAlive(this);
		}

		public void Add(ValleLia.Math.Point basePoint, ValleLia.Math.Box box, string text)
		{
			this.Add(basePoint, box, false, text);
		}

		public void Add(ValleLia.Math.Point basePoint, ValleLia.Math.Box box, [MarshalAs(UnmanagedType.U1)] bool isPaperScale)
		{
			this.Add(basePoint, box, isPaperScale, null);
		}

		public void Add(ValleLia.Math.Point basePoint, ValleLia.Math.Box box)
		{
			this.Add(basePoint, box, false, null);
		}

		/// <summary>
		/// Removes all items; DrawRubber then draws nothing until items are added again.
		/// </summary>
		public void Clear()
		{
			this.items.Clear();
			GC.KeepAlive(this);
		}

		private class Item
		{
			public ValleLia.Math.Point BasePoint;

			public ValleLia.Math.Box Box;

			public bool IsPaperScale;

			public string Text;

			public Item()
			{
			}
		}
	}
}
