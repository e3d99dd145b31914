/*
 * Draws one rubber-coloured line between two points. The points are mapped to paper coordinates
 * through the viewport given at construction, or used as they are when that viewport is null.
 * SetPoint replaces both endpoints, and each DrawRubber call draws the latest pair. IsBlink always
 * returns false.
 */
using static ValleLia.Application;
using ValleLia.Math;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ValleLia.Drawing
{
	public class RubberOfRidgeLine : IRubberItem
	{
		private Viewport viewport;

		private ValleLia.Math.Point s;

		private ValleLia.Math.Point e;

		public RubberOfRidgeLine(Viewport viewPort)
		{
			this.viewport = viewPort;
		}

		public void SetPoint(ValleLia.Math.Point pointS, ValleLia.Math.Point pointE)
		{
			this.s = pointS;
			this.e = pointE;
		}

		public virtual void DrawRubber(DrawingResource drawingResource)
		{
			try
			{
				Color rubber = ValleLia.Application.SystemColors.Rubber;
				// The width is 3 device pixels divided by Scale, so the line stays the same
				// thickness on screen at any zoom.
				double width = (float)DpiHelper.ToDevice(3);
				Pen pen = new Pen(rubber, (float)(width / drawingResource.Scale));
				ValleLia.Math.Point start = new ValleLia.Math.Point();
				ValleLia.Math.Point end = new ValleLia.Math.Point();
				Viewport viewport = this.viewport;
				// Without a viewport, s and e are treated as points already in paper coordinates.
				if (viewport != null)
				{
					start = viewport.PointToPaper(this.s);
					end = this.viewport.PointToPaper(this.e);
				}
				else
				{
					start = this.s;
					end = this.e;
				}
				// Y is negated on the local copies only, to match the Graphics Y direction used
				// when drawing. The stored points keep their sign.
				start.Y = start.Y * -1;
				end.Y = end.Y * -1;
				System.Drawing.PointF pointF = (System.Drawing.PointF)end;
				System.Drawing.PointF startPoint = (System.Drawing.PointF)start;
				drawingResource.Graphics.DrawLine(pen, startPoint, pointF);
				pen.Dispose();
			}
			catch (Exception exception)
			{
			}
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsBlink()
		{
			return false;
		}
	}
}
