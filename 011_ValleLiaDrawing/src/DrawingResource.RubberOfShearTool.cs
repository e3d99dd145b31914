/*
 * Draws a list of two-point segments with one shared rubber-coloured pen, 3 device pixels wide.
 * Each segment is mapped through the viewport when one was given, and used as is otherwise. Add
 * appends a segment and Clear empties the list. PointsList returns the live list itself, so
 * changes made through it show on the next DrawRubber call.
 */
using static ValleLia.Application;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ValleLia.Drawing
{
	public class RubberOfCellLine : IRubberItem
	{
		private Viewport viewport;

		/// <summary>
		/// Each array built by Add holds exactly two points: index 0 is the start and index 1 the
		/// end. DrawRubber reads both indexes, so any array put in through PointsList needs at
		/// least two elements.
		/// </summary>
		private List<ValleLia.Math.Point[]> points;

		public List<ValleLia.Math.Point[]> PointsList
		{
			get
			{
				return this.points;
			}
		}

		public RubberOfCellLine(Viewport viewPort)
		{
			this.points = new List<ValleLia.Math.Point[]>();
			this.viewport = viewPort;
		}

		public void Add(ValleLia.Math.Point pointS, ValleLia.Math.Point pointE)
		{
			ValleLia.Math.Point[] pointArray = new ValleLia.Math.Point[] { pointS, pointE };
			this.points.Add(pointArray);
			GC.KeepAlive(this);
		}

		public void Clear()
		{
			this.points.Clear();
			GC.KeepAlive(this);
		}

		public virtual void DrawRubber(DrawingResource drawingResource)
		{
			try
			{
				Color rubber = ValleLia.Application.SystemColors.Rubber;
				double penWidth = (float)DpiHelper.ToDevice(3);
				Pen pen = new Pen(rubber, (float)(penWidth / drawingResource.Scale));
				// With an empty list no line is drawn, but the pen is still created and disposed.
				for (int i = 0; i < this.points.Count; i++)
				{
					ValleLia.Math.Point[] item = this.points[i];
					ValleLia.Math.Point start = new ValleLia.Math.Point();
					ValleLia.Math.Point end = new ValleLia.Math.Point();
					Viewport viewport = this.viewport;
					if (viewport != null)
					{
						start = viewport.PointToPaper(item[0]);
						end = this.viewport.PointToPaper(item[1]);
					}
					else
					{
						start = item[0];
						end = item[1];
					}
					// Negates Y on the local copies to match the Graphics coordinate direction;
					// the stored arrays are left unchanged.
					start.Y = start.Y * -1;
					end.Y = end.Y * -1;
					System.Drawing.PointF pointF = (System.Drawing.PointF)end;
					System.Drawing.PointF pointF1 = (System.Drawing.PointF)start;
					drawingResource.Graphics.DrawLine(pen, pointF1, pointF);
				}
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
