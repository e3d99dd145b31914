/*
 * Draws a thin rubber-coloured line from S to E, with both points taken as already in paper
 * coordinates. It draws only while Visible is true and the current layout's ID equals LayoutID.
 * Callers set the public fields directly; Clear resets them, so nothing is drawn until Visible is
 * set again.
 */
using static ValleLia.Application;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace ValleLia.Drawing
{
	public class RubberOfLine : IRubberItem
	{
		public ValleLia.Math.Point S;

		public ValleLia.Math.Point E;

		public uint LayoutID;

		public bool Visible;

		public virtual void DrawRubber(DrawingResource drawingResource)
		{
			if (this.Visible)
			{
				if (drawingResource.Layout.ID == this.LayoutID)
				{
					Color rubber = ValleLia.Application.SystemColors.Rubber;
					// The width is one device pixel divided by Scale, so it stays one pixel wide
					// on screen.
					double width = (float)DpiHelper.ToDevice(1);
					Pen pen = new Pen(rubber, (float)(width / drawingResource.Scale));
					ValleLia.Math.Point s = this.S;
					ValleLia.Math.Point e = this.E;
					// Y is negated on the local copies only; S and E keep their stored values.
					s.Y = s.Y * -1;
					e.Y = e.Y * -1;
					System.Drawing.PointF pointF = (System.Drawing.PointF)e;
					System.Drawing.PointF item = (System.Drawing.PointF)s;
					drawingResource.Graphics.DrawLine(pen, item, pointF);
					pen.Dispose();
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsBlink()
		{
			return false;
		}

		public void Clear()
		{
			ValleLia.Math.Point empty = ValleLia.Math.Point.Empty;
			this.S = empty;
			ValleLia.Math.Point emptyEnd = ValleLia.Math.Point.Empty;
			this.E = emptyEnd;
			this.LayoutID = 0;
			this.Visible = false;
		}
	}
}
